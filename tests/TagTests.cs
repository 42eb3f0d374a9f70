/*
 * Runs each tag operation against a StandInReader and checks what comes back through the static
 * rfid events. The reader's field text lists three tags, each with its EPC, TID, user data, access
 * password, kill password and RSSI. The Inventory and Access helpers subscribe handlers, run a job
 * and collect its events; Select, Read and Write build parameter structs around them. The tests
 * then cover filtering, read data, writes, lock and kill passwords, event notices and
 * over-temperature.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using rfid_cs;
using unitechRFID.Params;
using unitechRFID.Util.Code;
using Xunit;

namespace rfid_cs.Tests
{
    public class TagTests
    {
        const RESPONSE_ERRCODE Success = RESPONSE_ERRCODE.Success;
        /// <summary>
        /// These are the same EPCs, in the same order, as the three tag lines of
        /// StandInReader.Field.
        /// </summary>
        const string Epc1 = "E20000112233445566778899", Epc2 = "300833B2DDD9014000000001", Epc3 = "300833B2DDD9014000000002";

        /// <summary>
        /// EPC, TID and Data carry ASCII hex text, so they decode directly to strings.
        /// </summary>
        static string Text(byte[] bytes) => Encoding.ASCII.GetString(bytes);

        /// <summary>
        /// Runs an inventory job and returns the tags it reported, after its one InventoryDoneEvent.
        /// </summary>
        static List<TagReadEventArgs> Inventory(Func<RESPONSE_ERRCODE> job, out InventoryDoneEventArgs done)
        {
            var tags = new List<TagReadEventArgs>();
            var doneEvents = new List<InventoryDoneEventArgs>();
            // The done handler releases the semaphore and may run on another thread, which is also
            // why tags and doneEvents are locked.
            var finished = new SemaphoreSlim(0);
            EventHandler<TagReadEventArgs> onTag = (s, e) => { lock (tags) tags.Add(e); };
            EventHandler<InventoryDoneEventArgs> onDone = (s, e) => { lock (doneEvents) doneEvents.Add(e); finished.Release(); };
            rfid.TagReadEvent += onTag;
            rfid.InventoryDoneEvent += onDone;
            try
            {
                Assert.Equal(Success, job());
                Assert.True(finished.Wait(5000));
                // The extra 100 ms lets a second done event arrive, so Assert.Single can catch it.
                Thread.Sleep(100);
                done = Assert.Single(doneEvents);
                return tags;
            }
            finally
            {
                rfid.TagReadEvent -= onTag;
                rfid.InventoryDoneEvent -= onDone;
            }
        }

        static List<TagReadEventArgs> Inventory(StandInReader reader)
        {
            return Inventory(() => new rfid_TagInventory().Execute(reader.Handle), out _);
        }

        static string[] Epcs(StandInReader reader) => Inventory(reader).Select(t => Text(t.EPC)).ToArray();

        /// <summary>Runs an access job and returns its one AccessResultEvent.</summary>
        static AccessResultEventArgs Access(Func<RESPONSE_ERRCODE> job)
        {
            var results = new List<AccessResultEventArgs>();
            EventHandler<AccessResultEventArgs> onResult = (s, e) => results.Add(e);
            rfid.AccessResultEvent += onResult;
            try
            {
                // The access result must be in place by the time Execute returns, since no wait
                // comes before Assert.Single.
                Assert.Equal(Success, job());
                return Assert.Single(results);
            }
            finally
            {
                rfid.AccessResultEvent -= onResult;
            }
        }

        static AccessResultEventArgs Read(StandInReader reader, BankType bank, ushort start, byte words)
        {
            return Access(() => new rfid_TagRead().Execute(reader.Handle, new NativeStructs.ReadParms { memoryBank = bank, startAddress = start, wordLength = words }));
        }

        static AccessResultEventArgs Write(StandInReader reader, BankType bank, ushort start, string data, uint accessPassword = 0)
        {
            // Four hex characters make one 16-bit word, so ABCD gives wordLength 1.
            var parms = new NativeStructs.WriteParms { accessPassword = accessPassword, memoryBank = bank, startAddress = start, wordLength = (byte)(data.Length / 4) };
            return Access(() => new rfid_TagWrite().Execute(reader.Handle, parms, data));
        }

        static void Select(StandInReader reader, TagSelectMode mode, string epcPrefix = "")
        {
            // The mask starts at bit 32 of the EPC bank and takes 4 bits per hex character. E200
            // gives 16 bits, a full EPC 96, and an empty prefix 0.
            var parms = new NativeStructs.SelectParms { mode = mode, memoryBank = BankType.EPC, startAddress = 32, bitLength = (byte)(epcPrefix.Length * 4) };
            Assert.Equal(Success, new rfid_TagSelect().Execute(reader.Handle, parms, epcPrefix));
        }

        [Fact]
        public void InventoryReportsEveryTagOnEachAntennaThatIsOn()
        {
            using var reader = new StandInReader();
            var tags = Inventory(reader);
            // With default settings each tag is reported once, in field order, on antenna 0, with
            // the RSSI from the end of its line.
            Assert.Equal(new[] { Epc1, Epc2, Epc3 }, tags.Select(t => Text(t.EPC)));
            Assert.Equal(new[] { -52, -61, -70 }, tags.Select(t => t.RSSI));
            Assert.All(tags, t => Assert.Equal(new byte[] { 0x30, 0x00 }, t.PC));
            Assert.All(tags, t => Assert.Equal(0, t.Antenna));

            // With antenna 1 on as well, each tag is reported on antenna 0 and then on antenna 1.
            reader.Commit(new rfid_AntennaState(new NativeStructs.AntennaStateParms { antennaId = 1, state = AntennaState.On }));
            Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, Inventory(reader).Select(t => (int)t.Antenna));

            reader.Commit(new rfid_FastId(FastIdSetting.On));
            // With FastId on, each report carries the tag's TID, and Distinct folds the two
            // antenna passes into three values.
            Assert.Equal(new[] { "E2801105200074D1", "E2801105200074D2", "E2801105200074D3" }, Inventory(reader).Select(t => Text(t.TID)).Distinct());
        }

        [Fact]
        public void UserSpecifiedInventoryReportsTheRequestedWords()
        {
            using var reader = new StandInReader();
            // User words 1 and 2 exist only in Epc3's user data AAAABBBBCCCC. Epc1 has just
            // 11112222 and Epc2 has none, so only Epc3 answers, with BBBBCCCC.
            var parms = new NativeStructs.UserInventoryParms { memoryBank = BankType.User, startAddress = 1, wordLength = 2 };
            var tags = Inventory(() => new rfid_TagInventoryUserSpecify().Execute(reader.Handle, parms), out _);
            Assert.Equal(new[] { Epc3 }, tags.Select(t => Text(t.EPC)));
            Assert.Equal("BBBBCCCC", Text(tags[0].TID));
        }

        [Fact]
        public void SelectFiltersTheTagsThatAnswer()
        {
            using var reader = new StandInReader();
            // The prefix E200 matches only Epc1. The later Clear removes the filter, so all three
            // tags answer again.
            Select(reader, TagSelectMode.ClearAdd, "E200");
            Assert.Equal(new[] { Epc1 }, Epcs(reader));
            Select(reader, TagSelectMode.Clear);
            Assert.Equal(new[] { Epc1, Epc2, Epc3 }, Epcs(reader));
        }

        [Fact]
        public void CancelEndsAContinuousInventory()
        {
            using var reader = new StandInReader();
            reader.Commit(new rfid_OperationMode(OperationMode.Continuous));
            var firstTag = new SemaphoreSlim(0);
            EventHandler<TagReadEventArgs> onTag = (s, e) => firstTag.Release();
            rfid.TagReadEvent += onTag;
            try
            {
                var tags = Inventory(() =>
                {
                    // Execute runs on a task so the cancel can be sent while it is still running.
                    // The cancel goes out after the first tag is seen, and Execute must return
                    // within five seconds.
                    Task<RESPONSE_ERRCODE> running = Task.Run(() => new rfid_TagInventory().Execute(reader.Handle));
                    Assert.True(firstTag.Wait(5000));
                    Assert.Equal(Success, new rfid_CancelTagOperation().Execute(reader.Handle));
                    Assert.True(running.Wait(5000));
                    return running.Result;
                }, out InventoryDoneEventArgs done);
                Assert.NotEmpty(tags);
                Assert.Equal(0, done.SystemErrorCode);
            }
            finally
            {
                rfid.TagReadEvent -= onTag;
            }
        }

        [Fact]
        public void ReadReportsTheDataOfTheFirstTag()
        {
            using (var reader = new StandInReader())
            {
                // With no select, reads go to the first tag, Epc1. Its TID bank words 0 to 3 give
                // its TID, and user word 1 gives 2222.
                var tid = Read(reader, BankType.TID, 0, 4);
                Assert.True(tid.Success);
                Assert.Equal((ResultCode.Success, "E2801105200074D1"), (tid.Result, Text(tid.Data)));
                Assert.Equal("2222", Text(Read(reader, BankType.User, 1, 1).Data));
                // Epc1's user data holds only two words, so reading words 1 and 2 runs past it and
                // returns TagActionNotReply.
                Assert.Equal(ResultCode.TagActionNotReply, Read(reader, BankType.User, 1, 2).Result);
            }
            // A field with no tag lines gives NoTagFound and Success false.
            using (var empty = new StandInReader("reader UHF-R1 SN0042 2.1.7.3 3\n"))
            {
                var result = Read(empty, BankType.TID, 0, 4);
                Assert.False(result.Success);
                Assert.Equal(ResultCode.NoTagFound, result.Result);
            }
        }

        [Fact]
        public void WritesAreReadBack()
        {
            using var reader = new StandInReader();
            Assert.True(Write(reader, BankType.User, 0, "ABCD").Success);
            Assert.Equal("ABCD2222", Text(Read(reader, BankType.User, 0, 2).Data));

            var parms = new NativeStructs.WriteParms { memoryBank = BankType.User, startAddress = 0, wordLength = 2 };
            // A block write reports ActionState.Write, the same action as a plain write.
            var blockWrite = Access(() => new rfid_TagBlockWrite().Execute(reader.Handle, parms, "0123FFFF"));
            Assert.Equal((ActionState.Write, true), (blockWrite.Action, blockWrite.Success));
            Assert.Equal("0123FFFF", Text(Read(reader, BankType.User, 0, 2).Data));

            Assert.True(Write(reader, BankType.EPC, 2, "BEEF").Success);
            // The EPC text starts at word 2 of the EPC bank, the same bit 32 the select uses, so
            // writing word 2 replaces the EPC's first four hex characters.
            Assert.Equal("BEEF" + Epc1.Substring(4), Epcs(reader)[0]);

            // Data that is not hex fails before the native call; the same objects still work after it.
            var write = new rfid_TagWrite();
            var blockWriter = new rfid_TagBlockWrite();
            // XYZ is not hex, so Assert.Throws calls the job outside Access, because no access
            // result is raised.
            foreach (var job in new Func<string, RESPONSE_ERRCODE>[] { d => write.Execute(reader.Handle, parms, d), d => blockWriter.Execute(reader.Handle, parms, d) })
            {
                Assert.True(Access(() => job("11112222")).Success);
                Assert.Throws<FormatException>(() => job("XYZ"));
                Assert.True(Access(() => job("33334444")).Success);
            }
        }

        [Fact]
        public void ALockedBankNeedsTheAccessPassword()
        {
            using var reader = new StandInReader();
            // Only Epc2, whose access password is 1234ABCD, is selected before its EPC bank is
            // locked.
            Select(reader, TagSelectMode.ClearAdd, Epc2);
            var parms = new NativeStructs.LockParms
            {
                accessPassword = 0x1234ABCD,
                killPasswordAction = LockState.NoChanged, accessPasswordAction = LockState.NoChanged,
                epcMemoryAction = LockState.Lock, tidMemoryAction = LockState.NoChanged, userMemoryAction = LockState.NoChanged,
            };
            var locked = Access(() => new rfid_TagLock().Execute(reader.Handle, parms));
            // A lock reports bank File_Sys_Memory rather than the bank it locked.
            Assert.Equal((ActionState.Lock, BankType.File_Sys_Memory, true), (locked.Action, locked.Bank, locked.Success));

            // Once the bank is locked, EPC writes with password 0 or a wrong one fail with
            // InvalidPassword, and only the matching access password succeeds.
            Assert.Equal(ResultCode.InvalidPassword, Write(reader, BankType.EPC, 7, "0009").Result);
            Assert.Equal(ResultCode.InvalidPassword, Write(reader, BankType.EPC, 7, "0009", 0x11111111).Result);
            Assert.True(Write(reader, BankType.EPC, 7, "0009", 0x1234ABCD).Success);
        }

        [Fact]
        public void KillNeedsTheKillPassword()
        {
            using var reader = new StandInReader();
            Select(reader, TagSelectMode.ClearAdd, Epc3);
            AccessResultEventArgs Kill(uint password) =>
                Access(() => new rfid_TagKill().Execute(reader.Handle, new NativeStructs.KillParms { killPassword = password }));

            // Epc3's kill password is 87654321 from its tag line, so a wrong one fails and the tag
            // still answers.
            Assert.Equal(ResultCode.InvalidPassword, Kill(0x12345678).Result);
            var killed = Kill(0x87654321);
            Assert.Equal((ActionState.Kill, true), (killed.Action, killed.Success));
            Select(reader, TagSelectMode.Clear);
            // After the kill and a cleared select, only Epc1 and Epc2 answer.
            Assert.Equal(new[] { Epc1, Epc2 }, Epcs(reader));
            // With the select cleared, Epc1 is addressed, and its kill password is 00000000.
            // Password 0 yields ZeroKillPassword instead of a kill.
            Assert.Equal(ResultCode.ZeroKillPassword, Kill(0).Result);
        }

        [Fact]
        public void EventNotificationsReachTheLog()
        {
            using var reader = new StandInReader();
            reader.Commit(new rfid_EventNotify(EventNotifyID.AntennaBeginEnd, EventNotifySetting.On));
            reader.Commit(new rfid_EventNotify(EventNotifyID.LbtStatus, EventNotifySetting.On));
            reader.Commit(new rfid_LbtSetting(LbtSetting.On));
            // The notices are expected on Console.Error, so it is swapped for a StringWriter
            // during the inventory and restored in finally.
            TextWriter stderr = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);
            try
            {
                Inventory(reader);
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Contains("Tag-Reply Antenna State : Begin, Antenna ID : 0", log.ToString());
            Assert.Contains("Tag-Reply Antenna State : End, Antenna ID : 0", log.ToString());
            Assert.Contains("Tag-Reply Lbt State : NoInterferer, RSSI : 0x0000, Freq : 915250", log.ToString());
        }

        [Fact]
        public void OverTemperatureStopsTheInventory()
        {
            using var reader = new StandInReader();
            // The threshold 31 equals the ambient temperature 31 on the field's temp line. The
            // inventory is expected to end with OverTemperatureError and no tags.
            reader.Commit(new rfid_AmbientTempProtection(31));
            var tags = Inventory(() => new rfid_TagInventory().Execute(reader.Handle), out InventoryDoneEventArgs done);
            Assert.Empty(tags);
            Assert.Equal((int)DataReplySystemErrorCode.OverTemperatureError, done.SystemErrorCode);
        }
    }
}
