/*
 * Maps an object to another type by a JSON round trip. Properties match by name, ignoring case
 * when the JSON is read back.
 */
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Common
{
    public static class ObjectConvertUtil
    {
        /// <summary>
        /// 按属性名（不区分大小写）把 source 映射为新的 T，类型不符的字段跳过
        /// </summary>
        public static T GetMapperModelByModel<T, TSource>(TSource source)
        {
            if (source == null) return default;
            var settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Error = (sender, args) => args.ErrorContext.Handled = true,
            };
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source, settings), settings);
        }
    }
}
