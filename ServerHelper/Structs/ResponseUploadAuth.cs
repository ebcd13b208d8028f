/*
 * Result of an upload authorization call, adding nothing to ResponseBase's code, raw text and
 * error info.
 */
namespace ServerHelper.Structs
{
    public class ResponseUploadAuth : ResponseBase
    {
        public ResponseUploadAuth()
        {
        }
    }
}
