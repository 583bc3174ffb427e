namespace DALLALIN.RENRIRA.Android.Model;

public enum SteelyardBrandEnum
{
    /// <summary>
    /// Values are not in order of declaration; each brand has a fixed number, and 4 to 6, 9 to 12
    /// and 19 are unused.
    /// </summary>
    None = 0,

    /// <summary>
    ///     顶尖PS1X
    /// </summary>
    顶尖PS1X = 1,

    /// <summary>
    ///     顶尖PBX
    /// </summary>
    顶尖PBX = 8,

    /// <summary>
    ///     顶尖OS2
    /// </summary>
    顶尖OS2 = 18,

    /// <summary>
    ///     顶尖PBX 一秤主动发
    /// </summary>
    顶尖PBX一秤主动发 = 14,

    /// <summary>
    ///     凯士PRPLUS404
    /// </summary>
    凯士PRPLUS404 = 2,

    /// <summary>
    ///     凯士PRPLUS216
    /// </summary>
    凯士PRPLUS216 = 3,

    /// <summary>
    ///     耐克斯ADSP
    /// </summary>
    耐克斯ADSP = 7,

    /// <summary>
    ///     大华ACS
    /// </summary>
    大华ACS = 13,

    /// <summary>
    ///     大华ACS一A系列
    /// </summary>
    大华ACS一A系列 = 15,

    /// <summary>
    ///     大华地磅
    /// </summary>
    大华地磅 = 16,

    /// <summary>
    ///     大华ACS一30Ab
    /// </summary>
    大华ACS一30Ab = 17,

    /// <summary>
    ///     大华TCS一300Ab
    /// </summary>
    大华TCS一300Ab = 22,
    /// <summary>
    /// 映拓 is 20 and sits out of order between 22 and 21; check the number, not the position.
    /// </summary>
    映拓 = 20,
    建宇tcs一15 = 21,

    /// <summary>
    ///     迪宝G系列
    /// </summary>
    迪宝G系列 = 23,
    // 调用方使用的名称（同值别名或新值）
    dhAcs_30_A = 900,
    DHACS1A_A30Ab = dhAcs_30_A,
    ytxy = 901,
    DeBaoUIp67 = 902,
    DHIP67 = 903,
    DHKeHu = 904,
    Precia = 905,

}
