/*
 * Holds one shared, in-memory copy of many local database tables (products, stores, workers,
 * payment modes, members, promotions, printers and settings), so other business code can read them
 * without querying. LoadCache fills it once in the background through InitData, which loads the
 * tables in a fixed order and then builds printer tickets and runs the promotion and
 * product-extension caching. After that, single tables are reloaded one at a time with
 * UpdateCache<T>. The lookup helpers read the loaded lists and a key-to-value map built from
 * Config rows, together with the current worker and store from BusinessConsts. The static Cache
 * exists from the start, but its lists stay null until LoadCache has completed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 业务数据缓存类
    /// </summary>
    public class BusinessDataCache : BaseBusiness
    {

        /// <summary>
        /// Returns the single shared instance. It exists from type initialization, but its lists
        /// stay null until LoadCache has run InitData, so reading them earlier gives null.
        /// </summary>
        public static BusinessDataCache Cache
        {
            get
            {
                return _cache;
            }
        }

        /// <summary>
        /// Created by the static initializer, so Cache is not null before LoadCache runs. LoadCache
        /// only builds a new one if this field has become null.
        /// </summary>
        private static BusinessDataCache _cache = new BusinessDataCache(); // 缓存
        /// <summary>
        /// Set only after InitData finishes without throwing, so a failed load leaves it false and
        /// the next LoadCache call loads everything again. Once it is true, later calls return the
        /// cache as it is, and fresh data arrives only through UpdateCache&lt;T&gt;.
        /// </summary>
        private static bool isLoadedCache = false;
        /// <summary>
        /// Runs the load on a thread-pool task so the caller is not blocked. Each table group's
        /// label is reported through loadingMsg, which may be null. The total load time in
        /// milliseconds, measured with Stopwatch timestamps, is written to the console. The task
        /// completes with the shared instance, or faults with InitData's exception, which has
        /// already been logged.
        /// </summary>
        public static Task<BusinessDataCache> LoadCache(Action<string> loadingMsg)
        {
            return Task.Run(async () =>
            {
                if (!isLoadedCache)
                {
                    var tmstamp = Stopwatch.GetTimestamp();
                    if (_cache == null)
                    {
                        _cache = new BusinessDataCache();
                    }
                    await _cache.InitData(loadingMsg);

                    var tms = Stopwatch.GetElapsedTime(tmstamp);
                    Console.WriteLine($"加载缓存数据总用时：{tms.TotalMilliseconds}毫秒");

                    isLoadedCache = true;
                }
                return _cache;
            });
        }

        /// <summary>
        /// Lookup map from Config.Keys to Values. It is rebuilt from Configs in InitData and in the
        /// Config case of UpdateCache. It starts empty, so the GlobalConfig getters return their
        /// defaults before loading.
        /// </summary>
        private Dictionary<string, string> _globalConfig = new Dictionary<string, string>();
        /// <summary>
        /// Backing field for the PrinterBrand property; it is filled on the first read.
        /// </summary>
        private PrinterBrand printerBrand;
        /// <summary>
        /// Worker list that GetAllWorkers fetches from CommonApi for store number "0000". It is
        /// fetched once and kept for the life of the instance, because no UpdateCache case resets
        /// it.
        /// </summary>
        private List<Worker> hqStoreWorkers;

        /// <summary>
        /// Private, so instances come only from the static initializer and from LoadCache.
        /// </summary>
        private BusinessDataCache()
        {
        }

        /// <summary>
        /// 初始化缓存数据
        /// </summary>
        private async Task InitData(Action<string> loadingMsg)
        {
            // Loads each cached table in sequence: every await finishes before the next query
            // starts, and each group's loadingMsg label is sent before its queries. Configs,
            // Stores, Authc and SystemSetting are queried only when they are still empty or null,
            // so values placed there before the load are kept. The other lists are replaced.
            // Tables with DeleteFlag, Enable or Status columns are filtered in the query itself.
            try
            {

                loadingMsg?.Invoke("配置");
                #region "初始化全局配置"
                if (Configs.IsNullOrEmpty())
                {
                    // Rows with a null key are excluded, so the dictionary below never gets a null
                    // key, which ToDictionary would reject.
                    Configs = await GetDb().Table<Config>().Where(x => x.Keys != null).ToListAsync();
                }
                // Duplicate keys collapse to the first row in list order. For example, rows
                // ("a","1") then ("a","0") give a → "1". A null Values is stored as null.
                _globalConfig = Configs.GroupBy(g => g.Keys).ToDictionary(x => x.Key, x => x.FirstOrDefault()?.Values);
                #endregion


                // 初始商品相关缓存数据
                loadingMsg?.Invoke("商品");
                Products = await GetDb().Table<Product>().Where(t => t.DeleteFlag == 0).ToListAsync();

                loadingMsg?.Invoke("门店商品");
                ProductCodes = await GetDb().Table<ProductCode>().ToListAsync();

                // Only store-product rows with Status 1 are loaded; the StoreProduct case of
                // UpdateCache uses the same filter.
                StoreProducts = await GetDb().Table<StoreProduct>().Where(t => t.Status == 1).ToListAsync();

                // 初始店铺相关缓存数据
                loadingMsg?.Invoke("门店");
                if (Stores.IsNullOrEmpty())
                {
                    // Sorted by Code, so the store lists that LoadAreaStoreList builds from it
                    // come out in Code order.
                    Stores = await GetDb().Table<StoreInfo>().Where(t => t.DeleteFlag == 0).OrderBy(t => t.Code).ToListAsync();
                }
                loadingMsg?.Invoke("员工");
                Workers = await GetDb().Table<Worker>().Where(t => t.DeleteFlag == 0).ToListAsync();

                // 初始商品辅助缓存数据
                loadingMsg?.Invoke("品牌");
                Brands = await GetDb().Table<ProductBrand>().Where(t => t.DeleteFlag == 0).ToListAsync();

                loadingMsg?.Invoke("类别");
                // Loaded by OrderNo without the data-permission filter that the ProductCategory
                // case of UpdateCache applies afterwards.
                Catgories = await GetDb().Table<ProductCategory>().Where(t => t.DeleteFlag == 0).OrderBy(t => t.OrderNo).ToListAsync();

                loadingMsg?.Invoke("图片");
                ProductContacts = await GetDb().Table<ProductContact>().Where(t => t.DeleteFlag == 0).ToListAsync();
                ProductImages = await GetDb().Table<ProductImage>().ToListAsync();

                loadingMsg?.Invoke("规格");
                ProductPlus = await GetDb().Table<ProductPlus>().ToListAsync();
                ProductSpecs = await GetDb().Table<ProductSpec>().Where(t => t.DeleteFlag == 0).ToListAsync();

                loadingMsg?.Invoke("单位");
                Units = await GetDb().Table<ProductUnit>().Where(t => t.DeleteFlag == 0).ToListAsync();

                // 支付方式缓存数据
                loadingMsg?.Invoke("支付方式和参数");
                // Ordered by OrderNo, so when several modes share a No, GetPayMode returns the
                // first in this order.
                PayTypes = await GetDb().Table<PayMode>().Where(t => t.DeleteFlag == 0).OrderBy(t => t.OrderNo).ToListAsync();
                // Sorted descending by Id, so a first-match search over this list finds the row
                // with the highest Id in sort order.
                PaymentParameters = await GetDb().Table<PaymentParameter>().OrderByDescending(o => o.Id).ToListAsync();
                PaymentGroupParameters = await GetDb().Table<PaymentGroupParameter>().ToListAsync();

                // 初始化模块缓存数据
                loadingMsg?.Invoke("权限");
                if (Authc == null)
                {
                    // Only the first row is used, and it is null for an empty table. In that case
                    // SaveConfig fails whenever it must insert a new Config row, because that step
                    // reads Authc.TenantId.
                    Authc = await GetDb().Table<Authc>().FirstOrDefaultAsync();
                }
                WorkerModules = await GetDb().Table<WorkerModule>().ToListAsync();
                WorkerRoles = await GetDb().Table<WorkerRole>().ToListAsync();
                WorkerDatas = await GetDb().Table<WorkerData>().ToListAsync();
                Warehouses = await GetDb().Table<Warehouse>().Where(t => t.Status == 1).OrderBy(t => t.No).ToListAsync();
                TimesCountProjects = await GetDb().Table<TimesCountProject>().Where(o => o.DeleteFlag == 0 && o.Enable == 1).OrderBy(o => o.No).ToListAsync();
                TimesCountProjectDetails = await GetDb().Table<TimesCountProjectDetail>().ToListAsync();

                loadingMsg?.Invoke("供应商");
                Suppliers = await GetDb().Table<Supplier>().ToListAsync();

                loadingMsg?.Invoke("促销");
                PromotionTickets = await GetDb().Table<PromotionTicket>().ToListAsync();
                PromotionProductBlacks = await GetDb().Table<PromotionProductBlack>().ToListAsync();
                PromotionBrands = await GetDb().Table<PromotionBrand>().ToListAsync();
                PromotionCategorys = await GetDb().Table<PromotionCategory>().ToListAsync();
                PromotionProducts = await GetDb().Table<PromotionProduct>().ToListAsync();
                PromotionMixRules = await GetDb().Table<PromotionMixRule>().ToListAsync();
                PromotionGiftProducts = await GetDb().Table<PromotionGiftProduct>().ToListAsync();
                PlateformSettings = await GetDb().Table<Plateform>().ToListAsync();

                MemberCardTypeConsumeRanges = await GetDb().Table<MemberCardTypeConsumeRange>().ToListAsync();
                // Only enabled parameters, in OrderNo order. GetDetailReason reads this list, so
                // disabled reasons never appear there.
                BaseParameters = await GetDb().Table<BaseParameter>().Where(t => t.Enabled == 1).OrderBy(t => t.OrderNo).ToListAsync();
                MemberLevelCategoryDiscounts = await GetDb().Table<MemberLevelCategoryDiscount>().ToListAsync();
                MemberTypes = await GetDb().Table<MemberType>().ToListAsync();
                MemberTagGroups = await GetDb().Table<MemberTagGroup>().Where(o => o.Enable == 1 && o.DeleteFlag == 0).ToListAsync();
                MemberTags = await GetDb().Table<MemberTag>().Where(o => o.Enable == 1 && o.DeleteFlag == 0).ToListAsync();
                MemberPointRules = await GetDb().Table<MemberPointRule>().ToListAsync();
                MemberPointRuleCategories = await GetDb().Table<MemberPointRuleCategory>().ToListAsync();
                MemberPointRuleBrands = await GetDb().Table<MemberPointRuleBrand>().ToListAsync();
                MemberCardTypes = await GetDb().Table<MemberCardType>().Where(o => o.Enable == 1 && o.DeleteFlag == 0).ToListAsync();

                SalesSetting = await GetDb().Table<LineSalesSetting>().ToListAsync();
                if (SystemSetting.IsNullOrEmpty())
                {
                    SystemSetting = await GetDb().Table<LineSystemSet>().ToListAsync();
                }
                MemberLevels = await GetDb().Table<MemberLevel>().Where(o => o.Enable == 1 && o.DeleteFlag == 0).ToListAsync();
                PrintImags = await GetDb().Table<PrintImg>().ToListAsync();

                loadingMsg?.Invoke("模块");
                Modules = await GetDb().Table<Module>().ToListAsync();
                HookKeyItems = await GetDb().Table<HookKeyItem>().ToListAsync();
                PrinterBrands = await GetDb().Table<PrinterBrand>().ToListAsync();
                // First row only; null when the table is empty.
                Tenant = await GetDb().Table<TenantInfo>().FirstOrDefaultAsync();
                GuestShowDevices = await GetDb().Table<GuestShowDevice>().ToListAsync();


                loadingMsg?.Invoke("做法");
                MakeCategories = await GetDb().Table<MakeCategory>().Where(t => t.DeleteFlag == 0).OrderBy(t => t.OrderNo).ToListAsync();
                // The left join adds the category's type, isRadio and color (as categoryColor) to
                // each non-deleted make. Makes whose category row is missing are still returned,
                // without category values. Results are ordered by category OrderNo, then by make
                // OrderNo. The same SQL is repeated in the MakeInfo case of UpdateCache, and the
                // two must stay identical.
                MakeInfos = await Query<MakeInfo>("select m.*, c.type, c.isRadio, c.color as categoryColor from pos_make_info m left join pos_make_category c on m.categoryId = c.id where m.deleteFlag = 0 order by c.orderNo, m.orderNo");

                // Runs after PrinterBrands and the other tables are loaded. See CachePrintTicket
                // for how tickets are linked to printers.
                await CachePrintTicket();

                // Promotion tickets and product extensions are cached last, after every table
                // above is in place, so anything they read from this cache is already loaded.
                loadingMsg?.Invoke("销售商品");
                // 促销单信息
                PromotionBusiness.CachePromotionTicket();

                await ProductBusiness.Instance.CacheProductExtSilent();
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so LoadCache's task faults and
                // isLoadedCache stays false. Lists loaded before the failure keep their new
                // values.
                LogUtil.Error("初始化缓存错误", ex);
                throw;
            }

        }

        #region "商品缓存相关"
        /// <summary>
        /// Nothing in this class assigns it, so it stays null until set through its public setter.
        /// </summary>
        public List<PromotionEntity> PromotionEntitys { get; set; }
        /// <summary>
        /// This group has public setters, unlike most lists further down, which only this class
        /// assigns.
        /// </summary>
        public List<Product> Products { get; set; }
        public List<ProductCode> ProductCodes { get; set; }
        /// <summary>
        /// Replacing Configs through this setter does not rebuild _globalConfig. The GetConfig and
        /// GlobalConfig lookups can then disagree until UpdateCache&lt;Config&gt; runs.
        /// </summary>
        public List<Config> Configs { get; set; }
        public List<StoreProduct> StoreProducts { get; set; }
        public List<StoreInfo> Stores { get; set; }
        public List<Worker> Workers { get; set; }
        public List<ProductBrand> Brands { get; set; }
        public List<ProductCategory> Catgories { get; set; }
        public List<ProductContact> ProductContacts { get; set; }
        public List<ProductImage> ProductImages { get; set; }
        public List<ProductPlus> ProductPlus { get; set; }
        public List<ProductSpec> ProductSpecs { get; set; }
        public List<ProductUnit> Units { get; set; }
        public List<PayMode> PayTypes { get; set; }
        public List<PaymentParameter> PaymentParameters { get; set; }
        public List<GuestShowDevice> GuestShowDevices { get; set; }
        public List<PaymentGroupParameter> PaymentGroupParameters { get; set; }

        #endregion

        #region "模块缓存相关"
        /// <summary>
        /// Public setter. InitData keeps an Authc already set here and only queries when it is
        /// null.
        /// </summary>
        public Authc Authc { get; set; }
        // 缓存工作人员对应的模块
        public List<WorkerModule> WorkerModules { get; private set; }
        // 缓存模块
        public List<Module> Modules { get; private set; }
        // 缓存工作人员角色
        public List<WorkerRole> WorkerRoles { get; private set; }
        // 员工权限数据
        public List<WorkerData> WorkerDatas { get; private set; }
        // 仓库
        public List<Warehouse> Warehouses { get; private set; }
        // 盘点-盘点项目
        public List<TimesCountProject> TimesCountProjects { get; private set; }
        // 盘点-盘点项目明细表
        public List<TimesCountProjectDetail> TimesCountProjectDetails { get; private set; }
        // 供应商
        public List<Supplier> Suppliers { get; private set; }

        // 促销单
        public List<PromotionTicket> PromotionTickets { get; private set; }
        // 配置整表
        public List<Plateform> PlateformSettings { get; private set; }
        // 积分折扣消费范围
        public List<MemberCardTypeConsumeRange> MemberCardTypeConsumeRanges { get; private set; }
        // 会员基本参数
        public List<BaseParameter> BaseParameters { get; private set; }
        // 会员等级商品类目折扣
        public List<MemberLevelCategoryDiscount> MemberLevelCategoryDiscounts { get; private set; }
        // 会员类型
        public List<MemberType> MemberTypes { get; private set; }
        // 会员标签分组
        public List<MemberTagGroup> MemberTagGroups { get; private set; }
        // 会员标签
        public List<MemberTag> MemberTags { get; private set; }
        // 积分规则
        public List<MemberPointRule> MemberPointRules { get; private set; }
        // 积分规则与商品类目相关
        public List<MemberPointRuleCategory> MemberPointRuleCategories { get; private set; }
        // 积分规则与商品品牌相关
        public List<MemberPointRuleBrand> MemberPointRuleBrands { get; private set; }
        // 会员卡类型
        public List<MemberCardType> MemberCardTypes { get; private set; }
        // 销售属性设置
        public List<LineSalesSetting> SalesSetting { get; private set; }
        // 商家设置
        public List<LineSystemSet> SystemSetting { get; private set; }
        // 会员等级
        public List<MemberLevel> MemberLevels { get; private set; }
        // 商品扩展表
        public List<ProductExt> ProductExts { get; set; }
        // 打印机票据
        public List<PrinterTicket> PrinterTickets { get; private set; }
        // 打印机列表
        public List<PrinterItem> PrinterItems { get; private set; }
        // 打印图片
        public List<PrintImg> PrintImags { get; private set; }

        // 租户
        public TenantInfo Tenant { get; private set; }


        // 促销活动排除商品表
        public List<PromotionProductBlack> PromotionProductBlacks { get; private set; }
        // 促销活动品牌表
        public List<PromotionBrand> PromotionBrands { get; private set; }
        // 促销活动类别表
        public List<PromotionCategory> PromotionCategorys { get; private set; }
        // 促销活动商品表
        public List<PromotionProduct> PromotionProducts { get; private set; }
        // 促销组合规则表
        public List<PromotionMixRule> PromotionMixRules { get; private set; }
        // 促销活动赠送商品
        public List<PromotionGiftProduct> PromotionGiftProducts { get; private set; }

        // 硬件通讯配置 串口 TCP 并口
        public List<HookKeyItem> HookKeyItems { get; private set; }

        // 打印机品牌
        public List<PrinterBrand> PrinterBrands { get; private set; }

        // 商品做法分组
        public List<MakeCategory> MakeCategories { get; private set; }

        // 商品做法
        public List<MakeInfo> MakeInfos { get; private set; }

        /// <summary>
        /// Does not consult PrinterBrands. It returns one default generic brand built on the first
        /// read, with Id "0" and DynamicLibrary set to the 通用打印模式 enum name. The same object is
        /// returned on every later read, so edits made to it persist.
        /// </summary>
        public PrinterBrand PrinterBrand
        {
            get
            {
                if (printerBrand == null)
                {
                    printerBrand = new PrinterBrand
                    {
                        Id = "0",
                        BrandName = "通用打印机",
                        DynamicLibrary = DynamicLibrary.通用打印模式.ToString()
                    };
                }

                return printerBrand;
            }
        }
        #endregion

        #region "全局设置"
        /// <summary>
        /// Finds the first loaded worker whose No matches. The result, possibly null, is passed to
        /// ReturnOrThrow together with forceError and the message 员工找不到, which settles the outcome
        /// when nothing was found. Workers must already be loaded.
        /// </summary>
        public Worker GetWorker(string no, bool forceError = false)
        {
            return Workers.FirstOrDefault(o => o.No == no).ReturnOrThrow(forceError, "员工找不到");
        }
        /// <summary>
        /// Same lookup as GetWorker, but it matches on Id instead of No.
        /// </summary>
        public Worker GetWorkerById(string id, bool forceError = false)
        {
            return Workers.FirstOrDefault(o => o.Id == id).ReturnOrThrow(forceError, "员工找不到");
        }
        /// <summary>
        /// Returns the first active pay mode (DeleteFlag 0) with this No, in OrderNo order, or null
        /// when none matches.
        /// </summary>
        public PayMode GetPayMode(string payNo)
        {
            return PayTypes.FirstOrDefault(o => o.No == payNo);
        }

        /// <summary>
        /// Shortcut for GetPayMode with BusinessConsts.PAYMODE_CODE_WEIXIN; it returns null if that
        /// mode is not loaded.
        /// </summary>
        public PayMode GetWxPayMode()
        {
            return this.GetPayMode(BusinessConsts.PAYMODE_CODE_WEIXIN);
        }

        /// <summary>
        /// Shortcut for GetPayMode with BusinessConsts.PAYMODE_CODE_CARD.
        /// </summary>
        public PayMode GetCardPayMode()
        {
            return this.GetPayMode(BusinessConsts.PAYMODE_CODE_CARD);
        }

        /// <summary>
        /// Chooses a pay mode from the first two digits of a scanned payment code. Prefixes 10–19
        /// give PAYMODE_CODE_WEIXIN, 25–30 give PAYMODE_CODE_ALIPAY, and 62 gives
        /// PAYMODE_CODE_YUNSHANFU. For example, "134567890123456789" starts with "13" and resolves
        /// to the WEIXIN mode. The result is null for null or empty codes, codes shorter than 16
        /// characters, any other prefix such as 20–24, and a matched code whose mode is not in
        /// PayTypes.
        /// </summary>
        public PayMode GetPayModeByAuthCode(string authCode)
        {
            PayMode payMode = null;
            if (!string.IsNullOrEmpty(authCode) && authCode.Length >= 16)
            {
                switch (authCode.Substring(0, 2))
                {
                    case "10":
                    case "11":
                    case "12":
                    case "13":
                    case "14":
                    case "15":
                    case "16":
                    case "17":
                    case "18":
                    case "19":
                        payMode = this.GetPayMode(BusinessConsts.PAYMODE_CODE_WEIXIN); break; // 微信
                    case "30":
                    case "25":
                    case "26":
                    case "27":
                    case "28":
                    case "29":
                        payMode = this.GetPayMode(BusinessConsts.PAYMODE_CODE_ALIPAY); break; // 支付宝
                    case "62":
                        payMode = this.GetPayMode(BusinessConsts.PAYMODE_CODE_YUNSHANFU); break; // 银联
                }

            }
            return payMode;
        }

        /// <summary>
        /// 查询辅助信息—原因
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public List<BaseParameter> GetDetailReason(string code)
        {
            // Starts as an empty list, so callers get an empty result rather than null when
            // nothing matches or an error is caught.
            var _returnValue = new List<BaseParameter>();
            try
            {
                // Works on the result of ObjectCopyUtil.DeepCloneByEmit, not on BaseParameters
                // itself.
                List<BaseParameter> waiterReasonBases = ObjectCopyUtil.DeepCloneByEmit(this.BaseParameters);
                if (waiterReasonBases != null)
                {
                    // Top-level entries are those with an empty or "0" ParentId; only these are
                    // matched against code.
                    List<BaseParameter> parentReasonBases = waiterReasonBases.FindAll(x => string.IsNullOrEmpty(x.ParentId) || x.ParentId == "0");
                    if (parentReasonBases != null)
                    {
                        var newData = parentReasonBases.Find(x => x.Code == code);
                        if (newData != null)
                        {
                            // Returns the direct children of the matched parent, in the list's
                            // OrderNo order. Example: a top-level row with Id "7" and the given
                            // Code yields every row whose ParentId is "7". Rows nested under those
                            // children are not included.
                            _returnValue = waiterReasonBases.FindAll(x => x.ParentId == newData.Id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "获取辅助信息—原因异常");
            }
            return _returnValue;
        }

        /// <summary>
        /// 查询员工可管理的区域和门店列表
        /// </summary>
        public async Task<List<WorkerAreaInfo>> LoadAreaStoreList()
        {
            // Stays null if an exception is thrown, so callers can receive null as well as a list.
            List<WorkerAreaInfo> data = null;
            try
            {
                // Workers with AreaRuleFlag 1 get their list from CommonApi. Every other worker
                // gets one built from the local Stores.
                if (BusinessConsts.Worker.AreaRuleFlag == 1)
                {
                    data = await new CommonApi().WorkerAreaStoreLists();
                }
                else
                {
                    List<StoreInfo> storeLocal = this.Stores;

                    // When the current store number is "0000", every loaded store is listed.
                    // Otherwise store "0000" is dropped first. A current store of Type 1 then sees
                    // all Type 1 stores, and any other type sees only its own store, matched by
                    // Id. Example: a current store of Type 2 with Id "s5" gets just s5.
                    if (storeLocal != null && BusinessConsts.StoreNo != "0000")
                    {
                        storeLocal = storeLocal.FindAll(x => x.Code != "0000");
                        if (storeLocal != null)
                        {
                            storeLocal = BusinessConsts.Store.Type == 1 ? storeLocal.FindAll(x => x.Type == 1) : storeLocal.FindAll(x => x.Id == BusinessConsts.StoreId);
                        }
                    }
                    List<WorkerAreaInfo> storeList = new List<WorkerAreaInfo>();
                    if (storeLocal != null)
                    {
                        // Only Name and Id are copied into each WorkerAreaInfo; a null Stores list
                        // yields an empty result.
                        storeLocal.ForEach(x =>
                        {
                            WorkerAreaInfo storeData = new WorkerAreaInfo();
                            storeData.Name = x.Name;
                            storeData.Id = x.Id;
                            storeList.Add(storeData);
                        });
                    }
                    data = storeList;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "获取员工区域权限内的门店发生异常");
            }
            return data;
        }

        /// <summary>
        /// 工作人员是否拥有某价格权限
        /// </summary>
        /// <param name="priceType"> 2批发价、3会员价 4 固定价格 <br/> <br/></param>
        /// <param name="authType"> 4、允许后台设置自己批发价，5、允许后台设置顾客批发价，6、是否允许前台设置自己批发价，7、是否允许前台设置顾客批发价  </param>
        /// <returns> 返回，True 操作，Fals 不允许操作</returns>
        /// <see cref="WorkerPriceAuthType"/>
        public bool WorkerPriceAuth(string priceType, string authType, string groupName)
        {
            // Returns true when at least one WorkerData row matches the current worker's Id and
            // exactly matches priceType, authType and groupName. It returns false when nothing
            // matches or WorkerDatas is null or empty. The data is read through the static Cache,
            // not through this instance.
            var _returnValue = false;
            List<WorkerData> workerPrices = Cache.WorkerDatas;
            var worker = BusinessConsts.Worker;
            if (workerPrices != null && workerPrices.Count > 0)
            {
                var prices = workerPrices.FindAll(x => x.WorkerId == worker?.Id && x.Type == priceType && x.Auth == authType && x.GroupName == groupName);
                if (prices != null && prices.Count > 0)
                {
                    _returnValue = true;
                }
            }
            return _returnValue;
        }

        /// <summary>
        /// 工作人员是数据权限
        /// </summary>
        /// <param name="priceType"> 2 数据权限  </param>

        /// <see cref="WorkerPriceAuthType"/>
        public List<string> WorkerDataAuth(string priceType)
        {
            // Returns the Auth values of the current worker's rows with this Type and GroupName
            // "data". It returns null, not an empty list, when there is no current worker, no
            // loaded WorkerDatas or no matching row. The ProductCategory case of UpdateCache
            // treats null as no restriction.
            List<WorkerData> workerPrices = Cache.WorkerDatas;
            if (workerPrices != null && workerPrices.Count > 0 && BusinessConsts.Worker != null)
            {
                var prices = workerPrices.FindAll(x => x.WorkerId == BusinessConsts.Worker?.Id && x.Type == priceType && x.GroupName == "data");
                if (prices != null && prices.Count > 0)
                {
                    return prices.Select(c => c.Auth).ToList();
                }
            }
            return null;
        }

        /// <summary>
        /// 获取所有的收银员
        /// </summary>
        public List<Worker> GetAllCashier()
        {
            // A worker counts as a cashier when its Type string contains "2" anywhere, so Type
            // "1,2" is both cashier and salesperson. A null Workers gives an empty list.
            return (Workers ?? new List<Worker>()).FindAll(x => x.Type.Contains("2"));
        }

        /// <summary>
        /// 获取所有的销售员
        /// </summary>
        public List<Worker> GetAllSales()
        {
            // Sales staff are workers whose Type contains "1"; see GetAllCashier for how one Type
            // can match both lists.
            return (Workers ?? new List<Worker>()).FindAll(x => x.Type.Contains("1"));
        }


        public async Task<List<Worker>> GetAllWorkers()
        {
            List<Worker> data = null;
            try
            {
                // For store number "0000", the list comes from CommonApi. It is fetched on the
                // first call only and kept in hqStoreWorkers, and callers receive the result of
                // DeepCloneByEmit on it.
                if (BusinessConsts.StoreNo == "0000")
                {
                    if (hqStoreWorkers == null)
                    {
                        hqStoreWorkers = await new CommonApi().AllWorkersInfo();
                    }
                    data = ObjectCopyUtil.DeepCloneByEmit(this.hqStoreWorkers);
                }
                // Other stores, or an API result of null, fall back to the Workers list itself, so
                // those callers share the cached list object.
                if (data == null)
                {
                    data = Workers;
                }
            }
            catch (Exception ex)
            {
                // On error an empty list is returned, never null.
                LogUtil.Error(ex, "绑定员工信息发生异常");
                data = new List<Worker>();
            }
            return data;
        }

        /// <summary>
        /// 更新配置缓存表里面的某个数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public async Task UpdateCache<T>()
        {
            // Reloads the one cached list whose type has the simple name of T, using the same
            // filters and ordering as InitData; the two copies of each query must be changed
            // together. Matching is by Name without namespace, and any type not listed here only
            // produces the two console lines. Unlike InitData, the Config, StoreInfo, Authc and
            // LineSystemSet cases reload even when data is already present.
            string currentType = typeof(T).Name;
            Console.WriteLine("开始更新" + currentType + "缓存");

            switch (currentType)
            {
                case nameof(MemberLevel):
                    MemberLevels = await GetDb().Table<MemberLevel>().Where(o => o.Enable == 1 && o.DeleteFlag == 0).ToListAsync();
                    break;
                case nameof(Module):
                    Modules = await GetDb().Table<Module>().ToListAsync();
                    break;
                case nameof(LineSystemSet):
                    SystemSetting = await GetDb().Table<LineSystemSet>().ToListAsync();
                    break;
                case nameof(LineSalesSetting):
                    SalesSetting = await GetDb().Table<LineSalesSetting>().ToListAsync();
                    break;
                case nameof(MemberCardType):
                    MemberCardTypes = await GetDb().Table<MemberCardType>().Where(o => o.Enable == 1 && o.DeleteFlag == 0).ToListAsync();
                    break;
                case nameof(MemberPointRuleBrand):
                    MemberPointRuleBrands = await GetDb().Table<MemberPointRuleBrand>().ToListAsync();
                    break;
                case nameof(MemberPointRuleCategory):
                    MemberPointRuleCategories = await GetDb().Table<MemberPointRuleCategory>().ToListAsync();
                    break;
                case nameof(MemberPointRule):
                    MemberPointRules = await GetDb().Table<MemberPointRule>().ToListAsync();
                    break;
                case nameof(MemberTag):
                    MemberTags = await GetDb().Table<MemberTag>().Where(o => o.Enable == 1 && o.DeleteFlag == 0).ToListAsync();
                    break;
                case nameof(MemberTagGroup):
                    MemberTagGroups = await GetDb().Table<MemberTagGroup>().Where(o => o.Enable == 1 && o.DeleteFlag == 0).ToListAsync();
                    break;
                case nameof(MemberType):
                    MemberTypes = await GetDb().Table<MemberType>().ToListAsync();
                    break;
                case nameof(MemberLevelCategoryDiscount):
                    MemberLevelCategoryDiscounts = await GetDb().Table<MemberLevelCategoryDiscount>().ToListAsync();
                    break;
                case nameof(BaseParameter):
                    this.BaseParameters = await GetDb().Table<BaseParameter>().Where(t => t.Enabled == 1).OrderBy(t => t.OrderNo).ToListAsync();
                    break;
                case nameof(MemberCardTypeConsumeRange):
                    MemberCardTypeConsumeRanges = await GetDb().Table<MemberCardTypeConsumeRange>().ToListAsync();
                    break;
                case nameof(Plateform):
                    PlateformSettings = await GetDb().Table<Plateform>().ToListAsync();
                    break;
                case nameof(PromotionTicket):
                    this.PromotionTickets = await GetDb().Table<PromotionTicket>().ToListAsync();
                    break;
                case nameof(PromotionProductBlack):
                    this.PromotionProductBlacks = await GetDb().Table<PromotionProductBlack>().ToListAsync();
                    break;
                case nameof(PromotionBrand):
                    this.PromotionBrands = await GetDb().Table<PromotionBrand>().ToListAsync();
                    break;
                case nameof(PromotionCategory):
                    this.PromotionCategorys = await GetDb().Table<PromotionCategory>().ToListAsync();
                    break;
                case nameof(PromotionProduct):
                    this.PromotionProducts = await GetDb().Table<PromotionProduct>().ToListAsync();
                    break;
                case nameof(PromotionMixRule):
                    this.PromotionMixRules = await GetDb().Table<PromotionMixRule>().ToListAsync();
                    break;
                case nameof(PromotionGiftProduct):
                    this.PromotionGiftProducts = await GetDb().Table<PromotionGiftProduct>().ToListAsync();
                    break;
                case nameof(Supplier):
                    Suppliers = await GetDb().Table<Supplier>().ToListAsync();
                    break;
                case nameof(TimesCountProjectDetail):
                    TimesCountProjectDetails = await GetDb().Table<TimesCountProjectDetail>().ToListAsync();
                    break;
                case nameof(TimesCountProject):
                    TimesCountProjects = await GetDb().Table<TimesCountProject>().Where(o => o.DeleteFlag == 0 && o.Enable == 1).OrderBy(o => o.No).ToListAsync();
                    break;
                case nameof(Warehouse):
                    Warehouses = await GetDb().Table<Warehouse>().Where(t => t.Status == 1).OrderBy(t => t.No).ToListAsync();
                    break;
                case nameof(WorkerData):
                    WorkerDatas = await GetDb().Table<WorkerData>().ToListAsync();
                    break;
                case nameof(WorkerRole):
                    WorkerRoles = await GetDb().Table<WorkerRole>().ToListAsync();
                    break;
                case nameof(WorkerModule):
                    WorkerModules = await GetDb().Table<WorkerModule>().ToListAsync();
                    break;
                case nameof(Product):
                    Products = await GetDb().Table<Product>().Where(t => t.DeleteFlag == 0).ToListAsync();
                    break;
                case nameof(ProductCode):
                    ProductCodes = await GetDb().Table<ProductCode>().ToListAsync();
                    break;
                case nameof(StoreProduct):
                    StoreProducts = await GetDb().Table<StoreProduct>().Where(t => t.Status == 1).ToListAsync();
                    break;
                case nameof(StoreInfo):
                    Stores = await GetDb().Table<StoreInfo>().Where(t => t.DeleteFlag == 0).OrderBy(t => t.Code).ToListAsync();
                    break;
                case nameof(Worker):
                    Workers = await GetDb().Table<Worker>().Where(t => t.DeleteFlag == 0).ToListAsync();
                    break;
                case nameof(ProductBrand):
                    Brands = await GetDb().Table<ProductBrand>().Where(t => t.DeleteFlag == 0).ToListAsync();
                    break;
                case nameof(ProductCategory):
                    Catgories = await GetDb().Table<ProductCategory>().Where(t => t.DeleteFlag == 0).OrderBy(t => t.OrderNo).ToListAsync();
                    // After reloading, top-level categories (ParentId "") whose Id is not among
                    // the worker's type "2" data-permission values are removed; child categories
                    // are left alone. Example: with allowed ["A"], top-level A and B, and child C
                    // under B, only B is removed, so A and C stay. When there are no permission
                    // rows, nothing is removed.
                    var workData = Cache.WorkerDataAuth("2");
                    if (workData != null && workData.Any())
                    {
                        var deleteCategorys = Catgories.FindAll(x => !workData.Contains(x.Id) && x.ParentId == "");
                        if (deleteCategorys != null && deleteCategorys.Any())
                        {
                            Catgories.RemoveAll(x => deleteCategorys.Select(c => c.Id).ToList().Contains(x.Id));
                        }
                    }
                    break;
                case nameof(ProductContact):
                    ProductContacts = await GetDb().Table<ProductContact>().Where(t => (t.DeleteFlag == 0)).ToListAsync();
                    break;
                case nameof(ProductImage):
                    ProductImages = await GetDb().Table<ProductImage>().ToListAsync();
                    break;
                case nameof(ProductPlus):
                    ProductPlus = await GetDb().Table<ProductPlus>().ToListAsync();
                    break;
                case nameof(ProductSpec):
                    ProductSpecs = await GetDb().Table<ProductSpec>().Where(t => t.DeleteFlag == 0).ToListAsync();
                    break;
                case nameof(ProductUnit):
                    Units = await GetDb().Table<ProductUnit>().Where(t => t.DeleteFlag == 0).ToListAsync();
                    break;
                case nameof(PayMode):
                    PayTypes = await GetDb().Table<PayMode>().Where(t => t.DeleteFlag == 0).OrderBy(t => t.OrderNo).ToListAsync();
                    break;
                case nameof(PaymentParameter):
                    PaymentParameters = await GetDb().Table<PaymentParameter>().OrderByDescending(o => o.Id).ToListAsync();
                    break;
                case nameof(PaymentGroupParameter):
                    PaymentGroupParameters = await GetDb().Table<PaymentGroupParameter>().ToListAsync();
                    break;
                case nameof(Authc):
                    Authc = await GetDb().Table<Authc>().FirstOrDefaultAsync();
                    break;
                case nameof(Config):
                    Configs = await GetDb().Table<Config>().Where(x => x.Keys != null).ToListAsync();
                    // Configs and _globalConfig are rebuilt together so both lookup styles stay in
                    // step.
                    _globalConfig = Configs.GroupBy(g => g.Keys).ToDictionary(x => x.Key, x => x.FirstOrDefault()?.Values);
                    break;
                case nameof(ProductExt):
                    // Product extensions are reloaded through ProductBusiness rather than by a
                    // query here.
                    await ProductBusiness.Instance.CacheProductExtSilent();
                    break;
                case nameof(PrinterItem):
                // Tickets carry links to printer items, so a change to either table reloads both
                // lists and relinks them.
                case nameof(PrinterTicket):
                    await this.CachePrintTicket();
                    break;
                case nameof(PrintImg):
                    PrintImags = await GetDb().Table<PrintImg>().ToListAsync();
                    break;
                case nameof(HookKeyItem):
                    this.HookKeyItems = await GetDb().Table<HookKeyItem>().ToListAsync();
                    break;
                case nameof(PrinterBrand):
                    this.PrinterBrands = await GetDb().Table<PrinterBrand>().ToListAsync();
                    break;
                case nameof(TenantInfo):
                    this.Tenant = await GetDb().Table<TenantInfo>().FirstOrDefaultAsync();
                    break;
                case nameof(MakeCategory):
                    this.MakeCategories = await GetDb().Table<MakeCategory>().Where(t => t.DeleteFlag == 0).OrderBy(t => t.OrderNo).ToListAsync();
                    break;
                case nameof(MakeInfo):
                    this.MakeInfos = await Query<MakeInfo>("select m.*, c.type, c.isRadio, c.color as categoryColor from pos_make_info m left join pos_make_category c on m.categoryId = c.id where m.deleteFlag = 0 order by c.orderNo, m.orderNo");
                    break;
                default:
                    break;
            }

            Console.WriteLine("更新" + currentType + "缓存结束");

        }
        #endregion

        #region 本地配置信息 相关方法
        /// <summary>
        /// 获取全局配置的布尔值
        /// </summary>
        public bool GlobalConfigBoolValue(string key, bool defaultValue = false)
        {
            // A present key is true only when its value is exactly "1". Values such as "true",
            // "01" or an empty string give false, not defaultValue. Only a missing key returns
            // defaultValue.
            if (_globalConfig.TryGetValue(key, out var value))
            {
                return !string.IsNullOrWhiteSpace(value) && "1" == value;
            }
            return defaultValue;
        }

        /// <summary>
        /// 获取全局配置的int值
        /// </summary>
        public int GlobalConfigIntValue(string key, int defaultValue = 0)
        {
            // defaultValue applies only to a missing key. A present value, even an empty or
            // non-numeric one, goes through TryConvertUtil.ToInt, and that result is returned.
            if (_globalConfig.TryGetValue(key, out var value))
            {
                return TryConvertUtil.ToInt(value);
            }
            return defaultValue;
        }

        /// <summary>
        /// 获取全局配置的字符串值
        /// </summary>
        public string GlobalConfigStringValue(string key)
        {
            // A missing key and a stored null both come back as an empty string.
            _globalConfig.TryGetValue(key, out var value);
            return value ?? "";
        }

        /// <summary>
        /// 获取全局配置的字符串值，不存在时返回默认值
        /// </summary>
        public string GlobalConfigStringValue(string keys, string defaultValue)
        {
            // Unlike the one-argument overload, a present key with a null value returns null;
            // defaultValue is used only for a missing key.
            if (_globalConfig.ContainsKey(keys))
            {
                return _globalConfig[keys];
            }
            return defaultValue;
        }

        /// <summary>
        /// 【受远程配置影响】获取配置的字符串值
        /// </summary>
        /// <param name="_rule"></param>
        /// <returns></returns>
        public string GetConfigStringValue(string _rule)
        {
            // Searches the Configs list instead of _globalConfig. The first matching row wins, and
            // a missing key returns null.
            return Cache.Configs.Find(x => x.Keys == _rule)?.Values;
        }

        /// <summary>
        /// 【受远程配置影响】获取配置的int值
        /// </summary>
        /// <param name="_rule"></param>
        /// <returns></returns>
        public int GetConfigIntValue(string _rule, int defaultValue = 0)
        {
            // defaultValue is returned only when no row has this key. A present row is converted
            // by TryConvertUtil.ToInt with 0 passed as its second argument, so defaultValue plays
            // no part for it.
            if (Cache.Configs.Find(x => x.Keys == _rule) != null)
            {
                defaultValue = TryConvertUtil.ToInt(Cache.Configs.Find(x => x.Keys == _rule)?.Values, 0);
            }
            return defaultValue;
        }

        public async Task<bool> SaveConfig(string group, string keys, string values)
        {
            var isSuccess = true;
            try
            {
                // Looks up an existing row by Keys only, so saving the same key under another
                // group moves that row to the new group instead of adding a second row.
                var con = (await Query<Config>(c => c.Keys == keys)).FirstOrDefault();
                if (con == null)
                {
                    con = new Config();
                    // New rows get a SnowFlakeUtil id and the tenant from Authc. If Authc is null,
                    // reading TenantId throws and the method returns false.
                    con.Id = SnowFlakeUtil.GetId().ToString();
                    con.Group = group;
                    con.TenantId = Authc.TenantId;
                    con.Keys = keys;
                    con.Values = values;
                    await Insert(con);
                }
                else
                {
                    con.Group = group;
                    con.Values = values;
                    await Update(con);
                }
                // Reloads Configs and _globalConfig from the database so later readers see the
                // saved value.
                await UpdateCache<Config>();
            }
            catch (Exception ex)
            {
                // Any failure, whether in the query, the write or the reload, is logged and
                // reported as false.
                LogUtil.Error(ex, "保存设置异常");
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// 构建配置数据类——但是不自动更新数据表
        /// </summary>
        /// <param name="group"></param>
        /// <param name="keys"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public Config BuildConfigValue(string group, string keys, string values)
        {
            // Fills the same fields as a new row in SaveConfig, but writes nothing and leaves the
            // cache unchanged. A null Authc gives an empty TenantId.
            Config config = new Config();
            try
            {
                config.Id = SnowFlakeUtil.GetId().ToString();
                config.Group = group;
                config.TenantId = Authc?.TenantId ?? "";
                config.Keys = keys;
                config.Values = values;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "保存配置中的键和值异常");
            }
            return config;
        }
        #endregion

        public bool PayRealAmount()
        {
            // True only when both malingEnable and pay_real_amount_except_cash are stored as "1";
            // a missing key counts as false.
            bool hasValue = false;
            var malingEnable = GlobalConfigBoolValue("malingEnable");
            var payRealAmountExceptCash = GlobalConfigBoolValue("pay_real_amount_except_cash");
            if (malingEnable && payRealAmountExceptCash)
            {
                hasValue = true;
            }
            return hasValue;
        }

        public string GetLineSalesSetting(string key)
        {
            // Returns the first sales setting with this SetKey, or null when it is absent.
            return Cache.SalesSetting.Find(x => x.SetKey == key)?.SetValue;
        }

        public string GetLineSystemSet(string group, string key)
        {
            // Matches group and key together, and returns an empty string rather than null when
            // the list is null or nothing matches.
            var _returnValue = string.Empty;
            var list = Cache.SystemSetting;
            if (list != null)
            {
                var data = list.FirstOrDefault(x => x.GroupName == group && x.SetKey == key);
                if (data != null)
                {
                    _returnValue = data.SetValue;
                }
            }
            return _returnValue;
        }

        private async Task CachePrintTicket()
        {
            // The WHERE on the joined printer id leaves out tickets whose printer row is missing
            // (its id is then null) or has an empty id. The cached tickets therefore refer to
            // printer items with a non-empty id.
            this.PrinterTickets = await Query<PrinterTicket>("SELECT ppt.* FROM `pos_printer_ticket` ppt  LEFT JOIN `pos_printer_item` ppi ON ppt.`printerId` = ppi.`id` WHERE ppi.id != ''");
            // Items are loaded after the tickets. Each ticket is then given its PrinterItem object
            // by PrinterId, and a ticket with no match in this list gets null.
            this.PrinterItems = await GetDb().Table<PrinterItem>().ToListAsync();

            foreach (var printerTicket in this.PrinterTickets)
            {
                var _print = this.PrinterItems.FirstOrDefault(o => o.Id == printerTicket.PrinterId);
                printerTicket.PrinterItem = _print;
            }
            // 打印机或单据变动后重新判断是否打印包装价签
            BusinessConsts.RefreshEnablePrintPackageLabel();
        }

    }
}
