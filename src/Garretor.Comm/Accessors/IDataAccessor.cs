/*
 * Defines read and write operations on TValue data at an address: single values, runs of
 * consecutive values, and strings packed into values, plus the inherited Reset and events. Every
 * operation has a blocking form returning an ExecuteResult and an async form returning the same
 * inside a Task. Every one also takes ifWriteAccessRecord, true by default, which chooses whether
 * the access is recorded.
 */
using System;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    /// <summary>
    /// 数据访问器
    /// </summary>
    /// <typeparam name="TAddress">地址类型</typeparam>
    /// <typeparam name="TValue">数据类型</typeparam>
    public interface IDataAccessor<TAddress, TValue> : IClassificationAccessor<TAddress, TValue>
    {
        ExecuteResult<TValue> Read(TAddress address, bool ifWriteAccessRecord = true);
        Task<ExecuteResult<TValue>> ReadAsync(TAddress address, bool ifWriteAccessRecord = true);
        ExecuteResult Write(TAddress address, TValue value, bool ifWriteAccessRecord = true);
        Task<ExecuteResult> WriteAsync(TAddress address, TValue value, bool ifWriteAccessRecord = true);
        /// <summary>
        /// ReadArray and WriteArray address a run of consecutive elements starting at address.
        /// WriteArray takes an ArraySegment, so only the Offset and Count window of the backing
        /// array is the data to write.
        /// </summary>
        ExecuteResult<TValue[]> ReadArray(TAddress address, int count, bool ifWriteAccessRecord = true);
        Task<ExecuteResult<TValue[]>> ReadArrayAsync(TAddress address, int count, bool ifWriteAccessRecord = true);
        ExecuteResult WriteArray(TAddress address, ArraySegment<TValue> data, bool ifWriteAccessRecord = true);
        Task<ExecuteResult> WriteArrayAsync(TAddress address, ArraySegment<TValue> data, bool ifWriteAccessRecord = true);
        /// <summary>
        /// 读取字符串
        /// </summary>
        /// <param name="address">地址</param>
        /// <param name="count">字数</param>
        /// <param name="isTrimEnd">是否去除末尾的trimChar</param>
        /// <param name="trimChar">去除的字符</param>
        /// <param name="ifWriteAccessRecord">是否记录此次访问信息</param>
        /// <returns></returns>
        ExecuteResult<string> ReadString(TAddress address, int count, bool isTrimEnd = true, char trimChar = ' ', bool ifWriteAccessRecord = true);
        /// <summary>
        /// Async form of ReadString with the same defaults, which trim trailing spaces unless
        /// isTrimEnd is false.
        /// </summary>
        Task<ExecuteResult<string>> ReadStringAsync(TAddress address, int count, bool isTrimEnd = true, char trimChar = ' ', bool ifWriteAccessRecord = true);
        /// <summary>
        /// 写入字符串
        /// </summary>
        /// <param name="address">地址</param>
        /// <param name="str">字符串</param>
        /// <param name="count">字数，指定时以paddingChar补足，超出时抛出异常</param>
        /// <param name="paddingChar">补足的字符</param>
        /// <param name="ifWriteAccessRecord">是否记录此次访问信息</param>
        /// <returns></returns>
        ExecuteResult WriteString(TAddress address, string str, int? count = null, char paddingChar = ' ', bool ifWriteAccessRecord = true);
        /// <summary>
        /// Async form of WriteString with the same defaults: no fixed word count, space padding and
        /// recording on.
        /// </summary>
        Task<ExecuteResult> WriteStringAsync(TAddress address, string str, int? count = null, char paddingChar = ' ', bool ifWriteAccessRecord = true);
    }
}
