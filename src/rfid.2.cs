/*
 * Wraps a native RFID reader library in small C# classes that each take the reader handle as an
 * opaque IntPtr. Tag block write and tag lock do the most work: they copy the caller's parameters
 * into a private native struct and allocate unmanaged buffers. They also clear the shared
 * rfid.ReplyCallbackReturnCode, call the native function, and read the reply block back to raise a
 * success or failure event through rfid.TriggerAccessResultEvent. Select and cancel only forward
 * to the native side. The settings classes cache one value in the width the native call takes:
 * Fetch fills that cache from the reader, and Commit sends whatever the cache holds. Every wrapper
 * turns a DllNotFoundException into a log entry and RESPONSE_ERRCODE.Dll, and lets other
 * exceptions propagate.
 */
using System;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using unitechRFID.Params;
using unitechRFID.Util.Code;
using unitechRFID.Util.Diagnotics;
using unitechRFID;

namespace rfid_cs
{
    /// <summary>
    /// Writes a block of words to one memory bank of a tag and reports the outcome twice: as an
    /// access result event and as the returned native code. Each Execute allocates the two
    /// unmanaged blocks the native call needs and frees both before returning, so an instance holds
    /// no unmanaged memory between calls.
    /// </summary>
    public class rfid_TagBlockWrite
    {
        /// <summary>
        /// Reused across calls, so any struct field that Execute does not assign keeps its earlier
        /// value. Execute frees the blocks behind memoryData and custom before it returns, so those
        /// pointers in a copy read through Parms must not be dereferenced.
        /// </summary>
        private NativeStructs.WriteParms _parms;
        /// <summary>
        /// Template marshaled into the unmanaged custom block before each call. The reply is read
        /// from that block and never copied back here, so Custom keeps ReadBuf as IntPtr.Zero and
        /// SuccessPacket as 0.
        /// </summary>
        private NativeStructs.CUSTOM_PARMS _custom;
        public NativeStructs.WriteParms Parms
        {
            get { return _parms; }
        }
        public NativeStructs.CUSTOM_PARMS Custom
        {
            get { return _custom; }
        }

        /// <summary>
        /// Copies the addressing fields from parms, converts data into the write buffer, runs the
        /// native write, then picks the event from SuccessPacket. The event and the return value
        /// are decided separately: the return is the native code unchanged, or RESPONSE_ERRCODE.Dll
        /// when the native library cannot be loaded.
        /// </summary>
        public RESPONSE_ERRCODE Execute(IntPtr handle, NativeStructs.WriteParms parms, string data)
        {
            try
            {
                _parms.accessPassword = parms.accessPassword;
                _parms.memoryBank = parms.memoryBank;
                _parms.startAddress = parms.startAddress;
                _parms.wordLength = parms.wordLength;
                // The buffer is sized in whole words, wordLength times
                // NativeDefines.BYTES_PER_WORD bytes, so it holds exactly the number of words the
                // caller asked to write.
                _parms.memoryData = Marshal.AllocHGlobal(_parms.wordLength * NativeDefines.BYTES_PER_WORD);
                // The previous call's custom block is already freed; if StrToWriteData throws, the
                // finally must not free it again.
                _parms.custom = IntPtr.Zero;
                // Takes _parms by ref so it can fill the buffer at memoryData from the data
                // string. It runs before the custom block is allocated, so if it throws, the
                // finally has only memoryData to release.
                rfid.StrToWriteData(ref _parms, data);

                // The delegate is stored in _parms, which this instance holds, so it stays
                // reachable until the next Execute replaces it rather than only for this
                // statement.
                _parms.pCallback = new NativeDefines.RfidReplyCallback(rfid.ReplyCallback);
                // Cleared before marshaling, so SuccessPacket starts at 0 in the block the native
                // side receives. Only a nonzero value written during the call counts as success.
                _custom.ReadBuf = IntPtr.Zero;
                _custom.SuccessPacket = 0;
                // Static state shared by every access operation and reset here before each native
                // call. Two access operations running at the same time would therefore read each
                // other's reply code.
                rfid.ReplyCallbackReturnCode = 0;
                // The block is freshly allocated, so StructureToPtr is given false: there is no
                // old content in it to release.
                _parms.custom = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeStructs.CUSTOM_PARMS)));
                Marshal.StructureToPtr(_custom, _parms.custom, false);

