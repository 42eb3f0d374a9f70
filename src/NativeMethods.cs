/*
 * Declares the P/Invoke entry points into rfid.dll that open, query, configure and drive a reader.
 * rfidOpen writes out an opaque IntPtr handle, which every other call except rfidReadSdkVersion
 * takes as its first argument; rfidClose releases it. Most settings come as a Get/Set pair: the
 * getter fills a caller variable through ref and the setter passes the value directly. Tag
 * operations and continuous-wave calls pass the packed structs from NativeStructs by reference.
 * Every call except open and close reports a RESPONSE_ERRCODE.
 */
using System;
using System.Runtime.InteropServices;

namespace rfid_cs
{
    /// <summary>
    /// The class holds only extern declarations. The runtime loads rfid.dll on the first call to
    /// any of them, so a missing DLL shows up as DllNotFoundException at that call, and a missing
    /// export as EntryPointNotFoundException. Every import uses Cdecl, so the native exports must
    /// be built with the same calling convention.
    /// </summary>
    internal static class NativeMethods
    {
        #region Reader Access

        #region Open/Close, Reset, and Read
        /// <summary>
        /// port is marshalled as a null-terminated ANSI string. On success the native side writes
        /// the new handle into the out parameter, and the caller passes that value unchanged to the
        /// other calls until rfidClose. This call and rfidClose return SERIAL_IO_STATUS rather than
        /// RESPONSE_ERRCODE, so their results are checked against a different enum.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern SERIAL_IO_STATUS rfidOpen(out IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string port, uint baudRate);

        /// <summary>
        /// The handle is a plain IntPtr copy and nothing on the managed side marks it closed, so
        /// after this call it must not be passed to any other import.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern SERIAL_IO_STATUS rfidClose(IntPtr handle);

        /// <summary>
        /// No enum constrains flags, so every byte value reaches the native side unchanged.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidResetDevice(IntPtr handle, byte flags);

        /// <summary>
        /// The struct is passed by pointer and filled in place, so after a Success return the
        /// caller's VersionInfoParms holds the four version bytes.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidReadFirmwareVersion(IntPtr handle, ref NativeStructs.VersionInfoParms fwVersion);

        /// <summary>
        /// The byte array is pinned for the duration of the call and the native side writes
        /// straight into it. No length travels with the array, so the caller must allocate one
        /// large enough for whatever the library writes. The same rule holds for
        /// rfidReadSerialNumber and rfidReadSdkVersion, and turning the bytes into text is left to
        /// the caller.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidReadModelName(IntPtr handle, byte[] modelName);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidReadSerialNumber(IntPtr handle, byte[] serialNumber);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidReadSkuId(IntPtr handle, ref byte skuId);

        /// <summary>
        /// This is the only import that takes no reader handle, so nothing in its signature ties it
        /// to an open reader.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidReadSdkVersion(byte[] sdkVersion);

        /// <summary>
        /// Both temperature reads return a raw ushort through ref, and no conversion to any unit is
        /// done on this side.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidReadAmbientTemp(IntPtr handle, ref ushort tempData);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidReadPATemp(IntPtr handle, ref ushort tempData);
        #endregion

        #region Tag Operations
        /// <summary>
        /// The callback delegate inside the struct is marshalled as a native function pointer. If
        /// the library invokes it after this call returns, the caller must keep the delegate
        /// referenced, for example in a field. Otherwise the garbage collector may reclaim it and
        /// the native side would call through a dangling pointer. The same rule applies to every
        /// Parms struct that has a pCallback field.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidTagInventory(IntPtr handle, ref NativeStructs.InventoryParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidTagInventoryUserSpecify(IntPtr handle, ref NativeStructs.UserInventoryParms parms);

        /// <summary>
        /// The struct is passed by ref, so the native side reads the caller's packed copy, and any
        /// field it writes is copied back after the call.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidTagRead(IntPtr handle, ref NativeStructs.ReadParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidTagWrite(IntPtr handle, ref NativeStructs.WriteParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidTagKill(IntPtr handle, ref NativeStructs.KillParms parms);

        /// <summary>
        /// This call takes the same WriteParms layout as rfidTagWrite. memoryData must point to
        /// memory that stays valid and unmoved until the call returns, such as a
        /// Marshal.AllocHGlobal block or a pinned array.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidTagBlockWrite(IntPtr handle, ref NativeStructs.WriteParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidTagLock(IntPtr handle, ref NativeStructs.LockParms parms);

        /// <summary>
        /// SelectParms carries its data through the memoryData IntPtr, so the same lifetime rule as
        /// for writes holds.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidTagSelect(IntPtr handle, ref NativeStructs.SelectParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidCancelOperation(IntPtr handle);
        #endregion 

        #endregion

        #region Query Configuration
        /// <summary>
        /// Get and Set share one QueryGroupParms: Get fills it in place, and Set reads the caller's
        /// values. Its three fields are byte enums, so the struct is exactly three bytes. For
        /// example, All, S1 and B travel as 01 01 01.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetQueryGroup(IntPtr handle, ref NativeStructs.QueryGroupParms group);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetQueryGroup(IntPtr handle, ref NativeStructs.QueryGroupParms group);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetAlgorithm(IntPtr handle, ref NativeStructs.AlgorithmParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetAlgorithm(IntPtr handle, ref NativeStructs.AlgorithmParms parms);
        #endregion

