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
    快递 = 5 //快递
}
