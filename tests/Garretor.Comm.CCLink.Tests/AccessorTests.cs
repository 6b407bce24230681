/*
 * Exercises the CCLink Accessor end to end through its SignalAccessor, DataAccessor, events and
 * LED read. Each test opens an accessor with Open and disposes it at the end of a using block. The
 * tests cover the channel's open and close lifetime, bool signals, single words, arrays, strings
 * with padding, range resets, access recording and the Error and Resume events. Recorder captures
 * the AccessorRecord objects the accessor hands it, so a test can check what was logged and in
 * what order.
 */
using Garretor.Comms.CCLink;
using Garretor.Recorders;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Garretor.Comms.Accessors.Tests
{
    /// <summary>
    /// 经由MDFUNC32替身测试CCLink访问器（实例计数为静态，各测试顺序执行）
    /// </summary>
    public class AccessorTests
    {
        /// <summary>
        /// Keeps records as object because their generic arguments differ between data access
        /// (short) and signal access (bool).
        /// </summary>
        private class Recorder : IRecorder
        {
            public List<object> Records { get; } = new List<object>();

            /// <summary>
            /// Adds the record before returning an already completed task, so Records is filled as
            /// soon as the accessor's call returns.
            /// </summary>
            public Task RecordAsync<TAddress, TValue>(AccessorRecord<TAddress, TValue> record)
            {
                Records.Add(record);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Uses path 151 by default and ASCII encoding; passing another path lets a test open a
        /// second accessor next to the first.
        /// </summary>
        private static Accessor Open(IRecorder recorder = null, short path = 151)
        {
            return new Accessor(new CCLinkConfig { Path = path }, Encoding.ASCII, recorder, NullLogger<Accessor>.Instance);
        }

        private static CCLinkAddress B(int address) => new CCLinkAddress(AreaType.B, address);

        private static CCLinkAddress W(int address) => new CCLinkAddress(AreaType.W, address);

        [Fact]
        public void OpensTheBoardChannelAndClosesItAfterTheLastAccessor()
        {
            Accessor accessor;
            // The accessor is declared outside the using block so it can still be read after
            // disposal, where a read is expected to give LowerAccessorException.
            using (accessor = Open())
            {
                Assert.True(accessor.OpendSucceed);
                // While the first accessor is open, a second one on path 152 is expected to report
                // OpendSucceed as false, and the first keeps working after it is disposed.
                using (var other = Open(path: 152))
                {
                    Assert.False(other.OpendSucceed);
                }
                Assert.Equal(ExecuteCode.Success, accessor.DataAccessor.Read(W(0)).Code);
            }
            Assert.Equal(ExecuteCode.LowerAccessorException, accessor.DataAccessor.Read(W(0)).Code);
        }

        [Fact]
        public async Task WritesAndReadsSignalsOnBBitsAndWWords()
        {
            using (var accessor = Open())
            {
                var signals = accessor.SignalAccessor;
                foreach (var address in new[] { 20, 21, 22 })
                {
                    Assert.Equal(ExecuteCode.Success, signals.WriteBool(B(address), true).Code);
                }
                // Clearing only B(21) must leave B(20) and B(22) set, so a single bit write does
                // not touch its neighbours.
                Assert.Equal(ExecuteCode.Success, (await signals.WriteBoolAsync(B(21), false)).Code);
                Assert.True(signals.ReadBool(B(20)).Result);
                Assert.False((await signals.ReadBoolAsync(B(21))).Result);
                Assert.True(signals.ReadBool(B(22)).Result);

                // A bool written to a W address is stored as the word 1 for true and 0 for false,
                // and reads back as the same bool.
                signals.WriteBool(W(5), true);
                Assert.Equal(1, accessor.DataAccessor.Read(W(5)).Result);
                Assert.True(signals.ReadBool(W(5)).Result);
                signals.WriteBool(W(5), false);
                Assert.Equal(0, accessor.DataAccessor.Read(W(5)).Result);
                Assert.False(signals.ReadBool(W(5)).Result);
            }
        }

        [Fact]
        public void ResetsARangeOfSignals()
        {
            using (var accessor = Open())
            {
                var signals = accessor.SignalAccessor;
                // A range of 5 starting at B(40) covers B(40) through B(44); B(45) must stay
                // false.
                Assert.Equal(ExecuteCode.Success, signals.Reset(B(40), 5, true).Code);
                for (var address = 40; address < 45; address++)
                {
                    Assert.True(signals.ReadBool(B(address)).Result);
                }
                Assert.False(signals.ReadBool(B(45)).Result);
                signals.Reset(B(40), 5, false);
                Assert.False(signals.ReadBool(B(42)).Result);
            }
        }

        [Fact]
        public void WritesAndReadsAWord()
        {
            using (var accessor = Open())
            {
                Assert.Equal(ExecuteCode.Success, accessor.DataAccessor.Write(W(10), 1234).Code);
                var result = accessor.DataAccessor.Read(W(10));
                Assert.Equal(ExecuteCode.Success, result.Code);
                Assert.Equal(1234, result.Result);
            }
        }

        [Fact]
        public void WritesAndReadsAnArraySegment()
        {
            using (var accessor = Open())
            {
                var data = new short[] { 9, 1, 2, 3, 9 };
                // The segment has offset 1 and count 3, so only {1, 2, 3} reach W(20) to W(22);
                // the 9s are skipped and W(23) reads 0.
                Assert.Equal(ExecuteCode.Success, accessor.DataAccessor.WriteArray(W(20), new ArraySegment<short>(data, 1, 3)).Code);
                Assert.Equal(new short[] { 1, 2, 3, 0 }, accessor.DataAccessor.ReadArray(W(20), 4).Result);
            }
        }

        [Fact]
        public void WritesAndReadsStringsWithPaddingAndTrimming()
        {
            using (var accessor = Open())
            {
                var data = accessor.DataAccessor;
                Assert.Equal(ExecuteCode.Success, data.WriteString(W(30), "ABC", 3, '*').Code);
                // Two characters are packed per word with the first in the low byte: 'A' (65) +
                // 'B' (66) * 256 = 16961. Three words hold six characters, so "ABC" is padded to
                // "ABC***". Trimming with '*' removes that padding, while reading without trimming
                // returns it.
                Assert.Equal('A' | 'B' << 8, data.Read(W(30)).Result);
                Assert.Equal("ABC", data.ReadString(W(30), 3, true, '*').Result);
                Assert.Equal("ABC***", data.ReadString(W(30), 3, false).Result);

                data.WriteString(W(40), "ABCDE");
                // With the default padding, the odd fifth character 'E' shares W(42) with a space,
                // and the default read of 3 words returns "ABCDE" without it.
                Assert.Equal('E' | ' ' << 8, data.Read(W(42)).Result);
                Assert.Equal("ABCDE", data.ReadString(W(40), 3).Result);

                // Seven characters exceed the 3 * 2 = 6 that fit; Assert.Throws requires the
                // exception type to be exactly Exception.
                Assert.Throws<Exception>(() => data.WriteString(W(30), "ABCDEFG", 3));
            }
        }

        [Fact]
        public void ResetsARangeOfWords()
        {
            using (var accessor = Open())
            {
                // W(54) is zeroed first, so the fifth word reads 0 whatever ran earlier, which
                // shows that Reset(W(50), 4, 7) stops at W(53).
                accessor.DataAccessor.Write(W(54), 0);
                Assert.Equal(ExecuteCode.Success, accessor.DataAccessor.Reset(W(50), 4, 7).Code);
                Assert.Equal(new short[] { 7, 7, 7, 7, 0 }, accessor.DataAccessor.ReadArray(W(50), 5).Result);
            }
        }

        [Fact]
        public void RecordsEachSuccessfulAccessThatAsksForIt()
        {
            var recorder = new Recorder();
            using (var accessor = Open(recorder))
            {
                accessor.DataAccessor.Write(W(60), 5);
                accessor.SignalAccessor.ReadBool(B(60));
                // The false argument turns recording off for this read, and the failing read of
                // W(100000) is not recorded either, which leaves two records: the write, then the
                // bool read.
                accessor.DataAccessor.Read(W(60), false);
                accessor.DataAccessor.Read(W(100000));

                Assert.Equal(2, recorder.Records.Count);
                var write = Assert.IsType<AccessorRecord<CCLinkAddress, short>>(recorder.Records[0]);
                Assert.Equal(W(60), write.Address);
                Assert.Equal(AccessorType.Write, write.AccessorType);
                Assert.Equal(5, write.Value);
                var read = Assert.IsType<AccessorRecord<CCLinkAddress, bool>>(recorder.Records[1]);
                Assert.Equal(B(60), read.Address);
                Assert.Equal(AccessorType.Read, read.AccessorType);
            }
        }

        [Fact]
        public void RaisesErrorOnAFailedAccessAndResumeOnTheNextGoodOne()
        {
            using (var accessor = Open())
            {
                Exception error = null;
                var resumed = false;
                accessor.Error += (sender, e) => error = e;
                accessor.Resume += (sender, e) => resumed = true;

                // Reading W(100000) is expected to fail, raise Error and clear OpendSucceed; the
                // next successful read raises Resume and sets it again.
                Assert.Equal(ExecuteCode.LowerAccessorException, accessor.DataAccessor.Read(W(100000)).Code);
                Assert.NotNull(error);
                Assert.False(accessor.OpendSucceed);
                Assert.False(resumed);

                Assert.Equal(ExecuteCode.Success, accessor.DataAccessor.Read(W(0)).Code);
                Assert.True(resumed);
                Assert.True(accessor.OpendSucceed);
            }
        }

        [Fact]
        public async Task ReadsTheBoardLed()
        {
            using (var accessor = Open())
            {
                var led = await accessor.MdBdLedReadAsync();
                Assert.Equal(ExecuteCode.Success, led.Code);
                // The LED data is an array, and bit 0 of its first element is expected to be set.
                Assert.Equal(1, led.Result[0] & 1);
            }
        }
    }
}
