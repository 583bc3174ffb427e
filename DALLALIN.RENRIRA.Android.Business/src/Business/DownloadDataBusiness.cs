/*
 * Pulls reference data from a server into the local SQLite database and refreshes the in-memory
 * caches built from it. StartDownload reads the server's per-type data versions and, unless a full
 * run was requested, keeps only the types whose locally recorded version is missing or different.
 * It then sends each type through DownloadData to one or more table downloaders, and records the
 * new version once that type succeeds. Most downloaders page through the API with DownloadForPage:
 * a page function writes each page through UpdateData and returns the server's total count.
 * Products and promotions also have id-based incremental paths, reached from MqttData messages
 * through StartDownloadForIncrement. Callers attach the three delegate fields before starting a
 * download so they receive progress and completion.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using Flurl;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// Uses the Query, Get, Insert, Update, Delete, ExecuteForTran and DefaultEntity helpers
    /// inherited from BaseBusiness for its SQLite reads and writes; instance state is limited to
    /// the API client, the full-run flag and the callback fields.
    /// </summary>
    public class DownloadDataBusiness : BaseBusiness
    {
        /// <summary>
        /// Each instance creates its own API client, and every server request in this class goes
        /// through it.
        /// </summary>
        Apis.DownloadApi _downloadApi = new Apis.DownloadApi();

        /// <summary>
        /// Rows requested per page by DownloadForPage and BatchDownloadForPage; with 4500 rows on
        /// the server this gives pages 1, 2 and 3.
        /// </summary>
        private const int DEFAULT_DOWNLOAD_COUNT = 2000;
        /// <summary>
        /// Number of ids sent per request on the id-based paths; 1200 ids become three requests of
        /// 500, 500 and 200.
        /// </summary>
        private const int DEFAULT_PACKAGE_DOWNLOAD_COUNT = 500;
        /// <summary>
        /// When true, StartDownload skips CompareDataVersion, so every type the server reports is
        /// processed, and localDataVersion stays as the server response left it.
        /// </summary>
        private bool _downAll = false;

        /// <summary>
        /// Receives a percentage: 1 before the first type, then index*100/count after each type is
        /// finished.
        /// </summary>
        public Action<int> DownloadProgressEvent;
        /// <summary>
        /// Called with (true, "") when the run completes, or with (false, message) when an
        /// exception escapes the outer try in StartDownload.
        /// </summary>
        public Action<bool, string> OnDownloadComplateEvent;
        /// <summary>
        /// Receives "downloading X (page/pageCount)" text for Product, ProductSpec and StoreProduct
        /// pages, and an empty string for every other type, which lets a listener clear its label.
        /// </summary>
        public Action<string> DetailDownloadMsg;


        /// <summary>
        /// Whitelist of upper-case type codes. CompareDataVersion drops server versions whose codes
        /// are not listed, and the default branch of StartDownloadForIncrement only dispatches
        /// listed codes. Codes without a case in DownloadData, such as ELEME_PRODUCT_MAPPING and
        /// KIT_PLAN, pass this filter but download nothing, yet their version is still recorded.
        /// </summary>
        public string[] DownloadDataType = new string[] {
            "WORKER",
            "PRODUCT_CATEGORY",
            "PRODUCT_BRAND",
            "PRODUCT_UNIT",
            "PRODUCT",
            "SUPPLIER",
            "PAYMODE",
            "MAKE_CATEGORY",
            "MAKE_INFO",
            "STORE_INFO",
            "MEMBER_SETTING",
            "MEMBER_TYPE",
            "MEMBER_LEVEL",
            "MEMBER_TAG",
            "MEMBER_POINT_RULE",
            "PROMOTION_TICKET",
            "TIMES_COUNT_PROJECT",
            "WAREHOUSE_INFO",
            "PAY_SETTING",
            "MEMBER_CARD_TYPE",
            "LINE_SALES_SETTING",
            "VICE_SCREEN",
            "ELEME_PRODUCT_MAPPING",
            "PLATEFORM",
            "KIT_PLAN",
            "BASE_PARAMETER",
            "PLUS_PRODUCT",
            "PRINT_IMG"
        };

        /// <summary>
        /// Pass true to force a full pass that ignores locally stored versions; the parameterless
        /// constructor passes false.
        /// </summary>
        public DownloadDataBusiness(bool downAll)
        {
            _downAll = downAll;
        }

        /// <summary>
        /// 获取数据并缓存进入本地SQlite
        /// </summary>
        public DownloadDataBusiness() : this(false)
        {

        }

        /// <summary>
        /// Drives one complete sync. An error inside a single type is logged and the loop moves on
        /// to the next type, so one failing table does not stop the others. Only errors from the
        /// version fetch, the comparison or the post-loop cache work reach the outer catch and
        /// report failure. With four types, progress goes 1, 25, 50, 75, 100.
        /// </summary>
        public async Task StartDownload()
        {
            try
            {
                var newVersionRes = await _downloadApi.GetServerDataVersions();
                if (!_downAll)
                {
                    // Narrows the list to types that are new or changed locally; if no DataVersion
                    // rows exist at all, the server list comes back unchanged.
                    newVersionRes = await CompareDataVersion(newVersionRes);
                }
                // Fixes the processing order by descending type code, so WORKER runs early and
                // PRODUCT_UNIT, PRODUCT_CATEGORY and PRODUCT_BRAND run before PRODUCT, because a
                // shorter prefix sorts lower.
                newVersionRes = newVersionRes.OrderByDescending(o => o.dataType).ToList();
                // The initial 1 is reported even when the list is empty; in that case the next
                // callback is the successful completion.
                int index = 1; DownloadProgressEvent?.Invoke(1);
                foreach (var version in newVersionRes)
                {
                    try
                    {
                        // The third argument is true when no local version was attached to this
                        // entry. For PRODUCT that selects the five-table paged download instead of
                        // the id-based increment.
                        await DownloadData(version.dataType, version.dataVersion, version.localDataVersion.IsNullOrEmpty());
                        // Reached only when DownloadData did not throw, so a failed type keeps its
                        // old local version and is picked up again on the next run.
                        await UpdateLocalDataVersion(version);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error($"下载数据错误", ex);
                    }
                    // Integer division: with 3 types the reports are 33, 66 and 100. Exceptions
                    // thrown by the progress handler are swallowed so a UI error cannot abort the
                    // download.
                    try { DownloadProgressEvent?.Invoke(index * 100 / newVersionRes.Count); } catch { }
                    index++;
                    // Short yield between types before the next download starts.
                    await Task.Delay(10);
                }

                // Rebuilding the extended product cache is skipped when no type was processed.
                if (newVersionRes.Count > 0)
                {
                    await ProductBusiness.Instance.CacheProductExtSilent();

                    // The promotion ticket cache is rebuilt only when PROMOTION_TICKET was part of
                    // this run, after its tables and per-type caches were refreshed inside the
                    // loop.
                    if (newVersionRes.Exists(o => o.dataType == "PROMOTION_TICKET"))
                    {
                        PromotionBusiness.CachePromotionTicket();
                    }
                }
                OnDownloadComplateEvent?.Invoke(true, "");
            }
            catch (Exception ex)
            {
                // Per-type failures never reach this handler; it covers the version request,
                // CompareDataVersion and the caching calls after the loop.
                LogUtil.Error($"下载数据错误", ex);
                OnDownloadComplateEvent?.Invoke(false, "下载异常，异常信息：" + ex.Message);
            }
        }

        /// <summary>
        /// Maps one type code to its table downloads, run one after another in the order written
        /// inside each case. An unknown code falls to default and does nothing without error.
        /// dataVersion and isDownAll matter only for PRODUCT.
        /// </summary>
        async Task DownloadData(string dataType, string dataVersion, bool isDownAll = false)
        {
            switch (dataType)
            {
                case "PRODUCT_BRAND":
                    await DownloadProductBrand();
                    break;
                case "PRODUCT_CATEGORY":
                    await DownloadProductCategory();
                    break;
                case "PRODUCT_UNIT":
                    await DownloadProductUnit();
                    break;
                case "PRODUCT":
                    // Full product path: five paged downloads with isFullUpdate false, so the
                    // tables are not emptied first and each row is inserted or replaced by primary
                    // key.
                    if (isDownAll)
                    {
                        await DownloadProduct();
                        await DownloadProductCode();
                        await DownloadProductContact();
                        await DownloadProductSpec();
                        await DownloadStoreProduct();
                    }
                    else
                    {
                        // Incremental product path: asks the server which product ids changed
                        // since the local PRODUCT version and downloads only those.
                        await DownloadProductDataForIncrement(dataVersion);
                    }
                    break;
                case "WORKER":
                    // The four worker-related tables are each cleared and reloaded separately, in
                    // this order.
                    await DownloadWorker();
                    await DownloadPosWorkerModule();
                    await DownloadWorkerRole();
                    await DownloadWorkerData();
                    break;
                case "SUPPLIER":
                    await DownloadSupplier();
                    break;
                case "PAYMODE":
                    await DownloadPayMode();
                    break;
                case "STORE_INFO":
                    await DownloadStoreInfo();
                    break;
                case "WAREHOUSE_INFO":
                    await DownloadWarehouse();
                    break;
                case "MEMBER_SETTING":
                    await DownloadMemberSetting();
                    break;
                case "MEMBER_LEVEL":
                    await DownloadMemberLevel();
                    await DownloadMemberLevelCategoryDiscount();
                    break;
                case "MEMBER_TYPE":
                    await DownloadMemberType();
                    break;
                case "MEMBER_TAG":
                    await DownloadMemberTagGroup();
                    await DownloadMemberTag();
                    break;
                case "MEMBER_POINT_RULE":
                    await DownloadMemberPointRule();
                    await DownloadMemberPointRuleCategory();
                    await DownloadMemberPointRuleBrand();
                    break;
                case "MEMBER_CARD_TYPE":
                    await DownloadMemberCardType();
                    await DownloadMemberCardTypeConsumeRange();
                    break;
                case "PROMOTION_TICKET":
                    await DownloadPromotionTicket();
                    break;
                case "TIMES_COUNT_PROJECT":
                    await DownloadTimesCountProject();
                    await DownloadTimesCountProjectDetail();
                    break;
                case "PAY_SETTING":
                    await DownloadPaymentParameter();
                    await DownloadPaymentGroupParameter();
                    break;
                case "LINE_SALES_SETTING":
                    await DownloadSalesSetting();
                    break;
                case "VICE_SCREEN":
                    await DownloadViceScreen();
                    await DownloadViceScreenCaption();
                    break;
                case "PLATEFORM":
                    await DownloadPlateform();
                    break;
                case "BASE_PARAMETER":
                    await DownloadBaseparameter();
                    break;
                case "PLUS_PRODUCT":
                    await DownloadProductPlus();
                    break;
                case "PRINT_IMG":
                    await DownloadPrintImg();
                    break;
                case "MAKE_CATEGORY":
                    await DownloadMakeCategory();
                    break;
                case "MAKE_INFO":
                    await DownloadMakeInfo();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Generic paged loader. Page 1 is fetched first only to learn the total, the page count is
        /// derived from that total, and pages 2..pageCount are fetched in order. Then the cache for
        /// T is rebuilt once. With isFullUpdate the table for T is emptied before page 1. When the
        /// first call returns a total of 0 the method returns right away, without calling
        /// UpdateCache.
        /// </summary>
        async Task DownloadForPage<T>(Func<int, int, Task<int>> download, int pageSize, bool isFullUpdate) where T : BaseEntity, new()
        {
            // Emptying first means rows that vanished on the server also disappear locally,
            // because only returned rows are written back.
            if (isFullUpdate)
            {
                await Delete<T>();
            }
            int pageNum = 1;
            // The page function both stores page 1 and returns the server's total row count, which
            // sizes the rest of the loop.
            var total = await download?.Invoke(pageNum, pageSize);
            if (total == 0)
            {
                return;
            }
            //总页数
            var pageCount = (int)Math.Ceiling((decimal)total * decimal.One / pageSize);

            // A label is chosen only for the three large product-family types; the other types
            // send an empty detail message.
            var downLoadName = string.Empty;
            if (typeof(T) == typeof(Product)) { downLoadName = "商品"; }
            else if (typeof(T) == typeof(ProductSpec)) { downLoadName = "商品规格"; }
            // This line uses a plain if instead of else-if, but the three typeof checks exclude
            // one another, so at most one label is set.
            if (typeof(T) == typeof(StoreProduct)) { downLoadName = "门店商品"; }
            if (!string.IsNullOrWhiteSpace(downLoadName))
            {
                DetailDownloadMsg?.Invoke($"正在下载{downLoadName}({pageNum}/{pageCount})");
            }
            else
            {
                DetailDownloadMsg?.Invoke(string.Empty);
            }
            // Single-page case: 1500 rows at size 2000 gives ceil(0.75) = 1 page, so the cache is
            // refreshed and no further request is made.
            if (pageCount <= pageNum)
            {
                await BusinessDataCache.Cache.UpdateCache<T>();
                return;
            }
            // With 4500 rows, pageCount is ceil(2.25) = 3, so this loop fetches pages 2 and 3.
            for (int i = pageNum + 1; i <= pageCount; i++)
            {
                if (!string.IsNullOrWhiteSpace(downLoadName))
                {
                    DetailDownloadMsg?.Invoke($"正在下载{downLoadName}({i}/{pageCount})");
                }
                else
                {
                    DetailDownloadMsg?.Invoke(string.Empty);
                }
                // Totals returned by later pages are ignored; the page count stays as computed
                // from page 1.
                await download?.Invoke(i, pageSize);
            }

            await BusinessDataCache.Cache.UpdateCache<T>();
        }

        /// <summary>
        /// Same paging as DownloadForPage, but with no table delete, no detail messages and no
        /// cache refresh, which leaves those steps to the caller. With 4001 rows, pageCount is 3
        /// and pages 2 and 3 follow page 1.
        /// </summary>
        async Task BatchDownloadForPage(Func<int, int, Task<int>> download, int pageSize)
        {
            int pageNum = 1;
            var total = await download?.Invoke(pageNum, pageSize);
            if (total == 0)
            {
                return;
            }
            //总页数
            var pageCount = (int)Math.Ceiling((decimal)total * decimal.One / pageSize);

            // The pre-increment moves pageNum to 2 before the comparison, so a single-page result
            // returns here and the loop starts at page 2.
            if (pageCount < ++pageNum)
            {
                return;
            }
            for (int i = pageNum; i <= pageCount; i++)
            {
                await download?.Invoke(i, pageSize);
            }
        }

        /// <summary>
        /// Splits the ids into consecutive chunks of pageSize and awaits the download for each
        /// chunk in turn. For 1200 ids at 500 per chunk, the chunks are 0–499, 500–999 and
        /// 1000–1199.
        /// </summary>
        async Task DownloadForIds(Func<List<string>, Task> download, List<string> ids, int pageSize)
        {
            // A null or empty id list makes no request.
            if (ids.IsNullOrEmpty()) { return; }
            var length = ids.Count;
            var pageCount = (int)Math.Ceiling((decimal)length * decimal.One / pageSize);

            var pageNum = 0;
            while (pageNum < pageCount)
            {
                var idList = ids.Skip(pageNum * pageSize).Take(pageSize).ToList();
                await download?.Invoke(idList);
                pageNum++;
            }
        }

        /// <summary>
        /// Pattern shared by the table downloaders below: the parameterless method passes its
        /// (pageNumber, pageSize) overload as the page delegate. The overload stores the rows
        /// through UpdateData and returns the server's totalCount. The true argument clears the
        /// PrintImg table before reloading it.
        /// </summary>
        async Task DownloadPrintImg()
        {
            await DownloadForPage<PrintImg>(DownloadPrintImg, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadPrintImg(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadPrintImg(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadMakeCategory()
        {
            await DownloadForPage<MakeCategory>(DownloadMakeCategory, DEFAULT_DOWNLOAD_COUNT, true);
        }

        async Task DownloadMakeInfo()
        {
            await DownloadForPage<MakeInfo>(DownloadMakeInfo, DEFAULT_DOWNLOAD_COUNT, true);
        }
        /// <summary>
        /// The make endpoints return their rows in ListData instead of list; the stored rows and
        /// the returned totalCount work the same way.
        /// </summary>
        async Task<int> DownloadMakeCategory(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMakeCategory(pageNumber, pageSize);
            if (!result.ListData.IsNullOrEmpty())
            {
                await UpdateData(result.ListData);
            }
            return result.totalCount;
        }
        async Task<int> DownloadMakeInfo(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMakeInfo(pageNumber, pageSize);
            if (!result.ListData.IsNullOrEmpty())
            {
                await UpdateData(result.ListData);
            }
            return result.totalCount;
        }

        /// <summary>
        /// Plus products, base parameters and platform data are each fully cleared and reloaded
        /// through the same paged pattern.
        /// </summary>
        async Task DownloadProductPlus()
        {
            await DownloadForPage<ProductPlus>(DownloadProductPlus, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadProductPlus(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadProductPlus(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadBaseparameter()
        {
            await DownloadForPage<BaseParameter>(DownloadBaseparameter, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadBaseparameter(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadBaseparameter(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadPlateform()
        {
            await DownloadForPage<Plateform>(DownloadPlateform, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadPlateform(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadPlateform(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        /// <summary>
        /// The vice-screen data type loads two tables, captions into AdvertCaption and pictures
        /// into AdvertPicture, each fully cleared first.
        /// </summary>
        async Task DownloadViceScreenCaption()
        {
            await DownloadForPage<AdvertCaption>(DownloadViceScreenCaption, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadViceScreenCaption(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadViceScreenCaption(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }
        async Task DownloadViceScreen()
        {
            await DownloadForPage<AdvertPicture>(DownloadViceScreen, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadViceScreen(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadViceScreen(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadSalesSetting()
        {
            await DownloadForPage<LineSalesSetting>(DownloadSalesSetting, DEFAULT_DOWNLOAD_COUNT, true);
        }
        /// <summary>
        /// This endpoint returns a plain list, so the row count of the first page stands in for the
        /// total. When it returns no more than pageSize rows, DownloadForPage computes one page and
        /// makes exactly one request; an empty or null result gives 0 and an early return.
        /// </summary>
        async Task<int> DownloadSalesSetting(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadSalesSetting(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        /// <summary>
        /// The payment and member downloaders that return plain lists follow the same
        /// count-as-total rule as DownloadSalesSetting.
        /// </summary>
        async Task DownloadPaymentGroupParameter()
        {
            await DownloadForPage<PaymentGroupParameter>(DownloadPaymentGroupParameter, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadPaymentGroupParameter(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadPaymentGroupParameter(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        async Task DownloadPaymentParameter()
        {
            await DownloadForPage<PaymentParameter>(DownloadPaymentParameter, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadPaymentParameter(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadPaymentParameter(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        /// <summary>
        /// Times-count project details are loaded as a separate type; both of these tables are
        /// cleared before reload.
        /// </summary>
        async Task DownloadTimesCountProjectDetail()
        {
            await DownloadForPage<TimesCountProjectDetail>(DownloadTimesCountProjectDetail, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadTimesCountProjectDetail(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadTimesCountProjectDetail(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadTimesCountProject()
        {
            await DownloadForPage<TimesCountProject>(DownloadTimesCountProject, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadTimesCountProject(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadTimesCountProject(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        /// <summary>
        /// Full promotion reload: clears all seven promotion tables, pages through tickets while
        /// pulling each page's dependent rows, then refreshes the seven caches.
        /// BatchDownloadForPage is used because the delete and the cache refresh cover seven types,
        /// not one T.
        /// </summary>
        async Task DownloadPromotionTicket()
        {
            // A null id list turns every statement in DeletePromotion into an unfiltered DELETE.
            await DeletePromotion(null);
            await BatchDownloadForPage(DownloadPromotionTicket, DEFAULT_DOWNLOAD_COUNT);
            await UpdatePromotionCache();
        }
        /// <summary>
        /// Each ticket page drives six further requests keyed by that page's ticket ids, so
        /// dependent rows are requested for up to 2000 tickets at a time.
        /// </summary>
        async Task<int> DownloadPromotionTicket(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadPromotionTicket(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);

                // The ids come from the rows just stored, so the dependent rows match exactly the
                // tickets written for this page.
                var promotionTicketIds = result.list.Select(o => o.Id).ToList();
                await DownloadPromotionProductBlack(promotionTicketIds);
                await DownloadPromotionBrand(promotionTicketIds);
                await DownloadPromotionCategory(promotionTicketIds);
                await DownloadPromotionProduct(promotionTicketIds);
                await DownloadPromotionMixRule(promotionTicketIds);
                await DownloadPromotionGiftProduct(promotionTicketIds);
            }
            return result.totalCount;
        }

        /// <summary>
        /// The six dependent loaders take ticket ids instead of page numbers; their returned
        /// totalCount is not used by DownloadPromotionTicket.
        /// </summary>
        async Task<int> DownloadPromotionProductBlack(List<string> promotionTicketIds)
        {
            var result = await _downloadApi.DownloadPromotionProductBlack(promotionTicketIds);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }
        async Task<int> DownloadPromotionBrand(List<string> promotionTicketIds)
        {
            var result = await _downloadApi.DownloadPromotionBrand(promotionTicketIds);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }
        async Task<int> DownloadPromotionCategory(List<string> promotionTicketIds)
        {
            var result = await _downloadApi.DownloadPromotionCategory(promotionTicketIds);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }
        async Task<int> DownloadPromotionProduct(List<string> promotionTicketIds)
        {
            var result = await _downloadApi.DownloadPromotionProduct(promotionTicketIds);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                // Rows whose Status equals 2 are dropped before saving; the other dependent lists
                // are stored unfiltered.
                var list = result.list.Where(o => o.Status != 2).ToList();
                await UpdateData(list);
            }
            return result.totalCount;
        }
        async Task<int> DownloadPromotionMixRule(List<string> promotionTicketIds)
        {
            var result = await _downloadApi.DownloadPromotionMixRule(promotionTicketIds);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }
        async Task<int> DownloadPromotionGiftProduct(List<string> promotionTicketIds)
        {
            var result = await _downloadApi.DownloadPromotionGiftProduct(promotionTicketIds);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        /// <summary>
        /// Targeted refresh: deletes every promotion row tied to these ids in all seven tables,
        /// downloads them again in chunks of 500, then refreshes the caches. A null or empty list
        /// does nothing, which keeps DeletePromotion from wiping every promotion.
        /// </summary>
        async Task DownloadPromotionByIds(List<string> promotionIds)
        {
            if (promotionIds.IsNullOrEmpty()) { return; }
            await DeletePromotion(promotionIds);
            await DownloadForIds(DownloadPromotion, promotionIds, DEFAULT_PACKAGE_DOWNLOAD_COUNT);
            await UpdatePromotionCache();
        }

        /// <summary>
        /// One request returns a bundle for a chunk of promotion ids; each non-empty list in it is
        /// written by its own UpdateData call.
        /// </summary>
        async Task DownloadPromotion(List<string> ids)
        {
            if (ids.IsNullOrEmpty()) { return; }
            var result = await _downloadApi.DownloadNewPromotion(ids);
            if (result != null)
            {
                if (!result.PromotionList.IsNullOrEmpty())
                {
                    await UpdateData(result.PromotionList);
                }
                if (!result.ProductBlackList.IsNullOrEmpty())
                {
                    await UpdateData(result.ProductBlackList);
                }
                if (!result.ProductCategory.IsNullOrEmpty())
                {
                    await UpdateData(result.ProductCategory);
                }
                if (!result.ProductBrand.IsNullOrEmpty())
                {
                    await UpdateData(result.ProductBrand);
                }
                if (!result.ProductList.IsNullOrEmpty())
                {
                    // The same Status-equals-2 filter as DownloadPromotionProduct applies to the
                    // bundled product list.
                    var list = result.ProductList.Where(o => o.Status != 2).ToList();
                    await UpdateData(list);
                }
                if (!result.RuleList.IsNullOrEmpty())
                {
                    await UpdateData(result.RuleList);
                }
                if (!result.GiftProductList.IsNullOrEmpty())
                {
                    await UpdateData(result.GiftProductList);
                }
            }
        }

        /// <summary>
        /// Runs seven DELETE statements through ExecuteForTran, either unfiltered or filtered by an
        /// IN list, in ticket, black-list, category, brand, product, mix-rule and gift order.
        /// Tickets are matched on id and the other tables on promotionId.
        /// </summary>
        async Task DeletePromotion(List<string> ids)
        {
            await ExecuteForTran(db =>
            {
                var sql1 = @"DELETE FROM pos_promotion_ticket;";
                var sql2 = "DELETE FROM pos_promotion_product_black;";
                var sql3 = "DELETE FROM pos_promotion_category;";
                var sql4 = "DELETE FROM pos_promotion_brand;";
                var sql5 = "DELETE FROM pos_promotion_product;";
                var sql6 = "DELETE FROM pos_promotion_mix_rule;";
                var sql7 = "DELETE FROM pos_promotion_gift_product;";
                // Unfiltered statements take no parameters.
                var args = new object[0];
                if (!ids.IsNullOrEmpty())
                {
                    // Builds one "?" per id, e.g. ids a and b give "?,?". The ids are bound as
                    // parameters instead of being pasted into the SQL, and the same args array
                    // fits all seven statements because each has the same placeholder count.
                    var placeholders = ids.Select(o => "?").JoinString(",");
                    args = ids.Cast<object>().ToArray();
                    sql1 = $"DELETE FROM pos_promotion_ticket WHERE id IN ({placeholders});";
                    sql2 = $"DELETE FROM pos_promotion_product_black WHERE promotionId IN ({placeholders});";
                    sql3 = $"DELETE FROM pos_promotion_category WHERE promotionId IN ({placeholders});";
                    sql4 = $"DELETE FROM pos_promotion_brand WHERE promotionId IN ({placeholders});";
                    sql5 = $"DELETE FROM pos_promotion_product WHERE promotionId IN ({placeholders});";
                    sql6 = $"DELETE FROM pos_promotion_mix_rule WHERE promotionId IN ({placeholders});";
                    sql7 = $"DELETE FROM pos_promotion_gift_product WHERE promotionId IN ({placeholders});";
                }
                db.Execute(sql1, args);
                db.Execute(sql2, args);
                db.Execute(sql3, args);
                db.Execute(sql4, args);
                db.Execute(sql5, args);
                db.Execute(sql6, args);
                db.Execute(sql7, args);
            });
        }

        /// <summary>
        /// Rebuilds the cache of every promotion type after its table has changed; callers run it
        /// once after all deletes and downloads for the batch.
        /// </summary>
        async Task UpdatePromotionCache()
        {
            await BusinessDataCache.Cache.UpdateCache<PromotionTicket>();
            await BusinessDataCache.Cache.UpdateCache<PromotionProductBlack>();
            await BusinessDataCache.Cache.UpdateCache<PromotionCategory>();
            await BusinessDataCache.Cache.UpdateCache<PromotionBrand>();
            await BusinessDataCache.Cache.UpdateCache<PromotionProduct>();
            await BusinessDataCache.Cache.UpdateCache<PromotionMixRule>();
            await BusinessDataCache.Cache.UpdateCache<PromotionGiftProduct>();
        }

        /// <summary>
        /// Member card type consume ranges use the list-plus-totalCount response, while
        /// MemberCardType below returns a plain list.
        /// </summary>
        async Task DownloadMemberCardTypeConsumeRange()
        {
            await DownloadForPage<MemberCardTypeConsumeRange>(DownloadMemberCardTypeConsumeRange, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberCardTypeConsumeRange(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberCardTypeConsumeRange(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadMemberCardType()
        {
            await DownloadForPage<MemberCardType>(DownloadMemberCardType, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberCardType(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberCardType(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        async Task DownloadMemberPointRuleBrand()
        {
            await DownloadForPage<MemberPointRuleBrand>(DownloadMemberPointRuleBrand, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberPointRuleBrand(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberPointRuleBrand(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        async Task DownloadMemberPointRuleCategory()
        {
            await DownloadForPage<MemberPointRuleCategory>(DownloadMemberPointRuleCategory, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberPointRuleCategory(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberPointRuleCategory(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        async Task DownloadMemberPointRule()
        {
            await DownloadForPage<MemberPointRule>(DownloadMemberPointRule, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberPointRule(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberPointRule(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        async Task DownloadMemberTag()
        {
            await DownloadForPage<MemberTag>(DownloadMemberTag, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberTag(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberTag(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        async Task DownloadMemberTagGroup()
        {
            await DownloadForPage<MemberTagGroup>(DownloadMemberTagGroup, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberTagGroup(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberTagGroup(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        async Task DownloadMemberType()
        {
            await DownloadForPage<MemberType>(DownloadMemberType, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberType(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberType(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        async Task DownloadMemberLevelCategoryDiscount()
        {
            await DownloadForPage<MemberLevelCategoryDiscount>(DownloadMemberLevelCategoryDiscount, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberLevelCategoryDiscount(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberLevelCategoryDiscount(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        async Task DownloadMemberLevel()
        {
            await DownloadForPage<MemberLevel>(DownloadMemberLevel, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberLevel(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberLevel(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        /// <summary>
        /// The MEMBER_SETTING type is stored in the LineSystemSet table.
        /// </summary>
        async Task DownloadMemberSetting()
        {
            await DownloadForPage<LineSystemSet>(DownloadMemberSetting, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadMemberSetting(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadMemberSetting(pageNumber, pageSize);
            if (!result.IsNullOrEmpty())
            {
                await UpdateData(result);
            }
            return result?.Count ?? 0;
        }

        /// <summary>
        /// Warehouse, store, pay mode and supplier tables are cleared and reloaded on every pass
        /// through their type.
        /// </summary>
        async Task DownloadWarehouse()
        {
            await DownloadForPage<Warehouse>(DownloadWarehouse, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadWarehouse(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadWarehouse(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadStoreInfo()
        {
            await DownloadForPage<StoreInfo>(DownloadStoreInfo, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadStoreInfo(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadStoreInfo(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadPayMode()
        {
            await DownloadForPage<PayMode>(DownloadPayMode, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadPayMode(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadPayMode(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadSupplier()
        {
            await DownloadForPage<Supplier>(DownloadSupplier, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadSupplier(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadSupplier(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        /// <summary>
        /// The worker-related tables all use the list-plus-totalCount response and are cleared
        /// before reload.
        /// </summary>
        async Task DownloadWorkerData()
        {
            await DownloadForPage<WorkerData>(DownloadWorkerData, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadWorkerData(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadWorkerData(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadWorkerRole()
        {
            await DownloadForPage<WorkerRole>(DownloadWorkerRole, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadWorkerRole(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadWorkerRole(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadPosWorkerModule()
        {
            await DownloadForPage<WorkerModule>(DownloadPosWorkerModule, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadPosWorkerModule(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadPosWorkerModule(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadWorker()
        {
            await DownloadForPage<Worker>(DownloadWorker, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadWorker(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadWorker(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        /// <summary>
        /// The five product-family loaders pass isFullUpdate false: their rows are upserted, and
        /// the tables are never emptied here.
        /// </summary>
        async Task DownloadStoreProduct()
        {
            await DownloadForPage<StoreProduct>(DownloadStoreProduct, DEFAULT_DOWNLOAD_COUNT, false);
        }
        async Task<int> DownloadStoreProduct(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadStoreProduct(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        /// <summary>
        /// ProductSpec and StoreProduct pages, like Product, report "page/pageCount" progress
        /// through DetailDownloadMsg.
        /// </summary>
        async Task DownloadProductSpec()
        {
            await DownloadForPage<ProductSpec>(DownloadProductSpec, DEFAULT_DOWNLOAD_COUNT, false);
        }
        async Task<int> DownloadProductSpec(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadProductSpec(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadProductContact()
        {
            await DownloadForPage<ProductContact>(DownloadProductContact, DEFAULT_DOWNLOAD_COUNT, false);
        }
        async Task<int> DownloadProductContact(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadProductContact(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadProductCode()
        {
            await DownloadForPage<ProductCode>(DownloadProductCode, DEFAULT_DOWNLOAD_COUNT, false);
        }
        async Task<int> DownloadProductCode(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadProductCode(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadProduct()
        {
            await DownloadForPage<Product>(DownloadProduct, DEFAULT_DOWNLOAD_COUNT, false);
        }
        async Task<int> DownloadProduct(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadProduct(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        /// <summary>
        /// Downloads products by id in chunks of 500 without deleting anything first, then
        /// refreshes the five product caches once at the end. A null or empty id list makes no
        /// request, but the caches are still refreshed.
        /// </summary>
        async Task DownloadProductByIds(List<string> productIds)
        {
            await DownloadForIds(DownloadProduct, productIds, DEFAULT_PACKAGE_DOWNLOAD_COUNT);
            await UpdateProductCached();
        }

        /// <summary>
        /// One request returns all five product-family lists for a chunk of ids; each non-empty
        /// list is upserted.
        /// </summary>
        async Task DownloadProduct(List<string> ids)
        {
            if (ids.IsNullOrEmpty()) { return; }
            var result = await _downloadApi.DownloadNewProduct(ids);
            if (result != null)
            {
                if (!result.Products.IsNullOrEmpty())
                {
                    await UpdateData(result.Products);
                }
                if (!result.ProductCodes.IsNullOrEmpty())
                {
                    await UpdateData(result.ProductCodes);
                }
                if (!result.ProductContacts.IsNullOrEmpty())
                {
                    await UpdateData(result.ProductContacts);
                }
                if (!result.ProductSpecs.IsNullOrEmpty())
                {
                    await UpdateData(result.ProductSpecs);
                }
                if (!result.StoreProducts.IsNullOrEmpty())
                {
                    await UpdateData(result.StoreProducts);
                }
            }
        }

        /// <summary>
        /// Cache refresh for the five tables written by the id-based product download.
        /// </summary>
        async Task UpdateProductCached()
        {
            await BusinessDataCache.Cache.UpdateCache<Product>();
            await BusinessDataCache.Cache.UpdateCache<ProductCode>();
            await BusinessDataCache.Cache.UpdateCache<ProductContact>();
            await BusinessDataCache.Cache.UpdateCache<ProductSpec>();
            await BusinessDataCache.Cache.UpdateCache<StoreProduct>();
        }

        async Task DownloadProductUnit()
        {
            await DownloadForPage<ProductUnit>(DownloadProductUnit, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadProductUnit(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadProductUnit(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        async Task DownloadProductCategory()
        {
            await DownloadForPage<ProductCategory>(DownloadProductCategory, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadProductCategory(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownloadProductCategory(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }
        async Task DownloadProductBrand()
        {
            await DownloadForPage<ProductBrand>(DownloadProductBrand, DEFAULT_DOWNLOAD_COUNT, true);
        }
        async Task<int> DownloadProductBrand(int pageNumber, int pageSize)
        {
            var result = await _downloadApi.DownProductBrand(pageNumber, pageSize);
            if (result != null && !result.list.IsNullOrEmpty())
            {
                await UpdateData(result.list);
            }
            return result.totalCount;
        }

        /// <summary>
        /// 线程锁
        /// </summary>
        private static readonly object _locker = new object();

        /// <summary>
        /// 异步线程锁
        /// </summary>
        private static SemaphoreSlim asyncLock = new SemaphoreSlim(1);
        /// <summary>
        /// Writes each row with InsertOrReplace inside one ExecuteForTran call. Rows whose primary
        /// key already exists are replaced, so running the same page twice leaves one copy. An
        /// empty list writes nothing.
        /// </summary>
        Task UpdateData<T>(List<T> list) where T : BaseEntity, new()
        {
            return ExecuteForTran(db =>
            {
                list.ForEach(o =>
                {
                    db.InsertOrReplace(o);
                });
            });
        }

        /// <summary>
        /// Records the version for one type: it updates an existing row only when the value
        /// differs, or inserts a new row. The static semaphore serialises this read-then-write
        /// across all instances, so two calls cannot both see no row and insert twice.
        /// </summary>
        async Task UpdateLocalDataVersion(CheckDataVersionResponse versionResponse)
        {
            // Must be matched by Release in the finally block; an early return or exception would
            // otherwise block every later caller on every instance.
            await asyncLock.WaitAsync();
            try
            {
                var versionData = await GetVersion(versionResponse.dataType);
                if (versionData != null)
                {
                    // An unchanged version leaves the row untouched, including its ModifyDate.
                    if (versionData.Version != versionResponse.dataVersion)
                    {
                        versionData.ModifyDate = DateTime.Now.ToStr();
                        versionData.Version = versionResponse.dataVersion;
                        await Update(versionData);
                    }
                    return;
                }

                versionData = DefaultEntity<DataVersion>();
                versionData.Version = versionResponse.dataVersion;
                versionData.CreateUser = "0000";
                versionData.ModifyUser = "0000";
                // Upper-casing matches GetVersion and CompareDataVersion, which also compare
                // upper-case codes; tenantId comes from the response and is empty on the increment
                // path.
                versionData.DataType = versionResponse.dataType.ToUpper();
                versionData.TenantId = versionResponse.tenantId;

                await Insert(versionData);
            }
            finally
            {
                asyncLock.Release();
            }
        }

        /// <summary>
        /// On first use, when there are no local rows, the server list is returned unfiltered, even
        /// codes outside the whitelist. Otherwise it keeps only whitelisted types whose local row
        /// is missing or has a different version. Example: server PRODUCT 5 with local PRODUCT 4 is
        /// kept and tagged with "4"; local PRODUCT 5 is skipped.
        /// </summary>
        async Task<List<CheckDataVersionResponse>> CompareDataVersion(List<CheckDataVersionResponse> versions)
        {
            var localVersions = await Query<DataVersion>();
            if (localVersions != null && localVersions.Count > 0)
            {
                var upDateVersions = new List<CheckDataVersionResponse>();
                foreach (var version in versions)
                {
                    if (DownloadDataType.Contains(version.dataType.ToUpper()))
                    {
                        var localVersion = localVersions.FirstOrDefault(t => t.DataType == version.dataType.ToUpper());
                        if (localVersion == null)
                        {
                            // With no local row, localDataVersion is left unset, so StartDownload
                            // treats the type as a first download, meaning the full path for
                            // PRODUCT.
                            upDateVersions.Add(version);
                            continue;
                        }
                        if (localVersion.Version != version.dataVersion)
                        {
                            // Attaching the old version marks the type as already present locally,
                            // which sends PRODUCT down the incremental path.
                            version.localDataVersion = localVersion.Version;
                            upDateVersions.Add(version);
                        }
                    }
                }
                return upDateVersions;
            }
            return versions;
        }

        /// <summary>
        /// 清除版本数据
        /// </summary>
        public void DeleteVersion()
        {
            // Removing every version row makes the next StartDownload see no local versions, so
            // CompareDataVersion returns the full server list.
            Delete<DataVersion>();
        }

        /// <summary>
        /// Upper-cases the code so lookups match the stored DataType; callers treat a null result
        /// as no recorded version.
        /// </summary>
        public async Task<DataVersion> GetVersion(string dataType)
        {
            dataType = dataType.ToUpper();
            return await Get<DataVersion>(o => o.DataType == dataType);
        }

        #region 数据【增量】更新
        /// <summary>
        /// 开始数据【增量】更新(商品、促销)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task StartDownloadForIncrement(MqttData data)
        {
            // SubType is matched case-insensitively by upper-casing. PRODUCT and PROMOTION have
            // dedicated paths. Any other whitelisted code is passed to DownloadData with Data as
            // its version and isDownAll false; that branch does not record a new local version.
            switch (data.SubType.ToUpper())
            {
                case "PRODUCT":
                    await DownloadProductForIncrement(data);
                    break;
                case "PROMOTION":
                    await DownloadPromotionForIncrement(data);
                    break;
                default:
                    if (DownloadDataType.Contains(data.SubType.ToUpper()))
                    {
                        await DownloadData(data.SubType.ToUpper(), data.Data);
                    }
                    break;
            }
        }

        /// <summary>
        /// data.Data carries the server's product version. The version returned by the check is
        /// recorded afterwards, and the extended product cache is rebuilt.
        /// </summary>
        async Task DownloadProductForIncrement(MqttData data)
        {
            var newVersion = await DownloadProductDataForIncrement(data.Data);
            await UpdateLocalDataVersion(new CheckDataVersionResponse()
            {
                dataType = data.SubType,
                dataVersion = newVersion
            });
            await ProductBusiness.Instance.CacheProductExtSilent();
        }

        /// <summary>
        /// Returns early with the given version when the local PRODUCT version already equals it.
        /// Otherwise it asks the server for changes since the local version, or since "0" when none
        /// is stored. Example: local "12" with incoming "15" checks from "12", downloads the listed
        /// ids when Type is "yes", and returns the server's DataVersion.
        /// </summary>
        async Task<string> DownloadProductDataForIncrement(string version)
        {
            string subType = "PRODUCT";
            var localVersion = await GetVersion(subType);
            // Returning the same version makes the caller's UpdateLocalDataVersion a no-op, since
            // the stored value already matches.
            if (localVersion?.Version == version) { return version; }
            var res = await _downloadApi.DataVersionCheck(localVersion?.Version ?? "0", subType);
            // The check response is written to the console as JSON.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(res);
            Console.WriteLine($"[DataVersionCheck]{json}");
            // Products are downloaded only when the server answers "yes" with a non-empty id list;
            // otherwise only the returned version is recorded.
            if (res.Type == "yes" && !res.Data.IsNullOrEmpty())
            {
                await DownloadProductByIds(res.Data);
            }
            return res.DataVersion;
        }

        /// <summary>
        /// Data is a comma-separated id list, e.g. "a,b" becomes two ids. They are refreshed
        /// through DownloadPromotionByIds before the promotion ticket cache is rebuilt.
        /// </summary>
        async Task DownloadPromotionForIncrement(MqttData data)
        {
            var productIds = new List<string>(data.Data.Split(','));
            await DownloadPromotionByIds(productIds);
            PromotionBusiness.CachePromotionTicket();
        }
        #endregion
    }
}
