namespace ServerHelper.Enum
{
    /// <summary>
    /// Level of a log line written by the transfer engine's log callback.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
