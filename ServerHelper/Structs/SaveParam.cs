/*
 * Adds a cache path for the attachment to the fields inherited from ParamBase.
 */
namespace ServerHelper.Structs
{
    public class SaveParam : ParamBase
    {
        public string AttachmentCachePath { get; set; }
    }
}
