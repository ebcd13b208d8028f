/*
 * Result of creating a link: adds the link URL, which starts empty, and an integer access mode,
 * which starts at zero.
 */
namespace ServerHelper.Structs
{
    public class ResponseCreateLink : ResponseBase
    {
        public ResponseCreateLink()
        {
            Url = string.Empty;
            AccessMode = 0;
        }

        public string Url { get; set; }

        public int AccessMode { get; set; }
    }
}
