/*
 * Runs the native CWOff command on the given handle, logs success or failure at debug level, and
 * hands back the native result code unchanged, or RESPONSE_ERRCODE.Dll when the native library
 * cannot be found.
 */
using System;
using unitechRFID.Util.Diagnotics;

namespace rfid_cs
{
    public class rfid_CWOff
    {
        public RESPONSE_ERRCODE Execute(IntPtr handle)
        {
            try
            {
                RESPONSE_ERRCODE resCode = NativeMethods.rfidCWOff(handle);

                if (resCode != RESPONSE_ERRCODE.Success)
                {
                    uniLogger.D(rfid.TAG, $"CWOff() failed - {resCode}");
                }
                else
                {
                    uniLogger.D(rfid.TAG, $"CWOff() success");
                }
                return resCode;
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"CWOff() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }
}
