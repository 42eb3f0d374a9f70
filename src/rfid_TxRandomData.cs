/*
 * Runs the native TxRandomData command with the given parameters passed by reference, logs success
 * or failure at debug level and returns the native result code. If the native library cannot be
 * found, the exception is logged as an error and RESPONSE_ERRCODE.Dll is returned.
 */
using System;
using unitechRFID.Util.Diagnotics;

namespace rfid_cs
{
    public class rfid_TxRandomData
    {
        public RESPONSE_ERRCODE Execute(IntPtr handle, NativeStructs.TxRandDataParms parms)
        {
            try
            {
                RESPONSE_ERRCODE resCode = NativeMethods.rfidTxRandomData(handle, ref parms);

                if (resCode != RESPONSE_ERRCODE.Success)
                {
                    uniLogger.D(rfid.TAG, $"TxRandomData() failed - {resCode}");
                }
                else
                {
                    uniLogger.D(rfid.TAG, $"TxRandomData() success");
                }
                return resCode;
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"TxRandomData() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }
        }
    }
}
