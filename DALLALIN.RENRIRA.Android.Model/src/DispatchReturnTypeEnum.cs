/*
 * Two return kinds, ZT = 0 and DT = 1; zero is also the default.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum DispatchReturnTypeEnum
{
    ZT = 0,
    DT = 1
}
