/*
 * Defines bit access at an address by fixing the element type of IClassificationAccessor to bool,
 * so the inherited Reset sets a range of bits to one value. It adds single and multiple bit reads
 * and writes, each in a blocking and a Task-returning form. Each of these takes
 * ifWriteAccessRecord, true by default.
 */
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    /// <summary>
    /// 信号访问器
    /// </summary>
    /// <typeparam name="TAddress">地址类型</typeparam>
    public interface ISignalAccessor<TAddress> : IClassificationAccessor<TAddress, bool>
    {
        /// <summary>
        /// 读取指定地址的数值
        /// </summary>
        /// <param name="address">地址</param>
        /// <param name="ifWriteAccessRecord">是否记录此次访问信息</param>
        /// <returns></returns>
        ExecuteResult<bool> ReadBool(TAddress address, bool ifWriteAccessRecord = true);
        Task<ExecuteResult<bool>> ReadBoolAsync(TAddress address, bool ifWriteAccessRecord = true);
        /// <summary>
        /// 向指定位置写入数值
        /// </summary>
        /// <param name="address">地址</param>
        /// <param name="value"></param>
        /// <param name="ifWriteAccessRecord">是否记录此次访问信息</param>
        /// <returns></returns>
        ExecuteResult WriteBool(TAddress address, bool value, bool ifWriteAccessRecord = true);
        Task<ExecuteResult> WriteBoolAsync(TAddress address, bool value, bool ifWriteAccessRecord = true);
        /// <summary>
        /// ReadBools returns count bits starting at address. WriteBools takes a plain array, so the
        /// whole array is the data, unlike the ArraySegment that IDataAccessor.WriteArray takes.
        /// </summary>
        ExecuteResult<bool[]> ReadBools(TAddress address, int count, bool ifWriteAccessRecord = true);
        Task<ExecuteResult<bool[]>> ReadBoolsAsync(TAddress address, int count, bool ifWriteAccessRecord = true);
        ExecuteResult WriteBools(TAddress address, bool[] values, bool ifWriteAccessRecord = true);
        Task<ExecuteResult> WriteBoolsAsync(TAddress address, bool[] values, bool ifWriteAccessRecord = true);
    }
}
