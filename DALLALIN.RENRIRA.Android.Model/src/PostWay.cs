namespace DALLALIN.RENRIRA.Android.Model;

public enum PostWay
{
    /// <summary>
    /// The value 2 is not used here.
    /// </summary>
    自提 = 0, //自提
    外送 = 1, //外送
    外带 = 3, //外带
    外卖 = 4, //外卖
    快递 = 5,
    // 调用方使用的名称（同值别名或新值）
    SelfLift = 自提,
    PickUp = 自提,
    店内自提 = 自提,
    HomeDelivery = 外送,
    配送 = 外送,
 //快递
}
