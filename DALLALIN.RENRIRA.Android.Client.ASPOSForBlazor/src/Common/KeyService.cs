/*
 * Groups keystrokes from a ScanKeyManager into bursts and passes each burst to the callback of the
 * most recently registered component. OnKeyCallback queues each key, stamps its time and enables a
 * 30 ms timer. On each tick a burst ends if the last key was a function key or at least 30 ms have
 * passed since it arrived, and OnKeyInputFinished then drains the queue into the callback.
 * Registrations form a stack: unregistering a component also drops everything registered after it
 * and restores the entry below.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Timers;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using Color = BootstrapBlazor.Components.Color;


namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Common;

public class KeyService : IDisposable
{
    /// <summary>
    /// Callback of the top registration; when null, finished bursts are drained and dropped.
    /// </summary>
    private Func<List<InputKey>, Task>? _curKeyInputCallback;
    private BaseComponent? _curKeyInputCallbackComponent;
    private ScanKeyManager _scanKeyManager;
    private readonly System.Timers.Timer _timer;
    /// <summary>
    /// Registrations in order, with the current one last.
    /// </summary>
    private List<(BaseComponent Comp, Func<List<InputKey>, Task>? Callback)> _keyInputCallbacks
    { get; set; } = new();
    /// <summary>
    /// Milliseconds used both as the timer period and as the quiet gap that ends a burst.
    /// </summary>
    private int _interval = 30;
    /// <summary>
    /// Stopwatch timestamp of the latest key; 0 means no burst is pending.
    /// </summary>
    private long _lastTick = 0;
    private bool _isFunctionKey = false;
    private ConcurrentQueue<InputKey> _inputKeys = new();
    public KeyService(ScanKeyManager scanKeyManager)
    {
        _scanKeyManager = scanKeyManager;
        // Every scanned key now arrives through OnKeyCallback.
        _scanKeyManager.BindCallback(OnKeyCallback);
        Console.WriteLine($"KeyService 构造函数，间隔：{_interval}ms");
        _timer = new System.Timers.Timer();
        _timer.Interval = _interval;
        _timer.Elapsed += _timer_Elapsed;
        // The timer stays off until the first key arrives.
        _timer.Enabled = false;
    }

    /// <summary>
    /// Event handlers must return void; OnTimerExecute catches its own exceptions, so none escape
    /// this method.
    /// </summary>
    private async void _timer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        Console.WriteLine($"[{Thread.CurrentThread.ManagedThreadId}]_timer_Elapsed执行");
        await OnTimerExecute();
    }
    private async Task OnTimerExecute()
    {
        try
        {
            // A tick after ResumeSetting has cleared the state does nothing.
            if (_lastTick > 0)
            {
                if (_isFunctionKey == true)
                {
                    //最后一位是功能键，认为一次输入结束
                    await OnKeyInputFinished();
                }
                else
                {
                    // Example: a key arrives 20 ms before a tick, so 20 < 30 and the burst
                    // continues; the next tick, 30 ms later, sees 50 ms and ends it.
                    var time = Stopwatch.GetElapsedTime(_lastTick);
                    if (time.TotalMilliseconds >= _interval)
                    {
                        //超过时间，认为一次输入结束
                        await OnKeyInputFinished();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("[OnTimerExecute]", ex);
        }
    }

    public async Task OnKeyInputFinished()
    {
        // Reset comes before the drain, so keys that arrive while the handler runs restart the
        // timer and form the next burst.
        ResumeSetting();
        var keys = GetInputKeysList();
        // Both branches pass the whole list; an empty drain, such as a second tick that finds
        // nothing queued, makes no call.
        if (keys.Count > 1)
        {
            if (_curKeyInputCallback != null)
            {
                await _curKeyInputCallback.Invoke(keys);
            }
        }
        else if (keys.LastOrDefault() != null)
        {
            if (_curKeyInputCallback != null)
            {
                await _curKeyInputCallback.Invoke(keys);
            }
        }
    }

    private List<InputKey> GetInputKeysList()
    {
        var list = new List<InputKey>();
        // Keys queued while draining are included in this burst.
        while (!_inputKeys.IsEmpty)
        {
            if (_inputKeys.TryDequeue(out InputKey key))
            {
                list.Add(key);
            }
        }
        return list;
    }
    private void ResumeSetting()
    {
        _lastTick = 0;
        _isFunctionKey = false;
        _timer.Enabled = false;
    }
    public void Dispose()
    {
        _scanKeyManager?.UnBindCallback();
        _timer?.Dispose();
    }
    /// <summary>
    /// Called for every key; enabling the timer is what starts burst detection.
    /// </summary>
    public void OnKeyCallback(InputKey key)
    {
        Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(key));
        //键盘按下时的回调
        _isFunctionKey = key.IsFunctionKey;
        _lastTick = Stopwatch.GetTimestamp();
        _inputKeys.Enqueue(key);
        _timer.Enabled = true;
    }

    /// <summary>
    /// 注册按键输入的回调方法
    /// </summary>
    /// <param name="comp"></param>
    /// <param name="callback"></param>
    public void RegisterKeyInputCallback(BaseComponent comp, Func<List<InputKey>, Task>? callback = null)
    {
        // The newest registration becomes current at once.
        _curKeyInputCallbackComponent = comp;
        _curKeyInputCallback = callback;
        _keyInputCallbacks.Add((comp, _curKeyInputCallback));
        Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]注册键盘输入");
    }

    public void UnRegisterKeyInputCallback(BaseComponent comp)
    {
        if (_keyInputCallbacks.Count > 0)
        {
            int index = GetIndexForKeyInputCallback(comp);
            if (index >= 0)
            {
                // Removing from the found index to the end drops comp and all later entries; e.g.
                // with A, B, C registered, unregistering B leaves A current, and an emptied list
                // yields null for both fields.
                int removeCount = _keyInputCallbacks.Count - index;
                _keyInputCallbacks.RemoveRange(index, removeCount);
                var (lastComp, lastCallback) = _keyInputCallbacks.LastOrDefault();
                _curKeyInputCallbackComponent = lastComp;
                _curKeyInputCallback = lastCallback;
                Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]取消注册键盘输入，共取消{removeCount}个对象");
            }
            else
            {
                Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]取消注册键盘输入，没有找到可取消的对象");
            }
        }
        else
        {
            Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]取消注册键盘输入时，对象列表为空");
        }
    }

    /// <summary>
    /// Returns the earliest matching entry, or -1 if comp is not registered.
    /// </summary>
    private int GetIndexForKeyInputCallback(BaseComponent comp)
    {
        int index = -1;
        for (var i = 0; i < _keyInputCallbacks.Count; i++)
        {
            var (lastComp, lastCallback) = _keyInputCallbacks[i];
            if (lastComp == comp)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// comp is used only for the log line; every registration is cleared.
    /// </summary>
    public void ClearAllRegisterKeyInputCallback(BaseComponent comp)
    {
        Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]清空键盘输入回调");
        _curKeyInputCallbackComponent = null;
        _curKeyInputCallback = null;
        _keyInputCallbacks.Clear();
    }
}
