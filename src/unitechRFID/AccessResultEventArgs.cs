using System;
using rfid_cs;
using unitechRFID.Util.Code;

namespace unitechRFID.Params
{
    /// <summary>
    /// The outcome of one read, write, block write, lock or kill. Data holds the ASCII bytes of the
    /// hex text that was read or written.
    /// </summary>
    public class AccessResultEventArgs : EventArgs
    {
        public byte[] EPC { get; }
        public byte[] Data { get; }
        public ResultCode Result { get; }
        public ActionState Action { get; }
        public BankType Bank { get; }
        public bool Success { get; }

        public AccessResultEventArgs(byte[] epc, byte[] data, ResultCode result, ActionState action, BankType bank, bool success = false)
        {
            EPC = epc;
            Data = data;
            Result = result;
            Action = action;
            Bank = bank;
            Success = success;
        }
    }
}
