/*
 * Describes the JSON reply to a file upload. The reply has an overall status and message, plus an
 * uploadResult array whose entries each report on one file. Both classes use opt-in serialization,
 * so only their marked properties are bound.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Model
{
    [JsonObject(MemberSerialization.OptIn), Serializable]
    public class UploadDataFileResp
    {
        [JsonProperty(PropertyName = "status")]
        public Boolean Status { get; set; }

        [JsonProperty(PropertyName = "message")]
        public String? Message { get; set; }

        /// <summary>
        /// UploadResultList stays null when the reply has no uploadResult key, so check it before
        /// iterating.
        /// </summary>
        [JsonProperty(PropertyName = "uploadResult")]
        public List<UploadResult>? UploadResultList { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn), Serializable]
    public class UploadResult
    {
        [JsonProperty(PropertyName = "status")]
        public Boolean Status { get; set; }

        [JsonProperty(PropertyName = "message")]
        public String? Message { get; set; }

        [JsonProperty(PropertyName = "storageType")]
        public String? StorageType { get; set; }

        [JsonProperty(PropertyName = "fileName")]
        public String? FileName { get; set; }

        [JsonProperty(PropertyName = "mimeType")]
        public String? MimeType { get; set; }

        /// <summary>
        /// Length arrives as a string rather than a number, so a caller needs to parse it before
        /// using it as a size.
        /// </summary>
        [JsonProperty(PropertyName = "length")]
        public String? Length { get; set; }

        [JsonProperty(PropertyName = "isImage")]
        public Boolean IsImage { get; set; }

        /// <summary>
        /// Width and Height hold 0 when the reply omits them.
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        public int Width { get; set; }

        [JsonProperty(PropertyName = "height")]
        public int Height { get; set; }

        [JsonProperty(PropertyName = "link")]
        public String? Link { get; set; }
    }

}
