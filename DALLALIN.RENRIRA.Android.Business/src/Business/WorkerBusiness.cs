/*
 * Provides one lazily created shared instance for worker tasks: changing the signed-in worker's
 * password on the server and locally, checking a login against cached workers, building an
 * AuthVModel from cached roles and modules, and testing that model against a permission code and
 * limits. The AuthVModel from GetPermission is the input that CheckPermission expects. Password
 * state is shared through BusinessConsts.Worker and BusinessDataCache.Cache, so both must be
 * updated together.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class WorkerBusiness: BaseBusiness
    {
        private static object _lock = new object();
        private static WorkerBusiness _instance = null;

        public static WorkerBusiness Instance
        {
            get
            {
                // The outer check avoids taking the lock once the instance exists; the inner check
                // under the lock stops two racing threads from each constructing one.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new WorkerBusiness();
                        }
                    }
                }

                return _instance;
            }
        }

        public async Task UpdateWorkerPassword(string oldPassword, string newPassword)
        {
           
            // The server receives DES-encrypted strings, while the local table stores a BCrypt
            // hash of the new password.
            string oldPasswordEncrypt= DesUtils.EncryptString(oldPassword);
            string newPasswordEncrypt = DesUtils.EncryptString(newPassword);


            CommonApi commonApi = new CommonApi();
            // The remote update is awaited first, so if it throws, the local table and cache keep
            // the old password.
            await commonApi.UpdatePassword(oldPasswordEncrypt, newPasswordEncrypt);

            string sql = "update pos_worker set passwd=? where no = ? ";
            string password = SecurityUtil.BCryptEncrypt(newPassword);
            await Execute(sql, password, BusinessConsts.Worker.No);
            // 锁屏、授权读取的是当前员工和缓存中的密码
            BusinessConsts.Worker.Passwd = password;
            // Every cached entry with the same number gets the new hash, otherwise LocalLogin
            // would still verify against the old one.
            BusinessDataCache.Cache.Workers.FindAll(o => o.No == BusinessConsts.Worker.No).ForEach(o => o.Passwd = password);
        }

        public Worker LocalLogin(string workerNo, string password)
        {
            // Login reads only the cache, not the database, and takes the first worker with a
            // matching number.
            Worker worker = BusinessDataCache.Cache.Workers.FirstOrDefault(o => o.No == workerNo);
            ThrowMsgExIF(worker == null, "工号不存在");
            ThrowMsgExIF(!SecurityUtil.VerifyBCryptEncrypt(password, worker.Passwd), "工号或者密码错误");
            return worker;

        }


        public AuthVModel GetPermission(Worker worker)
        {
            ThrowMsgExIF(worker == null, "员工不能为空");

            List<WorkerRole> userRole = BusinessDataCache.Cache.WorkerRoles.Where(o => o.UserId == worker.Id).ToList();

            List<WorkerModule> workerModules = BusinessDataCache.Cache.WorkerModules.Where(o => o.UserId == worker.Id).ToList();

            decimal discount = 100;
            decimal freeAmount = 0;
            List<string> permission = workerModules.Select(o => o.ModuleNo).ToList();

            // A value of -1 means the limit comes from the worker's roles; a lower rate means a
            // deeper discount is allowed, so roles at 90 and 80 give 80, and no roles give 100.
            if (worker.Discount == -1)
            {
                if (userRole != null && userRole.Count > 0)
                {
                    
                    discount = userRole.Min(o => o.Discount);

                }
                else
                {
                    discount = 100;

                }
            }
            else
            {
                discount = worker.Discount;
            }


            // With -1, roles at 50 and 200 give 200; no roles give 0.
            if (worker.FreeAmount == -1)
            {
                if (userRole != null && userRole.Count > 0)
                {
                    freeAmount = userRole.Max(o => o.FreeAmount);

                }
                else
                {
                    freeAmount = 0;

                }
            }
            else
            {
                freeAmount = worker.FreeAmount;
            }

            return new AuthVModel()
            {

                DiscountRate=discount.ToFixed(2),
                FreeAmount=freeAmount,
                Permission = permission,
                Worker=worker


            };



        }

        /// <summary>
        /// Passing decimal.MaxValue for either limit skips that check; auth must not be null.
        /// </summary>
        public bool CheckPermission(string permisssionCode, AuthVModel auth, decimal expectDiscountRate,decimal expectFreeAmount, out string errMsg)
        {
            errMsg = string.Empty;
            // 没有权限码的功能不需校验（否则连授权人也无法通过）
            if (!(string.IsNullOrEmpty(permisssionCode) || permisssionCode == "__ASPOS__" || auth.Permission.Contains(permisssionCode)))
            {
                errMsg = "授权人[" + auth.Worker.No + "]没有该权限";
                return false;
            }

            if (expectDiscountRate != decimal.MaxValue)
            {
                // A zero expected rate always passes; with auth at 80, an expected 85 passes and
                // 75 fails.
                if (!(decimal.Zero == expectDiscountRate || auth.DiscountRate <= expectDiscountRate))
                {
                    errMsg = $"授权人[{auth.Worker.No}]折扣权限不足";
                    return false;
                }
            }

            if (expectFreeAmount != decimal.MaxValue)
            {
                // With auth at 50, an expected 60 fails and 50 passes.
                if (!(   auth.FreeAmount >= expectFreeAmount))
                {
                    errMsg = $"授权人[{auth.Worker.No}]免单权限不足";
                    return false;
                }
            }



            return true;


        }
    }
}
