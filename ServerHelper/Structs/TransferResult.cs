namespace ServerHelper.Structs
{
    /// <summary>
    /// Result of one server request; ParamS holds the "S=..." pair taken from a login cookie.
    /// </summary>
    public class TransferResult : ResponseBase
    {
        public TransferResult()
        {
            ParamS = string.Empty;
        }

        public string ParamS { get; set; }
    }
}
