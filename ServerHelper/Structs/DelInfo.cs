/*
 * Carries one local path from an update's delete list under the JSON key delLocalPath, starting as
 * an empty string rather than null.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class DelInfo
    {
        public DelInfo()
        {
            DelLocalPath = string.Empty;
        }

        [DataMember(Name = "delLocalPath")]
        public string DelLocalPath { get; set; }
    }
}
