namespace rfid_cs
{
    public enum OperationMode : byte
    {
        Continuous = 0,
        NonContinuous = 1,
    };

    public enum PowerSaveMode : byte
    {
        PowerSavingMode = 0,
        PowerOnMode = 1,
    };

    public enum QueryGroupSelected : byte
    {
        All = 1,
        Deasserted = 2,
        Asserted = 3,
    };

    public enum QueryGroupSession : byte
    {
        S0 = 0,
        S1 = 1,
        S2 = 2,
        S3 = 3,
    };

    public enum QueryGroupTarget : byte
    {
        A = 0,
        B = 1,
    };

    /// <summary>
    /// The values 0x81 to 0x83 come from the reader's packet checks, while Dll flags a failure on
    /// the Windows side rather than from the reader.
    /// </summary>
    public enum RESPONSE_ERRCODE : int
    {
        Success = 0,
        Busy = 1,
        Invalidparam = 2,
        Incorrlen = 0x81,       /** the packet Length is wrong */
        Incorrcrc = 0x82,       /** the packet CRC error */
        Incorreop = 0x83,       /** the Operation code is wrong */
        /// <summary>
        /// This is a single bit flag, so a Windows error may be combined with it into a value that
        /// matches no named member.
        /// </summary>
        Dll = 0x10000000        /* not reader error code, windows system error code */
    }
}
