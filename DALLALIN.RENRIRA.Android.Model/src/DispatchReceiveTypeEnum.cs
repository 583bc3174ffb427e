/*
 * Dispatch receipt kind: head-office direct delivery (0) or store-to-store transfer (1).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum DispatchReceiveTypeEnum
{
    总部直配收货 = 0,
    店间直调收货单 = 1
}
