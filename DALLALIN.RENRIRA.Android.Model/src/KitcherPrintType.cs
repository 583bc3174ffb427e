/*
 * Kitchen ticket split: per dish (0), per subcategory (1) or per table (2).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum KitcherPrintType
{
    一菜一单 = 0,
    一小类一单 = 1,
    一桌一单 = 2
}
