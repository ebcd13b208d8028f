/*
 * Holds a configuration entry as name, value and id strings, each with a DataMember name, though
 * the class itself carries no DataContract attribute.
 */
using ServerHelper.JsonModel;
using System.Runtime.Serialization;

namespace ServerHelper.JsonModel
{
    class LDServerConfig
    {
        /// <summary>
        /// 名称
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        [DataMember(Name = "value")]
        public string Value { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }
    }
}
