namespace unitechRFID.Util.Code
{
    /// <summary>
    /// One result for both the driver's status and the tag's access error.
    /// </summary>
    public enum ResultCode
    {
        Success,
        Busy,
        InvalidParam,
        IncorrectLength,
        IncorrectCrc,
        IncorrectOperation,
        Dll,
        NoTagFound,
        TagLost,
        TagActionNotReply,
        InvalidPassword,
        ZeroKillPassword,
        Unknown
    }
}
