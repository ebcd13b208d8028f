namespace ServerHelper.Enum
{
    /// <summary>
    /// Save: take the session cookie from the reply (login). Used: send the saved cookie.
    /// </summary>
    public enum CookieMode
    {
        Save,
        Used
    }
}
