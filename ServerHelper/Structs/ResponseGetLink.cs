/*
 * Result of fetching a link. It adds a watermark download URL, a preview link, a preview delivery
 * URL and a download link, all starting as empty strings. It also adds an integer access mode
 * starting at zero, so a new object holds no null links.
 */
namespace ServerHelper.Structs
{
    public class ResponseGetLink : ResponseBase
    {
        public ResponseGetLink()
        {
            WatermarkDownloadUrl = string.Empty;
            PreviewLink = string.Empty;
            Preview_delivery_url = string.Empty;
            DownloadLink = string.Empty;
            AccessMode = 0;
        }

        public string WatermarkDownloadUrl { get; set; }
        public string PreviewLink { get; set; }
        public string Preview_delivery_url { get; set; }

        public string DownloadLink { get; set; }

        public int AccessMode { get; set; }
    }
}