        #region Antenna Configuration
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetAntennaState(IntPtr handle, ref NativeStructs.AntennaStateParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetAntennaState(IntPtr handle, ref NativeStructs.AntennaStateParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetAntennaSetting(IntPtr handle, ref NativeStructs.AntennaSettingParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetAntennaSetting(IntPtr handle, ref NativeStructs.AntennaSettingParms parms);
        #endregion

        #region RF
        /// <summary>
        /// No managed enum or range check applies to the region, so every byte value from 0 to 255
        /// is passed through as given.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetRegion(IntPtr handle, ref byte region);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetRegion(IntPtr handle, byte region);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetRFMode(IntPtr handle, ref ushort rfmode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetRFMode(IntPtr handle, ushort rfmode);
        #endregion

        #region UART
        /// <summary>
        /// The baud rate is a uint, like the baudRate argument of rfidOpen, so a value read here
        /// can be handed there without conversion.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetUartBaudRate(IntPtr handle, ref uint baudRate);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetUartBaudRate(IntPtr handle, uint baudRate);
        #endregion
        #region LBT
        /// <summary>
        /// This enable flag, and the tag focus, fast ID and bistatic flags below, travel as a byte
        /// rather than a bool. This avoids the default marshalling of bool as a four-byte value.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetLbt(IntPtr handle, ref byte lbtEnable);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetLbt(IntPtr handle, byte lbtEnable);
        #endregion

        #region GPIO
        /// <summary>
        /// number selects the pin. The second byte carries the direction, or the state in the state
        /// calls, as a raw value.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetGpioPinsConfig(IntPtr handle, byte number, ref byte direction);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetGpioPinsConfig(IntPtr handle, byte number, byte direction);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetGpioPinsState(IntPtr handle, byte number, ref byte state);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetGpioPinsState(IntPtr handle, byte number, byte state);
        #endregion

        #region Customization
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetTagFocus(IntPtr handle, ref byte tfEnable);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetTagFocus(IntPtr handle, byte tfEnable);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetFastId(IntPtr handle, ref byte fiEnable);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetFastId(IntPtr handle, byte fiEnable);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetBiStaticAntenna(IntPtr handle, ref byte biEnable);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetBiStaticAntenna(IntPtr handle, byte biEnable);

        /// <summary>
        /// The mode travels as a byte, matching OperationMode's underlying type, so a result casts
        /// directly: 0 is Continuous and 1 is NonContinuous.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetOperationMode(IntPtr handle, ref byte opMode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetOperationMode(IntPtr handle, byte opMode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetAmbientTempProtection(IntPtr handle, ref ushort threshold);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetAmbientTempProtection(IntPtr handle, ushort threshold);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetPATempProtection(IntPtr handle, ref ushort threshold);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetPATempProtection(IntPtr handle, ushort threshold);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetTempProtMode(IntPtr handle, ref ushort tempMode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetTempProtMode(IntPtr handle, ushort tempMode);

        /// <summary>
        /// The struct's frequency array is copied into the native struct and back by the
        /// marshaller, so it has to hold MAX_SUPPORT_CHANNEL elements before the call.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetFixedFreq(IntPtr handle, ref NativeStructs.FixedFreqParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetFixedFreq(IntPtr handle, ref NativeStructs.FixedFreqParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidEventNotify(IntPtr handle, byte id, byte setting);

        /// <summary>
        /// Both times come back through two separate ref ushorts in one call, so they are always
        /// read together.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetTxOnOffTime(IntPtr handle, ref ushort onTime, ref ushort offTime);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetTxOnOffTime(IntPtr handle, ushort onTime, ushort offTime);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetAntennaSwitchMode(IntPtr handle, ref ushort asMode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetAntennaSwitchMode(IntPtr handle, ushort asMode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetFreqSwitchMode(IntPtr handle, ref ushort fsMode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetFreqSwitchMode(IntPtr handle, ushort fsMode);

        /// <summary>
        /// PowerSaveMode is a byte enum, but the mode travels as a ushort here. The value must
        /// therefore be widened for Set and narrowed for Get; for example, PowerOnMode 1 becomes
        /// ushort 1.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetPowerSaveMode(IntPtr handle, ref ushort psMode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetPowerSaveMode(IntPtr handle, ushort psMode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetCfgStorageMode(IntPtr handle, ref ushort stMode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetCfgStorageMode(IntPtr handle, ushort stMode);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidGetLbtCfgSetting(IntPtr handle, ref ushort rssiThsd);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSetLbtCfgSetting(IntPtr handle, ushort rssiThsd);
        #endregion

        #region Continuous Wave and Random Data
        /// <summary>
        /// With Pack = 1 the native side receives 7 bytes: antennaId, then powerLevel, then
        /// frequency. rfidCWOff needs nothing but the handle.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidCWOn(IntPtr handle, ref NativeStructs.CWParms parms);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidCWOff(IntPtr handle);

        /// <summary>
        /// TxRandDataParms embeds a CWParms, so the same antenna, power and frequency fields come
        /// first, followed by duration.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidTxRandomData(IntPtr handle, ref NativeStructs.TxRandDataParms parms);
        #endregion

        #region Firmware Update
        /// <summary>
        /// The file name is marshalled as ANSI, like the port name. fileSize is an int, so sizes
        /// above int.MaxValue cannot be expressed.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidStartFwFileTransfer(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string filename, int fileSize);

        /// <summary>
        /// dataSize is passed separately from the array, so a reused buffer can send a shorter
        /// final block. It must not exceed data.Length, because the native side receives only the
        /// pinned pointer and this count.
        /// </summary>
        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidSendFwFileData(IntPtr handle, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize);

        [DllImport("rfid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern RESPONSE_ERRCODE rfidStartFwUpdate(IntPtr handle, byte mode);
        #endregion
    }
}
