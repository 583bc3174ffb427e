/*
 * Event arguments that carry an action, a key code and an arbitrary data object, plus an optional
 * permission tuple and an access type. Data and Message return the same stored object. Authz and
 * AccessType are the only members that can be changed after construction.
 */
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class TransparentEventArgs : EventArgs
    {
        private readonly TransparentAction _action;
        private readonly string _keyCode;
        private readonly object _data;
        /// <summary>
        /// This tuple has the same shape as the one UserBusiness.GetPermission returns: maximum
        /// discount, maximum free amount, module permissions and worker.
        /// </summary>
        public Tuple<decimal, decimal, List<string>, Worker> Authz;


        /// <summary>
        /// Forwards to the four-argument constructor and leaves Authz null.
        /// </summary>
        public TransparentEventArgs(TransparentAction action, string keyCode, object data)
            : this(action, keyCode, data, null)
        {
        }
        public TransparentEventArgs(TransparentAction action, string keyCode, object data, Tuple<decimal, decimal, List<string>,Worker> authz = null)
        {
            _keyCode = keyCode;
            _data = data;
            _action = action;
            Authz = authz;
        }
        public TransparentAction Action
        {
            get { return _action; }
        }
        public object Data
        {
            get { return _data; }
        }
        public string KeyCode
        {
            get { return _keyCode; }
        }
        /// <summary>
        /// 发送方传来的消息（即 Data，如会员查询窗体查到的会员）
        /// </summary>
        public object Message
        {
            get { return _data; }
        }
        /// <summary>
        /// 查询的来源（结账会员查询为 CHECKOUT_MEMBER）
        /// </summary>
        public AccessType AccessType { get; set; }
    }
}
