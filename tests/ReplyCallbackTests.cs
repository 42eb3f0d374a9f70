/*
 * Feeds hand-built reply packets straight into rfid.ReplyCallback, with the packet in unmanaged
 * memory as the driver passes it. The tests check the events and return values it produces for tag
 * reads, unknown commands, inventory end and tag access, plus the hex padding helpers. The
 * assembly attribute turns off parallel test runs, because these and the other test classes
 * subscribe to the same static rfid events. Each test removes its handler in finally.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using rfid_cs;
using unitechRFID.Params;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace rfid_cs.Tests
{
    public class ReplyCallbackTests
    {
        // Sends one packet through rfid.ReplyCallback as the driver does: the packet in unmanaged
        // memory (at least 8 bytes) and the CUSTOM_PARMS block behind a pointer.
        static int Reply(DataReplyCmdID cmd, byte[] packet, ref NativeStructs.CUSTOM_PARMS custom)
        {
            // A packet shorter than 8 bytes, such as the 3-byte one in
            // UnknownCommandStopsTheAction, still gets an 8-byte buffer, while the callback is
            // told the real length.
            IntPtr buffer = Marshal.AllocHGlobal(Math.Max(8, packet.Length));
            IntPtr parms = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeStructs.CUSTOM_PARMS)));
            try
            {
                Marshal.Copy(packet, 0, buffer, packet.Length);
                Marshal.StructureToPtr(custom, parms, false);
                int result = rfid.ReplyCallback((ushort)cmd, buffer, (uint)packet.Length, parms);
                // The block is read back after the call, so the caller sees counters the callback
                // wrote, such as SuccessPacket.
                custom = Marshal.PtrToStructure<NativeStructs.CUSTOM_PARMS>(parms);
                return result;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(parms);
            }
        }

        static int Reply(DataReplyCmdID cmd, params byte[] packet)
        {
            NativeStructs.CUSTOM_PARMS custom = new NativeStructs.CUSTOM_PARMS();
            return Reply(cmd, packet, ref custom);
        }

        /// <summary>
        /// Twelve EPC bytes, reported as the 24-character hex text E200112233445566778899AA.
        /// </summary>
        static readonly byte[] Epc = { 0xE2, 0x00, 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88, 0x99, 0xAA };

        static byte[] InventoryPacket(byte antenna, short rssi, ushort pc, byte[] tail)
        {
            // Byte layout is antenna, RSSI high then low, PC high then low, then the EPC and any
            // trailing TID bytes. For example, rssi -60 is 0xFFC4, so its bytes are FF C4.
            var packet = new List<byte> { antenna, (byte)(rssi >> 8), (byte)rssi, (byte)(pc >> 8), (byte)pc };
            packet.AddRange(Epc);
            packet.AddRange(tail);
            return packet.ToArray();
        }

        [Fact]
        public void InventoryPacketsRaiseTagReadEvents()
        {
            var reads = new List<TagReadEventArgs>();
            EventHandler<TagReadEventArgs> handler = (s, e) => reads.Add(e);
            rfid.TagReadEvent += handler;
            try
            {
                Reply(DataReplyCmdID.InventoryData, InventoryPacket(2, -60, 0x3000, new byte[0]));
                Reply(DataReplyCmdID.InventoryDataWithTID, InventoryPacket(1, -45, 0x3000, new byte[] { 0xE2, 0x80, 0x11, 0x05 }));
                // The third packet has PC 0x4000, and the test expects it to raise no event,
                // leaving two reads.
                Reply(DataReplyCmdID.InventoryData, InventoryPacket(0, -50, 0x4000, new byte[0]));
            }
            finally
            {
                rfid.TagReadEvent -= handler;
            }

            Assert.Equal(2, reads.Count);
            Assert.Equal("E200112233445566778899AA", Encoding.ASCII.GetString(reads[0].EPC));
            // A plain InventoryData packet carries no TID, so TID is an empty array rather than
            // null.
            Assert.Equal("", Encoding.ASCII.GetString(reads[0].TID));
            Assert.Equal(new byte[] { 0x30, 0x00 }, reads[0].PC);
            Assert.Equal(2, reads[0].Antenna);
            Assert.Equal(-60, reads[0].RSSI);
            Assert.Equal("E2801105", Encoding.ASCII.GetString(reads[1].TID));
            Assert.Equal(1, reads[1].Antenna);
            Assert.Equal(-45, reads[1].RSSI);
        }

        [Fact]
        public void UnknownCommandStopsTheAction()
        {
            var states = new List<ActionState>();
            EventHandler<ActionState> handler = (s, e) => states.Add(e);
            rfid.ActionStateEvent += handler;
            try
            {
                // 0x55 names no reply command. The callback returns -1 and raises ActionStateEvent
                // with Stop.
                Assert.Equal(-1, Reply((DataReplyCmdID)0x55, 0, 0, 0));
            }
            finally
            {
                rfid.ActionStateEvent -= handler;
            }
            Assert.Equal(new[] { ActionState.Stop }, states);
        }

        [Fact]
        public async Task InventoryStatusReportsTheErrorsBeforeIt()
        {
            var done = new TaskCompletionSource<InventoryDoneEventArgs>();
            EventHandler<InventoryDoneEventArgs> handler = (s, e) => done.TrySetResult(e);
            rfid.InventoryDoneEvent += handler;
            try
            {
                // OperationError returns its code 3 and SystemError its code 1. The later
                // InventoryStatus raises InventoryDoneEvent carrying both, and that event is
                // awaited with a five-second limit.
                Assert.Equal(3, Reply(DataReplyCmdID.OperationError, 2, 3));
                Assert.Equal(1, Reply(DataReplyCmdID.SystemError, 1));
                Reply(DataReplyCmdID.InventoryStatus, 0);
                InventoryDoneEventArgs args = await done.Task.WaitAsync(TimeSpan.FromSeconds(5));
                Assert.Equal(1, args.SystemErrorCode);
                Assert.Equal(2, args.OperationErrorAntennaID);
                Assert.Equal(3, args.OperationErrorCode);
            }
            finally
            {
                rfid.InventoryDoneEvent -= handler;
            }
        }

        [Fact]
        public void AccessRepliesCountOnlySuccesses()
        {
            // The read buffer is sized by rfid.ReadBufSize and handed over in CUSTOM_PARMS for the
            // callback to copy read data into.
            IntPtr readBuf = Marshal.AllocHGlobal(rfid.ReadBufSize);
            try
            {
                var custom = new NativeStructs.CUSTOM_PARMS { ReadBuf = readBuf };
                // Byte 1 is the operation 0x82 and byte 2 the error 0x00, followed by the data 12
                // 34 AB CD. That data lands in ReadBuf and SuccessPacket becomes 1.
                Assert.Equal(0, Reply(DataReplyCmdID.TagAccessData, new byte[] { 0x00, 0x82, 0x00, 0x12, 0x34, 0xAB, 0xCD }, ref custom));
                Assert.Equal(1u, custom.SuccessPacket);
                byte[] data = new byte[4];
                Marshal.Copy(readBuf, data, 0, 4);
                Assert.Equal(new byte[] { 0x12, 0x34, 0xAB, 0xCD }, data);

                custom = new NativeStructs.CUSTOM_PARMS();
                // Each DataReplyOperationID is sent once with error 0 through one CUSTOM_PARMS, so
                // the count accumulates across calls and is expected to reach 5.
                foreach (DataReplyOperationID id in Enum.GetValues(typeof(DataReplyOperationID)))
                {
                    Reply(DataReplyCmdID.TagAccessData, new byte[] { 0x00, (byte)id, 0x00 }, ref custom);
                }
                Assert.Equal(5u, custom.SuccessPacket);

                custom = new NativeStructs.CUSTOM_PARMS();
                // A nonzero error byte is returned as the callback's result and leaves
                // SuccessPacket at 0.
                Assert.Equal((int)DataReplyTagAccessErrorCode.InvalidPassword,
                    Reply(DataReplyCmdID.TagAccessData, new byte[] { 0x00, 0x83, (byte)DataReplyTagAccessErrorCode.InvalidPassword }, ref custom));
                Assert.Equal(0u, custom.SuccessPacket);
            }
            finally
            {
                Marshal.FreeHGlobal(readBuf);
            }
        }

        [Fact]
        public void ShortStringsArePadded()
        {
            var write = new NativeStructs.WriteParms { wordLength = 2, memoryData = Marshal.AllocHGlobal(4) };
            var select = new NativeStructs.SelectParms { bitLength = 20 };
            try
            {
                // ABC becomes the 16-bit value 0xABC0, and the second word of wordLength 2 is
                // zeroed.
                rfid.StrToWriteData(ref write, "ABC");
                Assert.Equal(unchecked((short)0xABC0), Marshal.ReadInt16(write.memoryData, 0));
                Assert.Equal(0, Marshal.ReadInt16(write.memoryData, 2));

                // For a 20-bit mask the helper returns 3, the bytes needed for 20 bits, and pads
                // ABC to AB C0 00. It fills memoryData itself, which the finally block frees.
                Assert.Equal(3u, rfid.StrToSelectData(ref select, "ABC"));
                byte[] mask = new byte[3];
                Marshal.Copy(select.memoryData, mask, 0, 3);
                Assert.Equal(new byte[] { 0xAB, 0xC0, 0x00 }, mask);
            }
            finally
            {
                Marshal.FreeHGlobal(write.memoryData);
                Marshal.FreeHGlobal(select.memoryData);
            }
        }
    }
}
