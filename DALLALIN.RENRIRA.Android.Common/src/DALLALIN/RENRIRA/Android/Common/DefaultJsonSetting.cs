using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 全局 Json 默认设置（JsonConvert.DefaultSettings 使用）
    /// </summary>
    public static class DefaultJsonSetting
    {
        /// <summary>
        /// 日期按 yyyy-MM-dd HH:mm:ss（与接口签名的 timestamp 格式一致），忽略循环引用
        /// </summary>
        public static void SetDefaultSetting(JsonSerializerSettings setting)
        {
            setting.DateFormatString = "yyyy-MM-dd HH:mm:ss";
            setting.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
        }
    }
}
