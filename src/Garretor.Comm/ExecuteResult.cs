namespace Garretor.Comms
{
    /// <summary>
    /// 执行结果代码
    /// </summary>
    public enum ExecuteCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success,
        /// <summary>
        /// 下层访问器异常
        /// </summary>
        LowerAccessorException
    }
    /// <summary>
    /// 执行结果
    /// </summary>
    public class ExecuteResult
    {
        public ExecuteResult(ExecuteCode code)
        {
            Code = code;
        }

        /// <summary>
        /// 结果代码
        /// </summary>
        public ExecuteCode Code { get; }
    }
    /// <summary>
    /// 带返回值的执行结果
    /// </summary>
    /// <typeparam name="TResult">返回值类型</typeparam>
    public class ExecuteResult<TResult> : ExecuteResult
    {
        public ExecuteResult(ExecuteCode code, TResult result)
            : base(code)
        {
            Result = result;
        }

        /// <summary>
        /// 返回值
        /// </summary>
        public TResult Result { get; }
    }
}
