namespace ServerHelper.Structs
{
    /// <summary>
    /// Cloud file entry handed to the transfer engine as JSON (the names are the JSON keys).
    /// </summary>
    public class SBoxFileInfomation
    {
        public int isdir { get; set; }

        public long size { get; set; }

        public string from { get; set; }

        public string neid { get; set; }

        public string pathtype { get; set; }

        public string prefixneid { get; set; }

        public string rev { get; set; }

        public string path { get; set; }
    }
}
