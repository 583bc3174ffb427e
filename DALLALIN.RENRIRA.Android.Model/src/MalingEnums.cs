/*
 * Rounding-off modes 0–11 for sale amounts, to the yuan, the jiao, half a yuan, or 5, 10 or 100
 * yuan. The English and Chinese aliases reuse these numbers; for example, Mantissa0_5Trunc equals
 * 向下抹零到5角 (7).
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;

namespace DALLALIN.RENRIRA.Android.Model;

public enum MalingEnums
{
    None = 0,

    四舍五入到元 = 1,

    向下抹零到元 = 2,

    向上抹零到元 = 3,

    四舍五入到角 = 4,

    向下抹零到角 = 5,

    向上抹零到角 = 6,

    向下抹零到5角 = 7,

    向上抹零到5角 = 8,

    向下抹零到5元 = 9,

    向下抹零到10元 = 10,

    向下抹零到100元 = 11,
    // 调用方使用的名称（同值别名或新值）
    Round = 四舍五入到元,
    全舍去 = 向下抹零到元,
    TruncPlus = 向上抹零到元,
    Mantissa2Round = 四舍五入到角,
    Mantissa2Trunc = 向下抹零到角,
    Mantissa0_5Trunc = 向下抹零到5角,
    Mantissa10Trunc = 向下抹零到10元,
    Mantissa100Trunc = 向下抹零到100元,

}
