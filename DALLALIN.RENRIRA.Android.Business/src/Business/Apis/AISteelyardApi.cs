/*
 * Fetches and decrypts a full AI scale CD key from the store service, and reports which device
 * used the locally configured key. Both requests carry the current store id and key type 2.
 */
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Business.Apis;

public class AISteelyardApi : BaseApi
{

    /// <summary>
    /// 获取完整的CDKey
    /// </summary>
    /// <returns></returns>
    public async Task<string?> DecodeCDKey(string cdKey)
    {
        // Without a cached auth object or a store id, no request is sent and null is returned.
        if (BusinessDataCache.Cache.Authc == null||string.IsNullOrWhiteSpace(BusinessConsts.StoreId))
        {
            return null;
        }

        var request = new
            { StoreId = BusinessConsts.StoreId, CDKey = cdKey, KeyType = 2 };

        var response = await Post<Dictionary<string, string>>("store.aisteelyard.decodecdkey", request);
        // The Dictionary indexer throws if the response lacks a Salt or Data entry.
        var salt = response["Salt"];
        var data = response["Data"];
        // The decryption key is the returned salt followed by the store id.
        return SecurityUtil.DesDecrypt(salt + BusinessConsts.StoreId, data);
    }

    /// <summary>
    /// 回传本地AI秤CDKey使用情况
    /// </summary>
    /// <returns></returns>
    public async Task UploadCDKeyUsed()
    {
        var cdKey = BusinessDataCache.Cache.GlobalConfigStringValue("aikeycode");
        if (!string.IsNullOrWhiteSpace(cdKey))
        {
            var request = new
                { StoreId = BusinessConsts.StoreId,CDKey = cdKey,KeyType=2 ,Remark=$"{AndroidHelper.GetDeviceName()}-{AndroidHelper.GetDeviceId()}"};

            await Post("store.aisteelyard.usecdkey", request);
        }
    }
}
