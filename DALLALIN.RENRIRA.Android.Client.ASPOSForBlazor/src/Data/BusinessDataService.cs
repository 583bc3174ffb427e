/*
 * Answers the start-up questions of whether the device is registered and whether a worker is
 * logged in. It also starts a data download that reports back through the caller's callbacks.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Data
{
    public class BusinessDataService
    {
        public async Task<bool> IsRegister()
        {
            // A null result or a missing Authc record gives an empty flag. The device counts as
            // registered only when the first record has a non-blank TenantId.
            var authc = (await SettingBusiness.Instance.Query<Model.Authc>())?.FirstOrDefault();

            var flag = authc?.TenantId ?? "";

            return !flag.IsNullOrWhiteSpace();
        }

        public Task<bool> IsLogin()
        {
            return Task.FromResult(BusinessConsts.Worker != null);
        }

        /// <summary>
        /// 下载数据
        /// </summary>
        /// <returns></returns>
        public Task DownloadData(bool downAll, Action<int> downloadProgressEvent, Action<bool, string> onDownloadComplateEvent, Action<string> detailEvent)
        {
            DownloadDataBusiness business = new DownloadDataBusiness(downAll)
            {
                DownloadProgressEvent = downloadProgressEvent,
                OnDownloadComplateEvent = onDownloadComplateEvent,
                DetailDownloadMsg = detailEvent
            };

            // All three callbacks are attached before StartDownload runs, and its task is returned
            // unawaited.
            return business.StartDownload();
        }
    }
}
