/*
 * Maps one box entry's JSON record: path, path type, neid, prefixneid, from, rev and nsid, all
 * kept as strings. TaskInfo embeds one under the key box_file.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    /// <summary>
    /// 应用箱 实体类
    /// </summary>
    [DataContract]
    public class EntryBox
    {
        public EntryBox()
        {
            // Only Path defaults to empty; the other strings stay null on a new object.
            Path = string.Empty;
        }

        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "pathtype")]
        public string Pathtype { get; set; }

        [DataMember(Name = "neid")]
        public string Neid { get; set; }

        [DataMember(Name = "prefixneid")]
        public string Prefixneid { get; set; }

        [DataMember(Name = "from")]
        public string From { get; set; }

        [DataMember(Name = "rev")]
        public string Rev { get; set; }

        [DataMember(Name = "nsid")]
        public string Nsid { get; set; }
    }
}
