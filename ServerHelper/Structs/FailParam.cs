/*
 * Extends ParamBase with the display name of the attachment involved.
 */
namespace ServerHelper.Structs
{
    public class FailParam : ParamBase
    {
        public string AttachmentDisplayName { get; set; }
    }
}
