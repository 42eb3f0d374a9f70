/*
 * Keeps a power save mode value for the reader behind a handle: Commit writes it through the
 * native setter, and Fetch reads it back into the field through the native getter. A missing
 * native library is logged and yields RESPONSE_ERRCODE.Dll.
 */
using System;
using unitechRFID.Util.Diagnotics;

namespace rfid_cs
{
    public class rfid_PowerSaveMode
    {
        private ushort _psMode;

        public PowerSaveMode PsMode
        {
            // Casting through byte drops the field's high byte, so a native value of 0x0100 would
            // read as member 0.
            get => (PowerSaveMode)(byte)_psMode;
            set => _psMode = (byte) value;
        }

        public rfid_PowerSaveMode() { }

        public rfid_PowerSaveMode(PowerSaveMode psMode)
        {
            _psMode = (byte)psMode;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetPowerSaveMode(handle, _psMode);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Set PowerSaveMode() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetPowerSaveMode(handle, ref _psMode);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get PowerSaveMode() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }
}
