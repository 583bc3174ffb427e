/*
 * Handles cashier sign-in, permission loading, tenant status and store registration. Online, Login
 * authenticates through CommonApi and saves tenant info and a tenant_status config value. Offline,
 * it checks the cached worker list against a BCrypt hash and refuses when the saved status is
 * freeze_status. On success it sets the worker and the POS flags in BusinessConsts, writes a login
 * log, builds the shift log, and finally derives the worker's discount, free-amount and module
 * permissions from cached roles. All of this state lives in BusinessConsts and BusinessDataCache,
 * so the cache must be loaded before an offline login or a permission lookup.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class UserBusiness : BaseBusiness
    {
        static object _lock = new object();
        static UserBusiness _instance = null;
        /// <summary>
        /// Uses double-checked locking. The outer test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from creating two instances.
        /// </summary>
        public static UserBusiness Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new UserBusiness();
                        }
                    }
                }

                return _instance;
            }
        }
        private UserBusiness()
        {
        }
        /// <summary>
        /// Login returns true or throws MessageException, never false. Server failures carry the
        /// server's message. A frozen tenant status is saved before the throw so that later offline
        /// attempts are refused by OffLine.
        /// </summary>
        public async Task<bool> Login(string userName, string pwd, bool offlineLogin)
        {
            Worker worker;
            if (!offlineLogin)
            {
                var loginParams = new { storeId = BusinessConsts.StoreId, posNo = BusinessConsts.PosNo, userName, pwd, appDataDirectory = FileSystem.Current.AppDataDirectory, version = AppInfo.VersionString };
                var (returnResult, message, workerResult) = await new CommonApi().Login(loginParams);
                if (returnResult == ReturnResult.Success)
                {
                    worker = workerResult;
                    if (worker.Tenant != null)
                    {
                        await UpdateTenantInfo(worker.Tenant);
                    }
                    // Recording normal_status here clears any earlier freeze, which lets offline
                    // login work again.
                    await UpdateTenantStatus("normal_status");
                }
                else if (returnResult == ReturnResult.WebTenantFreezeStatus)
                {
                    await UpdateTenantStatus("freeze_status");
                    throw new MessageException(message);
                }
                else
                {
                    throw new MessageException(message);
                }
            }
            else
            {
                worker = OffLine(userName, pwd);
            }
            if (worker == null)
            {
                throw new MessageException("登录异常，找不到对应员工");
            }
            BusinessConsts.Worker = worker;
            BusinessConsts.PosStatus = true;
            BusinessConsts.IsNeedReLogin = false;
            var msg = $"门店:{BusinessConsts.StoreName},[{BusinessConsts.WorkerName}]执行了[登录]操作";
            LogBusiness.Instance.Write(LogAction.Login, ModuleKeyCode.UserLogin, msg);
            // InitPermission must run after BusinessConsts.Worker is assigned above, because it
            // reads and updates that worker.
            await new OverShiftBusiness().BuilderShiftLog();
            InitPermission();
            return true;
        }

        /// <summary>
        /// GetPermission returns a tuple on every path, so the copy always happens. The worker
        /// object in BusinessConsts gets the limits.
        /// </summary>
        private void InitPermission()
        {
            Tuple<decimal, decimal, List<string>,Worker> authz = GetPermission(BusinessConsts.Worker);
            if (authz != null)
            {
                BusinessConsts.Worker.Permission = authz.Item3;
                BusinessConsts.Worker.MaxDiscountRate = authz.Item1;
                BusinessConsts.Worker.MaxFreeAmount = authz.Item2;
            }
        }

        /// <summary>
        /// A worker's Discount or FreeAmount of -1 means the value comes from the worker's roles.
        /// The lowest role discount and the highest role free amount win, and with no roles the
        /// defaults are 100 and 0. For example, roles with discounts 90 and 85 and free amounts 10
        /// and 50 give 85 and 50. Any other value on the worker is used as it is.
        /// </summary>
        private Tuple<decimal, decimal, List<string>, Worker> GetPermission(Worker worker)
        {
            decimal discount = 100M;
            decimal freeAmount = 0M;
            List<string> modulePerms = new List<string>();

            if (worker == null)
            {
                decimal result = discount;
                // The string round trip with format "0.##" keeps at most two decimals, so 85.456
                // becomes 85.46. Formatting and parsing both use the current culture.
                Decimal.TryParse(result.ToString("0.##"), out result);
                return new Tuple<decimal, decimal, List<string>, Worker>(result, freeAmount, modulePerms, worker);
            }

            var allWorkerRoles = BusinessDataCache.Cache.WorkerRoles;
            List<WorkerRole> workerRoles = null;

            if (allWorkerRoles != null)
            {
                // FindAll returns an empty list, never null, so workerRoles is null only when the
                // cache has no role list at all.
                workerRoles = allWorkerRoles.FindAll(x => { return x.UserId == worker.Id; });
            }

            var allPerms = BusinessDataCache.Cache.WorkerModules;
            if (allPerms != null)
            {
                modulePerms = allPerms.FindAll(x => x.UserId == worker.Id).ConvertAll(x => x.ModuleNo);
            }

            if (workerRoles == null)
            {
                workerRoles = new List<WorkerRole>();
            }
            if (modulePerms == null)
            {
                workerRoles = new List<WorkerRole>();
            }

            if (worker.Discount == -1)
            {
                if (workerRoles != null && workerRoles.Count > 0)
                {
                    discount = workerRoles.Min(x => x.Discount);
                }
                else
                {
                    discount = 100M;
                }
            }
            else
            {
                discount = worker.Discount;
            }

            if (worker.FreeAmount == -1M)
            {
                if (workerRoles != null && workerRoles.Count > 0)
                {
                    freeAmount = workerRoles.Max(x => x.FreeAmount);
                }
                else
                {
                    freeAmount = 0M;
                }
            }
            else
            {
                freeAmount = worker.FreeAmount;
            }

            var result1 = discount;
            Decimal.TryParse(result1.ToString("0.##"), out result1);
            LogUtil.Info($"收银员<{worker.No}>,最大折扣<{result1}>,最大免单<{freeAmount}>,权限<{JsonUtils.Serialize(modulePerms)}>");
            return new Tuple<decimal, decimal, List<string>, Worker>(result1, freeAmount, modulePerms, worker);
        }

        private async Task UpdateTenantStatus(string value)
        {
            // Updates the cached business/tenant_status entry in place, or builds a new one when
            // it is missing, and then persists it through SettingBusiness.
            var configObj = BusinessDataCache.Cache.Configs.Find(t => t.Group == "business" && t.Keys == "tenant_status");
            if (configObj == null)
            {
                configObj = BusinessDataCache.Cache.BuildConfigValue("business", "tenant_status", value);
            }
            else
            {
                configObj.Values = value;
            }
            await SettingBusiness.Instance.SaveConfig(configObj);
        }


        /// <summary>
        /// Offline login is blocked only when the stored tenant_status is exactly freeze_status. A
        /// missing status lets it proceed.
        /// </summary>
        private Worker OffLine(string userName, string passwd)
        {
            var tenantStatus = BusinessDataCache.Cache.GlobalConfigStringValue("tenant_status");
            if (tenantStatus != null && tenantStatus == "freeze_status")
            {
                throw new MessageException("该租户已被冻结，请联系管理员！");
            }
            return DatabaseLogin(userName, passwd);
        }


        /// <summary>
        /// The userName from Login is matched against Worker.No and then checked against the stored
        /// BCrypt hash. MessageException is rethrown unchanged so its text reaches the user. Any
        /// other exception, for example from hash verification, is logged and replaced by a generic
        /// MessageException.
        /// </summary>
        public Model.Worker DatabaseLogin(string workerNo, string passwd)
        {
            try
            {
                Worker workerObj = null;
                var workerCache = BusinessDataCache.Cache.Workers;
                if (workerCache != null)
                {
                    workerObj = workerCache.FirstOrDefault(x => x.No == workerNo);
                }

                if (workerObj != null)
                {
                    if (SecurityUtil.VerifyBCryptEncrypt(passwd, workerObj.Passwd))
                    {
                        return workerObj;
                    }
                    else
                    {
                        throw new MessageException("工号或者密码错误！");
                    }
                }
                else
                {
                    throw new MessageException("工号不存在！");
                }
            }
            catch (MessageException)
            {
                throw;
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "登录验证异常");
                throw new MessageException("登录验证异常！");
            }
        }

        /// <summary>
        /// Logout only notifies the server. The worker and the POS flags that Login set in
        /// BusinessConsts are left as they are.
        /// </summary>
        public void Logout()
        {
            new CommonApi().ServerLogout();
        }

        /// <summary>
        /// Inside one transaction, UpdateTenantInfo loads the row for BusinessConsts.TenantId and,
        /// when value's string form is not empty, parses that string as TenantInfo JSON. With no
        /// row, it inserts the parsed object with a new snowflake id. Otherwise it copies only
        /// Name, Code and ShortName onto the existing row. The result, or an empty TenantInfo when
        /// there is none, goes into BusinessConsts.TenantInfo before the cache is refreshed.
        /// </summary>
        private async Task UpdateTenantInfo(object value)
        {
            TenantInfo info = null;
            await ExecuteForTran(db =>
            {
                TenantInfo tenantInfo = db.Query<TenantInfo>("SELECT * FROM pos_tenant_info WHERE tenantId = @0", BusinessConsts.TenantId).FirstOrDefault();
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    TenantInfo newTenantInfo = JsonUtils.Deserialize<TenantInfo>(value.ToString());
                    if (tenantInfo == null)
                    {
                        tenantInfo = newTenantInfo;
                        tenantInfo.Id = SnowFlakeUtil.GetIdStr();
                        tenantInfo.TenantId = BusinessConsts.TenantId;
                        db.Insert(tenantInfo);
                    }
                    else
                    {
                        tenantInfo.Name = newTenantInfo.Name;
                        tenantInfo.Code = newTenantInfo.Code;
                        tenantInfo.ShortName = newTenantInfo.ShortName;
                        db.Update(tenantInfo);
                    }
                }
                info = tenantInfo;
            });
            if (info == null)
            {
                info = new TenantInfo();
            }
            BusinessConsts.TenantInfo = info;
            await BusinessDataCache.Cache.UpdateCache<TenantInfo>();
        }

        /// <summary>
        /// CheckWorker makes the same check as DatabaseLogin but returns false for an unknown
        /// worker instead of throwing. Workers is not null-checked here, so the cache must already
        /// be loaded.
        /// </summary>
        public bool CheckWorker(string userName, string pwd)
        {
            Worker workerObj = BusinessDataCache.Cache.Workers.Find(t => t.No == userName);
            if (workerObj == null)
            {
                return false;
            }
            return SecurityUtil.VerifyBCryptEncrypt(pwd, workerObj.Passwd);
        }
        /// <summary>
        /// 保存门店收银机注册信息
        /// </summary>
        /// <param name="result"></param>
        public async Task RegisterStore(RegiserResponse result)
        {
            // Deleting first leaves exactly one registration record after the insert. The single
            // device id fills the disk, CPU and MAC fields alike.
            await Delete<Authc>();
            Authc authc = DefaultEntity<Authc>();
            string deviceid = AndroidHelper.GetDeviceId();
            authc.TenantId = result.TenantId;
            authc.StoreId = result.StoreId;
            authc.StoreName = result.StoreName;
            authc.StoreNo = result.StoreNo;
            authc.PosId = result.PosId;
            authc.PosNo = result.PosNo;
            authc.DiskSerialNumber = deviceid;
            authc.CpuSerialNumber = deviceid;
            authc.CompterName = AndroidHelper.GetDeviceName();
            authc.MacAddress = deviceid;
            authc.AppKey = result.AppKey;
            authc.AppSecret = result.AppSecret;
            await Insert(authc);
            await BusinessDataCache.Cache.UpdateCache<Authc>();
        }
    }
}
