/*
 * Keeps one antenna switch mode value and moves it between this object and the reader behind a
 * handle: Commit sends it through the native setter and Fetch overwrites it from the native
 * getter. Both log the exception and return RESPONSE_ERRCODE.Dll when the native library cannot be
 * found.
 */
using System;
using unitechRFID.Util.Diagnotics;

namespace rfid_cs
{
    public class rfid_AntennaSwitchMode
    {
        private ushort _asMode;

        public AntennaSwitchMode AsMode
        {
            // Only the low byte of the ushort is kept, so a fetched 0x0101 reads as On.
            get => (AntennaSwitchMode)(byte)_asMode;
            set => _asMode = (byte) value;
        }

        public rfid_AntennaSwitchMode() { }

        public rfid_AntennaSwitchMode(AntennaSwitchMode asMode)
        {
            _asMode = (byte)asMode;
        }

        public RESPONSE_ERRCODE Commit(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidSetAntennaSwitchMode(handle, _asMode);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Set AntennaSwitchMode() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }

        public RESPONSE_ERRCODE Fetch(IntPtr handle)
        {
            try
            {
                return NativeMethods.rfidGetAntennaSwitchMode(handle, ref _asMode);
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Get AntennaSwitchMode() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }
}
