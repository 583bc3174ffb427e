/*
 * Parses a scanned code of the form sign:tenant:type:worker number into a QrCodeVModel and looks
 * the worker up in the data cache. Blank or malformed codes give null.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Data
{
    /// <summary>
    /// 二维码服务
    /// </summary>
    public class QrCodeService
    {
        /// <summary>
        /// 解析二维码
        /// </summary>
        /// <param name="qrVal"></param>
        /// <returns></returns>
        public QrCodeVModel? Resolve(string qrVal)
        {
            if (qrVal.IsNullOrWhiteSpace())
            {
                return null;
            }

            // Empty parts are dropped, so "renrira:T1::X:W7" still yields four parts. These are
            // renrira, T1, X and W7, which map to Sign, TenantCode, QrType and WorkerNo in that
            // order.
            string[] vals = qrVal.Split(':', StringSplitOptions.RemoveEmptyEntries);

            if (vals.Length != 4)
            {
                return null;
            }

            if (vals[0] != "renrira")
            {
                return null;
            }

            string tenantCode = BusinessConsts.TenantId;

            // A code from another tenant throws instead of returning null. When no tenant is
            // stored locally, any tenant code passes.
            if (!tenantCode.IsNullOrEmpty() && vals[1] != tenantCode)
            {
                throw MessageException.GetException("非本商家二维码");
            }

            var wks = BusinessDataCache.Cache.GetWorker(vals[3], true);

            return new QrCodeVModel()
            {
                Sign = vals[0],
                TenantCode = vals[1],
                QrType = vals[2],
                WorkerNo = vals[3],
                Worker = wks
            };
        }
    }
}
