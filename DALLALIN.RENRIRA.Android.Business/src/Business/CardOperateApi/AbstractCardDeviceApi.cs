using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Business.CardOperateApi
{
    /// <summary>
    /// 读卡器接口
    /// </summary>
    public abstract class AbstractCardDeviceApi
    {
        /// <summary>
        /// 测试读卡器连接
        /// </summary>
        /// <param name="port"></param>
        /// <param name="baud"></param>
        /// <returns></returns>
        public abstract Tuple<bool, string> TestConnect(short port, int baud);
        /// <summary>
        /// 读卡
        /// </summary>
        /// <returns></returns>
        public abstract Tuple<bool, string> ReadCardNo();
        /// <summary>
        /// 读卡-连续读卡
        /// </summary>
        /// <returns></returns>
        public abstract Tuple<bool, string> ReadCardNoContinue();
        /// <summary>
        /// 清除会员卡数据
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public abstract Tuple<bool, string> ResetToEmptyCard(string tenantId);
        /// <summary>
        /// 写卡-初始/补卡
        /// </summary>
        /// <param name="cardNo"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public abstract Tuple<bool, string> WriteCard(string cardNo, string tenantId);
    }
}
