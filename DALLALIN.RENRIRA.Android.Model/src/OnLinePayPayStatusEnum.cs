/*
 * Three online payment states 0–2, with many aliases collapsing onto them; for example, Pay and
 * NoPay both equal 初始 (0).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum OnLinePayPayStatusEnum
{
    初始 = 0,
    成功 = 1,
    失败 = 2,
    // 调用方使用的名称（同值别名或新值）
    新增 = 初始,
    Initial = 初始,
    NoPay = 初始,
    Pay = 初始,
    支付成功 = 成功,
    PaySuccess = 成功,
    Success = 成功,
    PaySucc = 成功,
    已支付 = 成功,
    支付失败 = 失败,
    PayFail = 失败,
    FaildPay = 失败,
    Failure = 失败,

}
