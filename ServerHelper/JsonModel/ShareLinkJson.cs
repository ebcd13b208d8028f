/*
 * Describes one share link as read from JSON: its code and URL, the shared item's path, root, mime
 * type, type and revision, counters for downloads, previews and uploads, create and modify times,
 * expiration, password state and access mode. Every property carries a DataMember name, so each
 * JSON key maps to exactly one property. There is no constructor, so on a new object the strings
 * and object members are null, the counters zero and the flag false.
 */
using System;
using System.Runtime.Serialization;

namespace ServerHelper.JsonModel
{
    [DataContract]
    public class ShareLinkJson
    {
        /// <summary>
        /// Typed as object, so whatever JSON shape arrives under action is kept with no fixed type,
        /// and callers must check its runtime type before use.
        /// </summary>
        [DataMember(Name = "action")]
        public object ActionObj { get; set; }

        [DataMember(Name = "mime_type")]
        public  string mime_type { get; set; } 
        
        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "counter_download")]
        public int Counter_download { get; set; }

        [DataMember(Name = "counter_preview")]
        public int Counter_preview { get; set; }

        [DataMember(Name = "counter_upload")]
        public int Counter_upload { get; set; }

        /// <summary>
        /// Ctime and Mtime are DateTime, so their JSON values must be in a form the serializer can
        /// read as a date, while Expiration below stays a plain string.
        /// </summary>
        [DataMember(Name = "ctime")]
        public DateTime Ctime { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "expiration")]
        public string Expiration { get; set; }

        /// <summary>
        /// Has_password is a separate bool from Password, which is an untyped object that may be
        /// null even when this flag is true.
        /// </summary>
        [DataMember(Name = "has_password")]
        public bool Has_password { get; set; }

        [DataMember(Name = "mode")]
        public string Mode { get; set; }

        [DataMember(Name = "mtime")]
        public DateTime Mtime { get; set; }

        [DataMember(Name = "password")]
        public object Password { get; set; }

        [DataMember(Name = "path")]
        public string path { get; set; }

        [DataMember(Name = "root")]
        public string Root { get; set; }

        /// <summary>
        /// Like ActionObj and Password, this is kept as an untyped object.
        /// </summary>
        [DataMember(Name = "time_util")]
        public object Time_util { get; set; }

        [DataMember(Name = "type")]
        public string type { get; set; }

        [DataMember(Name = "url")]
        public string url { get; set; }

        [DataMember(Name = "access_mode")]
        public int Access_mode { get; set; }

        [DataMember(Name = "user_slug")]
        public string User_slug { get; set; }

        [DataMember(Name = "neid")]
        public string Neid { get; set; }

        [DataMember(Name = "rev")]
        public string Rev { get; set; }

    }
}
