/*
 * Sends a firmware file to the reader and then starts the update. Execute checks the path, reads
 * the whole file, announces its name and length to the native side, and streams it in chunks of at
 * most NativeDefines.MAX_SENDFILE_SIZE bytes. It then asks for the update in the chosen Mode, and
 * any non-success native code is returned at once. ProgressRate climbs with each chunk and raises
 * rfid's progress event, while CancelUpdate is polled before each chunk.
 */
using System;
using System.IO;
using System.Linq;
using unitechRFID.Util.Diagnotics;

namespace rfid_cs
{
    public class rfid_FirmwareUpdate
    {
        private double _progressRate;
        private bool _cancelUpdate;

        private FwUpdateMode _mode = FwUpdateMode.YModemUpdateMode;

        public bool CancelUpdate
        {
            get => _cancelUpdate;
            set => _cancelUpdate = value;
        }

        public double ProgressRate
        {
            get => _progressRate;
            private set
            {
                // Values are rounded to two decimals and the event fires only through this setter;
                // Execute's direct writes to _progressRate reset it without firing the event.
                _progressRate = Math.Round(value, 2);
                rfid.TriggerProgressRateEvent(_progressRate);
            }
        }

        public FwUpdateMode Mode
        {
            get => _mode;
            set => _mode = value;
        }

        public RESPONSE_ERRCODE Execute(IntPtr handle, string filename)
        {
            // The flag is cleared on each run, so a cancel left over from an earlier run does not
            // stop this one.
            _cancelUpdate = false;
            _progressRate = 0;

            try
            {
                if (!CheckFile(filename))
                {
                    return RESPONSE_ERRCODE.Invalidparam;
                }
            }
            catch
            {
                // Any exception thrown during the check is also reported as Invalidparam.
                return RESPONSE_ERRCODE.Invalidparam;
            }

            RESPONSE_ERRCODE resCode;
            // Only a missing native library is caught by this block; other exceptions, such as a
            // failed file read, reach the caller.
            try
            {
                byte[] fwBytes = File.ReadAllBytes(filename);

                int fwBytesLeftLen = fwBytes.Length;
                int lastChunkLen = fwBytesLeftLen % NativeDefines.MAX_SENDFILE_SIZE;
                // Rounds the chunk count up and splits 100 among the chunks: 2500 bytes give 2
                // full chunks plus 452 bytes, so 3 chunks of about 33.333 each.
                double progressUnit = 100.0 / ((fwBytesLeftLen / NativeDefines.MAX_SENDFILE_SIZE) + ((lastChunkLen == 0) ? 0 : 1));

                resCode = NativeMethods.rfidStartFwFileTransfer(handle, filename, fwBytesLeftLen);
                if (resCode != RESPONSE_ERRCODE.Success)
                {
                    return resCode;
                }

                int fileDataPackagedOffset = 0;
                while (fwBytesLeftLen > 0)
                {
                    if (CancelUpdate)
                    {
                        uniLogger.I(rfid.TAG, "Cancel Firmware Update.");
                        _progressRate = 0;
                        return RESPONSE_ERRCODE.Dll;
                    }

                    int fileDataPackagedLen = Math.Min(NativeDefines.MAX_SENDFILE_SIZE, fwBytesLeftLen);
                    resCode = NativeMethods.rfidSendFwFileData(
                        handle,
                        fwBytes.Skip(fileDataPackagedOffset).Take(fileDataPackagedLen).ToArray(),
                        fileDataPackagedLen);

                    if (resCode != RESPONSE_ERRCODE.Success)
                    {
                        return resCode;
                    }

                    // Rounding at each step makes the sum overshoot: 33.33, then 66.67, then
                    // 100.003, which is clamped to 100.
                    if (_progressRate + progressUnit > 100)
                    {
                        ProgressRate = 100;
                    }
                    else
                    {
                        ProgressRate += progressUnit;
                    }

                    // Subtracting a full chunk even after a short last one drives the count to
                    // zero or below, which ends the loop.
                    fwBytesLeftLen -= NativeDefines.MAX_SENDFILE_SIZE;
                    fileDataPackagedOffset += NativeDefines.MAX_SENDFILE_SIZE;
                }

                ProgressRate = 100;

                resCode = NativeMethods.rfidStartFwUpdate(handle, (byte)_mode);
                if (resCode != RESPONSE_ERRCODE.Success)
                {
                    return resCode;
                }
            }
            catch (DllNotFoundException e)
            {
                uniLogger.E(rfid.TAG, $"Firmware Update() exception - {e}");
                return RESPONSE_ERRCODE.Dll;
            }

            return resCode;
        }

        private bool CheckFile(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            if (!File.Exists(filename))
            {
                uniLogger.E(rfid.TAG, "File '" + filename + "' not found.");
                return false;
            }

            return true;
        }
    }
}
