/*
 * Returns a stored image address unchanged as its display URL, mapping null to an empty string.
 */
namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    public static class ImageUtil
    {
        /// <summary>
        /// 图片存储地址转显示地址：下载的存储地址即图片的 URL（打印时也直接下载它）
        /// </summary>
        public static string GetImgUrl(string storageAddress)
        {
            return storageAddress ?? string.Empty;
        }
    }
}
