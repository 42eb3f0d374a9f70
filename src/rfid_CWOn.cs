/*
 * Runs the native CWOn command with the given parameters passed by reference, logs the outcome at
 * debug level and returns the native result code. When the native library is missing, it logs the
 * exception as an error and returns RESPONSE_ERRCODE.Dll.
 */
using System;
using unitechRFID.Util.Diagnotics;

namespace rfid_cs
{
    public class rfid_CWOn
    {
        public RESPONSE_ERRCODE Execute(IntPtr handle, NativeStructs.CWParms parms)
        {
            try
            {
                RESPONSE_ERRCODE resCode = NativeMethods.rfidCWOn(handle, ref parms);

                if (resCode != RESPONSE_ERRCODE.Success)
                {
                    uniLogger.D(rfid.TAG, $"CWOn() failed - {resCode}");
                }
                else
                {
                    uniLogger.D(rfid.TAG, $"CWOn() success");
                }
                return resCode;
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"CWOn() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }
}
