/*
 * Scale reading states 0–6 with aliases, plus separate values 900–904. openfail equals 异常 (3),
 * whereas ConnectFail and CommError are distinct codes 902 and 903.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum WeightStatusEnum
{
    稳定 = 0,
    待称重 = 1,
    称重中 = 2,
    异常 = 3,
    负载 = 4,
    超载 = 5,
    未启用 = 6,
    // 调用方使用的名称（同值别名或新值）
    stable = 稳定,
    STABLE = 稳定,
    IsStable = 稳定,
    STABLIZE = 稳定,
    WaitLoad = 904,
    // 各型号秤解析出正重量（稳定读数）时报 normal，称重商品据此取重
    normal = 稳定,
    UNSTABLE = 称重中,
    error = 异常,
    Error = 异常,
    CommError = 903,
    openfail = 异常,
    ConnectFail = 902,
    downout = 负载,
    Connecting = 900,
    WeightClearing = 901,

}
