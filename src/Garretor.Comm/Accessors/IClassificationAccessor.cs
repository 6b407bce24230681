using System;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    /// <summary>
    /// 分类访问器
    /// </summary>
    /// <typeparam name="TAddress">地址类型</typeparam>
    /// <typeparam name="TEle">元素类型</typeparam>
    public interface IClassificationAccessor<TAddress, TEle>
    {
        /// <summary>
        /// 访问发生错误
        /// </summary>
        event EventHandler<Exception> Error;
        /// <summary>
        /// 从错误中恢复
        /// </summary>
        event EventHandler Resume;

        /// <summary>
        /// 将指定范围初始化为同一值
        /// </summary>
        /// <param name="address"></param>
        /// <param name="count"></param>
        /// <param name="value"></param>
        /// <param name="ifWriteAccessRecord">是否记录此次访问信息</param>
        /// <returns></returns>
        ExecuteResult Reset(TAddress address, int count, TEle value, bool ifWriteAccessRecord = true);
        Task<ExecuteResult> ResetAsync(TAddress address, int count, TEle value, bool ifWriteAccessRecord = true);
    }
}
