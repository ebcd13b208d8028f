/*
 * Abstract base for attachment parameters: the mail item and attachment kept as untyped objects,
 * plus the attachment's display name, cache path and size in a long. SaveParam extends it.
 */
namespace ServerHelper.Structs
{
    public abstract class ParamBase
    {
        public object MailitemObj { get; set; }
        public object AttachmentObj { get; set; }
        public string AttachmentDisplayName { get; set; }
        public string AttachmentCacheSafePath { get; set; }
        public long AttachmentSize { get; set; }
    }
}
