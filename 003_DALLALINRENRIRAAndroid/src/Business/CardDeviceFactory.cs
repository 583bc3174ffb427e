using System;

using DALLALIN.RENRIRA.Android.Business.CardOperateApi;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business;
/// <summary>
/// Picks the card reader driver from global config; every path that yields no reader throws
/// NotSupportedException, so callers never receive null.
/// </summary>
public class CardDeviceFactory
{
    public static AbstractCardDeviceApi GetCardDeviceApi()
    {

        bool enable = BusinessDataCache.Cache.GlobalConfigBoolValue("cardreadEnable");
        if (enable)
        {
            string parameter = BusinessDataCache.Cache.GlobalConfigStringValue("cardreadParameter");

            if (!string.IsNullOrEmpty(parameter))
            {
                var item = JsonUtils.Deserialize<CardReadItem>(parameter);

                switch (item.Name)
                {
                    case CardReadBrandEnum.Braodcard06:
                    case CardReadBrandEnum.MHDraw51:
                        return MHCardOperateApi.Instance(MHCardOperateApi.TransPort2MH(item.Port), item.Baud);
                    // LFR60 reuses the MH port translation, so its port is configured in the same
                    // form as the MH readers.
                    case CardReadBrandEnum.LFR60:
                        return LFCardOperateApi.Instance(MHCardOperateApi.TransPort2MH(item.Port), item.Baud);
                    default:
                        throw new NotSupportedException("未支持的读卡器设备");
                }
            }


            throw new NotSupportedException("未配置读卡器");
        }

        throw new NotSupportedException("未设置启用读卡器");
    }
}
