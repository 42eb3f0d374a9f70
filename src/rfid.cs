/*
 * Wraps a native RFID reader library: it opens and closes the serial connection, reads device
 * information, and runs inventory, read, write and kill operations. Each operation class copies
 * the caller's parameters into a native struct and attaches rfid.ReplyCallback. It also copies a
 * CUSTOM_PARMS block into unmanaged memory and calls the native function. During that call the
 * native side sends reply packets to the callback. The callback decodes them into static events
 * and records results in the unmanaged block and in static fields. After the call returns, the
 * read, write and kill classes read the block back to decide which result event to raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

using unitechRFID;
using unitechRFID.Util.Diagnotics;
using unitechRFID.Params;

namespace rfid_cs
{
    /// <summary>
    /// Static hub shared by every operation class. It decodes reply packets, keeps the last reply
    /// code and the pending error state, and raises the public events. Because all of this state is
    /// static, only one operation at a time can be tracked correctly.
    /// </summary>
    public class rfid
    {
        /// <summary>
        /// Holds the code returned by the most recent ReplyCallback. The read, write and kill
        /// operations reset it to 0 before their native call. If no packet succeeded, they read it
        /// afterwards to pick the error they report.
        /// </summary>
        internal static int ReplyCallbackReturnCode { get; set; }

        #region Event
        /// <summary>
        /// All events are static and raised with a null sender. Every event except
        /// InventoryDoneEvent is raised synchronously on the thread that runs ReplyCallback or
        /// Execute.
        /// </summary>
        public static event EventHandler<TagReadEventArgs> TagReadEvent;
        public static event EventHandler<AccessResultEventArgs> AccessResultEvent;
        public static event EventHandler<InventoryDoneEventArgs> InventoryDoneEvent;
        public static event EventHandler<double> ProgressRateEvent;
        public static event EventHandler<ActionState> ActionStateEvent;
        #endregion

        #region Trigger Event
        internal static void TriggerTagReadEvent(TagReadEventArgs args)
        {
            TagReadEvent?.Invoke(null, args);
        }

        internal static void TriggerAccessResultEvent(AccessResultEventArgs args)
        {
            AccessResultEvent?.Invoke(null, args);
        }

        internal static void TriggerInventoryDoneEvent(InventoryDoneEventArgs args)
        {
            InventoryDoneEvent?.Invoke(null, args);
        }

        internal static void TriggerProgressRateEvent(double args)
        {
            ProgressRateEvent?.Invoke(null, args);
        }

        internal static void TriggerActionStateEvent(ActionState args)
        {
            ActionStateEvent?.Invoke(null, args);
        }
        #endregion

        /// <summary>
        /// Log tag that every class in this namespace passes to uniLogger.
        /// </summary>
        internal static string TAG = "rfid_cs";

        /// <summary>
        /// Size in bytes of the buffer that rfid_TagRead allocates for read data. ParseAccessData
        /// never copies more than this into it.
        /// </summary>
        internal const int ReadBufSize = 512;

        #region ReplyCallback
        /// <summary>
        /// Entry point the native library calls for each reply packet during an operation. buffer
        /// holds length bytes of one packet, and parms points at the unmanaged CUSTOM_PARMS block
        /// of the running operation. The return value is the packet's status or error byte: 0 for
        /// data packets, and -1 for an unknown command ID.
        /// </summary>
        internal static int ReplyCallback(ushort cmdId, IntPtr buffer, uint length, IntPtr parms)
        {
            // Reads a managed copy of the operation's block. Changes to this copy reach the caller
            // only after they are written back, as the TagAccessData case does.
            NativeStructs.CUSTOM_PARMS custom = (NativeStructs.CUSTOM_PARMS)Marshal.PtrToStructure(parms, typeof(NativeStructs.CUSTOM_PARMS));

            // Views the packet through the REPLY_DATA layout so that each case can read its own
            // field set.
            NativeStructs.REPLY_DATA replyData = (NativeStructs.REPLY_DATA)Marshal.PtrToStructure(buffer, typeof(NativeStructs.REPLY_DATA));

            // Copies the packet into a managed array for the parsers, which index it by byte
            // offset.
            byte[] btReceivedData = new byte[(int)length];
            Marshal.Copy(buffer, btReceivedData, 0, (int)length);

            int result = 0;
            // Cleared before validation so that an unknown command ID leaves the code at 0 rather
            // than at a stale value.
            ReplyCallbackReturnCode = 0;
            // Unknown command IDs raise ActionState.Stop and return without touching the pending
            // error fields.
            if (!Enum.IsDefined(typeof(DataReplyCmdID), cmdId))
            {
                uniLogger.E(TAG, $"Invalid Command ID : 0x{cmdId:X2}");
                TriggerActionStateEvent(ActionState.Stop);
                return -1;
            }

            switch ((DataReplyCmdID)cmdId)
            {
                case DataReplyCmdID.InventoryData:
                case DataReplyCmdID.InventoryDataWithTID:
                case DataReplyCmdID.InventoryDataWithUserSpecifiedData:
                    // While skipInventoryData is true, tag packets are dropped. Status and error
                    // packets are still handled.
                    if (!skipInventoryData)
                    {
                        ParseInventory(btReceivedData, length);
                    }
                    break;
                case DataReplyCmdID.TagAccessData:
                    // The access error code is narrowed to a byte, so result falls in 0 to 255.
                    result = (byte)ParseAccessData(ref custom, btReceivedData, length);
                    // Writes the updated block, including SuccessPacket, back to the unmanaged
                    // memory. The Execute methods read that memory after the native call returns.
                    Marshal.StructureToPtr(custom, parms, false);
                    break;
                case DataReplyCmdID.OperationError:
                    uniLogger.E(TAG, $"Tag-Reply Operation Error : {replyData.operationError.errorCode}, Antenna ID : {replyData.operationError.antId}");
                    result = (Byte)replyData.operationError.errorCode;
                    // Operation and system errors are not reported on their own. They are stored
                    // until the next InventoryStatus packet bundles them into
                    // InventoryDoneEventArgs.
                    OperationErrorAntennaID = replyData.operationError.antId;
                    OperationErrorCode = result;
                    break;
                case DataReplyCmdID.SystemError:
                    uniLogger.E(TAG, $"Tag-Reply System Error : {replyData.systemError.errorCode}");
                    result = (Byte)replyData.systemError.errorCode;
                    SystemErrorCode = result;
                    break;
                case DataReplyCmdID.InventoryStatus:
                    uniLogger.I(TAG, $"Tag-Reply Inventory Status : {replyData.inventoryStatus.invState}");
                    result = (Byte)replyData.inventoryStatus.invState;
                    // The done event runs on a worker task so subscribers never block the native
                    // callback. The event is built and the error fields are cleared here, on the
                    // callback thread, so errors that arrive before this status packet are included
                    // in it and errors that arrive after it are kept for the next one.
                    InventoryDoneEventArgs doneArgs = new InventoryDoneEventArgs(SystemErrorCode, OperationErrorAntennaID, OperationErrorCode);
                    SystemErrorCode = 0;
                    OperationErrorAntennaID = 0;
                    OperationErrorCode = 0;
                    Task.Run(() =>
                    {
                        TriggerInventoryDoneEvent(doneArgs);
                    });
                    // Clears skip mode at the end of each inventory round, so the next round's tag
                    // data is parsed again.
                    skipInventoryData = false;
                    break;
                case DataReplyCmdID.AntennaStatus:
                    uniLogger.I(TAG, $"Tag-Reply Antenna State : {replyData.antennaStatus.antState}, Antenna ID : {replyData.antennaStatus.antId}");
                    break;
                case DataReplyCmdID.LbtStatus:
                    uniLogger.I(TAG, $"Tag-Reply Lbt State : {replyData.lbtStatus.interf}, RSSI : 0x{replyData.lbtStatus.rssi:X4}, Freq : {replyData.lbtStatus.freq}");
                    break;
            }

            // Published only on the paths that reach the end of the switch. The unknown-ID path
            // leaves the code at 0.
            ReplyCallbackReturnCode = result;
            return result;
        }

        /// <summary>
        /// When set to true, ReplyCallback ignores inventory tag packets. It is cleared by each
        /// InventoryStatus packet and by the start of either inventory Execute.
        /// </summary>
        public static bool skipInventoryData { get; set; } = false;
        /// <summary>
        /// These three fields collect errors reported during an inventory round. ReplyCallback
        /// passes them on, and resets them, when an InventoryStatus packet arrives. Only the latest
        /// value of each is kept.
        /// </summary>
        private static int SystemErrorCode { get; set; } = 0;
        private static byte OperationErrorAntennaID { get; set; } = 0;
        private static int OperationErrorCode { get; set; } = 0;

        /// <summary>
        /// Decodes one inventory packet. The packet is laid out as an InventoryData header, then
        /// the EPC, then any TID or user data. The EPC and TID are turned into upper-case hex text,
        /// and a TagReadEvent is raised synchronously on the callback thread.
        /// </summary>
        internal static void ParseInventory(byte[] buffer, uint length)
        {
            uint i;
            NativeStructs.REPLY_DATA onePacketData = new NativeStructs.REPLY_DATA();

            // Maps the header onto the start of the buffer. ByteArrayToStructure throws if the
            // buffer is shorter than the header.
            onePacketData.inventoryData = ByteArrayToStructure<NativeStructs.InventoryData>(buffer);
            // The header size is the offset where the EPC starts. It is cast to a byte, so it must
            // stay below 256.
            byte inventoryLen = (byte)Marshal.SizeOf(typeof(NativeStructs.InventoryData));
            byte epcLen, tidLen;
            StringBuilder epcString = new StringBuilder();
            StringBuilder tidString = new StringBuilder();

            // Swaps the two bytes of rssi and pc, because the header fields arrive in the opposite
            // byte order to the one the struct read assumes.
            onePacketData.inventoryData.rssi = SWAPENDIAN(onePacketData.inventoryData.rssi);
            onePacketData.inventoryData.pc = SWAPENDIAN(onePacketData.inventoryData.pc);
            // The top five bits of PC give the EPC length in words. For example, pc 0x3000 shifted
            // right by 11 gives 6 words, which is 12 bytes if BYTES_PER_WORD is 2.
            epcLen = (byte)((onePacketData.inventoryData.pc >> 11) * NativeDefines.BYTES_PER_WORD);
            // Every byte after the header and the EPC is treated as TID or user data. With a
            // header of H bytes, a 12-byte EPC and length H+24, tidLen is 12.
            tidLen = (byte)(length - inventoryLen - epcLen);
            // Rejects packets whose computed parts do not fit the reported length, or whose
            // reported length exceeds the copied array. Nothing is raised for them.
            if ((inventoryLen + epcLen + tidLen) > length || buffer.Length < length)
            {
                uniLogger.E(TAG, $"Parse Inventory buffer overrun : epcByte={inventoryLen}, epcLen={epcLen}, pcLen={tidLen}, length={length}, buffer.Length={buffer.Length}");
                return;
            }
            for (i = 0; i < epcLen; i++)
            {
                epcString.AppendFormat("{0:X2}", buffer[inventoryLen + i]);
            }
            for (i = 0; i < tidLen; i++)
            {
                tidString.AppendFormat("{0:X2}", buffer[inventoryLen + epcLen + i]);
            }

            // The event receives PC as two bytes. On a little-endian host they are reversed so
            // that the high byte comes first, which gives 0x30, 0x00 for pc 0x3000.
            var pc = BitConverter.GetBytes(onePacketData.inventoryData.pc);

            if (BitConverter.IsLittleEndian) Array.Reverse(pc);

            // A packet whose PC gives an EPC length of zero produces no event.
            if (!String.IsNullOrEmpty(epcString.ToString()))
            {
                uniLogger.I(TAG, $"<ANTID><RSSI><PC><EPC><TID> : <0x{onePacketData.inventoryData.antId:X2}><0x{onePacketData.inventoryData.rssi:X4}><{onePacketData.inventoryData.pc:X4}><{epcString}><{tidString}>");
                // EPC and TID are passed as the ASCII bytes of their hex text, not as raw tag
                // bytes. EPC bytes E2 00 become the four characters E200.
                TriggerTagReadEvent(new TagReadEventArgs(Encoding.ASCII.GetBytes(epcString.ToString()), Encoding.ASCII.GetBytes(tidString.ToString()), pc, onePacketData.inventoryData.antId, 0, (Int16)onePacketData.inventoryData.rssi, 0, true, 100));
            }
        }

        /// <summary>
        /// Handles one tag-access reply. On success it copies any read payload into custom.ReadBuf
        /// and increments custom.SuccessPacket. It returns the packet's error code for any
        /// operation ID, including ones it rejects.
        /// </summary>
        internal static DataReplyTagAccessErrorCode ParseAccessData(ref NativeStructs.CUSTOM_PARMS custom, byte[] buffer, uint length)
        {
            // Pins the array so that its address stays fixed while REPLY_DATA is read from it. The
            // finally block releases the pin.
            GCHandle accessData = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            NativeStructs.REPLY_DATA onePacketData = (NativeStructs.REPLY_DATA)Marshal.PtrToStructure(accessData.AddrOfPinnedObject(), typeof(NativeStructs.REPLY_DATA));

            try
            {
                // The operation ID arrives with its two bytes in the opposite order, so it is
                // swapped before the switch.
                onePacketData.tagAccessData.operationID = (DataReplyOperationID)SWAPENDIAN((ushort)onePacketData.tagAccessData.operationID);
                switch (onePacketData.tagAccessData.operationID)
                {
                    case DataReplyOperationID.TagReadData:
                    case DataReplyOperationID.TagWriteData:
                    case DataReplyOperationID.TagLock:
                    case DataReplyOperationID.TagKill:
                    case DataReplyOperationID.TagBlockWrite:
                        switch (onePacketData.tagAccessData.errorCode)
                        {
                            case 0:
                                // Only rfid_TagRead supplies a ReadBuf. For write, lock, kill and
                                // block-write replies it is zero, and only the success count
                                // changes.
                                if (custom.ReadBuf != System.IntPtr.Zero)
                                {
                                    int nTagAccessSize = Marshal.SizeOf(typeof(NativeStructs.TagAccessData));
                                    // The payload is everything after the TagAccessData header. A
                                    // packet shorter than the header gives a negative size, which
                                    // the next check rejects.
                                    long nReadSize = length - nTagAccessSize;
                                    // An oversize or truncated payload is logged, and the inner
                                    // break skips the SuccessPacket increment, so the operation
                                    // reports failure.
                                    if (nReadSize < 0 || nReadSize > ReadBufSize || nTagAccessSize + nReadSize > buffer.Length)
                                    {
                                        uniLogger.E(TAG, $"Parse Access Data buffer overrun : tagAccessSize={nTagAccessSize}, length={length}, buffer.Length={buffer.Length}");
                                        break;
                                    }
                                    Marshal.Copy(buffer, nTagAccessSize, custom.ReadBuf, (int)nReadSize);
                                }
                                // SuccessPacket is what the Execute methods test after the native
                                // call to decide between the success and error events.
                                custom.SuccessPacket++;
                                break;
                            default:
                                uniLogger.E(TAG, $"Tag-Reply Access Error : {onePacketData.tagAccessData.errorCode}");
                                break;
                        }
                        break;
                    default:
                        uniLogger.E(TAG, $"Invalid Operation ID : {onePacketData.tagAccessData.operationID}");
                        break;
                }
            }
            finally
            {
                accessData.Free();
            }

            // Read after the switch, so the error code is returned unchanged even for an invalid
            // operation ID or a rejected payload.
            return onePacketData.tagAccessData.errorCode;
        }

        /// <summary>
        /// Converts a hex string into wordLength 16-bit words in writeParms.memoryData, taking four
        /// characters per word. writeParms.memoryData must already hold wordLength times
        /// BYTES_PER_WORD bytes. A non-hex character throws FormatException. Example: "12345" with
        /// wordLength 2 gives 0x1234, then "5000", which is 0x5000.
        /// </summary>
        internal static void StrToWriteData(ref NativeStructs.WriteParms writeParms, string str)
        {
            uint i, copyLen, j;
            char[] strbyte = new char[4];
            int remainLen;

            i = j = 0;
            while (i < writeParms.wordLength)
            {
                // j indexes the string and advances by 4 for each word. Words beyond the end of
                // the string are still written, as zeros.
                remainLen = str.Length - (int)j;
                if (remainLen < 4)
                {
                    // j is always a multiple of 4, so str.Length % 4 equals the number of
                    // characters left in a partial group. When no characters remain, copyLen is 4
                    // and the group is all '0'.
                    copyLen = (uint)(remainLen > 0 ? (str.Length % 4) : 4);
                    for (uint k = 0; k < 4; k++)
                    {
                        // Pads a short final group on the right. The remaining "5" becomes "5000",
                        // not "0005".
                        strbyte[k] = (copyLen != 4 ? (k < copyLen ? str[(int)(j + k)] : '0') : '0');
                    }
                }
                else
                {
                    str.CopyTo((int)j, strbyte, 0, 4);
                }
                // Int16.Parse with HexNumber accepts values up to FFFF, keeping the bit pattern,
                // so "FFFF" parses to -1 and writes bytes FF FF.
                Marshal.WriteInt16(writeParms.memoryData, (int)i * NativeDefines.BYTES_PER_WORD, Int16.Parse(new string(strbyte), System.Globalization.NumberStyles.HexNumber));
                i++;
                j += 4;
            }
        }

        /// <summary>
        /// Converts a hex string into the byte mask for a select. It takes two characters per byte
        /// and allocates selectParms.memoryData itself. The caller owns that allocation and must
        /// free it with FreeHGlobal. The method returns the byte count.
        /// </summary>
        internal static uint StrToSelectData(ref NativeStructs.SelectParms selectParms, string str)
        {
            uint i, copyLen, j;
            char[] strbyte = new char[2];
            int remainLen;

            // Rounds the bit length up to whole bytes. With BITS_PER_BYTE of 8, a bitLength of 12
            // gives (12 + 7) / 8, which is 2 bytes.
            uint bitCountToByteCount = (uint)(((selectParms.bitLength + NativeDefines.BITS_PER_BYTE - 1) / NativeDefines.BITS_PER_BYTE));    //16 bit : 2 byte (safe operation)
            // The allocation is not freed on this path. If a parse below throws, the memory stays
            // assigned to memoryData.
            selectParms.memoryData = Marshal.AllocHGlobal((int)bitCountToByteCount);

            i = j = 0;
            while (i < bitCountToByteCount)
            {
                remainLen = str.Length - (int)j;
                if (remainLen < 2)
                {
                    copyLen = (uint)(remainLen > 0 ? (str.Length % 2) : 2);
                    for (uint k = 0; k < 2; k++)
                    {
                        strbyte[k] = (copyLen != 2 ? (k < copyLen ? str[(int)(j + k)] : '0') : '0');
                    }
                }
                else
                {
                    str.CopyTo((int)j, strbyte, 0, 2);
                }
                // Short input is padded on the right as in StrToWriteData. "ABC" with 12 bits
                // gives 0xAB, then "C0", which is 0xC0.
                Marshal.WriteByte(selectParms.memoryData, (int)i, byte.Parse(new string(strbyte), System.Globalization.NumberStyles.HexNumber));
                i++;
                j += 2;
            }

            return bitCountToByteCount;
        }
        #endregion

        #region Function
        /// <summary>
        /// Swaps the two bytes of a 16-bit value whatever the host's byte order, so 0x1234 becomes
        /// 0x3412.
        /// </summary>
        internal static UInt16 SWAPENDIAN(UInt16 value)
        {
            return (UInt16)(((value & 0x00FF) << 8) | ((value & 0xFF00) >> 8));
        }

        /// <summary>
        /// Reinterprets the first Marshal.SizeOf(T) bytes of the array as T by copying them through
        /// a temporary unmanaged block.
        /// </summary>
        internal static T ByteArrayToStructure<T>(byte[] bytes) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr pStr = Marshal.AllocHGlobal(size);

            try
            {
                // Throws if the array is shorter than T. The finally block still frees the
                // temporary block.
                Marshal.Copy(bytes, 0, pStr, size);

                return (T)Marshal.PtrToStructure(pStr, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(pStr);
            }
        }
        #endregion
    }

    /// <summary>
    /// Opens and closes the native serial connection. DllNotFoundException becomes the Dll status,
    /// and every other exception propagates.
    /// </summary>
    public class rfid_Connection
    {
        /// <summary>
        /// The open counts as successful only if a serial number can then be read from the device.
        /// A failed read turns a successful open into Failed. The handle out-parameter is zero only
        /// when the native library is missing.
        /// </summary>
        public SERIAL_IO_STATUS Connect(out IntPtr handle, string port, uint baudRate)
        {
            try
            {
                SERIAL_IO_STATUS status = NativeMethods.rfidOpen(out handle, port, baudRate);
                rfid_SerialNumber serialNumber = new rfid_SerialNumber();
                if (status == SERIAL_IO_STATUS.Success)
                {
                    if (serialNumber.Fetch(handle) != RESPONSE_ERRCODE.Success)
                    {
                        status = SERIAL_IO_STATUS.Failed;
                    }
                }
                else
                {
                    // Any status other than Success is logged here and returned unchanged.
                    uniLogger.D(rfid.TAG, "Port (" + port + ") already opened");
                }

                return status;
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Connect() exception - {e}");
                handle = IntPtr.Zero;
                return SERIAL_IO_STATUS.Dll;
            }
        }
        /// <summary>
        /// Passes the handle straight to the native close and returns its status. The only
        /// exception translated is a missing library.
        /// </summary>
        public SERIAL_IO_STATUS Disconnect(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidClose(handle);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Disconnect() exception - {e}");
                return SERIAL_IO_STATUS.Dll;
            }
        }
    }

    /// <summary>
    /// Sends a reset of the given type, passed to the native side as its byte value.
    /// </summary>
    public class rfid_ResetDevice
    {
        public RESPONSE_ERRCODE Execute(IntPtr handle, ResetType resetType)
        {
            try
            {
                return NativeMethods.rfidResetDevice(handle, (byte)resetType);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"ResetDevice() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Reads the firmware version into a native struct and formats it as
    /// major.minor.build.revision.
    /// </summary>
    public class rfid_FirmwareVersion
    {
        private NativeStructs.VersionInfoParms _fwVersion;
        private String _version = String.Empty;

        public String Version
        {
            get
            {
                return _version;
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                RESPONSE_ERRCODE status = NativeMethods.rfidReadFirmwareVersion(handle, ref _fwVersion);
                // Formatted whatever the status is, so after a failed read Version shows whatever
                // _fwVersion holds after the call.
                _version = string.Format("{0}.{1}.{2}.{3}", _fwVersion.info.major, _fwVersion.info.minor, _fwVersion.info.build, _fwVersion.info.revision);
                return status;
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get FirmwareVersion() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Fetch fills a fixed-size byte buffer. ModelName decodes it as ASCII and removes trailing NUL
    /// padding.
    /// </summary>
    public class rfid_ModelName
    {
        private byte[] _modelName = new byte[NativeDefines.MAX_MODEL_NAME_LENGTH];

        /// <summary>
        /// Model Name
        /// </summary>
        public string ModelName
        {
            get
            {
                // Decodes the buffer on every get, so it reflects the latest Fetch. Characters
                // outside ASCII decode as '?'.
                return ASCIIEncoding.ASCII.GetString(_modelName).TrimEnd('\0');
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidReadModelName(handle, _modelName);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get ModelName() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Works the same way as rfid_ModelName, using the serial-number buffer.
    /// rfid_Connection.Connect also uses this class to check that the device responds.
    /// </summary>
    public class rfid_SerialNumber
    {
        private byte[] _serialNumber = new byte[NativeDefines.MAX_SERIAL_NUMBER_LENGTH];

        public string SerialNumber
        {
            get
            {
                return ASCIIEncoding.ASCII.GetString(_serialNumber).TrimEnd('\0');
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidReadSerialNumber(handle, _serialNumber);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get SerialNumber() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Holds the raw SKU byte from the device. It is 0 until a Fetch succeeds.
    /// </summary>
    public class rfid_SkuId
    {
        byte _skuId = 0;

        public SKUId SkuId
        {
            get
            {
                // The cast does not validate the byte, so a byte with no matching SKUId member
                // comes through as a bare numeric value.
                return (SKUId)_skuId;
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidReadSkuId(handle, ref _skuId);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get SkuId() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// RFID SDK Version
    /// </summary>
    public class rfid_SdkVersion
    {
        /// <summary>
        /// Filled by the native library alone. Unlike the other device reads, no handle is needed.
        /// </summary>
        byte[] _version = new byte[NativeDefines.MAX_SDK_VERSION_LENGTH];

        public string Version
        {
            get
            {
                return ASCIIEncoding.ASCII.GetString(_version).TrimEnd('\0');
            }
        }

        public RESPONSE_ERRCODE Fetch()
        {
            try
            {
                return NativeMethods.rfidReadSdkVersion(_version);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get SdkVersion() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Ambient Temperature
    /// </summary>
    public class rfid_AmbientTemp
    {
        /// <summary>
        /// Raw 16-bit value from the device, returned without any unit conversion. It is 0 until a
        /// Fetch succeeds.
        /// </summary>
        private UInt16 _ambientTemp = 0;

        public UInt16 AmbientTemp
        {
            get
            {
                return _ambientTemp;
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidReadAmbientTemp(handle, ref _ambientTemp);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get AmbientTemp() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// PA Temperature
    /// </summary>
    public class rfid_PATemp
    {
        /// <summary>
        /// Raw 16-bit value from the device, as with the ambient temperature. It is 0 until
        /// fetched.
        /// </summary>
        private UInt16 _paTemp = 0;

        public UInt16 PATemp
        {
            get
            {
                return _paTemp;
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidReadPATemp(handle, ref _paTemp);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get PATemp() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Starts an inventory with the stored InventoryParms. Tags are reported through
    /// rfid.TagReadEvent and the end of each round through InventoryDoneEvent, both raised from
    /// ReplyCallback. No result is read back here.
    /// </summary>
    public class rfid_TagInventory
    {
        private NativeStructs.InventoryParms _parms;
        private NativeStructs.CUSTOM_PARMS _custom;

        /// <summary>
        /// Inventory Parms
        /// </summary>
        public NativeStructs.InventoryParms Parms
        {
            get
            {
                return _parms;
            }
        }

        public NativeStructs.CUSTOM_PARMS Custom
        {
            get
            {
                return _custom;
            }
        }

        /// <summary>
        /// The CUSTOM_PARMS block exists only for the duration of the native call. The finally
        /// block frees it whether the call returns or throws.
        /// </summary>
        public RESPONSE_ERRCODE Execute(IntPtr handle)
        {
            try
            {
                // Clears any earlier skip request so that this inventory's tag packets are parsed.
                rfid.skipInventoryData = false;
                // A new delegate is created for each call and stored in the struct passed to the
                // native side.
                _parms.pCallback = new NativeDefines.RfidReplyCallback(rfid.ReplyCallback);
                _custom.ReadBuf = IntPtr.Zero;
                _custom.SuccessPacket = 0;
                _parms.custom = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeStructs.CUSTOM_PARMS)));
                Marshal.StructureToPtr(_custom, _parms.custom, false);
                // The Custom property keeps the values set before the call. The callback's updates
                // stay in the unmanaged block, which is freed afterwards.
                return NativeMethods.rfidTagInventory(handle, ref _parms);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"TagInventory() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
            finally
            {
                Marshal.FreeHGlobal(_parms.custom);
            }
        }
    }

    /// <summary>
    /// Like rfid_TagInventory, but each tag packet also carries data from the memory bank range
    /// given by the caller.
    /// </summary>
    public class rfid_TagInventoryUserSpecify
    {
        private NativeStructs.UserInventoryParms _parms;
        private NativeStructs.CUSTOM_PARMS _custom;

        /// <summary>
        /// Inventory User-Specified Parms
        /// </summary>
        public NativeStructs.UserInventoryParms Parms
        {
            get
            {
                return _parms;
            }
        }

        public NativeStructs.CUSTOM_PARMS Custom
        {
            get
            {
                return _custom;
            }
        }

        public RESPONSE_ERRCODE Execute(IntPtr handle, NativeStructs.UserInventoryParms parms)
        {
            try
            {
                rfid.skipInventoryData = false;
                // Only these four fields are copied from the caller. pCallback and custom are
                // always set here.
                _parms.accessPassword = parms.accessPassword;
                _parms.memoryBank = parms.memoryBank;
                _parms.startAddress = parms.startAddress;
                _parms.wordLength = parms.wordLength;
                _parms.pCallback = new NativeDefines.RfidReplyCallback(rfid.ReplyCallback);
                _custom.ReadBuf = IntPtr.Zero;
                _custom.SuccessPacket = 0;
                _parms.custom = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeStructs.CUSTOM_PARMS)));
                Marshal.StructureToPtr(_custom, _parms.custom, false);
                return NativeMethods.rfidTagInventoryUserSpecify(handle, ref _parms);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"TagInventoryUserSpecify() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
            finally
            {
                Marshal.FreeHGlobal(_parms.custom);
            }
        }
    }

    /// <summary>
    /// Reads a range of tag memory. ReplyCallback fills a 512-byte unmanaged buffer. After the
    /// native call the data is hex-formatted and reported through AccessResultEvent with
    /// ActionState.Read.
    /// </summary>
    public class rfid_TagRead
    {
        private NativeStructs.ReadParms _parms;
        private NativeStructs.CUSTOM_PARMS _custom;

        /// <summary>
        /// Tag Read Parms
        /// </summary>
        public NativeStructs.ReadParms Parms
        {
            get
            {
                return _parms;
            }
        }

        public NativeStructs.CUSTOM_PARMS Custom
        {
            get
            {
                return _custom;
            }
        }

        public RESPONSE_ERRCODE Execute(IntPtr handle, NativeStructs.ReadParms parms)
        {
            try
            {
                _parms.accessPassword = parms.accessPassword;
                _parms.memoryBank = parms.memoryBank;
                _parms.startAddress = parms.startAddress;
                _parms.wordLength = parms.wordLength;
                _parms.pCallback = new NativeDefines.RfidReplyCallback(rfid.ReplyCallback);
                // Read data goes into unmanaged memory, so ParseAccessData can copy into it
                // through the pointer stored in the block.
                _custom.ReadBuf = Marshal.AllocHGlobal(rfid.ReadBufSize);
                _custom.SuccessPacket = 0;
                // Cleared so that a code left over from an earlier operation is not reported as
                // this read's error.
                rfid.ReplyCallbackReturnCode = 0;
                _parms.custom = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeStructs.CUSTOM_PARMS)));
                Marshal.StructureToPtr(_custom, _parms.custom, false);
                RESPONSE_ERRCODE result = NativeMethods.rfidTagRead(handle, ref _parms);

                //Display Result
                NativeStructs.CUSTOM_PARMS customData = (NativeStructs.CUSTOM_PARMS)Marshal.PtrToStructure(_parms.custom, typeof(NativeStructs.CUSTOM_PARMS));
                StringBuilder outputResult = new StringBuilder();
                // Decided by the SuccessPacket value in the block read back after the call, not by
                // the native return value.
                if (customData.SuccessPacket > 0)
                {
                    // Copies wordLength times BYTES_PER_WORD bytes from ReadBuf. Two words give
                    // four bytes and eight hex characters.
                    int nLength = _parms.wordLength * NativeDefines.BYTES_PER_WORD;
                    byte[] byteReadData = new byte[nLength];
                    Marshal.Copy(customData.ReadBuf, byteReadData, 0, nLength);
                    for (int i = 0; i < nLength; i++)
                    {
                        outputResult.AppendFormat("{0:X2}", byteReadData[i]);
                    }

                    uniLogger.I(rfid.TAG, $"TagRead() <BankType><Data> : <{parms.memoryBank}><{outputResult}>");
                    // The data is passed as the ASCII bytes of the hex text. The result code comes
                    // from the native return value.
                    rfid.TriggerAccessResultEvent(new AccessResultEventArgs(null, Encoding.ASCII.GetBytes(outputResult.ToString()), ResultCodeConvert.ValueOf(result), ActionState.Read, parms.memoryBank, true));
                }
                else
                {
                    DataReplyTagAccessErrorCode tagAccessErrorCode = DataReplyTagAccessErrorCode.NoTagFound;
                    // With no successful packet, the access reply's error code is reported as a tag
                    // access error; with none, NoTagFound stands.
                    if (rfid.ReplyCallbackReturnCode != 0) Enum.TryParse(rfid.ReplyCallbackReturnCode.ToString(), out tagAccessErrorCode);

                    // Enum.TryParse accepts the decimal text of the stored code, so a code of 3
                    // becomes the member whose value is 3.
                    rfid.TriggerAccessResultEvent(new AccessResultEventArgs(null, null, ResultCodeConvert.ValueOf(tagAccessErrorCode), ActionState.Read, parms.memoryBank));
                }

                return result;
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"TagRead() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
            finally
            {
                // Both unmanaged blocks are freed here, so neither Custom nor the event payload
                // may refer to them after Execute returns.
                Marshal.FreeHGlobal(_parms.custom);
                Marshal.FreeHGlobal(_custom.ReadBuf);
            }
        }
    }

    /// <summary>
    /// Writes hex data to a tag memory range and reports the outcome through AccessResultEvent with
    /// ActionState.Write.
    /// </summary>
    public class rfid_TagWrite
    {
        private NativeStructs.WriteParms _parms;
        private NativeStructs.CUSTOM_PARMS _custom;

        /// <summary>
        /// Tag Write Parms
        /// </summary>
        public NativeStructs.WriteParms Parms
        {
            get
            {
                return _parms;
            }
        }

        public NativeStructs.CUSTOM_PARMS Custom
        {
            get
            {
                return _custom;
            }
        }

        /// <summary>
        /// data is parsed as hex, four characters per word. Words the string does not cover are
        /// written as zero.
        /// </summary>
        public RESPONSE_ERRCODE Execute(IntPtr handle, NativeStructs.WriteParms parms, string data)
        {
            try
            {
                _parms.accessPassword = parms.accessPassword;
                _parms.memoryBank = parms.memoryBank;
                _parms.startAddress = parms.startAddress;
                _parms.wordLength = parms.wordLength;
                // Sized to exactly wordLength words, which is what StrToWriteData writes.
                _parms.memoryData = Marshal.AllocHGlobal(_parms.wordLength * NativeDefines.BYTES_PER_WORD);
                // The previous call's custom block is already freed; if StrToWriteData throws, the
                // finally must not free it again.
                _parms.custom = IntPtr.Zero;
                // A FormatException from bad hex data propagates out of Execute after the finally
                // block has freed memoryData.
                rfid.StrToWriteData(ref _parms, data);
                _parms.pCallback = new NativeDefines.RfidReplyCallback(rfid.ReplyCallback);
                _custom.ReadBuf = IntPtr.Zero;
                _custom.SuccessPacket = 0;
                // Cleared so that the failure branch sees only this write's reply code.
                rfid.ReplyCallbackReturnCode = 0;
                _parms.custom = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeStructs.CUSTOM_PARMS)));
                Marshal.StructureToPtr(_custom, _parms.custom, false);
                RESPONSE_ERRCODE result = NativeMethods.rfidTagWrite(handle, ref _parms);
                // Reads back the block the callback updated, to check SuccessPacket.
                NativeStructs.CUSTOM_PARMS customData = (NativeStructs.CUSTOM_PARMS)Marshal.PtrToStructure(_parms.custom, typeof(NativeStructs.CUSTOM_PARMS));

                //Display Result
                if (customData.SuccessPacket > 0)
                {
                    // The success event carries the caller's string as given, not the zero-padded
                    // words that were sent.
                    uniLogger.I(rfid.TAG, $"TagWrite() <BankType><Data> : <{parms.memoryBank}><{data}>");
                    rfid.TriggerAccessResultEvent(new AccessResultEventArgs(null, Encoding.ASCII.GetBytes(data.ToString()), ResultCodeConvert.ValueOf(result), ActionState.Write, parms.memoryBank, true));
                }
                else
                {
                    DataReplyTagAccessErrorCode tagAccessErrorCode = DataReplyTagAccessErrorCode.NoTagFound;
                    // If no packet succeeded, a nonzero reply code is reported as the error. When
                    // the code is 0, NoTagFound is kept.
                    if (rfid.ReplyCallbackReturnCode != 0) Enum.TryParse(rfid.ReplyCallbackReturnCode.ToString(), out tagAccessErrorCode);

                    rfid.TriggerAccessResultEvent(new AccessResultEventArgs(null, null, ResultCodeConvert.ValueOf(tagAccessErrorCode), ActionState.Write, parms.memoryBank));
                }

                return result;
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"TagWrite() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
            finally
            {
                // Frees both buffers whether the write succeeded, failed or threw. memoryData is
                // not used after this call.
                Marshal.FreeHGlobal(_parms.memoryData);
                Marshal.FreeHGlobal(_parms.custom);
            }
        }
    }

    /// <summary>
    /// Kills a tag using the caller's kill password and reports the outcome through
    /// AccessResultEvent with ActionState.Kill.
    /// </summary>
    public class rfid_TagKill
    {
        private NativeStructs.KillParms _parms;
        private NativeStructs.CUSTOM_PARMS _custom;

        /// <summary>
        /// Tag Kill Parms
        /// </summary>
        public NativeStructs.KillParms Parms
        {
            get
            {
                return _parms;
            }
        }

        public NativeStructs.CUSTOM_PARMS Custom
        {
            get
            {
                return _custom;
            }
        }

        public RESPONSE_ERRCODE Execute(IntPtr handle, NativeStructs.KillParms parms)
        {
            try
            {
                // Only the kill password is copied from the caller. Callback and block are set
                // here, as in the other operations.
                _parms.killPassword = parms.killPassword;
                _parms.pCallback = new NativeDefines.RfidReplyCallback(rfid.ReplyCallback);
                _custom.ReadBuf = IntPtr.Zero;
                _custom.SuccessPacket = 0;
                rfid.ReplyCallbackReturnCode = 0;
                _parms.custom = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeStructs.CUSTOM_PARMS)));
                Marshal.StructureToPtr(_custom, _parms.custom, false);
                RESPONSE_ERRCODE result = NativeMethods.rfidTagKill(handle, ref _parms);
                // Success is judged from SuccessPacket, which ParseAccessData increments on a
                // TagKill reply with error code 0.
                NativeStructs.CUSTOM_PARMS customData = (NativeStructs.CUSTOM_PARMS)Marshal.PtrToStructure(_parms.custom, typeof(NativeStructs.CUSTOM_PARMS));

                //Display Result
                if (customData.SuccessPacket > 0)
                {
                    // Neither outcome carries data, and both report BankType.EPC as the bank.
                    rfid.TriggerAccessResultEvent(new AccessResultEventArgs(null, null, ResultCodeConvert.ValueOf(result), ActionState.Kill, BankType.EPC, true));
                }
                else
                {
                    DataReplyTagAccessErrorCode tagAccessErrorCode = DataReplyTagAccessErrorCode.NoTagFound;
                    if (rfid.ReplyCallbackReturnCode != 0) Enum.TryParse(rfid.ReplyCallbackReturnCode.ToString(), out tagAccessErrorCode);

                    rfid.TriggerAccessResultEvent(new AccessResultEventArgs(null, null, ResultCodeConvert.ValueOf(tagAccessErrorCode), ActionState.Kill, BankType.EPC));
                }

                return result;
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"TagKill() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
            finally
            {
                // Freed after the result is read back, so the callback's block is not reused by
                // the next call.
                Marshal.FreeHGlobal(_parms.custom);
            }
        }
    }
}
