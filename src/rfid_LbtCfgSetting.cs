/*
 * Carries the LbtCfgSetting threshold between caller and reader: Commit sends the held ushort
 * through the native setter and Fetch overwrites it from the native getter. A missing native
 * library is logged and reported as RESPONSE_ERRCODE.Dll.
 */
using System;
using unitechRFID.Util.Diagnotics;

namespace rfid_cs
{
    public class rfid_LbtCfgSetting
    {
        /// <summary>
        /// Unlike the mode wrappers, this field passes the full 16-bit value both ways, with no
        /// byte cast and no range check here.
        /// </summary>
        private ushort _threshold;

        public ushort Threshold
        {
            get => _threshold;
            set => _threshold = value;
        }

        public rfid_LbtCfgSetting() { }

        public rfid_LbtCfgSetting(ushort threshold)
        {
            _threshold = threshold;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetLbtCfgSetting(handle, _threshold);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Set LbtCfgSetting() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetLbtCfgSetting(handle, ref _threshold);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get LbtCfgSetting() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }
}
