/*
 * Recharge states 0–2 with aliases collapsing onto them; for example, Success, SUCCESS and
 * TradeFinished all equal 已充值 (1).
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum RechargeStatusEnum
{
    未充值 = 0,
    已充值 = 1,
    已作废 = 2,
    // 调用方使用的名称（同值别名或新值）
    Unknown = 未充值,
    NotPaid = 未充值,
    WAIT = 未充值,
    Success = 已充值,
    SUCCESS = 已充值,
    TradeFinished = 已充值,
    Cancel = 已作废,

}
