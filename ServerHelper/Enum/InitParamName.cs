namespace ServerHelper.Enum
{
    /// <summary>
    /// Parameter names handed to the transfer engine's SetParam, as numbers.
    /// </summary>
    public enum InitParamName
    {
        IPN_serverHost = 0,
        IPN_dataServerHost = 1,
        IPN_session = 2,
        IPN_language = 3,
        IPN_userDataPath = 4,
        IPN_s_symbol = 5
    }
}
