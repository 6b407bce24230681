/*
 * Runs a console demo against a CCLink accessor built with a default CCLinkConfig, ASCII encoding
 * and a recorder that prints each access record. It subscribes to the Error and Resume events. It
 * then writes and reads back a bit, a single word, a three-word run and a string, and resets the
 * run to zero. It reads the board LED value, then reads a far-off address and reads W10 again,
 * printing each result code. The using block disposes the accessor before the closing message is
 * printed.
 */
using Garretor.Comms.CCLink;
using Garretor.Recorders;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors.Examples
{
    /// <summary>
    /// CCLink访问器示例
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// 将访问记录输出到控制台的记录器
        /// </summary>
        private class ConsoleRecorder : IRecorder
        {
            /// <summary>
            /// Writes the record at once and returns a completed task, so awaiting it never
            /// suspends.
            /// </summary>
            public Task RecordAsync<TAddress, TValue>(AccessorRecord<TAddress, TValue> record)
            {
                Console.WriteLine($"  记录: {record.Address} {record.AccessorType} {record.Value}");
                return Task.CompletedTask;
            }
        }

        private static void Main()
        {
            using (var accessor = new Accessor(new CCLinkConfig(), Encoding.ASCII, new ConsoleRecorder(), NullLogger<Accessor>.Instance))
            {
                Console.WriteLine($"打开通道{accessor.Config.Path}: {accessor.OpendSucceed}");
                // The handlers are attached only after construction, so nothing raised while the
                // accessor is being created reaches them.
                accessor.Error += (sender, e) => Console.WriteLine($"  Error事件: {e.Message}");
                accessor.Resume += (sender, e) => Console.WriteLine("  Resume事件");

                var bit = new CCLinkAddress(AreaType.B, 21);
                Console.WriteLine($"写入B21=true: {accessor.SignalAccessor.WriteBool(bit, true).Code}");
                var readBit = accessor.SignalAccessor.ReadBool(bit);
                Console.WriteLine($"读取B21: {readBit.Code} {readBit.Result}");

                var word = new CCLinkAddress(AreaType.W, 10);
                Console.WriteLine($"写入W10=1234: {accessor.DataAccessor.Write(word, 1234).Code}");
                var readWord = accessor.DataAccessor.Read(word);
                Console.WriteLine($"读取W10: {readWord.Code} {readWord.Result}");

                var words = new CCLinkAddress(AreaType.W, 20);
                // The segment spans the whole three-element array, so W20, W21 and W22 are given
                // 1, 2 and 3 in order, and the read below asks for the same count back.
                Console.WriteLine($"写入W20~W22: {accessor.DataAccessor.WriteArray(words, new ArraySegment<short>(new short[] { 1, 2, 3 })).Code}");
                var readWords = accessor.DataAccessor.ReadArray(words, 3);
                Console.WriteLine($"读取W20~W22: {readWords.Code} {string.Join(",", readWords.Result)}");

                var text = new CCLinkAddress(AreaType.W, 30);
                // Count 3 is a word count, and the default padding character is a space.
                // ReadString's default trimming removes trailing spaces from the text it returns.
                Console.WriteLine($"写入W30字符串\"ABC\": {accessor.DataAccessor.WriteString(text, "ABC", 3).Code}");
                var readText = accessor.DataAccessor.ReadString(text, 3);
                Console.WriteLine($"读取W30字符串: {readText.Code} \"{readText.Result}\"");

                Console.WriteLine($"将W20~W22复位为0: {accessor.DataAccessor.Reset(words, 3, 0).Code}");
                // Passes false for ifWriteAccessRecord, asking that this read not be handed to the
                // recorder.
                Console.WriteLine($"读取W20~W22: {string.Join(",", accessor.DataAccessor.ReadArray(words, 3, false).Result)}");

                var led = accessor.MdBdLedRead();
                // Prints only the first element of the result, as four hexadecimal digits.
                Console.WriteLine($"板卡LED: {led.Code} 0x{led.Result[0]:X4}");

                // Prints OpendSucceed beside the result code of this read. It then reads W10 again
                // without recording, so the two lines show the accessor's state after the far-off
                // read.
                var outside = accessor.DataAccessor.Read(new CCLinkAddress(AreaType.W, 100000));
                Console.WriteLine($"读取超出范围的W100000: {outside.Code}, 打开成功: {accessor.OpendSucceed}");
                Console.WriteLine($"再次读取W10: {accessor.DataAccessor.Read(word, false).Code}, 打开成功: {accessor.OpendSucceed}");
            }
            Console.WriteLine("已关闭");
        }
    }
}
