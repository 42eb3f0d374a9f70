/*
 * Maps the driver's status codes and the tag access error codes onto the single ResultCode enum,
 * so callers compare one set of values. Each overload is a plain switch, and any value it does not
 * list becomes ResultCode.Unknown.
 */
using rfid_cs;
using unitechRFID.Util.Code;

namespace unitechRFID
{
    public static class ResultCodeConvert
    {
        public static ResultCode ValueOf(RESPONSE_ERRCODE code)
        {
            switch (code)
            {
                case RESPONSE_ERRCODE.Success: return ResultCode.Success;
                case RESPONSE_ERRCODE.Busy: return ResultCode.Busy;
                case RESPONSE_ERRCODE.Invalidparam: return ResultCode.InvalidParam;
                case RESPONSE_ERRCODE.Incorrlen: return ResultCode.IncorrectLength;
                case RESPONSE_ERRCODE.Incorrcrc: return ResultCode.IncorrectCrc;
                case RESPONSE_ERRCODE.Incorreop: return ResultCode.IncorrectOperation;
                case RESPONSE_ERRCODE.Dll: return ResultCode.Dll;
                // Any other value, including an integer cast to the enum that names no member,
                // maps to Unknown.
                default: return ResultCode.Unknown;
            }
        }

        /// <summary>
        /// Tag-side errors from an access reply. Success maps to the same ResultCode.Success as a
        /// driver Success, so the result alone does not tell the two sources apart.
        /// </summary>
        public static ResultCode ValueOf(DataReplyTagAccessErrorCode code)
        {
            switch (code)
            {
                case DataReplyTagAccessErrorCode.Success: return ResultCode.Success;
                case DataReplyTagAccessErrorCode.NoTagFound: return ResultCode.NoTagFound;
                case DataReplyTagAccessErrorCode.TagLost: return ResultCode.TagLost;
                case DataReplyTagAccessErrorCode.TagActionNotReply: return ResultCode.TagActionNotReply;
                case DataReplyTagAccessErrorCode.InvalidPassword: return ResultCode.InvalidPassword;
                case DataReplyTagAccessErrorCode.ZeroKillPassword: return ResultCode.ZeroKillPassword;
                default: return ResultCode.Unknown;
            }
        }
    }
}
