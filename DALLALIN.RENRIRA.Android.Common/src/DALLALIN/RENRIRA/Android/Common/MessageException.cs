/*
 * Exception whose message is meant to be shown to the operator. GetException builds one without
 * throwing, so the caller does the throw.
 */
namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 业务提示异常：Message 直接展示给操作员
    /// </summary>
    public class MessageException : Exception
    {
        public MessageException(string message) : base(message) { }

        public MessageException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// 创建提示异常（调用方 throw）
        /// </summary>
        public static MessageException GetException(string message)
        {
            return new MessageException(message);
        }
    }
}
