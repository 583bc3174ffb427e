/*
 * Fetches the store configuration from the remote API and keeps it in static fields. It also
 * copies the color-size switch into a local config entry.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 店铺相关
    /// </summary>
    public static class StoreBusiness
    {
        private static readonly object _locker = new object();
        static StoreConfigResponse _config = null;
        /// <summary>
        /// Set while a request is in progress; a caller that sees it gets null instead of starting
        /// a second request.
        /// </summary>
        static bool _isRequesting = false;

        /// <summary>
        /// Returns the stored config if there is one; otherwise it runs the same fetch as
        /// GetStoreConfig(true), which can still return null.
        /// </summary>
        public static async Task<StoreConfigResponse> GetStoreConfigFromCache()
        {
            if (_config == null){
                return await GetStoreConfig(true);
            }
            return _config;
        }
        /// <summary>
        /// 颜色管理开关配置
        /// </summary>
        /// <returns></returns>
        public static async Task<StoreConfigResponse> GetStoreConfig(bool fromCache = true)
        {
            try
            {
                if (fromCache && _config != null)
                {
                    return _config;
                }
                // Without an authenticated store id, no request is made and null is returned.
                if (BusinessDataCache.Cache.Authc == null || string.IsNullOrWhiteSpace(BusinessDataCache.Cache.Authc.StoreId))
                {
                    return null;
                }
                if (_isRequesting){
                    return null;
                }
                _isRequesting = true;
                CommonApi api = new CommonApi();
                var res = await api.GetStoreConfig();
                lock (_locker)
                {
                    _config = res;
                }
                // A non-null response also saves EnabledColorSize as
                // system_default_enable_colorsize in the system_default group, so the switch can
                // be read from local settings.
                if (_config != null)
                {
                    var config = BusinessDataCache.Cache.BuildConfigValue("system_default",
                        "system_default_enable_colorsize", _config.EnabledColorSize.ToString());
                    await SettingBusiness.Instance.SaveConfig(config);
                }

                return _config;
            }
            catch (Exception ex)
            {
                // Errors are logged and the method falls through to return null. _config keeps
                // whatever value it held when the failure happened.
                LogUtil.Error(ex, "获取店铺配置错误");
            }
            finally
            {
                _isRequesting = false;
            }
            return null;
        }

    }
}
