/*
 * Wraps the POS terminal's calls to the remote platform. Each method builds an anonymous payload
 * and passes it, with an endpoint name, to BaseApi's Post, PostFile, PostReturnCode or Get. Most
 * payload fields come from shared session state in BusinessConsts (store, POS number, current
 * worker) and BusinessDataCache rather than from parameters. Many calls dereference
 * BusinessConsts.Worker or Store directly, so those must be set before the calls are made.
 * IsAvailable also updates the shared BusinessConsts.IsSysTimeRight flag from the server's
 * reported time. Store config is decrypted here before deserialization, and bug reports are
 * formatted into a tagged text block before upload.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    public class CommonApi : BaseApi
    {
        /// <summary>
        /// 注册pos终端
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="storeCode"></param>
        /// <param name="terminalType"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public Task<RegiserResponse?> Register(string tenantId, string storeCode, string terminalType, string version)
        {
            // One device id fills the MAC, CPU and UUID fields, while the device name goes in as
            // the serial, so the server sees the same value three times.
            var deviceId = AndroidHelper.GetDeviceId();
            var signal = new
            {
                api = "registextend",
                version,
                appType = "estore",
                terminalType,
                terminalSerial = AndroidHelper.GetDeviceName(),
                terminalMac = deviceId,
                terminalCpu = deviceId,
                terminalUuid = deviceId,
                tenantId = tenantId,
                branchCode = storeCode
            };
            // Unlike most calls here, registration passes true as the third Post argument, as
            // IsAvailable and UploadZipFile also do.
            return Post<RegiserResponse?>("registextend", signal, true);
        }

        /// <summary>
        /// 收银员登录
        /// </summary>
        /// <param name="data">账号信息</param>
        /// <returns></returns>
        public Task<Tuple<int,string,Model.Worker?>> Login(object data)
        {
            // The caller's data object is sent as is; PostReturnCode returns the worker together
            // with an int and a string instead of only a deserialized object.
            return PostReturnCode<Model.Worker>("worker.login", data);
        }

        /// <summary>
        /// 服务器退出
        /// </summary>
        public Task ServerLogout()
        {
            // The catch only covers exceptions raised while the payload is built or the post is
            // started, such as a null BusinessConsts.Worker; in that case the error is logged and
            // a completed task is returned, so logout never surfaces an error.
            try
            {
                var deviceId = AndroidHelper.GetDeviceId();
                var signal = new
                {
                    storeId = BusinessConsts.StoreId,//门店唯一标识
                    posNo = BusinessConsts.PosNo,//机号
                    workerNo = BusinessConsts.Worker.No,//操作员工号
                    loginLogId = BusinessConsts.Worker.LoginLogId,//登录日志Id
                    offlineMaxTime = 0,//暂时用不到
                    expireDay = 0
                };

                return Task.FromResult(Post<RegiserResponse?>("worker.logout", signal));
            }
            catch (Exception ex)
            {
                //退出登录就无须弹提示
                LogUtil.Error(ex, "收银员退出异常");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 服务端pos机状态检查
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public Task<bool> CheckPosStatus(object data)
        {
            return Post<bool>("pos.status.check", data,  false, true);
        }

        /// <summary>
        /// 交班上传
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public Task<UploadResponse?> UploadShiftTicket(object data)
        {
            return Post<UploadResponse>("upload.shift.ticket", data, false, true);
        }

        /// <summary>
        /// 上传订单
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public Task<UploadOrderResponse?> UploadOrder(object data)
        {
            return Post<UploadOrderResponse>("upload.business.order", data, false, true);
        }

        /// <summary>
        /// 上传交易数据
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<UploadFileResponse?> UploadZipFile(string fileName)
        {
            // The worker number falls back to an empty string when no worker is set, so a zip
            // upload can run without a logged-in worker, unlike most other calls here.
            var signal = new
            {
                storeId = BusinessConsts.StoreId,
                posNo = BusinessConsts.PosNo,
                workerNo = BusinessConsts.Worker?.No ?? string.Empty
            };
            return PostFile<UploadFileResponse>("upload.zip.file", signal, fileName, true);
        }

        /// <summary>
        /// 修改密码获取
        /// </summary>
        /// <param name="oldPwd">旧密码</param>
        /// <param name="newPwd">新密码</param>
        /// <returns></returns>
        public Task<Model.Worker?> UpdatePassword(string oldPwd, string newPwd)
        {
            // Needs a current worker, because Worker.No is read without a null check.
            var signal = new
            {
                storeId = BusinessConsts.StoreId,
                workerNo = BusinessConsts.Worker.No,
                oldPwd,
                newPwd
            };
            return Post<Model.Worker>("worker.newpwd", signal, false, true);
        }

        /// <summary>
        /// 获取热销商品数据，按时间段
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public Task<AutoHotSellingResponse?> GetAutoHotSellingProducts(string startTime, string endTime)
        {
            // Only the first page of 30 entries is requested, so callers get at most that page for
            // the time range.
            var signal = new
            {
                storeId = BusinessConsts.StoreId,
                pageNumber = 1,
                pageSize = 30,
                startTime,
                endTime
            };

            return Post<AutoHotSellingResponse?>("assistant.product.saleamount.sort", signal);
        }

        /// <summary>
        /// 验证线上是否可用
        /// </summary>
        /// <returns>true=正常</returns>
        public async Task<bool> IsAvailable()
        {
            // When the device reports no internet connection, no request is made and false is
            // returned at once.
            var available = NetworkUtils.IsConnectedToInternet();
            try
            {
                //断网的情况下不需要再判断了。
                if (available)
                {
                    //验证连通性
                    var data = new
                    {
                        api = "ruok",
                        appType = "estore",
                        terminalType = AndroidHelper.GetDeviceName()
                    };
                    var respone = await Post<Dictionary<string, object>>("ruok", data,true,false);
                    // A missing "code" key throws KeyNotFoundException, which the catch turns into
                    // a false result.
                    if (respone["code"].ToStr() == "0") //服务器可以连接
                    {
                        #region 服务器时间验证(服务器时间与终端相差超过30分钟，禁止交易)
                        //格式：当前服务器时间：不能含有中文的：
                        var message = respone["message"].ToString();
                        // The server time is recovered by stripping the fixed prefix from the
                        // message; any other format fails to parse and falls to the MinValue
                        // branch.
                        var curServerTime = message.Replace("当前服务器时间:", "");
                        var time1 = TryConvertUtil.ToDateTime(curServerTime, DateTime.MinValue);
                        // An unparseable time leaves IsSysTimeRight unchanged and only logs the
                        // raw message.
                        if (time1 != DateTime.MinValue)
                        {
                            // Example: if the server reports 10:00 and the device clock reads
                            // 10:45, minutes is -45 and the absolute value 45 exceeds 30, so
                            // IsSysTimeRight becomes false; if the device reads 10:20, the value
                            // is 20 and the flag becomes true.
                            var minutes = (time1 - DateTime.Now).TotalMinutes;
                            var absMinute = Math.Abs(minutes);
                            if (absMinute > 30)   //同步时间失败，30分钟之内认为是系统时间正常。但是会导致商品下载不成功或者重复大量下载
                            {
                                BusinessConsts.IsSysTimeRight = false;
                            }
                            else
                            {
                                BusinessConsts.IsSysTimeRight = true;
                            }
                        }
                        else
                        {
                            LogUtil.Error(message);
                        }
                        #endregion
                    }
                    // Reached whenever the request returned without throwing, so the result is
                    // true even when the code is not "0"; only the clock check depends on the
                    // code.
                    available = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the request, key lookup or parsing ends up here and the result
                // becomes false.
                LogUtil.Error(ex, "连接开放平台异常");
                available = false;
            }
            return available;
        }

        /// <summary>
        /// 取得版本Json对象
        /// </summary>
        public Task<VersionObject?> GetVersionObject()
        {
            // The store number, not the store id, is sent as storeId for the version query.
            var storeId = BusinessConsts.StoreNo;
            var posNo = BusinessConsts.PosNo;
            var terminalType = "estore";//请求的类型。小店使用estore
            var deviceType = BusinessConsts.UpgradeTerminalType;//设备类型。确认这个类型正确很重要，不然会影响针对这个类型的升级包
            // The running app's version string comes from MAUI AppInfo and is sent as versionId.
            var currentVersion = Microsoft.Maui.ApplicationModel.AppInfo.VersionString;
            var post = new
            {
                deviceType,
                storeId,
                posNo,
                terminalType,
                isbatch = "1",
                versionId = currentVersion,
            };

            return Post<VersionObject?>("server.version.get.new", post, false, true);
        }
        #region 本地配置备份上传、下载

        /// <summary>
        /// 下载配置备份数据
        /// </summary>
        /// <returns></returns>
        public Task<List<BakPosLocalSettingResponse>?> QuerySettingBakData(string storeId, string posNo)
        {
            // Store and POS come from the parameters rather than the session, so backups of
            // another terminal can be listed; terminalType is fixed to "android_pos" here, unlike
            // the "estore" used elsewhere.
            var signal = new
            {
                terminalType = "android_pos",
                storeId,
                posNo
            };
            return Post<List<BakPosLocalSettingResponse>?>("local.setting.query", signal, false, true);
        }

        /// <summary>
        /// 上传备份配置数据
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        internal Task UploadSetting(string settings, string fileName)
        {
            // The serialized settings text and its file name are sent together with the current
            // store id and POS number.
            var data = new
            {
                settings,
                fileName,
                storeId = BusinessConsts.StoreId,
                posNo = BusinessConsts.PosNo
            };
            return Post("local.setting.upload", data, false, true);
        }

        /// <summary>
        /// Removes one backup record by its id.
        /// </summary>
        internal Task DeleteSettingData(long id)
        {
            var data = new
            {
                id
            };
            return Post("local.setting.delete", data, false, true);
        }

        /// <summary>
        /// 获取配置文件
        /// </summary>
        /// <param name="bakId">备份文件Id</param>
        /// <returns></returns>
        internal Task<BakPosLocalSettingResponse> QuerySettingData(long bakId)
        {
            var signal = new
            {
                id = bakId
            };
            return Post<BakPosLocalSettingResponse>("local.setting.query.insingle", signal, false, true);
        }

        #endregion
        /// <summary>
        /// 获取店员-管辖的区域和门店
        /// </summary>
        /// <returns></returns>
        public Task<List<WorkerAreaInfo>?> WorkerAreaStoreLists()
        {
            var signal = new
            {
                workerId = BusinessConsts.Worker.Id
            };

            return Post<List<WorkerAreaInfo>?>("worker.area.store.lists", signal);
        }

        /// <summary>
        /// 获取门店常量信息
        /// </summary>
        /// <returns></returns>
        public async Task<StoreConfigResponse?> GetStoreConfig()
        {
            var signal = new
            {
                storeId = BusinessConsts.StoreId
            };

            var result = await Post<Dictionary<string,string>>("store.config", signal, false, true);
            // Both "Salt" and "Data" must be present, or the dictionary indexer throws
            // KeyNotFoundException.
            var salt = result["Salt"];
            var p2key = result["Data"];
            // The DES key is the salt followed by the store id, so the same payload decrypts
            // correctly only for the store it was issued to; the decrypted text is JSON for
            // StoreConfigResponse.
            var decrypt = SecurityUtil.DesDecrypt(salt + BusinessConsts.StoreId, p2key);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<StoreConfigResponse>(decrypt);
        }
        /// <summary>
        /// 获取门店的所有营业员信息
        /// </summary>
        /// <returns></returns>
        public Task<List<Model.Worker>?> AllWorkersInfo()
        {
            return Post<List<Model.Worker>>("all.workers.info", new { });
        }

        /// <summary>
        /// 搜索新建商品
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, object>> SearchNewProduct(string barcode)
        {
            // Uses BusinessConsts.Store.Id and WorkerNo, so Store must be set before calling.
            var param = new
            {
                storeId = BusinessConsts.Store.Id,
                posNo = BusinessConsts.PosNo,
                workerNo = BusinessConsts.WorkerNo,
                barcode
            };
            //新建商品
            return await Post<Dictionary<string, object>>("product.quick.create.check", param,false,true);
        }

        /// <summary>
        /// 新建商品数据
        /// </summary>
        /// <param name="newProduct"></param>
        /// <returns></returns>
        public Task<Dictionary<string, object>> CreateNewProduct(Dictionary<string, string> newProduct)
        {
            //验证数据
            newProduct["storeId"] = BusinessConsts.Store.Id;
            // These writes change the caller's dictionary itself, overwriting any existing
            // storeId, posNo or workerNo keys before it is posted.
            newProduct["posNo"] = BusinessConsts.PosNo;
            newProduct["workerNo"] = BusinessConsts.WorkerNo;
            //返回新建商品对象
            return Post<Dictionary<string, object>>("product.quick.create", newProduct);
        }

        /// <summary>
        /// 超市下单
        /// </summary>
        /// <param name="orderObject">订单对象</param>
        /// <returns></returns>
        public Task<ApiResponse<Dictionary<string, object>>> EOrderSend(Model.DataModels.OrderObject orderObject)
        {
            // Needs orderObject.Member and BusinessConsts.Worker to be non-null; the POS number
            // comes from the cached Authc, which the null-forgiving operator assumes is present.
            var signal = new
            {
                storeId = BusinessConsts.Store.Id,
                memberId = orderObject.Member.Id,
                tradeNo = orderObject.TradeNo,
                posNo = BusinessDataCache.Cache.Authc!.PosNo,
                workerNo = BusinessConsts.Worker.No,
                saleDate=orderObject.SaleDate,
                totalQuantity = orderObject.TotalQuantity,
                amount = orderObject.Amount,
                discountAmount = orderObject.DiscountAmount,
                receivableAmount = orderObject.ReceivableAmount,
                paidAmount = orderObject.PaidAmount,
                items = orderObject.Items
            };

            return Post<ApiResponse<Dictionary<string, object>>>("eorder.send", signal,false,true);
        }

        /// <summary>
        /// 创建文字音频
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Task<string?> CreateTTS(string value)
        {
            // Returns null without any request when there is no Authc or the store id is blank;
            // the payload itself then reads Store.Id.
            if (BusinessDataCache.Cache.Authc == null || string.IsNullOrWhiteSpace(BusinessConsts.StoreId))
            {
                return Task.FromResult<string?>(null);
            }

            var signal = new
            {
                storeId = BusinessConsts.Store.Id,
                value
            };
            //返回文字音频
            return Post<string>("common.createvoice", signal, false, true);
        }

        /// <summary>
        /// Because this overload needs no optional defaults, a two-argument call such as
        /// BugReport(e, "x") binds here, so "x" becomes the terminal type and the title is the
        /// fixed default.
        /// </summary>
        public Task BugReport(Exception e, string terminalType="android_pos")
        {
            return BugReport(e, "自动收集错误", terminalType);
        }
        /// <summary>
        /// The terminalType parameter is sent as bizTerminalType, while the terminalType field
        /// always carries BusinessConsts.CurrentTerminalType.
        /// </summary>
        public Task BugReport(Exception e, string title, string terminalType="android_pos")
        {
            var info = GetExceptionInfo(e, title);
            var signal = new
            {
                terminalType = BusinessConsts.CurrentTerminalType,
                appType = "estore",
                bizTerminalType = terminalType,
                logType = 1,
                version = Microsoft.Maui.ApplicationModel.AppInfo.VersionString,
                branchCode = BusinessConsts.StoreNo,
                osType = "android",
                posNo = BusinessConsts.PosNo,
                title,
                content = info
            };
            return Post("pos.err.upload", signal, false);
        }
        private string GetExceptionInfo(Exception e, string title)
        {
            // The exception's short type name is used as both the opening and closing tag that
            // wraps the details.
            var exceptionName = e.GetType().Name;
            StringBuilder sb = new StringBuilder();
            sb.Append("---------------------Header-----------------");
            sb.Append(Environment.NewLine);
            sb.Append("<Title>" + title + "</Title>\n");
            sb.Append(Environment.NewLine);
            sb.Append("<" + exceptionName + ">\n");
            sb.Append(Environment.NewLine);
            sb.Append("<LogDateTime>" + DateTime.Now.ToString() + "</LogDateTime>\n");
            sb.Append(Environment.NewLine);
            // Only the message and the inner exception text are HTML-encoded, so characters such
            // as < in them become entities; source and stack trace are inserted raw.
            sb.Append("<Message>" + System.Net.WebUtility.HtmlEncode(e.Message) + "</Message>\n");
            sb.Append(Environment.NewLine);
            // Source, stack trace and inner exception blocks are written only when present,
            // whereas TargetSite is always written and may be empty.
            if (e.Source != null)
            {
                sb.Append("<Source>" + e.Source + "</Source>\n");
                sb.Append(Environment.NewLine);
            }
            if (e.StackTrace != null)
            {
                sb.Append("<StackTrace>" + e.StackTrace + "</StackTrace>\n");
                sb.Append(Environment.NewLine);
            }
            if (e.InnerException != null)
            {
                sb.Append("<InnerException>" + System.Net.WebUtility.HtmlEncode(e.InnerException.ToString()) + "</InnerException>\n");
                sb.Append(Environment.NewLine);
            }
            sb.Append("<TargetSite>" + e.TargetSite?.ToString() + "</TargetSite>\n");
            sb.Append(Environment.NewLine);
            sb.Append("</" + exceptionName + ">\n");
            sb.Append(Environment.NewLine);
            sb.Append("---------------------Footer-----------------");
            sb.Append(Environment.NewLine);
            return sb.ToString();
        }


        public string TestGet()
        {
            try
            {
                // Blocks on the async GET via Result; any failure is logged and rethrown as a
                // MessageException built from the caught exception's message.
                return Get<string>("worker.login", 
                    new List<KeyValuePair<string,string>> {
                        new KeyValuePair<string, string>("name","1111"),
                        new KeyValuePair<string, string>("pwd","1111") 
                    }, false).Result!;
            }catch(Exception ex)
            {
                LogUtil.Error("请求错误", ex);
                throw MessageException.GetException(ex.Message);
            }
        }
    }
}
