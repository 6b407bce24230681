/*
 * Abstract base for area accessors that holds an optional recorder and leaves the Error and Resume
 * events and the Reset operations to derived classes. Derived classes build an AccessorRecord and
 * pass it to RecordAsync. RecordAsync forwards it to the recorder, or does nothing when no
 * recorder was given.
 */
using Garretor.Recorders;
using System;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    /// <summary>
    /// 区域访问器基类
    /// </summary>
    /// <typeparam name="TAddress">地址类型</typeparam>
    /// <typeparam name="TEle">元素类型</typeparam>
    public abstract class AreaAccessorBase<TAddress, TEle>
    {
        /// <summary>
        /// 访问记录器，为null时不记录
        /// </summary>
        private readonly IRecorder _recorder;

        /// <summary>
        /// The recorder is stored without a null check, since null is a valid value meaning that no
        /// access is recorded.
        /// </summary>
        protected AreaAccessorBase(IRecorder recorder)
        {
            _recorder = recorder;
        }

        public abstract event EventHandler<Exception> Error;
        public abstract event EventHandler Resume;

        /// <summary>
        /// 将指定范围初始化为同一值
        /// </summary>
        /// <param name="address"></param>
        /// <param name="count"></param>
        /// <param name="value"></param>
        /// <param name="ifWriteAccessRecord">是否记录此次访问信息</param>
        /// <returns></returns>
        public abstract ExecuteResult Reset(TAddress address, int count, TEle value, bool ifWriteAccessRecord = true);
        public abstract Task<ExecuteResult> ResetAsync(TAddress address, int count, TEle value, bool ifWriteAccessRecord = true);

        /// <summary>
        /// 将访问记录交给记录器
        /// </summary>
        /// <param name="record">访问记录</param>
        /// <returns></returns>
        protected Task RecordAsync<TValue>(AccessorRecord<TAddress, TValue> record)
        {
            // Returns an already completed task when there is no recorder, so callers can await
            // the result the same way in both cases.
            return _recorder == null ? Task.CompletedTask : _recorder.RecordAsync(record);
        }
    }
}
