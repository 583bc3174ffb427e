/*
 * Returns the reason detail list for a code straight from the shared BusinessDataCache, adding no
 * filtering here.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    /// <summary>
    /// 基础参数（原因等）
    /// </summary>
    public static class BaseParameterUtils
    {
        /// <summary>
        /// 按编码取原因明细（议价、退货、赠送、积分调整原因）
        /// </summary>
        public static List<BaseParameter> GetDetailReason(string code)
        {
            return BusinessDataCache.Cache.GetDetailReason(code);
        }
    }
}
