using System;

namespace unitechRFID.Params
{
    /// <summary>
    /// One tag report from an inventory. EPC and TID hold the ASCII bytes of their hex text, PC
    /// holds the PC word big-endian.
    /// </summary>
    public class TagReadEventArgs : EventArgs
    {
        public byte[] EPC { get; }
        public byte[] TID { get; }
        public byte[] PC { get; }
        public short Antenna { get; }
        public int Frequency { get; }
        public int RSSI { get; }
        public short Phase { get; }
        public bool Valid { get; }
        public int Percent { get; }

        public TagReadEventArgs(byte[] epc, byte[] tid, byte[] pc, short antenna, int frequency, int rssi, short phase, bool valid, int percent)
        {
            EPC = epc;
            TID = tid;
            PC = pc;
            Antenna = antenna;
            Frequency = frequency;
            RSSI = rssi;
            Phase = phase;
            Valid = valid;
            Percent = percent;
        }
    }
}
