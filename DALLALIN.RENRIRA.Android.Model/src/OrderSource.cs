/*
 * Order origin: 收银台 is 0, 网店, 拼团 and 团餐 are 20–22, and further sources are 900–902.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderSource
{
    收银台 = 0,
    网店 = 20,
    拼团 = 21,
    团餐 = 22,
    // 调用方使用的名称（同值别名或新值）
    WxTakeoutPay = 网店,
    GroupbyPay = 拼团,
    MeiTuan = 900,
    ELeMe = 901,
    dining = 902,

}
