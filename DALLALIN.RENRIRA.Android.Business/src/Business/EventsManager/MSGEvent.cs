namespace DALLALIN.RENRIRA.Android.Business.EventsManager
{
    /// <summary>
    /// Static front for the single shared MsgEventsContainer. All senders and listeners in the
    /// process meet there by message type.
    /// </summary>
    public class MsgEvent
    {
        /// <summary>
        /// Handlers return a Task, so a listener can be async.
        /// </summary>
        public delegate Task EventHandlerForTask<TEventArgs>(object sender, TEventArgs e);
        /// <summary>
        /// 发送消息.
        /// </summary>
        /// <param name="args">参数</param>
        /// <param name="sender">发送者.</param>
        public static void Send(MsgEventArgs args,object? sender=null)
        {
            MsgEventFactory.EventsContainer.Run(sender, args);
        }

        /// <summary>
        /// 发送消息.
        /// </summary>
        /// <param name="msgType">消息类型</param>
        /// <param name="data">参数</param>
        /// <param name="sender">发送者.</param>
        public static void Send(string msgType, object data, object? sender = null)
        {
            
            // Wraps data under msgType. This is the same as building MsgEventArgs and calling the
            // other Send.
            var args = new MsgEventArgs(msgType);
            args.Data = data;
            MsgEventFactory.EventsContainer.Run(sender, args);
        }
        /// <summary>
        /// 增加监听.
        /// </summary>
        /// <param name="msgType">消息类型</param>
        /// <param name="func">回调处理方法</param>
        /// <param name="receiver">监听者</param>
        /// <param name="isOnce">是否执行一次</param>
        public static void Receive(string msgType, EventHandlerForTask<MsgEventArgs> func, object? receiver=null, bool isOnce = false)
        {
            MsgEventFactory.EventsContainer.AddListener(msgType, func, receiver, isOnce);
        }

        /// <summary>
        /// 取消监听
        /// </summary>
        /// <param name="msgType">消息类型</param>
        /// <param name="func">回调处理方法</param>
        /// <param name="receiver">监听者</param>
        public static void RemoveListener(string msgType, EventHandlerForTask<MsgEventArgs> func, object receiver=null)
        {
            // The message type is looked up first, and an unknown type is ignored.
            MsgEventFactory.EventsContainer.RemoveListener(msgType,func,receiver);
        }
    }
}
