/*
 * Keeps the receivers registered for one message type and delivers messages to them. AddListener
 * and RemoveListener change the list under a lock on the list. Run takes a copy under the same
 * lock and drops the one-shot receivers, then calls each handler outside the lock, so a handler
 * may add or remove receivers without disturbing the loop. A handler's exception or faulted task
 * is logged, and the remaining receivers still run.
 */
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Business.EventsManager
{
    /// <summary>
    /// 同一消息类型的接收器集合
    /// </summary>
    public class MsgEventProvider
    {
        private readonly List<MsgReceiver> _receivers = new List<MsgReceiver>();

        public MsgEventProvider(string msgType)
        {
            MsgType = msgType;
        }

        /// <summary>
        /// 消息类型
        /// </summary>
        public string MsgType { get; }

        public void AddListener(MsgReceiver receiver)
        {
            lock (_receivers)
            {
                _receivers.Add(receiver);
            }
        }

        /// <summary>
        /// 按回调方法和接收者移除
        /// </summary>
        public void RemoveListener(MsgReceiver receiver)
        {
            lock (_receivers)
            {
                // A null ReceiverObj on the argument removes every entry with the same handler,
                // whoever registered it. Otherwise only entries registered by that same instance
                // are removed.
                _receivers.RemoveAll(r => Equals(r.appEventHandler, receiver.appEventHandler)
                    && (receiver.ReceiverObj == null || ReferenceEquals(r.ReceiverObj, receiver.ReceiverObj)));
            }
        }

        /// <summary>
        /// 通知所有接收器，只执行一次的接收器执行后移除
        /// </summary>
        public void Run(object sender, MsgEventArgs e)
        {
            MsgReceiver[] receivers;
            lock (_receivers)
            {
                receivers = _receivers.ToArray();
                // The copy and the removal of one-shot receivers happen in one locked step, so two
                // concurrent Run calls cannot both fire the same one-shot receiver.
                _receivers.RemoveAll(r => r.IsOnce);
            }
            foreach (var receiver in receivers)
            {
                try
                {
                    // Run does not wait for the returned task; a fault in it is only logged by the
                    // continuation. A handler that returns null is also allowed.
                    receiver.appEventHandler?.Invoke(sender, e)?.ContinueWith(t => LogUtil.Error(t.Exception, $"处理事件[{MsgType}]异常"), TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, $"处理事件[{MsgType}]异常");
                }
            }
        }
    }
}
