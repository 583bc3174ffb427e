/*
 * Dispatch variance kind: direct-delivery receipt (0) or inter-store transfer (1).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum DispatchVarianceTypeEnum
{
    直配收货差异 = 0,
    店间直调差异 = 1
}
