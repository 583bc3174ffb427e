/*
 * Wraps a BootstrapBlazor AlertDialog as a reusable prompt. SetContent sets the text and clears
 * earlier buttons, and ShowClose appends a button with its action. Show maps the dialog result
 * back to a button, with the first button as confirm and the second as cancel.
 */
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Services;

/// <summary>
/// 提示框：SetContent 设内容，ShowClose 加一个关闭按钮（按钮文字和关闭后执行的动作，先加的为确认键），Show 显示
/// </summary>
public class MsgDialog
{
    private readonly AlertDialog _alertDialog;
    private string _content = string.Empty;
    private readonly List<(string Text, Action OnClose)> _buttons = new();

    public MsgDialog(AlertDialog alertDialog)
    {
        _alertDialog = alertDialog;
    }

    public void SetContent(string content)
    {
        _content = content;
        _buttons.Clear();
    }

    public void ShowClose(string text, Action onClose)
    {
        _buttons.Add((text, onClose));
    }

    /// <summary>
    /// 显示后即返回；按下按钮时执行该按钮的动作，直接关掉提示框时不执行
    /// </summary>
    public async void Show()
    {
        try
        {
            // At least one button must have been added, since the first button's text is read. The
            // second button is shown only when two exist.
            var result = await _alertDialog.ShowConfirm(_content, "操作提示", _buttons.Count > 1, true, Size.Small, _buttons[0].Text, _buttons.Count > 1 ? _buttons[1].Text : "取消");
            // Yes maps to the first button and No to the second. Any other result gives -1 and
            // runs nothing.
            var index = result == DialogResult.Yes ? 0 : result == DialogResult.No ? 1 : -1;
            if (index >= 0 && index < _buttons.Count)
            {
                _buttons[index].OnClose();
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error(ex, "提示框异常");
        }
    }
}
