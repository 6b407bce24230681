/*
 * Reads and writes 16-bit words over CC-Link, singly, as arrays, as encoded strings or as a filled
 * range. Every native call runs under Accessor.Mdfunc32Lock and then passes through
 * HandleReadResult or HandleWriteResult of the base class, which logs, records and raises Error or
 * Resume. The string and reset methods are built on ReadArray and WriteArray, so they share their
 * size rules and error handling.
 */
using Garretor.Recorders;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    internal class DataAccessor : ClassificationAccessor<short>, IDataAccessor<CCLinkAddress, short>
    {
        /// <summary>
        /// 编码
        /// </summary>
        private readonly Encoding _encoding;
        public DataAccessor(CCLink.CCLinkConfig config, IRecorder recorder, ILogger<DataAccessor> logger, Encoding encoding = null)
            : base(config, recorder, logger)
        {
            // A null encoding falls back to ASCII, which ReadString and WriteString then use to
            // convert between text and words.
            if (encoding == null)
            {
                encoding = Encoding.ASCII;
            }
            _encoding = encoding;
        }
        public ExecuteResult<short> Read(CCLinkAddress address, bool ifWriteAccessRecord = true)
        {
            var result = (short)0;
            // Sizes passed to the native calls are in bytes, two per short.
            var dataSize = 2;
            var ret = 0;
            lock (Accessor.Mdfunc32Lock)
            {
                // Device code 24 is passed whatever address.Area holds; it is the code
                // SignalAccessor uses for the W area.
                ret = CCLink.Mdfunc32.MdReceiveEx(Config.Path, Config.NetNo, Config.StNo, 24, address.Address, ref dataSize, ref result);
            }
            return HandleReadResult(ret, address, result, ifWriteAccessRecord);
        }
        public async Task<ExecuteResult<short>> ReadAsync(CCLinkAddress address, bool ifWriteAccessRecord = true) => await Task.Run(() => Read(address, ifWriteAccessRecord)).ConfigureAwait(false);

        public ExecuteResult Write(CCLinkAddress address, short value, bool ifWriteAccessRecord = true)
        {
            var dataSize = 2;
            var ret = 0;
            lock (Accessor.Mdfunc32Lock)
            {
                ret = CCLink.Mdfunc32.MdSendEx(Config.Path, Config.NetNo, Config.StNo, 24, address.Address, ref dataSize, ref value);
            }
            return HandleWriteResult(ret, address, value, ifWriteAccessRecord);
        }
        public async Task<ExecuteResult> WriteAsync(CCLinkAddress address, short value, bool ifWriteAccessRecord = true) => await Task.Run(() => Write(address, value, ifWriteAccessRecord)).ConfigureAwait(false);

        public ExecuteResult<short[]> ReadArray(CCLinkAddress address, int count, bool ifWriteAccessRecord = true)
        {
            var result = new short[count];
            // For count 3 this asks for 6 bytes into result[0] onward; count must be at least 1,
            // since result[0] is indexed.
            var dataSize = count * 2;
            var ret = 0;
            lock (Accessor.Mdfunc32Lock)
            {
                ret = CCLink.Mdfunc32.MdReceiveEx(Config.Path, Config.NetNo, Config.StNo, 24, address.Address, ref dataSize, ref result[0]);
            }
            return HandleReadResult(ret, address, result, ifWriteAccessRecord);
        }
        public async Task<ExecuteResult<short[]>> ReadArrayAsync(CCLinkAddress address, int count, bool ifWriteAccessRecord = true) => await Task.Run(() => ReadArray(address, count, ifWriteAccessRecord)).ConfigureAwait(false);
        public ExecuteResult WriteArray(CCLinkAddress address, ArraySegment<short> data, bool ifWriteAccessRecord = true)
        {
            var dataSize = data.Count * 2;
            var ret = 0;
            lock (Accessor.Mdfunc32Lock)
            {
                // The native call reads from the segment's first element, so the segment needs at
                // least one element; only data.Count words are sent even if the backing array is
                // longer.
                ret = CCLink.Mdfunc32.MdSendEx(Config.Path, Config.NetNo, Config.StNo, 24, address.Address, ref dataSize, ref data.Array[data.Offset]);
            }
            // The record gets a copy of just the segment's elements.
            return HandleWriteResult(ret, address, data.ToArray(), ifWriteAccessRecord);
        }
        public async Task<ExecuteResult> WriteArrayAsync(CCLinkAddress address, ArraySegment<short> data, bool ifWriteAccessRecord = true) => await Task.Run(() => WriteArray(address, data, ifWriteAccessRecord)).ConfigureAwait(false);

        public ExecuteResult<string> ReadString(CCLinkAddress address, int count, bool isTrimEnd = true, char trimChar = ' ', bool ifWriteAccessRecord = true)
        {
            var numResult = ReadArray(address, count, ifWriteAccessRecord);
            // A failed read already logged and raised Error inside ReadArray; here only the code
            // is passed on with a null string.
            if (numResult.Code == ExecuteCode.Success)
            {
                var result = numResult.Result.GetString(_encoding, isTrimEnd, trimChar);
                return new ExecuteResult<string>(ExecuteCode.Success, result);
            }
            else
            {
                return new ExecuteResult<string>(numResult.Code, null);
            }
        }
        public async Task<ExecuteResult<string>> ReadStringAsync(CCLinkAddress address, int count, bool isTrimEnd = true, char trimChar = ' ', bool ifWriteAccessRecord = true) => await Task.Run(() => ReadString(address, count, isTrimEnd, trimChar, ifWriteAccessRecord)).ConfigureAwait(false);
        public ExecuteResult WriteString(CCLinkAddress address, string str, int? count = null, char paddingChar = ' ', bool ifWriteAccessRecord = true)
        {
            // 如果需要则在源串末尾获取空格
            if (count != null)
            {
                // count is in words and each word holds two characters, so count 5 allows up to 10
                // characters; a longer string throws before any native call.
                if (str.Length > count * 2)
                {
                    throw new Exception($"输入字符串长度为:{str.Length},超出了{nameof(count)}所限定的范围");
                }
                // For count 5, "ABC" is padded with paddingChar to 10 characters so the whole
                // range is overwritten; with no count the string is converted as is.
                str = str.PadRight(count.Value * 2, paddingChar);
            }
            var arr = str.GetShorts(_encoding, ' ');
            return WriteArray(address, new ArraySegment<short>(arr), ifWriteAccessRecord);
        }
        public async Task<ExecuteResult> WriteStringAsync(CCLinkAddress address, string str, int? count = null, char paddingChar = ' ', bool ifWriteAccessRecord = true) => await Task.Run(() => WriteString(address, str, count, paddingChar, ifWriteAccessRecord)).ConfigureAwait(false);

        public override ExecuteResult Reset(CCLinkAddress address, int count, short value, bool ifWriteAccessRecord = true)
        {
            // One array of count copies is sent in a single WriteArray call, so count must be at
            // least 1 for WriteArray's first-element index.
            var currentData = new short[count];
            for (var i = 0; i < count; i++)
            {
                currentData[i] = value;
            }
            return WriteArray(address, new ArraySegment<short>(currentData), ifWriteAccessRecord);
        }

        public override async Task<ExecuteResult> ResetAsync(CCLinkAddress address, int count, short value, bool ifWriteAccessRecord = true) => await Task.Run(() => Reset(address, count, value, ifWriteAccessRecord)).ConfigureAwait(false);
    }
}
