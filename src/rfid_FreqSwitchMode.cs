/*
 * Wraps the frequency switch mode setting: the value is held locally, Commit pushes it to the
 * reader behind the handle through a native setter, and Fetch pulls the reader's value back into
 * the same field. A missing native library is logged and returned as RESPONSE_ERRCODE.Dll.
 */
using System;
using unitechRFID.Util.Diagnotics;

namespace rfid_cs
{
    public class rfid_FreqSwitchMode
    {
        private ushort _fsMode;

        public FreqSwitchMode FsMode
        {
            get => (FreqSwitchMode)(byte)_fsMode;
            set => _fsMode = (byte) value;
        }

        public rfid_FreqSwitchMode() { }

        public rfid_FreqSwitchMode(FreqSwitchMode fsMode)
        {
            // The enum is stored through a byte cast, so the ushort field holds only the enum's
            // byte value.
            _fsMode = (byte)fsMode;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetFreqSwitchMode(handle, _fsMode);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Set FreqSwitchMode() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetFreqSwitchMode(handle, ref _fsMode);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get FreqSwitchMode() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }
}
