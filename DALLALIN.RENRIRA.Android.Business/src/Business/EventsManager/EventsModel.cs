/*
 * Publish and subscribe plumbing keyed by message type strings. One process-wide container,
 * created on first access through MsgEventFactory, maps each type to a MsgEventProvider.
 * Subscribing wraps the handler, receiver object and once flag in a MsgReceiver and passes it to
 * that type's provider, and Run hands an event to the provider registered for its EventType. Types
 * with no subscription are dropped after a console line, and console lines carry the container's
 * hash code.
 */
using System;
using System.Collections.Concurrent;

namespace DALLALIN.RENRIRA.Android.Business.EventsManager
{
    /// <summary>
    /// 事件消息的实例工厂
    /// </summary>
    public class MsgEventFactory
    {
        /// <summary>
        /// Shared by all static callers of MsgEvent.
        /// </summary>
        private static MsgEventsContainer _msgEventsContainer;
        /// <summary>
        /// 事件消息发送和接收容器
        /// </summary>
        public static MsgEventsContainer EventsContainer
        {
            get
            {
                if (_msgEventsContainer == null)
                {
                    _msgEventsContainer = new MsgEventsContainer();
                }
                return _msgEventsContainer;
            }
        }
    }

    /// <summary>
    /// 消息接收器
    /// </summary>
    public class MsgReceiver
    {
        private string key = string.Empty;
        private object _receiver;
        private bool isOnce = false;
        /// <summary>
        /// Asynchronous callback invoked for events of the subscribed type.
        /// </summary>
        public MsgEvent.EventHandlerForTask<MsgEventArgs> appEventHandler;

        /// <summary>
        /// 接收者对象实例
        /// </summary>
        public Object ReceiverObj { get { return _receiver; } set { _receiver = value; } }

        /// <summary>
        /// 是否是执行一次
        /// </summary>
        public bool IsOnce { get { return isOnce; } set { isOnce = value; } }

        /// <summary>
        /// 接收器唯一标识
        /// </summary>
        public string Key { get { return key; } set { key = value; } }
    }

    /// <summary>
    /// 消息事件容器
    /// </summary>
    public class MsgEventsContainer
    {
        private ConcurrentDictionary<string, MsgEventProvider> eventsList;
        private static readonly object locker = new object();

        /// <summary>
        /// Created on first access under a double-checked lock.
        /// </summary>
        private ConcurrentDictionary<string, MsgEventProvider> EventsList
        {
            get
            {
                if (eventsList == null)
                {
                    lock (locker)
                    {
                        if (eventsList == null)
                        {
                            eventsList = new ConcurrentDictionary<string, MsgEventProvider>();
                        }
                    }
                }

                return eventsList;
            }
        }

        public MsgEventsContainer()
        {
        }

        /// <summary>
        /// Creates the provider for a type on its first subscription; if another thread adds one
        /// first, TryAdd fails quietly and the indexer fetches whichever provider was stored. Each
        /// call builds a new receiver for the provider.
        /// </summary>
        public void AddListener(string msgType, MsgEvent.EventHandlerForTask<MsgEventArgs> func, Object _receiver, bool isOnce)
        {
            if (!EventsList.ContainsKey(msgType))
            {
                var provider = new MsgEventProvider(msgType);
                EventsList.TryAdd(msgType, provider);
                Console.WriteLine($"[{this.GetHashCode()}]添加接收事件:{msgType}");
            }

            var p = EventsList[msgType];
            MsgReceiver r = new MsgReceiver();
            r.IsOnce = isOnce;
            r.ReceiverObj = _receiver;
            r.appEventHandler = func;
            p.AddListener(r);
        }

        /// <summary>
        /// Does nothing for a type with no provider; otherwise it builds a fresh receiver from the
        /// handler and receiver object and leaves matching it to the provider.
        /// </summary>
        public void RemoveListener(string msgType, MsgEvent.EventHandlerForTask<MsgEventArgs> func, Object _receiver)
        {
            if (!EventsList.ContainsKey(msgType))
            {
                return;
            }

            var p = EventsList[msgType];
            MsgReceiver r = new MsgReceiver();
            r.IsOnce = true;
            r.ReceiverObj = _receiver;
            r.appEventHandler = func;
            p.RemoveListener(r);
        }

        /// <summary>
        /// Routes by args.EventType; a type with no provider is logged and ignored, so events sent
        /// before any subscription are lost.
        /// </summary>
        public void Run(Object sender, MsgEventArgs args)
        {
            string key = args.EventType;
            if (!EventsList.ContainsKey(key))
            {
                Console.WriteLine($"[{this.GetHashCode()}]执行接收事件:{key}，未注册");
                return;
            }

            Console.WriteLine($"[{this.GetHashCode()}]执行接收事件:{key}，已注册");
            EventsList[key].Run(sender, args);
        }

        /// <summary>
        /// Returns null rather than throwing when the type has no provider.
        /// </summary>
        public MsgEventProvider GetAllProvider(string msgType)
        {
            if (!EventsList.ContainsKey(msgType))
            {

                return null;
            }
            return EventsList[msgType];
        }
    }
}
