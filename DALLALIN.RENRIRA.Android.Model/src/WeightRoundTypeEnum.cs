/*
 * Weight rounding: to nearest (0), up (1), down (2), or none (3).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum WeightRoundTypeEnum
{
    四舍五入取整 = 0,
    向上取整 = 1,
    向下取整 = 2,
    不处理 = 3
}
