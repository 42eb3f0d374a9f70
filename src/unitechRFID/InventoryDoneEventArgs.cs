using System;

namespace unitechRFID.Params
{
    /// <summary>
    /// The end of an inventory, with the system and operation errors reported during it.
    /// </summary>
    public class InventoryDoneEventArgs : EventArgs
    {
        public int SystemErrorCode { get; }
        public byte OperationErrorAntennaID { get; }
        public int OperationErrorCode { get; }

        public InventoryDoneEventArgs(int systemErrorCode, byte operationErrorAntennaID, int operationErrorCode)
        {
            SystemErrorCode = systemErrorCode;
            OperationErrorAntennaID = operationErrorAntennaID;
            OperationErrorCode = operationErrorCode;
        }
    }
}