                RESPONSE_ERRCODE ret = NativeMethods.rfidTagBlockWrite(handle, ref _parms);
                // Success depends only on SuccessPacket, read back from the unmanaged block after
                // the native call returns. ret is not consulted, so the event can report success
                // or failure whatever ret holds.
                if (((NativeStructs.CUSTOM_PARMS)Marshal.PtrToStructure(_parms.custom, typeof(NativeStructs.CUSTOM_PARMS))).SuccessPacket > 0)
                {
                    uniLogger.I(rfid.TAG, string.Format("TagBlockWrite() <BankType><Data> : <{0}><{1}>", parms.memoryBank, data));
                    // The event data is the ASCII encoding of the input string, not bytes read
                    // back from the tag, and Encoding.ASCII turns any non-ASCII character into
                    // '?'. ToString on a string returns the same string. The result code comes
                    // from ret.
                    rfid.TriggerAccessResultEvent(new AccessResultEventArgs(null, Encoding.ASCII.GetBytes(data.ToString()), ResultCodeConvert.ValueOf(ret), ActionState.Write, parms.memoryBank, true));
                }
                else
                {
                    // NoTagFound stands when no access reply left an error code in
                    // ReplyCallbackReturnCode, which is cleared before the native call.
                    DataReplyTagAccessErrorCode res = DataReplyTagAccessErrorCode.NoTagFound;
                    // A numeric string parses to the enum value with that number even when no
                    // named member has it. Only a failed parse would reset res, and then to the
                    // enum's zero value.
                    if (rfid.ReplyCallbackReturnCode != 0) Enum.TryParse<DataReplyTagAccessErrorCode>(rfid.ReplyCallbackReturnCode.ToString(), out res);
                    // The failure event carries no data. Its result code comes from the tag reply
                    // code or NoTagFound, not from ret.
                    rfid.TriggerAccessResultEvent(new AccessResultEventArgs(null, null, ResultCodeConvert.ValueOf(res), ActionState.Write, parms.memoryBank, false));
                }
                // ret is returned whichever event fired, so callers that check only the return
                // code do not see the SuccessPacket decision.
                return ret;
            }
            catch (DllNotFoundException ex)
            {
                // Only a missing native library becomes a return code. Any other exception,
                // including one from StrToWriteData, leaves Execute with no event raised, after
                // the finally has run.
                uniLogger.E(rfid.TAG, string.Format("TagBlockWrite() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
            finally
            {
                // Runs on every exit, including after a native error, so the write buffer never
                // outlives the call.
                Marshal.FreeHGlobal(_parms.memoryData);
                // Freeing the reply block here is why SuccessPacket has to be read inside the try,
                // before control reaches the finally.
                Marshal.FreeHGlobal(_parms.custom);
            }
        }
    }

    /// <summary>
    /// Applies lock actions to a tag's password and memory areas under the access password. It uses
    /// the same reply handling as block write, but allocates only the custom block.
    /// </summary>
    public class rfid_TagLock
    {
        private NativeStructs.LockParms _parms;
        private NativeStructs.CUSTOM_PARMS _custom;
        public NativeStructs.LockParms Parms
        {
            get { return _parms; }
        }
        public NativeStructs.CUSTOM_PARMS Custom
        {
            get { return _custom; }
        }

        public RESPONSE_ERRCODE Execute(IntPtr handle, NativeStructs.LockParms parms)
        {
            try
            {
                // The password and all five action fields are copied from parms on every call, so
                // each lock request sends the caller's full set of actions.
                _parms.accessPassword = parms.accessPassword;
                _parms.killPasswordAction = parms.killPasswordAction;
                _parms.accessPasswordAction = parms.accessPasswordAction;
                _parms.epcMemoryAction = parms.epcMemoryAction;
                _parms.tidMemoryAction = parms.tidMemoryAction;
                _parms.userMemoryAction = parms.userMemoryAction;
                // Same order as the write path: callback, cleared template, cleared shared reply
                // code, then the unmanaged block. All of these must be in place before the native
                // call reads them.
                _parms.pCallback = new NativeDefines.RfidReplyCallback(rfid.ReplyCallback);
                _custom.ReadBuf = IntPtr.Zero;
                _custom.SuccessPacket = 0;
                rfid.ReplyCallbackReturnCode = 0;
                _parms.custom = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeStructs.CUSTOM_PARMS)));
                Marshal.StructureToPtr(_custom, _parms.custom, false);

                RESPONSE_ERRCODE ret = NativeMethods.rfidTagLock(handle, ref _parms);
                // As in the write path, success depends on SuccessPacket alone, read back while
                // the block is still allocated.
                if (((NativeStructs.CUSTOM_PARMS)Marshal.PtrToStructure(_parms.custom, typeof(NativeStructs.CUSTOM_PARMS))).SuccessPacket > 0)
                {
                    // Lock events always name BankType.File_Sys_Memory, whichever areas the
                    // actions touch, and carry no data.
                    rfid.TriggerAccessResultEvent(new AccessResultEventArgs(null, null, ResultCodeConvert.ValueOf(ret), ActionState.Lock, BankType.File_Sys_Memory, true));
                }
                else
                {
                    DataReplyTagAccessErrorCode res = DataReplyTagAccessErrorCode.NoTagFound;
                    // Parsed like the write path; NoTagFound stands when no error code was left.
                    if (rfid.ReplyCallbackReturnCode != 0) Enum.TryParse<DataReplyTagAccessErrorCode>(rfid.ReplyCallbackReturnCode.ToString(), out res);
                    rfid.TriggerAccessResultEvent(new AccessResultEventArgs(null, null, ResultCodeConvert.ValueOf(res), ActionState.Lock, BankType.File_Sys_Memory, false));
                }
                return ret;
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("TagLock() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
            finally
            {
                // The custom block is the only unmanaged memory this class allocates, so it is the
                // only one released.
                Marshal.FreeHGlobal(_parms.custom);  
            }
        }
    }

    /// <summary>
    /// Sends a select criterion built from the caller's settings and a data string. There is no
    /// callback, no reply block and no event, so the return code is the only result.
    /// </summary>
    public class rfid_TagSelect
    {
        private NativeStructs.SelectParms _parms;
        public NativeStructs.SelectParms Parms
        {
            get { return _parms; }
        }

        public RESPONSE_ERRCODE Execute(IntPtr handle, NativeStructs.SelectParms parms, string data)
        {
            try
            {
                // Every select field is copied on each call before the mask is filled, so the mask
                // conversion sees this call's bank, start address and bit length.
                _parms.mode = parms.mode;
                _parms.target = parms.target;
                _parms.action = parms.action;
                _parms.truncate = parms.truncate;
                _parms.memoryBank = parms.memoryBank;
                _parms.startAddress = parms.startAddress;
                _parms.bitLength = parms.bitLength;
                // Fills the select data from the string. The finally frees whatever memoryData
                // then holds, so that block belongs to this call and is gone once Execute returns.
                rfid.StrToSelectData(ref _parms, data);

                return NativeMethods.rfidTagSelect(handle, ref _parms);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("TagSelect() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
            finally
            {
                Marshal.FreeHGlobal(_parms.memoryData);
            }
        }
    }

    /// <summary>
    /// Stops the reader's current tag operation and marks inventory data to be skipped.
    /// </summary>
    public class rfid_CancelTagOperation
    {
        public RESPONSE_ERRCODE Execute(IntPtr handle)
        {
            try
            {
                // Set before the native call and not cleared here, so it stays true even when the
                // cancel fails or the library is missing.
                rfid.skipInventoryData = true;
                return NativeMethods.rfidCancelOperation(handle);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("CancelTagOperation() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Holds one QueryGroupParms struct. Commit sends it to the reader, and Fetch overwrites it
    /// with the reader's values; both pass it by ref.
    /// </summary>
    public class rfid_QueryGroup
    {
        private NativeStructs.QueryGroupParms _group;
        public NativeStructs.QueryGroupParms Group
        {
            get { return _group; }
            set { _group = value; }
        }

        /// <summary>
        /// Leaves _group at its default, so a Commit before Fetch or before setting Group sends a
        /// default struct.
        /// </summary>
        public rfid_QueryGroup() { }
        public rfid_QueryGroup(NativeStructs.QueryGroupParms group)
        {
            _group = group;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                // The native code is returned unchanged; no event is raised for settings.
                return NativeMethods.rfidSetQueryGroup(handle, ref _group);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set QueryGroup() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetQueryGroup(handle, ref _group);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get QueryGroup() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Same shape as the query group wrapper, for AlgorithmParms. Fetch replaces the whole cached
    /// struct, so read Parms after Fetch rather than keeping an earlier copy.
    /// </summary>
    public class rfid_Algorithm
    {
        private NativeStructs.AlgorithmParms _parms;
        public NativeStructs.AlgorithmParms Parms
        {
            get { return _parms; }
            set { _parms = value; }
        }

        /// <summary>
        /// Leaves _parms at its default, so a Commit before Fetch or before setting Parms sends a
        /// default struct.
        /// </summary>
        public rfid_Algorithm() { }
        public rfid_Algorithm(NativeStructs.AlgorithmParms parms)
        {
            _parms = parms;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetAlgorithm(handle, ref _parms);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set Algorithm() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetAlgorithm(handle, ref _parms);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get Algorithm() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Has no parameterless constructor, so an instance always starts from caller-supplied antenna
    /// state. Fetch then replaces it with what the reader reports.
    /// </summary>
    public class rfid_AntennaState
    {
        private NativeStructs.AntennaStateParms _parms;
        public NativeStructs.AntennaStateParms Parms
        {
            get { return _parms; }
            set { _parms = value; }
        }

        public rfid_AntennaState(NativeStructs.AntennaStateParms parms)
        {
            _parms = parms;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetAntennaState(handle, ref _parms);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set AntennaState() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetAntennaState(handle, ref _parms);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get AntennaState() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }    

    /// <summary>
    /// Same pattern for antenna settings. Commit sends the cached struct by ref, and Fetch fills it
    /// from the reader.
    /// </summary>
    public class rfid_AntennaSetting
    {
        private NativeStructs.AntennaSettingParms _parms;
        public NativeStructs.AntennaSettingParms Parms
        {
            get { return _parms; }
            set { _parms = value; }
        }

        public rfid_AntennaSetting(NativeStructs.AntennaSettingParms parms)
        {
            _parms = parms;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetAntennaSetting(handle, ref _parms);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set AntennaSetting() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetAntennaSetting(handle, ref _parms);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get AntennaSetting() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Keeps the region as the byte the native calls take, and the property casts between that byte
    /// and Region. In an unchecked context, a Region value above 255 would lose its high bits in
    /// that cast.
    /// </summary>
    public class rfid_Region
    {
        private byte _region;
        public Region Region
        {
            get { return (Region)_region; }
            set { _region = (byte)value; }
        }
        /// <summary>
        /// A new instance holds region 0 until Region is set or Fetch runs, and Commit sends that
        /// value as is.
        /// </summary>
        public rfid_Region() { }
        public rfid_Region(Region region)
        {
            _region = (byte)region;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetRegion(handle, _region);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set Region() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetRegion(handle, ref _region);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get Region() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Keeps the RF mode as the UInt16 the native calls take, converting to and from RfMode in the
    /// property.
    /// </summary>
    public class rfid_RFMode
    {
        private UInt16 _rfmode;
        public RfMode RFmode
        {
            get { return (RfMode)_rfmode; }
            set { _rfmode = (UInt16)value; }
        }
        public rfid_RFMode() { }
        public rfid_RFMode(RfMode rfmode)
        {
            _rfmode = (UInt16)rfmode;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetRFMode(handle, _rfmode);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set RfMode() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetRFMode(handle, ref _rfmode);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get RfMode() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }
    
    /// <summary>
    /// Sends or reads the UART baud rate as a raw UInt32. There is no check here, so any number
    /// given is passed to the reader.
    /// </summary>
    public class rfid_UartBaudRate
    {
        private UInt32 _baudRate;
        public UInt32 BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }
        public rfid_UartBaudRate() { }
        public rfid_UartBaudRate(UInt32 baudRate)
        {
            _baudRate = baudRate;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetUartBaudRate(handle, _baudRate);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set UartBaudRate() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetUartBaudRate(handle, ref _baudRate);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get UartBaudRate() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Keeps the LBT switch as a byte. Fetch writes the reader's value into the same field that
    /// Commit sends.
    /// </summary>
    public class rfid_LbtSetting
    {
        private Byte _lbtEnable;
        public LbtSetting LbtEnable
        {
            get { return (LbtSetting)_lbtEnable; }
            set { _lbtEnable = (Byte)value; }
        }
        public rfid_LbtSetting() { }
        public rfid_LbtSetting(LbtSetting lbtEnable)
        {
            _lbtEnable = (byte)lbtEnable;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try 
	        {	        
		        return NativeMethods.rfidSetLbt(handle, _lbtEnable);
	        }
	        catch (DllNotFoundException ex)
	        {
                uniLogger.E(rfid.TAG, string.Format("Set LbtSetting() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
	        }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetLbt(handle, ref _lbtEnable);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get LbtSetting() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Number selects the GPIO pin and is passed by value in both calls, so Fetch fills only
    /// _direction and Number stays as the caller set it. The one-argument constructor leaves
    /// direction at 0, which is enough for Fetch but is what Commit would send.
    /// </summary>
    public class rfid_GpioPinsConfig
    {
        private Byte _number;
        private Byte _direction;

        public Byte Number
        {
            get { return _number; }
            set { _number = value; }
        }
        public GpioPinDirection Direction
        {
            get { return (GpioPinDirection)_direction; }
            set { _direction = (byte)value; }
        }

        public rfid_GpioPinsConfig(Byte number)
        {
            _number = number;
        }
        public rfid_GpioPinsConfig(Byte number, GpioPinDirection direction)
        {
            _number = number;
            _direction = (byte)direction;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetGpioPinsConfig(handle, _number, _direction);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set GpioPinsConfig() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetGpioPinsConfig(handle, _number, ref _direction);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get GpioPinsConfig() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Same pin-addressed pattern for the pin level: Fetch reads the state of pin Number into
    /// _state, and Commit drives it. The one-argument constructor leaves the state at 0.
    /// </summary>
    public class rfid_GpioPinsState
    {
        private Byte _number;
        private Byte _state;

        public Byte Number
        {
            get { return _number; }
            set { _number = value; }
        }
        public GpioPinState State
        {
            get { return (GpioPinState)_state; }
            set { _state = (byte)value; }
        }

        public rfid_GpioPinsState(Byte number)
        {
            _number = number;
        }
        public rfid_GpioPinsState(Byte number, GpioPinState state)
        {
            _number = number;
            _state = (byte)state;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetGpioPinsState(handle, _number, _state);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set GpioPinsState() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }            
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetGpioPinsState(handle, _number, ref _state);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get GpioPinsState() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Keeps the tag focus switch as a byte for the native calls, exposed as TagFocusSetting.
    /// </summary>
    public class rfid_TagFocus
    {
        private Byte _tfEnable;
        public TagFocusSetting TfEnable
        {
            get { return (TagFocusSetting)_tfEnable; }
            set { _tfEnable = (Byte)value; }
        }
        public rfid_TagFocus() { }
        public rfid_TagFocus(TagFocusSetting tfEnable)
        {
            _tfEnable = (byte)tfEnable;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetTagFocus(handle, _tfEnable);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set TagFocus() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetTagFocus(handle, ref _tfEnable);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get TagFocus() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Keeps the FastID switch as a byte. A default instance sends 0 on Commit until FiEnable is
    /// set or Fetch runs.
    /// </summary>
    public class rfid_FastId
    {
        private Byte _fiEnable;
        public FastIdSetting FiEnable
        {
            get { return (FastIdSetting)_fiEnable; }
            set { _fiEnable = (byte)value; }
        }
        public rfid_FastId() { }
        public rfid_FastId(FastIdSetting fiEnable)
        {
            _fiEnable = (byte)fiEnable;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetFastId(handle, _fiEnable);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set FastId() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetFastId(handle, ref _fiEnable);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get FastId() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Keeps the bistatic antenna switch as a byte, exposed as BiStaticAntennaSetting. Commit
    /// passes it by value, and Fetch fills it by ref.
    /// </summary>
    public class rfid_BiStaticAntenna
    {
        private Byte _biEnable;
        public BiStaticAntennaSetting BiEnable
        {
            get { return (BiStaticAntennaSetting)_biEnable; }
            set { _biEnable = (byte)value; }
        }
        public rfid_BiStaticAntenna() { }
        public rfid_BiStaticAntenna(BiStaticAntennaSetting biEnable)
        {
            _biEnable = (byte)biEnable;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetBiStaticAntenna(handle, _biEnable);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set BiStaticAntenna() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetBiStaticAntenna(handle, ref _biEnable);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get BiStaticAntenna() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Keeps the operation mode as a byte, converting to and from OperationMode in the property.
    /// </summary>
    public class rfid_OperationMode
    {
        private Byte _opMode;
        public OperationMode OpMode
        {
            get { return (OperationMode)_opMode; }
            set { _opMode = (byte)value; }
        }
        public rfid_OperationMode() { }
        public rfid_OperationMode(OperationMode opMode)
        {
            _opMode = (byte)opMode;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetOperationMode(handle, _opMode);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set OperationMode() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetOperationMode(handle, ref _opMode);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get OperationMode() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Sends or reads the ambient temperature threshold as a raw UInt16, with no range check here.
    /// </summary>
    public class rfid_AmbientTempProtection
    {
        private UInt16 _threshold;
        public UInt16 Threshold
        {
            get { return _threshold; }
            set { _threshold = value; }
        }
        public rfid_AmbientTempProtection() { }
        public rfid_AmbientTempProtection(UInt16 threshold)
        {
            _threshold = threshold;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetAmbientTempProtection(handle, _threshold);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set AmbientTempProtection() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetAmbientTempProtection(handle, ref _threshold);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get AmbientTempProtection() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Same as the ambient threshold wrapper, but for the threshold used by the PA temperature
    /// calls.
    /// </summary>
    public class rfid_PATempProtection
    {
        private UInt16 _threshold;
        public UInt16 Threshold
        {
            get { return _threshold; }
            set { _threshold = value; }
        }
        public rfid_PATempProtection() { }
        public rfid_PATempProtection(UInt16 threshold)
        {
            _threshold = threshold;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetPATempProtection(handle, _threshold);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set PATempProtection() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetPATempProtection(handle, ref _threshold);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get PATempProtection() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// The field is a UInt16 for the native calls, but both accessors pass through byte, so only
    /// the low 8 bits count. Example: if Fetch stores 258, TempMode reads (byte)258, which is 2. A
    /// value set through TempMode is always 0 to 255.
    /// </summary>
    public class rfid_TempProtMode
    {
        private UInt16 _tempMode;
        public TempProtMode TempMode
        {
            get { return (TempProtMode)(byte)_tempMode; }
            set { _tempMode = (byte)value; }
        }
        public rfid_TempProtMode() { }
        public rfid_TempProtMode(TempProtMode tempMode)
        {
            _tempMode = (byte)tempMode;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetTempProtMode(handle, _tempMode);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set TempProtMode() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetTempProtMode(handle, ref _tempMode);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get TempProtMode() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Holds one FixedFreqParms struct. Commit sends it and Fetch overwrites it, both by ref.
    /// </summary>
    public class rfid_FixedFreq
    {
        private NativeStructs.FixedFreqParms _parms;
        public NativeStructs.FixedFreqParms Parms
        {
            get { return _parms; }
            set { _parms = value; }
        }

        public rfid_FixedFreq() { }
        public rfid_FixedFreq(NativeStructs.FixedFreqParms parms)
        {
            _parms = parms;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetFixedFreq(handle, ref _parms);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set FixedFreq() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetFixedFreq(handle, ref _parms);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get FixedFreq() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Sends one event notification choice, made of an ID and a setting. There is no Fetch, so the
    /// current setting cannot be read back through this class. A default instance sends ID 0 with
    /// setting 0.
    /// </summary>
    public class rfid_EventNotify
    {
        private Byte _id;
        private Byte _setting;
        public EventNotifyID ID
        {
            get { return (EventNotifyID)_id; }
            set { _id = (byte)value; }
        }
        public EventNotifySetting Setting
        {
            get { return (EventNotifySetting)_setting; }
            set { _setting = (byte)value; }
        }
        public rfid_EventNotify() { }
        public rfid_EventNotify(EventNotifyID id, EventNotifySetting setting)
        {
            _id = (byte)id;
            _setting = (byte)setting;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidEventNotify(handle, _id, _setting);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set EventNotify() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }

    /// <summary>
    /// Transmit on and off times travel together: Commit always sends both fields, and Fetch fills
    /// both in one native call. Set both before committing, because an unset one goes out as 0 on a
    /// new instance.
    /// </summary>
    public class rfid_TxOnOffTime
    {
        private UInt16 _onTime;
        private UInt16 _offTime;
        public UInt16 OnTime
        {
            get { return _onTime; }
            set { _onTime = value; }
        }
        public UInt16 OffTime
        {
            get { return _offTime; }
            set { _offTime = value; }
        }
        public rfid_TxOnOffTime() { }
        public rfid_TxOnOffTime(UInt16 onTime, UInt16 offTime)
        {
            _onTime = onTime;
            _offTime = offTime;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetTxOnOffTime(handle, _onTime, _offTime);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Set TxOnOffTime() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetTxOnOffTime(handle, ref _onTime, ref _offTime);
            }
            catch (DllNotFoundException ex)
            {
                uniLogger.E(rfid.TAG, string.Format("Get TxOnOffTime() exception - {0}", ex));
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }
}
