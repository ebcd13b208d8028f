namespace ServerHelper.Enum
{
    /// <summary>
    /// Result code of a server call. Transfer casts WebExceptionStatus and the server's "state"
    /// numbers into it, so the members carry those numbers.
    /// </summary>
    public enum ErrorCode
    {
        Success = 0,
        ErrorCode_OK = 0,
        FAIL = -1,
        CertificationErrorJsonFail = -2,
        ErrorCode_Http_Timeout = 14,
        ErrorCode_Forbid_Oper = 403,
        FileTooLarge = 413,
        ErrorCode_Server_Timeout = 504
    }
}
