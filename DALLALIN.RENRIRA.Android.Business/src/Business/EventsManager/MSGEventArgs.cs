/*
 * Carries the event type, which the container uses as the key to pick the provider, plus an
 * untyped Data payload that handlers must cast themselves.
 */
namespace DALLALIN.RENRIRA.Android.Business.EventsManager
{
    public class MsgEventArgs : EventArgs
    {
        /// <summary>
        /// 发送事件消息参数
        /// </summary>
        /// <param name="eventType">事件类型,相应事件类型的接收器接收</param>
        public MsgEventArgs(string eventType)
        {
            EventType = eventType;
        }

        /// <summary>
        /// 事件类型
        /// </summary>
        public string EventType { get; set; }
        public object Data { get; set; }
    }
}
