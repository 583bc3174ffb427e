namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     消息显示类型
/// </summary>
public enum MsgShowType
{
    /// <summary>
    ///     模态窗口
    /// </summary>
    dialog = 0,

    /// <summary>
    ///     桌面弹窗
    /// </summary>
    desktopMsg = 1,

    /// <summary>
    ///     toast
    /// </summary>
    toast = 2,
    // 调用方使用的名称（同值别名或新值）
    TOP = toast,

}
