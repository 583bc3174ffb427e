/*
 * Holds the parts of a scanned employee QR code, the worker it resolves to, and flags for its
 * type.
 */
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Data
{
    /// <summary>
    /// 员工二维码解析结果：renrira:{商户号}:{类型}:{员工编号}
    /// </summary>
    public class QrCodeVModel
    {
        /// <summary>
        /// 类型：员工码
        /// </summary>
        public const string WorkerCodeType = "worker";

        /// <summary>
        /// 类型：核销码
        /// </summary>
        public const string AuthCodeType = "auth";

        public string Sign { get; set; }

        public string TenantCode { get; set; }

        public string QrType { get; set; }

        public string WorkerNo { get; set; }

        public Worker Worker { get; set; }

        /// <summary>
        /// This is a plain string comparison, so it is case-sensitive: a QrType of "Worker" matches
        /// neither flag.
        /// </summary>
        public bool IsWorkerCode => QrType == WorkerCodeType;

        public bool IsAuthCode => QrType == AuthCodeType;
    }
}
