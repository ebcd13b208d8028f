/*
 * Result of creating a folder, adding nothing to ResponseBase's code, raw text and error info.
 */
namespace ServerHelper.Structs
{
    public class ResponseCreateFolder : ResponseBase
    {
        public ResponseCreateFolder()
        {
        }
    }
}
