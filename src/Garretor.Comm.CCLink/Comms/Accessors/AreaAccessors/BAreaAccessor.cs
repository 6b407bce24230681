/*
 * Reads and writes single bits of the area addressed with device code 0x17, where bits are packed
 * sixteen to a short word. Multi-bit reads fetch every word the range touches, starting from the
 * address rounded down to a multiple of 16, and pick out each bit. Multi-bit writes read those
 * words, change only the requested bits and send them back, all inside one lock. Single-bit writes
 * instead use the set and reset calls on the bit address directly. Every device call runs under
 * Mdfunc32Lock, and the async methods run the synchronous ones on the thread pool.
 */
using System.Threading.Tasks;
using Garretor.Comms.CCLink;
using Garretor.Recorders;
using System;
using Microsoft.Extensions.Logging;

namespace Garretor.Comms.Accessors
{
    internal class BAreaAccessor:AreaAccessor<bool>,IBAreaAccessor<int>
    {
        public BAreaAccessor(CCLinkConfig config, IRecorder recorder,ILogger<BAreaAccessor> logger) : base(config, recorder,logger)
        {
        }
        /// <summary>
        /// Rounds down to the start of the 16-bit word holding the address, e.g. 37 becomes 32.
        /// </summary>
        protected static int GetFirstAddress(int address)
        {
            return (short)(address / 16 * 16);
        }
        /// <summary>
        /// Sizes the buffer in words to cover boolCount bits starting at the address's offset in
        /// its word; address 37 with 20 bits gives offset 5 and Ceiling(25/16) = 2 words.
        /// </summary>
        protected static short[] CreateBuffer(int address, int boolCount)
        {
            var subAddr = address % 16;
            var len = (int)Math.Ceiling((subAddr+boolCount) / (16f));
            var data = new short[len];
            return data;
        }
        /// <summary>
        /// Tests bit address % 16 of the word, so address 37 reads bit 5; any nonzero masked value
        /// converts to true.
        /// </summary>
        protected static bool GetBoolByAddress(int address, short value)
        {
            int i = (int) (value & (1 << address % 16));
            return Convert.ToBoolean(i);
        }
        /// <summary>
        /// Changes only bit address % 16 and leaves the other bits of the word as they were.
        /// </summary>
        protected static void SetBoolByAddress(int address, ref short value, bool flag)
        {
            value = flag ? (short)(value | (1 << address % 16)) : (short)(value & ~(1 << address % 16));
        }
        public ExecuteResult<bool> ReadBool(int address)
        {
            short buffer = 0;
            int len =                 sizeof(short);
            int res;
            lock (Mdfunc32Lock)
            {
                res = Mdfunc32.MdReceiveEx(Config.Path, Config.NetNo, Config.StNo, 0x17,
                    GetFirstAddress(address), ref len, ref buffer);
            }
            if (res != 0)
            {
                // On failure the value reported is false rather than a bit taken from the unread
                // buffer.
                return HandleReadResult(res, address, false);
            }
            
            var value = GetBoolByAddress(address, buffer);
            return HandleReadResult(res, address, value);
        }

        public async Task<ExecuteResult<bool>> ReadBoolAsync(int address)
        {
            return await Task.Run(()=>ReadBool(address)).ConfigureAwait(false);
        }

        public ExecuteResult WriteBool(int address, bool value)
        {
            int ret;
            lock (Mdfunc32Lock)
            {
                // Unlike WriteBools, this sends the unaligned bit address itself and needs no
                // read-modify-write.
                ret = value
                    ? Mdfunc32.MdDevSetEx(Config.Path, Config.NetNo, Config.StNo, 0x17, address)
                    : Mdfunc32.MdDevRstEx(Config.Path, Config.NetNo, Config.StNo, 0x17, address);
            }
            return HandleWriteResult(ret, address, value);
        }

        public async Task<ExecuteResult> WriteBoolAsync(int address, bool value)
        {
            return await Task.Run(()=>WriteBool(address, value)).ConfigureAwait(false);
        }

        public ExecuteResult<bool[]> ReadBools(int address, int count = 1)
        {
            var buffers = CreateBuffer(address, count);
            int len = buffers.Length * sizeof(short);
            int res;
            lock (Mdfunc32Lock)
            {
                res = Mdfunc32.MdReceiveEx(Config.Path, Config.NetNo, Config.StNo, 0x17, GetFirstAddress(address), ref len, ref buffers[0]);
            }
            if (res != 0)
            {
                return HandleReadResult<bool[]>(res, address, null);                
            }
            var result = new bool[count];
            int subAddr = address % 16;
            // idx counts words from the aligned start, while the bit is taken from address + i;
            // with address 37, i = 11 gives idx 1 and bit 0, the first bit of the second word.
            for (int i = 0; i < count; i++)
            {
                int addr = subAddr + i;
                int idx = addr / 16;
                result[i] = GetBoolByAddress(address + i, buffers[idx]);
            }
            
            return HandleReadResult(res, address, result);
        }

        public async Task<ExecuteResult<bool[]>> ReadBoolsAsync(int address, int count = 1)
        {
            return await Task.Run(()=>ReadBools(address, count)).ConfigureAwait(false);
        }

        public ExecuteResult WriteBools(int address, params bool[] bools)
        {
            Check.NotNull(bools, nameof(bools));
            // An empty array at an address that is a multiple of 16 gives a zero-length buffer,
            // and passing buffers[0] by reference then throws IndexOutOfRangeException.
            var buffers = CreateBuffer(address,bools.Length);
            int len = buffers.Length * sizeof(short);
            int firstAddress = GetFirstAddress(address);
            int res;
            // The read and the send share one lock so that no other call under Mdfunc32Lock can
            // change the same words between them; otherwise those changes would be overwritten
            // with the stale bits.
            lock (Mdfunc32Lock)
            {
                res = Mdfunc32.MdReceiveEx(Config.Path, Config.NetNo, Config.StNo, 0x17, firstAddress, ref len,
                    ref buffers[0]);
                //如果读取出错，返回失败
                if (res != 0)
                {
                    // Returning here leaves the lock and skips the send, so a failed read writes
                    // nothing.
                    return HandleWriteResult<bool[]>(res, address, null);
                }
                int subAddr = address % 16;
                for (int i = 0; i < bools.Length; i++)
                {
                    int addr = subAddr + i;
                    int idx = addr / 16;
                    var b = bools[i];
                    SetBoolByAddress(address + i, ref buffers[idx], b);
                }
                res = Mdfunc32.MdSendEx(Config.Path, Config.NetNo, Config.StNo, 0x17, firstAddress, ref len, ref buffers[0]);
            }
            return HandleWriteResult(res, address, bools);
        }

        public async Task<ExecuteResult> WriteBoolsAsync(int address, params bool[] values)
        {
            return await Task.Run(()=>WriteBools(address, values)).ConfigureAwait(false);
        }

        /// <summary>
        /// Goes through WriteBools, so bits outside the range in the touched words keep their
        /// values.
        /// </summary>
        public override ExecuteResult Reset(int address, int count, bool value)
        {
            bool[] array = new bool[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = value;
            }

            return WriteBools(address, array);
        }

        public override async Task<ExecuteResult> ResetAsync(int address, int count, bool value)
        {
            return await Task.Run(()=>Reset(address, count, value)).ConfigureAwait(false);
        }
    }
}
