/*
 * What a menu tile update carries: a count (0) or a name (1).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum MenuTileNotifyType
{
    数量 = 0,
    名字 = 1
}
