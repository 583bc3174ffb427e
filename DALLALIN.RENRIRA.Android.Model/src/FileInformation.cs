/*
 * Describes one file as a JSON object with its name, full name, type, last write time and length.
 * It has no table mapping and no logic, and OptIn keeps any member without JsonProperty out of the
 * payload.
 */
using System;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 文件信息
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class FileInformation
    {
        /// <summary>
        /// 文件名(带扩展名)
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public String Name
        {
            get; set;
        }

        /// <summary>
        /// 文件全名
        /// </summary>
        [JsonProperty(PropertyName = "fullName")]
        public String FullName
        {
            get; set;
        }

        /// <summary>
        /// 文件类型
        /// </summary>
        [JsonProperty(PropertyName = "fileType")]
        public FileType FileType
        {
            // An enum with no converter attribute, so Newtonsoft writes it as its number unless
            // serializer settings add a string converter.
            get; set;
        }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        [JsonProperty(PropertyName = "lastWriteTime")]
        public String LastWriteTime
        {
            get; set;
        }
        /// <summary>
        /// 文件长度
        /// </summary>
        [JsonProperty(PropertyName = "length")]
        public Int64 Length
        {
            get; set;
        }
    }
}
