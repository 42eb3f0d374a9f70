/*
 * Gathers the size limits, the native reply-callback signature and the small enums that the
 * wrapper classes cast to and from raw byte or ushort values when they call the native library.
 * Members without explicit values count up from 0, so each Off/On pair maps to 0 and 1.
 */
using System;

namespace rfid_cs
{
    public static class NativeDefines
    {
        public const int BITS_PER_BYTE = 8;
        public const int EPCLEN_BITS_IN_PC = 5;
        public const int BYTES_PER_WORD = 2;
        public const int MAX_WORD_SIZE = 256;

        public const int MAX_MODEL_NAME_LENGTH = 100;
        public const int MAX_SERIAL_NUMBER_LENGTH = 100;
        public const int MAX_SDK_VERSION_LENGTH = 100;

        public const int MAX_SUPPORT_CHANNEL = 50;

        /// <summary>
        /// rfid_FirmwareUpdate sends firmware in slices of at most this many bytes and sizes its
        /// progress steps from this value.
        /// </summary>
        public const int MAX_SENDFILE_SIZE = 1024;

        /// <summary>
        /// The StdCall attribute lets an instance of this delegate be marshalled to native code as
        /// a callback pointer; the delegate object must stay referenced while native code may still
        /// call it, or the garbage collector can reclaim it.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        public delegate int RfidReplyCallback(
            ushort cmdID,
            IntPtr buffer,
            uint length,
            IntPtr custom
        );
    }

    public enum AlgorithmDualTarget : byte
    {
        Off,
        On,
    };

    public enum AlgorithmSingulation : byte
    {
        FixedQ,
        DynamicQ,
    };

    public enum AntennaState : byte
    {
        Off,
        On,
    };

    public enum AntennaSwitchMode : byte
    {
        Off,
        On,
    };

    public enum BankType : byte
    {
        Reserved,
        EPC,
        TID,
        User,
        File_Sys_Memory,
    };

    public enum BiStaticAntennaSetting : byte
    {
        Off,
        On,
    };

    public enum CfgStorageMode : byte
    {
        SaveToRamAndFlashMode,
        SaveToRamOnlyMode,
    };

    public enum DataReplyAntennaState : byte
    {
        Begin,
        End,
    };

    /// <summary>
    /// The underlying ushort matches the type of the callback's cmdID parameter, so a received
    /// value can be cast to this enum directly.
    /// </summary>
    public enum DataReplyCmdID : ushort
    {
        InventoryData = 0xC0,
        InventoryDataWithTID = 0xC1,
        InventoryDataWithUserSpecifiedData = 0xC2,
        InventoryStatus = 0xC7,
        TagAccessData = 0xC8,
        OperationError = 0xD0,
        SystemError = 0xD1,
        AntennaStatus = 0xE0,
        LbtStatus = 0xE1,
    };

    public enum DataReplyInterfererState : byte
    {
        NoInterferer,
        InterfererPresent,
    };

    public enum DataReplyInventoryState : byte
    {
        InventoryDone,
    };

    public enum DataReplyOperationErrorCode : byte
    {
        Success,
    };

    public enum DataReplyOperationID : ushort
    {
        TagReadData = 0x82,
        TagWriteData = 0x83,
        TagLock = 0x84,
        TagKill = 0x85,
        TagBlockWrite = 0x86,
    };

    public enum DataReplySystemErrorCode : byte
    {
        Success,
        OverTemperatureError,
    };

    public enum DataReplyTagAccessErrorCode : byte
    {
        Success,
        NoTagFound,
        TagLost,
        TagActionNotReply,
        InvalidPassword,
        ZeroKillPassword,
    };

    /// <summary>
    /// These two values equal DataReplyCmdID.AntennaStatus and DataReplyCmdID.LbtStatus, 0xE0 and
    /// 0xE1.
    /// </summary>
    public enum EventNotifyID : byte
    {
        AntennaBeginEnd = 0xE0,
        LbtStatus = 0xE1,
    };

    public enum EventNotifySetting : byte
    {
        Off,
        On,
    };

    public enum FastIdSetting : byte
    {
        Off,
        On,
    };

    public enum FreqSwitchMode : byte
    {
        Off,
        On,
    };

    public enum FwUpdateMode : byte
    {
        FileUpdateMode,
        YModemUpdateMode,
    };

    public enum GpioPinDirection : byte
    {
        Input,
        Output,
    };

    public enum GpioPinState : byte
    {
        Low,
        High,
    };

    public enum LbtSetting : byte
    {
        Off,
        On,
    };

    public enum LockState : byte
    {
        Unlock,
        PermaUnlock,
        Lock,
        PermaLock,
        /// <summary>
        /// NoChanged takes the value 4, after the four lock actions numbered 0 to 3.
        /// </summary>
        NoChanged,
    };

}
