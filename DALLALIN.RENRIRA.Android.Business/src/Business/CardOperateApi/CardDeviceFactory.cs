/*
 * Chooses and returns the card reader driver configured for this device. Each call reads the
 * global config anew: the enable flag, then a JSON parameter string that is deserialized into a
 * CardReadItem whose brand picks the driver, which is handed the converted port and the baud.
 * Disabled reading, a missing or empty parameter string, or an unlisted brand each end in a
 * NotSupportedException, so callers must be ready to catch it.
 */
using System;
using NLog;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business.CardOperateApi;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class CardDeviceFactory
    {
        public static AbstractCardDeviceApi GetCardDeviceApi()
        {
            // The flag defaults to false, so a missing key counts as disabled.
            var cardreadEnable = BusinessDataCache.Cache.GlobalConfigBoolValue("cardreadEnable", false);
            if (cardreadEnable)
            {
                
                var cardreadParameter = BusinessDataCache.Cache.GlobalConfigStringValue("cardreadParameter");
                if (!string.IsNullOrEmpty(cardreadParameter))
                {
                    var cardReadCfg = JsonUtils.Deserialize<CardReadItem>(cardreadParameter);

                    switch (cardReadCfg.Name)
                    {
                        case CardReadBrandEnum.MiaoHong1:
                        case CardReadBrandEnum.MiaoHong2:
                        case CardReadBrandEnum.Braodcard06:
                        case CardReadBrandEnum.MHDraw51:
                            // These four brand values all map to the same driver with the same
                            // port conversion.
                            return MHCardOperateApi.Instance(MHCardOperateApi.TransPort2MH(cardReadCfg.Port), cardReadCfg.Baud);
                        // LvFei and LFR60 are the same reader (same value).
                        case CardReadBrandEnum.LvFei:
                            // Reuses the other driver's port conversion before handing the port
                            // over.
                            return LFCardOperateApi.Instance(MHCardOperateApi.TransPort2MH(cardReadCfg.Port), cardReadCfg.Baud);
                        default:
                            throw new NotSupportedException("未支持的读卡器设备");
                    }
                }
                else
                {
                    throw new NotSupportedException("未配置读卡器");
                }
            }
            else
            {
                throw new NotSupportedException("未设置启用读卡器");
            }
        }
    }
}
