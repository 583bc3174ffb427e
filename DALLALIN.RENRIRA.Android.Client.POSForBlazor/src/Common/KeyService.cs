/*
 * Collects key events from the scan-key manager into a queue and treats each burst of keys as one
 * input, checked on a 30 ms timer. OnKeyCallback enqueues a key, stamps the time and enables the
 * timer, all under _keyLock. Each timer tick runs OnTimerExecute, which calls OnKeyInputFinished
 * once the burst has ended. That method drains the queue, sends multi-key bursts to the current
 * input callback and single keys to a matching shortcut (or else the input callback), then
 * disables the timer if no new keys are waiting. Components push shortcut tables and input
 * callbacks onto two stacks, and the last entry of each is the current target.
 */
using Android.Views;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Timers;
using Timer = System.Timers.Timer;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common
{
    public class KeyService : IDisposable
    {
        /// <summary>
        /// 快捷键列表
        /// </summary>
        List<(BaseComponent, Dictionary<string, Func<Task>>)> _shortcutKeyCallbacks { get; set; } = new();
        /// <summary>
        /// 快捷键
        /// </summary>
        Dictionary<string, Func<Task>> _curShortcutKey;
        /// <summary>
        /// Component that owns _curShortcutKey; used only to label log lines.
        /// </summary>
        BaseComponent _curShortcutKeyComponent;

        /// <summary>
        /// 键盘输入回调
        /// </summary>
        List<(BaseComponent, Func<List<InputKey>, Task>)> _keyInputCallbacks { get; set; } = new();
        /// <summary>
        /// 输入键盘回调
        /// </summary>
        Func<List<InputKey>, Task> _curKeyInputCallback;
        BaseComponent _curKeyInputCallbackComponent;

        ScanKeyManager _scanKeyManager;
        readonly Timer _timer;
        /// <summary>
        /// Serves both as the timer period and as the quiet gap in milliseconds that ends a burst
        /// of ordinary keys.
        /// </summary>
        int _interval = 30;
        /// <summary>
        /// 上一次的时间
        /// </summary>
        long _lastTick;
        /// <summary>
        /// 是否功能键
        /// </summary>
        bool _isFunctionKey;
        /// <summary>
        /// 输入的键盘队列
        /// </summary>
        ConcurrentQueue<InputKey> _inputKeys = new();
        /// <summary>
        /// Makes OnKeyCallback's enqueue-and-enable atomic with OnKeyInputFinished's
        /// empty-check-and-reset, so a key cannot arrive between that check and disabling the
        /// timer.
        /// </summary>
        readonly object _keyLock = new();

        /// <summary>
        /// 构造键盘输入服务
        /// </summary>
        /// <param name="scanKeyManager"></param>
        public KeyService(ScanKeyManager scanKeyManager)
        {
            _scanKeyManager = scanKeyManager;
            // Keys from the manager enter this service only through OnKeyCallback.
            _scanKeyManager.BindCallback(OnKeyCallback);
            System.Console.WriteLine($"KeyService 构造函数，间隔：{_interval}ms");

            _timer = new Timer();
            _timer.Interval = _interval;
            _timer.Elapsed += _timer_Elapsed;
            // The timer stays off until the first key enables it, so an idle service does no
            // periodic work.
            _timer.Enabled = false;
        }
        /// <summary>
        /// Runs on a thread-pool thread, and being async void it relies on OnTimerExecute catching
        /// every exception.
        /// </summary>
        private async void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Console.WriteLine($"[{Thread.CurrentThread.ManagedThreadId}]_timer_Elapsed执行");
            await OnTimerExecute();
        }
        async Task OnTimerExecute()
        {
            try
            {
                if (_lastTick > 0)
                {
                    // A function key ends the burst at the next tick without waiting for the quiet
                    // gap.
                    if (_isFunctionKey)
                    {
                        await OnKeyInputFinished();
                    }
                    else
                    {
                        // Elapsed milliseconds since the latest key. Example: keys at 0, 10 and 20
                        // ms, then a tick at 30 ms sees 10 ms and waits; a tick at 60 ms sees 40
                        // ms and finishes the three-key burst.
                        var seconds = Stopwatch.GetElapsedTime(_lastTick).TotalMilliseconds;
                        if (seconds >= _interval)
                        {
                            await OnKeyInputFinished();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("[OnTimerExecute]",ex);
            }
        }

        /// <summary>
        /// 输入完成
        /// </summary>
        /// <returns></returns>
        public async Task OnKeyInputFinished()
        {
            var keys = GetInputKeysList();
            // With several keys and no input callback, nothing is dispatched, not even an Enter
            // shortcut.
            if (keys.Count > 1)//长度大于1时，认为是组合键盘。目前仅处理：扫码，或数字
            {
                if (_curKeyInputCallback != null)
                {
                    // The callback gets the whole burst first; then a trailing Enter may also fire
                    // its shortcut, looked up by the key's Value.
                    await _curKeyInputCallback.Invoke(keys);
                    var enterKey = keys.LastOrDefault();
                    if (enterKey != null
                        && enterKey.Code == Keycode.Enter 
                        && _curShortcutKey != null && _curShortcutKey.ContainsKey(enterKey.Value))
                    {
                        var action = _curShortcutKey[enterKey.Value];
                        if (action != null)
                        {
                            System.Console.WriteLine($"[{_curShortcutKeyComponent.GetType().Name}-{_curShortcutKeyComponent.GetHashCode()}]执行快捷键：{enterKey.Value}");
                            await action.Invoke();
                        }
                    }
                }
            }
            else
            {
                // Reached for zero or one key; an empty list dispatches nothing and only falls
                // through to the reset below.
                var key = keys.LastOrDefault();
                if (key != null)
                {
                    // A single key goes to a shortcut when its Value is registered, and only
                    // otherwise to the input callback.
                    if (_curShortcutKey != null && _curShortcutKey.ContainsKey(key.Value))
                    {
                        var action = _curShortcutKey[key.Value];
                        if (action != null)
                        {
                            System.Console.WriteLine($"[{_curShortcutKeyComponent.GetType().Name}-{_curShortcutKeyComponent.GetHashCode()}]执行快捷键：{key.Value}");
                            await action.Invoke();
                        }
                    }
                    else if (_curKeyInputCallback != null)
                    {
                        await _curKeyInputCallback.Invoke(keys);
                    }
                }
            }

            // Clearing _lastTick and stopping the timer here means a tick that fires before the
            // next keystroke does nothing; keys that arrived while the callbacks ran keep the timer
            // going and form the next burst. This runs only if the callbacks above complete,
            // because an exception skips it and is caught by OnTimerExecute.
            lock (_keyLock)
            {
                if (_inputKeys.IsEmpty)
                    ResumeSetting();
            }
        }

        /// <summary>
        /// 获取输入的键盘队列
        /// </summary>
        private List<InputKey> GetInputKeysList()
        {
            List<InputKey> list = new List<InputKey>();
            // Drains until empty, so keys enqueued during the drain join this list.
            while (!_inputKeys.IsEmpty)
            {
                if (_inputKeys.TryDequeue(out var key))
                {
                    list.Add(key);
                }
            }
            return list;
        }

        /// <summary>
        /// 恢复设置
        /// </summary>
        private void ResumeSetting()
        {
            // Puts the service back in its idle state: no pending burst and the timer off.
            _isFunctionKey = false;
            _lastTick = 0;
            _timer.Enabled = false;
        }

        public void Dispose()
        {
            if (_scanKeyManager != null)
            {
                // Stops further keys from reaching OnKeyCallback before the timer is disposed.
                _scanKeyManager.UnBindCallback();
            }
            if (_timer != null)
            {
                _timer.Dispose();
            }
        }

        public void OnKeyCallback(InputKey key)
        {
            System.Console.WriteLine(JsonConvert.SerializeObject(key));

            lock (_keyLock)
            {
                // The flag reflects only the latest key of the burst, so ending a burst early
                // depends on how the burst ends.
                _isFunctionKey = key.IsFunctionKey;
                _lastTick = Stopwatch.GetTimestamp();
                _inputKeys.Enqueue(key);
                _timer.Enabled = true;
            }
        }

        /// <summary>
        /// 打开快捷键
        /// </summary>
        /// <param name="comp"></param>
        /// <param name="dic"></param>
        public void OpenShortcutKey(BaseComponent comp, Dictionary<string, Func<Task>> dic = null)
        {
            _curShortcutKeyComponent = comp;
            // Each call pushes a fresh table, so opening the same component twice pushes two
            // entries.
            _curShortcutKey = new Dictionary<string, Func<Task>>();
            RegisterShortcutKey(dic);
            _shortcutKeyCallbacks.Add((comp, _curShortcutKey));
            System.Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]打开快捷键");
        }

        /// <summary>
        /// 注册快捷键
        /// </summary>
        /// <param name="dic"></param>
        public void RegisterShortcutKey(Dictionary<string, Func<Task>> dic)
        {
            // Registration needs an open table from OpenShortcutKey; the table changed is the one
            // at the top of the stack.
            if (_curShortcutKey == null)
                throw MessageException.GetException("当前页面没有开启快捷键");
            if (dic != null)
            {
                foreach (var key in dic.Keys)
                {
                    // The indexer replaces an existing entry, so a duplicate key keeps the later
                    // function.
                    _curShortcutKey[key] = dic[key];
                }
                System.Console.WriteLine($"[{_curShortcutKeyComponent.GetType().Name}-{_curShortcutKeyComponent.GetHashCode()}]注册快捷键：{_curShortcutKey.Keys.JoinString(",")}");
            }            
        }

        /// <summary>
        /// 注册快捷键
        /// </summary>
        /// <param name="key"></param>
        /// <param name="func"></param>
        public void RegisterShortcutKey(string key, Func<Task> func)
        {
            Dictionary<string, Func<Task>> dic = new()
            {
                { key, func }
            };
            RegisterShortcutKey(dic);
        }

        /// <summary>
        /// 注册快捷键
        /// </summary>
        /// <param name="code"></param>
        /// <param name="func"></param>
        public void RegisterShortcutKey(Keycode code, Func<Task> func)
        {
            // Stored under the enum name, so it fires only when an input key's Value equals that
            // name.
            Dictionary<string, Func<Task>> dic = new()
            {
                { code.ToString(), func }
            };
            RegisterShortcutKey(dic);
        }

        /// <summary>
        /// 注册回车键
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterEnterKey(Func<Task> callback)
        {
            RegisterShortcutKey(Keycode.Enter, callback);
        }

        /// <summary>
        /// 关闭快捷键
        /// </summary>
        /// <param name="comp"></param>
        public void CloseShortcutKey(BaseComponent comp)
        {
            if (_shortcutKeyCallbacks.Count > 0)
            {
                var index = GetIndexForShortcutKey(comp);
                if (index >= 0)
                {
                    // Removes the component's entry and every entry pushed after it. Example:
                    // stack [A, B, C], closing B leaves [A] and makes A current.
                    var count = _shortcutKeyCallbacks.Count - index;
                    _shortcutKeyCallbacks.RemoveRange(index, count);
                    // On an emptied list this yields a default tuple, setting both current fields
                    // to null and turning shortcuts off.
                    var last = _shortcutKeyCallbacks.LastOrDefault();
                    _curShortcutKeyComponent = last.Item1;
                    _curShortcutKey = last.Item2;
                    System.Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]关闭快捷键，共关闭{count}个对象");
                }
                else
                {
                    System.Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]关闭快捷键，没找到需要关闭的对象");
                }
            }
            else
            {
                System.Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]关闭快捷键时，对象列表为空");
            }            
        }

        private int GetIndexForShortcutKey(BaseComponent comp)
        {
            var index = -1;
            for (int i = 0; i < _shortcutKeyCallbacks.Count; i++)
            {
                // Matches by reference and takes the first occurrence, so a component opened twice
                // is cut from its earliest entry.
                if (_shortcutKeyCallbacks[i].Item1 == comp)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// 清空快捷键
        /// </summary>
        /// <param name="comp"></param>
        public void ClearShortcutKey(BaseComponent comp)
        {
            System.Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]清空快捷键");
            _curShortcutKeyComponent = null;
            _curShortcutKey = null;
            // Drops every component's table, not only comp's, which is used only for the log line.
            _shortcutKeyCallbacks.Clear();
        }

        /// <summary>
        /// 注册键盘输入回调
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterKeyInputCallback(BaseComponent comp, Func<List<InputKey>, Task> callback = null)
        {
            _curKeyInputCallbackComponent = comp;
            // A null callback is pushed too, and while it is on top, key input is ignored.
            _curKeyInputCallback = callback;
            _keyInputCallbacks.Add((comp, _curKeyInputCallback));
            System.Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]注册键盘输入");
        }

        /// <summary>
        /// 取消注册键盘输入回调
        /// </summary>
        public void UnRegisterKeyInputCallback(BaseComponent comp)
        {
            if (_keyInputCallbacks.Count > 0)
            {
                var index = GetIndexForKeyInputCallback(comp);
                if (index >= 0)
                {
                    // Same pop-to-component rule as CloseShortcutKey: the entry and all later ones
                    // go, and the new last entry becomes current, or null if none remains.
                    var count = _keyInputCallbacks.Count - index;
                    _keyInputCallbacks.RemoveRange(index, count);
                    var last = _keyInputCallbacks.LastOrDefault();
                    _curKeyInputCallbackComponent = last.Item1;
                    _curKeyInputCallback = last.Item2;
                    System.Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]取消注册键盘输入，共取消{count}个对象");
                }
                else
                {
                    System.Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]取消注册键盘输入，没有找到可取消的对象");
                }
            }
            else
            {
                System.Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]取消注册键盘输入时，对象列表为空");
            }
        }

        private int GetIndexForKeyInputCallback(BaseComponent comp)
        {
            var index = -1;
            for (int i = 0; i < _keyInputCallbacks.Count; i++)
            {
                if (_keyInputCallbacks[i].Item1 == comp)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// 清理键盘输入回调
        /// </summary>
        /// <param name="comp"></param>
        public void ClearAllRegisterKeyInputCallback(BaseComponent comp)
        {
            System.Console.WriteLine($"[{comp.GetType().Name}-{comp.GetHashCode()}]清空键盘输入回调");
            _curKeyInputCallbackComponent = null;
            _curKeyInputCallback = null;
            // Clears every registered callback regardless of comp.
            _keyInputCallbacks.Clear();
        }
    }
}
