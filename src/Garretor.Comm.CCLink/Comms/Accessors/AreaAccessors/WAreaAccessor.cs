/*
 * Reads and writes 16-bit words in the area addressed with device code 0x18, and builds string
 * access on top of the word calls using an encoding that defaults to ASCII. Each device call runs
 * under Mdfunc32Lock and passes its return code to the base class handlers. Those handlers raise
 * Error or Resume and record successful accesses. ReadString and WriteString go through ReadData
 * and WriteData, and Reset fills a buffer with one value and writes it the same way. The async
 * methods run the synchronous ones on the thread pool.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Garretor.Comms.CCLink;
using Garretor.Recorders;
using Microsoft.Extensions.Logging;

namespace Garretor.Comms.Accessors
{
    internal class WAreaAccessor:AreaAccessor<short>,IWAreaAccessor<int,short>
    {
        private readonly Encoding _encoding;
        

        public WAreaAccessor(CCLinkConfig  config,IRecorder recorder,ILogger<WAreaAccessor> logger, Encoding encoding = null):base(config,recorder,logger)
        {
            if (encoding == null)
            {
                encoding = Encoding.ASCII;
            }
            _encoding = encoding;
        }

        public ExecuteResult<short> ReadShort(int address)
        {
            short buffer = 0; 
            int len = sizeof(short);
            int res;
            lock (Mdfunc32Lock)
            {
                res = Mdfunc32.MdReceiveEx(Config.Path, Config.NetNo, Config.StNo, 0x18, address, ref len, ref buffer);
            }
            return HandleReadResult(res, address, buffer);
        }

        public async Task<ExecuteResult<short>> ReadShortAsync(int address)
        {
            return await Task.Run(()=>ReadShort(address)).ConfigureAwait(false);
        }

        public ExecuteResult WriteShort(int address, short value)
        {
            int len = sizeof(short);
            int res;
            lock (Mdfunc32Lock)
            {
                res = Mdfunc32.MdSendEx(Config.Path, Config.NetNo, Config.StNo, 0x18, address, ref len, ref value);
            }
            return HandleWriteResult(res, address, value);
        }

        public async Task<ExecuteResult> WriteShortAsync(int address, short value)
        {
            return  await Task.Run(()=>WriteShort(address, value)).ConfigureAwait(false);
        }

        public ExecuteResult<short[]> ReadData(int address, int count)
        {
            var result = new short[count];
            // len is in bytes, two per word; count must be at least 1, because result[0] is passed
            // by reference as the start of the buffer.
            int len = count * sizeof(short);
            int res;
            lock (Mdfunc32Lock)
            {
                res = Mdfunc32.MdReceiveEx(Config.Path, Config.NetNo, Config.StNo, 0x18, address, ref len, ref result[0]);
            }
            return HandleReadResult(res, address, result);
        }

        public async Task<ExecuteResult<short[]>> ReadDataAsync(int address, int count)
        {
            return await Task.Run(()=>ReadData(address, count)).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends data.Count words starting at data.Offset in the underlying array, so a segment can
        /// write part of a larger buffer; the record gets a copy of just the segment.
        /// </summary>
        public ExecuteResult WriteData(int address, ArraySegment<short> data)
        {
            int len = data.Count * sizeof(short);
            int res;
            lock (Mdfunc32Lock)
            {
                res = Mdfunc32.MdSendEx(Config.Path, Config.NetNo, Config.StNo, 0x18, address, ref len, ref data.Array[data.Offset]);
            }
            return HandleWriteResult(res, address, data.ToArray());
        }

        public async Task<ExecuteResult> WriteDataAsync(int address, ArraySegment<short> data)
        {
            return await Task.Run(()=>WriteData(address, data)).ConfigureAwait(false);
        }

        public ExecuteResult<string> ReadString(int address, int count, bool isTrimEnd = true, char trimChar = ' ')
        {
            var ret = ReadData(address, count);
            // On failure ReadData has already logged and raised Error, so this branch only maps
            // the result to a null string.
            if (ret.Succeed)
            {
                var str = ret.Result.GetString(_encoding, isTrimEnd, trimChar);
                return new ExecuteResult<string>(true, str);
            }else
            {
                return new ExecuteResult<string>(false,null);
            }
        }

        public async Task<ExecuteResult<string>> ReadStringAsync(int address, int count, bool isTrimEnd = true, char trimChar = ' ')
        {
            return await Task.Run(()=>ReadString(address, count, isTrimEnd, trimChar)).ConfigureAwait(false);
        }
        
        public ExecuteResult WriteString(int address,string str,int? count = null, char paddingChar = ' ')
        {
            // count is in words and each word is taken as two characters, so count 4 allows up to
            // 8 characters. A longer string throws before anything is sent, and a shorter one is
            // padded with paddingChar to exactly 8.
            if ( count != null && str.Length > (count * 2))
            {
                throw new Exception($"输入字符串长度为:{str.Length},超出了{nameof(count)}所限定的范围");
            }
            if (count != null)
            {
                str = str.PadRight(count.Value*2, paddingChar);
            }
            short[] array = str.GetShorts(_encoding, ' ');
            return WriteData(address, new ArraySegment<short>(array));
        }

        public async Task<ExecuteResult> WriteStringAsync(int address, string str, int? count = null,
            char paddingChar = ' ')
        {
            return await Task.Run(()=>WriteString(address, str, count, paddingChar)).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes count copies of value in a single WriteData call starting at address.
        /// </summary>
        public override ExecuteResult Reset(int address, int count, short value)
        {
            var buf = new short[count];
            for (int i = 0; i < count; i++)
            {
                buf[i] = value;
            }
            return WriteData(address, new ArraySegment<short>(buf));
        }

        public override async Task<ExecuteResult> ResetAsync(int address, int count, short value)
        {
            return await Task.Run(()=>Reset(address, count, value)).ConfigureAwait(false);
        }
    }
}
