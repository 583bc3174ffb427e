/*
 * Holds display options in two regions: older fields for font, product image, an interval,
 * directory image and caption, and a newer int Mode. Only JsonProperty members serialize, and
 * equality compares the JsonUtils.Serialize text of both objects, so old and new fields both take
 * part.
 */
using Newtonsoft.Json;
using System;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 副屏参数
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ViceSettingParam : IEquatable<ViceSettingParam>
    {
        #region 旧的参数

        [JsonProperty(PropertyName = "font")]
        public SystemFont Font { get; set; } = SystemFont.正常;

        /// <summary>
        /// Defaults to true, so JSON without this key still leaves the flag on.
        /// </summary>
        [JsonProperty(PropertyName = "showProductImage")]
        public bool ShowProductImage { get; set; } = true;

        /// <summary>
        /// Defaults to 3 when the key is absent; the unit is not fixed by this code.
        /// </summary>
        [JsonProperty(PropertyName = "picLunboInterval")]
        public int PicLunboInterval { get; set; } = 3;

        [JsonProperty(PropertyName = "chooseDirectoryImage")]
        public bool ChooseDirectoryImage { get; set; }

        [JsonProperty(PropertyName = "showCaption")]
        public bool ShowCaption { get; set; }

        #endregion

        #region 新的参数

        /// <summary>
        /// 副屏显示模式
        /// 0：标准(付款码)
        /// 1：Lcd屏
        /// 2：视频
        /// 3：图片
        /// </summary>
        [JsonProperty(PropertyName = "mode")]
        public int Mode { get; set; }

        #endregion

        public bool Equals(ViceSettingParam other)
        {
            // Null never matches, and the check keeps Serialize from being given null.
            if (other is null)
            {
                return false;
            }
            return JsonUtils.Serialize(this).Equals(JsonUtils.Serialize(other));
        }
    }
}
