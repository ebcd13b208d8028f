/*
 * Extends ParamBase with progress figures: a value, two time strings, an attachment name, two
 * upload lengths and a speed display flag that starts false.
 */
namespace ServerHelper.Structs
{
    public class ProgressParam : ParamBase
    {
        public ProgressParam()
        {
            IsDisplaySpeed = false;

        }

        public int Value { get; set; }

        public string OutTime { get; set; }

        public string RestTime { get; set; }

        public string AttachmentDisplayName { get; set; }

        public long NowUploadLength { get; set; }

        public long PastUploadLength { get; set; }

        public bool IsDisplaySpeed { get; set; }
    }
}
