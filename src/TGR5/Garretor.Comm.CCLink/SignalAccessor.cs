/*
 * Reads and writes single bits over CC-Link in two areas: a B-area address is one bit inside a
 * word read with device code 23, while a W-area address is a whole word with device code 24
 * holding 1 for true and 0 for false. Every native call runs under Accessor.Mdfunc32Lock and its
 * code goes through the base class's HandleReadResult or HandleWriteResult. Reset writes a range
 * by calling WriteBool once per address.
 */
using Garretor.Recorders;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    /// <summary>
    /// 区域类型
    /// </summary>
    public enum AreaType
    { 
        /// <summary>
        /// B区
        /// </summary>
        B = 0, 
       /// <summary>
       /// W区
       /// </summary>
        W = 1
    }
    internal class SignalAccessor : ClassificationAccessor<bool>, ISignalAccessor<CCLinkAddress>
    {
        public SignalAccessor(CCLink.CCLinkConfig config, IRecorder recorder, ILogger<SignalAccessor> logger)
            : base(config, recorder, logger)
        {
        }
        /// <summary>
        /// 创建指定位数的短整形数组
        /// </summary>
        /// <param name="address"></param>
        /// <param name="boolCount"></param>
        /// <returns></returns>
        protected static short[] CreateBuffer(int address, int boolCount)
        {
            // Counts the words spanning boolCount bits that start at bit address % 16; for address
            // 20 and 14 bits, 4 + 14 = 18 bits round up to 2 words.
            var dataCount = (int)Math.Ceiling((address % 16 + boolCount) / 16f);
            return new short[dataCount];
        }
        /// <summary>
        /// 获取指定位置的bool值
        /// </summary>
        /// <param name="address"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected static bool GetBoolByAddress(int address, short value)
        {
            // The bit index is address % 16, so address 19 tests bit 3 (mask 8); any nonzero
            // masked value gives true.
            return Convert.ToBoolean(value & (1 << (address % 16)));
        }
        /// <summary>
        /// 设置或者清除指定位置的值
        /// </summary>
        /// <param name="address"></param>
        /// <param name="value"></param>
        /// <param name="flag"></param>
        protected static void SetBoolByAddress(int address, ref short value, bool flag)
        {
            // Sets or clears bit address % 16 and leaves the other bits as they are; for address
            // 5, value 0 and flag true the result is 32.
            value = flag ? (short)(value | (short)(1 << (address % 16))) : (short)(value & ~(1 << (address % 16)));
        }
        /// <summary>
        /// 读取指定地址的数值
        /// </summary>
        /// <param name="address">地址</param>
        /// <param name="ifWriteAccessRecord">是否记录此次访问信息，默认为true，若要用增量方式记录数据则应当设置此参数为false</param>
        /// <returns></returns>
        public ExecuteResult<bool> ReadBool(CCLinkAddress address, bool ifWriteAccessRecord = true)
        {
            var data = (short)0;
            var dataSize = 2;
            var ret = 0;
            var result = false;
            lock (Accessor.Mdfunc32Lock)
            {
                // Area B maps to device code 23; any other area value maps to 24.
                var area = address.Area == AreaType.B ? 23 : 24;
                ret = CCLink.Mdfunc32.MdReceiveEx(Config.Path, Config.NetNo, Config.StNo, area, address.Address, ref dataSize, ref data);
            }
            // On failure the bit is not decoded and false is returned with the error code; both
            // paths call HandleReadResult exactly once.
            if (ret != 0)
            {
                return HandleReadResult(ret, address, result, ifWriteAccessRecord);
            }
            if (address.Area == AreaType.B)
            {
                // The word read at address.Address is masked with bit address.Address % 16.
                result = GetBoolByAddress(address.Address, data);
            }
            else
            {
                // Only a word exactly equal to 1 reads as true; 2 or -1 read as false.
                result = data == 1;
            }
            return HandleReadResult(ret, address, result, ifWriteAccessRecord);
        }

        public async Task<ExecuteResult<bool>> ReadBoolAsync(CCLinkAddress address, bool ifWriteAccessRecord = true) => await Task.Run(() => ReadBool(address, ifWriteAccessRecord)).ConfigureAwait(false);

        /// <summary>
        /// 向指定位置写入数值
        /// </summary>
        /// <param name="address"></param>
        /// <param name="value"></param>
        /// <param name="ifWriteAccessRecord">是否记录此次访问信息，默认为true，若要用增量方式记录数据则应当设置此参数为false</param>
        public ExecuteResult WriteBool(CCLinkAddress address, bool value, bool ifWriteAccessRecord = true)
        {
            var ret = 0;
            lock (Accessor.Mdfunc32Lock)
            {
                if (address.Area == AreaType.B)
                {
                    // B-area bits are set or reset with dedicated native calls instead of a
                    // read-modify-write of the word, so neighbouring bits are not read or
                    // rewritten here.
                    ret = value ? CCLink.Mdfunc32.MdDevSetEx(Config.Path, Config.NetNo, Config.StNo, 23, address.Address)
                        : CCLink.Mdfunc32.MdDevRstEx(Config.Path, Config.NetNo, Config.StNo, 23, address.Address);
                }
                else
                {
                    var dataSize = 2;
                    // A W-area true is written as the word 1 and false as 0, matching the test in
                    // ReadBool.
                    var data = (short)(value ? 1 : 0);
                    ret = CCLink.Mdfunc32.MdSendEx(Config.Path, Config.NetNo, Config.StNo, 24, address.Address, ref dataSize, ref data);
                }
            }
            return HandleWriteResult(ret, address, value, ifWriteAccessRecord);
        }
        public async Task<ExecuteResult> WriteBoolAsync(CCLinkAddress address, bool value, bool ifWriteAccessRecord = true) => await Task.Run(() => WriteBool(address, value, ifWriteAccessRecord)).ConfigureAwait(false);
        /// <summary>
        /// 将指定范围初始化为同一值
        /// </summary>
        /// <param name="address"></param>
        /// <param name="count"></param>
        /// <param name="value"></param>
        /// <param name="ifWriteAccessRecord">是否记录此次访问信息</param>
        /// <returns></returns>
        public override ExecuteResult Reset(CCLinkAddress address, int count, bool value, bool ifWriteAccessRecord = true)
        {
            // Each address from address.Address to address.Address + count - 1 is written in turn;
            // the first failure is returned at once and bits already written stay written.
            for (var i = 0; i < count; i++)
            {
                var ret = WriteBool(new CCLinkAddress(address.Area, address.Address + i), value, ifWriteAccessRecord);
                if (ret.Code != ExecuteCode.Success)
                {
                    return ret;
                }
            }
            // A count of zero or less writes nothing and reports Success.
            return new ExecuteResult(ExecuteCode.Success);
        }

        public override async Task<ExecuteResult> ResetAsync(CCLinkAddress address, int count, bool value, bool ifWriteAccessRecord = true) => await Task.Run(() => Reset(address, count, value, ifWriteAccessRecord)).ConfigureAwait(false);

        public ExecuteResult<bool[]> ReadBools(CCLinkAddress address, int count, bool ifWriteAccessRecord = true)
        {
            throw new NotSupportedException();
        }
        public Task<ExecuteResult<bool[]>> ReadBoolsAsync(CCLinkAddress address, int count, bool ifWriteAccessRecord = true)
        {
            throw new NotSupportedException();
        }

        public ExecuteResult WriteBools(CCLinkAddress address, bool[] values, bool ifWriteAccessRecord = true)
        {
            throw new NotSupportedException();
        }

        public Task<ExecuteResult> WriteBoolsAsync(CCLinkAddress address, bool[] values, bool ifWriteAccessRecord = true)
        {
            throw new NotSupportedException();
        }
    }
}
