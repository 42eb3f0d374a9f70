/*
 * Holds the configuration storage mode and keeps it in step with the reader: Commit writes the
 * held value through the native setter, and Fetch replaces it with what the native getter reports.
 * A missing native library is logged and turned into RESPONSE_ERRCODE.Dll.
 */
using System;
using unitechRFID.Util.Diagnotics;

namespace rfid_cs
{
    public class rfid_CfgStorageMode
    {
        private ushort _stMode;

        public CfgStorageMode StMode
        {
            get => (CfgStorageMode)(byte)_stMode;
            set => _stMode = (byte) value;
        }

        public rfid_CfgStorageMode() { }

        public rfid_CfgStorageMode(CfgStorageMode stMode)
        {
            _stMode = (byte)stMode;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetCfgStorageMode(handle, _stMode);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Set CfgStorageMode() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                // The native getter writes the field in place by ref; StMode then reads only its
                // low byte.
                return NativeMethods.rfidGetCfgStorageMode(handle, ref _stMode);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get CfgStorageMode() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }
}
