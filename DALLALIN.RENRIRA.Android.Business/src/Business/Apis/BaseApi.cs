/*
 * Sends requests to the back-end HTTP API with Flurl and turns the JSON replies into typed results
 * or exceptions. Derived API classes call Post, Post<T>, PostReturnCode, PostFile or Get, passing
 * an operation name from the nested ApiManager constants. For the main and upload endpoints,
 * BuildRequest wraps that name and the serialized payload in a RequestModel signed with an MD5
 * over its sorted fields and the app secret; Post and Post<T> send the payload unwrapped to the
 * extend endpoint. Every request carries tenant, POS, store, terminal type and worker headers read
 * from BusinessConsts at call time, and uses the same timeout. Failures are logged and rethrown as
 * MessageException, but PostReturnCode hands a non-zero server code back to the caller.
 */
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Maui.Controls;

namespace DALLALIN.RENRIRA.Android.Business.Apis;

/// <summary>
/// Holds no instance state, so each call depends only on its arguments and on the current values in
/// BusinessConsts.
/// </summary>
public abstract class BaseApi
{
    /// <summary>
    /// Flurl's WithTimeout(int) takes seconds, so every request here is abandoned after 30 seconds
    /// and the resulting exception reaches the caller's catch block.
    /// </summary>
    protected const int TIME_OUT = 30;

    /// <summary>
    /// post请求会统一增加header，包含租户id、机号、门店号、终端类型、员工id
    /// </summary>
    /// <param name="apiUrl"></param>
    /// <param name="requestModel"></param>
    /// <returns></returns>
    private Task<string> PostData(string apiUrl, object requestModel)
    {
        // The header values are read again on every call, so a login, logout or store change takes
        // effect on the next request. With no worker, or a worker with a null Id, the workerId
        // header is "0". The raw body is returned as a string so that each caller can choose its
        // own parsing.
        return apiUrl
            .WithHeader("tenantId", BusinessConsts.TenantId)
            .WithHeader("posNo", BusinessConsts.PosNo)
            .WithHeader("storeNo", BusinessConsts.StoreNo)
            .WithHeader("terminalType", BusinessConsts.CurrentTerminalType)
            .WithHeader("workerId", (BusinessConsts.Worker?.Id??"0").ToStr())
            .WithTimeout(TIME_OUT).PostJsonAsync(requestModel).ReceiveString();
    }

    /// <summary>
    /// When useExtendApi is true the payload goes to ApiUrlExtend as-is, with no signed envelope.
    /// When isNormalApi is false the whole body is deserialized as T and the Code/Msg wrapper is
    /// not checked.
    /// </summary>
    protected async Task<T> Post<T>(string api, object postData, bool useExtendApi = false, bool isNormalApi = true)
    {
        try
        {
            // The useExtendApi flag picks both the URL and, on the next line, whether the envelope
            // is built, so both choices always change together.
            var apiUrl = useExtendApi ? BusinessConsts.ApiUrlExtend : BusinessConsts.ApiUrl;
            var requestModel = useExtendApi ? postData : BuildRequest(api, postData);
            var resultStr = await PostData(apiUrl, requestModel);
            if (isNormalApi)
            {
                // The reply is first read only as the code/message envelope, so a failure is
                // detected before Data has to match the shape of T. An empty body deserializes to
                // null, and reading Code then throws; the catch below turns that into a
                // MessageException.
                var baseRsp = JsonConvert.DeserializeObject<BaseResponse>(resultStr);
                if (baseRsp.Code != 0)
                    throw new MessageException(baseRsp.Msg ?? "");
                // The body is parsed a second time, now with Data typed as T. If Data is missing
                // from the JSON, the result is default(T).
                var rsp = JsonConvert.DeserializeObject<ApiResponse<T>>(resultStr);
                if (rsp.Code == 0)
                    return rsp.Data;
                throw new MessageException(rsp.Msg ?? "");
            }
            else
            {
                // For non-standard endpoints the caller's T must describe the whole reply,
                // including any code fields it wants to inspect.
                return JsonConvert.DeserializeObject<T>(resultStr);
            }
            

        }
        catch (Exception e)
        {
            // This catch also catches the MessageException thrown above and rethrows a new one
            // with the same message. For example, a reply with Code 1001 and Msg "x" is logged
            // under the api name and reaches the caller as MessageException("x"). A Flurl timeout
            // or HTTP error status arrives the same way, carrying Flurl's message.
            LogUtil.Error($"请求{api}错误", e);
            throw new MessageException(e.Message);
        }
    }

    /// <summary>
    /// Always targets ApiUrl with a signed envelope. Item1 is the server code, Item2 its message
    /// and Item3 the data. A non-zero code is returned rather than thrown, so the caller can branch
    /// on specific codes; network and parse failures still throw.
    /// </summary>
    protected async Task<Tuple<int, string?, T>> PostReturnCode<T>(string api, object postData)
    {
        try
        {
            var apiUrl = BusinessConsts.ApiUrl;
            var requestModel = BuildRequest(api, postData);
            var resultStr = await PostData(apiUrl, requestModel);
            // Writes the URL, the full signed request and the raw reply to the console.
            Console.WriteLine($"请求地址:{apiUrl},参数:{JsonConvert.SerializeObject(requestModel)},返回:{resultStr}");
            var baseRsp = JsonConvert.DeserializeObject<BaseResponse>(resultStr);
            // On failure Item3 is default(T), so reference types come back as null and value types
            // as zero.
            if (baseRsp.Code != 0)
                return new Tuple<int, string?, T>(baseRsp.Code, baseRsp.Msg, default(T));

            var rsp = JsonConvert.DeserializeObject<ApiResponse<T>>(resultStr);
            // Code is always 0 at this point, because non-zero codes returned above.
            return new Tuple<int, string?, T>(baseRsp.Code, baseRsp.Msg, rsp.Data);
        }
        catch (Exception e)
        {
            LogUtil.Error($"请求{api}错误", e);
            throw new MessageException(e.Message);
        }
    }

    /// <summary>
    /// Same flow as Post&lt;T&gt; without reading Data. When isNormalApi is false, completing
    /// without an exception only means the HTTP call and the transfer succeeded.
    /// </summary>
    protected async Task Post(string api, object postData, bool useExtendApi = false, bool isNormalApi = true)
    {
        try
        {
            var apiUrl = useExtendApi ? BusinessConsts.ApiUrlExtend : BusinessConsts.ApiUrl;
            var requestModel = useExtendApi ? postData : BuildRequest(api, postData);
            var resultStr = await PostData(apiUrl, requestModel);
            // Logs the same console line as PostReturnCode, which Post<T> does not do.
            Console.WriteLine($"请求地址:{apiUrl},参数:{JsonConvert.SerializeObject(requestModel)},返回:{resultStr}");
            // Only the envelope's Code is checked; Data is ignored even when present.
            if (isNormalApi)
            {
                var baseRsp = JsonConvert.DeserializeObject<BaseResponse>(resultStr);
                if (baseRsp.Code != 0)
                    throw new MessageException(baseRsp.Msg ?? "");
            }
        }
        catch (Exception e)
        {
            LogUtil.Error($"请求{api}错误", e);
            throw new MessageException(e.Message);
        }
    }
    
    /// <summary>
    /// Uploads a local file together with the signed envelope as one multipart form to
    /// ApiUploadUrl. This method has no extend option. Its terminalType header is the literal
    /// "android_pos" instead of BusinessConsts.CurrentTerminalType, and its other headers match
    /// PostData.
    /// </summary>
    protected async Task<T> PostFile<T>(string api, object postData, string fileName, bool isNormalApi = true)
    {
        try
        {
            var apiUrl = BusinessConsts.ApiUploadUrl;
            var requestModel = BuildRequest(api, postData);
            // The headers are built here instead of going through PostData, because PostData
            // always sends a JSON body.
            var resultStr = await apiUrl
                .WithHeader("tenantId", BusinessConsts.TenantId)
                .WithHeader("posNo", BusinessConsts.PosNo)
                .WithHeader("storeNo", BusinessConsts.StoreNo)
                .WithHeader("terminalType", "android_pos")
                .WithHeader("workerId", (BusinessConsts.Worker?.Id??"0").ToStr())
                .WithTimeout(TIME_OUT)
                .PostMultipartAsync(mp =>
                {
                    // Flurl's AddFile(name, path) reads the file from the local path fileName and
                    // sends it in a form part named "file1".
                    mp.AddFile("file1", fileName);
                    // AddStringParts turns each RequestModel property into its own text field, so
                    // the server receives app_key, data, name, sign and the rest as form fields
                    // rather than as a JSON body.
                    mp.AddStringParts(requestModel);
                })
                .ReceiveString();
            Console.WriteLine($"请求地址:{apiUrl},参数:{JsonConvert.SerializeObject(requestModel)},返回:{resultStr}");
            if (isNormalApi)
            {
                // Unlike Post<T>, the reply is parsed only once, straight into ApiResponse<T>; the
                // code check then uses that object.
                var rsp = JsonConvert.DeserializeObject<ApiResponse<T>>(resultStr);
                if (rsp.Code == 0)
                    return rsp.Data;
                throw new MessageException(rsp.Msg ?? "");
            }
            else
            {
                // With isNormalApi false, the whole multipart reply is deserialized as T.
                return JsonConvert.DeserializeObject<T>(resultStr);
            }
        }
        catch (Exception e)
        {
            LogUtil.Error($"请求{api}错误", e);
            throw new MessageException(e.Message);
        }
    }

    /// <summary>
    /// Sends keyValuePairs as URL query parameters with no signed envelope. The reply must be an
    /// ApiResponse&lt;T&gt; wrapper whatever the value of useExtendApi. Unlike the Post methods,
    /// the result type is nullable, matching a possibly missing Data.
    /// </summary>
    protected async Task<T?> Get<T>(string api, List<KeyValuePair<string, string>> keyValuePairs, bool useExtendApi = false)
    {
        try
        {
            var apiUrl = useExtendApi ? BusinessConsts.ApiUrlExtend : BusinessConsts.ApiUrl;
            // GetJsonAsync deserializes the reply directly, so the raw body is neither logged nor
            // available on failure.
            var rsp = await apiUrl
                .WithHeader("tenantId", BusinessConsts.TenantId)
                .WithHeader("posNo", BusinessConsts.PosNo)
                .WithHeader("terminalType", BusinessConsts.CurrentTerminalType)
                .WithHeader("storeNo", BusinessConsts.StoreNo)
                .WithHeader("workerId", (BusinessConsts.Worker?.Id??"0").ToStr())
                .WithTimeout(TIME_OUT)
                .SetQueryParams(keyValuePairs)
                .GetJsonAsync<ApiResponse<T>>();
            if (rsp.Code == 0)
                return rsp.Data;
            // This exception is caught just below and wrapped again. For example, with api "x" and
            // Msg "y", the caller gets MessageException("请求x错误"), and "请求x错误:y" is kept only in
            // its InnerException.
            throw new MessageException("请求" + api + "错误:" + rsp.Msg);
        }
        catch (Exception e)
        {
            LogUtil.Error($"请求{api}错误", e);
            // This is the only method here that keeps the original exception as InnerException.
            // The Post methods pass on only e.Message.
            throw new MessageException("请求" + api + "错误", e);
        }
    }

    /// <summary>
    /// Builds the envelope that the server checks. The sign covers every other field, so changing
    /// any value after this returns, or adding a field, would make the signature stale.
    /// </summary>
    private RequestModel BuildRequest(string apiName, object? data)
    {
        var request = new RequestModel
        {
            app_key = BusinessConsts.AppKey,
            data = data == null ? null : JsonConvert.SerializeObject(data),
            format = "json",
            name = apiName,
            sign = string.Empty,
            timestamp = DateTime.Now,
            version = "1.0"
        };

        // A SortedDictionary keeps the keys in sorted order, so the concatenation below comes out
        // as app_key, data, format, name, timestamp, version, whatever order the entries are added
        // in. The sign field itself is never part of its own input.
        var dic = new SortedDictionary<string, string>();
        dic.Add("app_key", request.app_key);
        if (request.data != null)
            dic.Add("data", request.data);
        dic.Add("format", request.format);
        dic.Add("name", request.name);
        // The timestamp is signed in the fixed form "yyyy-MM-dd HH:mm:ss", not in the form JSON
        // serialization gives the DateTime field, so the server must format it the same way to
        // verify.
        dic.Add("timestamp", request.timestamp.ToString("yyyy-MM-dd HH:mm:ss"));
        dic.Add("version",request.version);

        var signStr = new StringBuilder();

        // Keys and values are joined with no separators. For name "ruok" the middle of the string
        // reads "formatjsonnameruoktimestamp<time>version1.0", with app_key and data before it.
        foreach (var key in dic.Keys)
        {
            signStr.Append(key).Append(dic[key]);
        }

        // The app secret is placed at both ends of the sorted string before hashing, so the sign
        // cannot be recomputed without the secret.
        var fsec = BusinessConsts.AppSecret + signStr.ToString() + BusinessConsts.AppSecret;
        // SecurityUtil.ToMD5 produces the text form that is stored in sign; the server has to
        // compute the same form for the request to match.
        var sign = SecurityUtil.ToMD5(fsec);
        
        // The sign is set last, after every field it covers has been fixed.
        request.sign = sign;
        return request;
    }

    /// <summary>
    /// Operation-name strings for RequestModel.name, grouped by business area. The class is
    /// protected and nested, so only subclasses of BaseApi can use these names.
    /// </summary>
    protected class ApiManager
    {
        /// <summary>
        /// Names for pulling master data and settings from the server onto the device.
        /// </summary>
        public class DownloadApiManager
        {
            /// <summary>
            /// Returns the server's data version, which data.version.check compares against the
            /// local copy.
            /// </summary>
            public const string GetServerDataVersion = "server.data.version";
            public const string DataVersionCheck = "data.version.check";
            /// <summary>
            /// This name has the same value as CommonApiManager.UploadAndroidError, so both
            /// constants call the same server operation.
            /// </summary>
            public const string UploadPosError = "pos.err.upload";
            /// <summary>
            /// 新增：基础资料API
            /// </summary>
            public const string DownloadNewProduct = "download.new.product";
            /// <summary>
            /// 新增：商品品牌API
            /// </summary>
            public const string DownloadProductBrand = "product.brand.lists";
            /// <summary>
            /// 新增：商品类别API
            /// </summary>
            public const string DownloadProductCategory = "product.category.lists";
            /// <summary>
            /// 新增：商品单位API
            /// </summary>
            public const string DownloadProductUnit = "product.unit.lists";
            /// <summary>
            /// 新增：商品API
            /// </summary>
            public const string DownloadProduct = "product.lists";
            /// <summary>
            /// 新增：商品条码API
            /// </summary>
            public const string DownloadProductCode = "product.code.lists";
            /// <summary>
            /// 新增：商品往来单位API
            /// </summary>
            public const string DownloadProductContact = "product.contact.lists";
            /// <summary>
            /// 新增：订货属性API
            /// </summary>
            public const string DownloadProductSpec = "product.spec.lists";
            /// <summary>
            /// 新增：商品库存数据API
            /// </summary>
            public const string DownloadStoreProduct = "store.product.lists";
            /// <summary>
            /// 新增：商家人员API
            /// </summary>
            public const string DownloadWorker = "worker.lists";
            /// <summary>
            /// 零售模块API
            /// </summary>
            public const string PosWorkerModule = "worker.posmodule.lists";
            /// <summary>
            /// 角色API
            /// </summary>
            public const string DownloadWorkerRole = "worker.pos.role.lists";
             /// <summary>
            /// 数据权限API
            /// </summary>
            public const string DownloadWorkerData = "worker.rule.list";
            /// <summary>
            /// 往来单位API
            /// </summary>
            public const string DownloadSupplier = "supplier.lists";
            /// <summary>
            /// 支付方式API
            /// </summary>
            public const string DownloadPayMode = "payMode.lists";
            /// <summary>
            /// 门店API
            /// </summary>
            public const string DownloadStoreInfo = "store.list";
            /// <summary>
            /// 仓库API
            /// </summary>
            public const string DownloadWarehouse = "warehouse.list";
            /// <summary>
            ///  会员设置API
            /// </summary>
            public const string DownloadMemberSetting = "member.setting";
            /// <summary>
            ///  会员级别API
            /// </summary>
            public const string DownloadMemberLevel = "member.level";
            /// <summary>
            /// 会员级别分类折扣API
            /// </summary>
            public const string DownloadMemberLevelCategoryDiscount = "member.level.category.discount";
            /// <summary>
            /// 会员类型API
            /// </summary>
            public const string DownloadMemberType = "member.type";
            /// <summary>
            /// 会员标签分类API
            /// </summary>
            public const string DownloadMemberTagGroup = "member.tag.group";
            /// <summary>
            /// 会员标签API
            /// </summary>
            public const string DownloadMemberTag = "member.tag";
            /// <summary>
            /// 会员积分规则API
            /// </summary>
            public const string DownloadMemberPointRule = "member.point.rule";
            /// <summary>
            /// 会员积分规则分类折扣API
            /// </summary>
            public const string DownloadMemberPointRuleCategory = "member.point.rule.category";
            /// <summary>
            /// 会员积分规则品牌API
            /// </summary>
            public const string DownloadMemberPointRuleBrand = "member.point.rule.brand";
            /// <summary>
            ///  会员卡类型API
            /// </summary>
            public const string DownloadMemberCardType = "member.card.type";
            /// <summary>
            /// 会员卡类型积分消费段API
            /// </summary>
            public const string DownloadMemberCardTypeConsumeRange = "member.card.type.consume.range";
            /// <summary>
            /// 新增：促销API
            /// </summary>
            public const string DownloadNewPromotion = "download.new.promotion";
            /// <summary>
            ///  券模板API
            /// </summary>
            public const string DownloadPromotionTicket = "promotion.ticket.lists";
            /// <summary>
            /// 商品白名单API
            /// </summary>
            public const string DownloadPromotionProductBlack = "promotion.product.black.lists";
            /// <summary>
            /// 活动品牌API
            /// </summary>
            public const string DownloadPromotionBrand = "promotion.brand.lists";
            /// <summary>
            /// 活动类别API
            /// </summary>
            public const string DownloadPromotionCategory = "promotion.category.lists";
            /// <summary>
            /// 活动商品API
            /// </summary>
            public const string DownloadPromotionProduct = "promotion.product.lists";
            /// <summary>
            /// 满赠满减组合API
            /// </summary>
            public const string DownloadPromotionMixRule = "promotion.mix.rule.lists";
            /// <summary>
            /// 赠品API
            /// </summary>
            public const string DownloadPromotionGiftProduct = "promotion.gift.product.lists";
            /// <summary>
            /// 次数卡方案API
            /// </summary>
            public const string DownloadTimesCountProject = "member.times.count.project.list";
            /// <summary>
            /// 次数卡方案项目API
            /// </summary>
            public const string DownloadTimesCountProjectDetail = "member.times.count.project.detail.list";
            /// <summary>
            /// 支付参数API
            /// </summary>
            public const string DownloadPaymentParameter = "pay.setting.list";
            /// <summary>
            /// 支付分组参数API
            /// </summary>
            public const string DownloadPaymentGroupParameter = "pay.group.setting.list";
            /// <summary>
            /// 销售设置API
            /// </summary>
            public const string DownloadSalesSetting = "pos.sale.setting.template";
            /// <summary>
            /// 副屏图片API
            /// </summary>
            public const string DownloadViceScreen = "advert.picture.lists";
            /// <summary>
            /// 副屏文字API
            /// </summary>
            public const string DownloadViceScreenCaption = "advert.caption.lists";
            /// <summary>
            /// 平台参数API
            /// </summary>
            public const string DownloadPlateform = "plateform.lists";
            /// <summary>
            /// 基础参数API
            /// </summary>
            public const string DownloadBaseparameter = "baseparameter.list";
            /// <summary>
            ///  拓展商品API
            /// </summary>
            public const string DownloadProductPlus = "product.plus.lists";
            /// <summary>
            /// 打印图片API
            /// </summary>
            public const string DownloadPrintImg = "print.image.list";
        }

        /// <summary>
        /// Names for session, registration, status, upload and version operations.
        /// </summary>
        public class CommonApiManager
        {
            public const string Login = "worker.login";
            public const string ChangePassword = "worker.newpwd";
            public const string Logout = "";
            /// <summary>
            /// Unlike most names here, this value contains no dots.
            /// </summary>
            public const string Register = "registextend";
            public const string CheckPosStatus = "pos.status.check";
            /// <summary>
            /// Has the same value as its constant name.
            /// </summary>
            public const string Ruok = "ruok";
            public const string UploadAndroidError = "pos.err.upload";
            /// <summary>
            /// This value is also OrderApiManager.UploadBusinessOrder; either constant sends the
            /// same operation name.
            /// </summary>
            public const string UploadOrder = "upload.business.order";
            public const string UploadShiftTicket = "upload.shift.ticket";
            /// <summary>
            /// 上传压缩文件
            /// </summary>
            public const string UploadZipFile = "upload.zip.file";
            /// <summary>
            /// 查询自动导购销售商品
            /// </summary>
            public const string QueryAutoSellingProduct = "assistant.product.saleamount.sort";
            
            /// <summary>
            /// 检测版本接口
            /// </summary>
            public const string CheckVersion = "server.version.get.new";
            /// <summary>
            /// 获取本地设置备份
            /// </summary>
            public const string QueryLoaclSettingBak = "local.setting.query";
        }

        /// <summary>
        /// Names for member, points, stored-value, times-card and gift-card operations. Several of
        /// them work in pairs, and their remarks say which check call goes before which pay call.
        /// </summary>
        public class MemberApiManager
        {
            public const string Login = "";

            /// <summary>
            /// 会员积分增减（新）
            /// </summary>
            public const string MemberPointChange = "member.point.change";

            /// <summary>
            /// 会员积分支付检查（新）
            /// </summary>
            /// <remarks>
            /// 搭配会员积分支付(member.point.pay)使用
            /// </remarks>
            public const string MemberPointPayCheck = "member.point.pay.check";

            /// <summary>
            /// 会员积分支付(新)
            /// </summary>
            /// <remarks>
            /// 会员积分支付，有线下和线上两种方式,混合支付,会自动扣减收银余额
            /// </remarks>
            public const string MemberPointPay = "member.point.pay";

            /// <summary>
            /// 电子券查询(新)
            /// </summary>
            /// <remarks>
            /// 销售单执行电子券付款接口前的校验,如果执行销售单接口收银台有显示金额字段,需要执行此接口做检查.
            /// </remarks>
            public const string MemberElecCouponNewQuery = "member.elecCoupon.newQuery";

            /// <summary>
            /// 电子券检查(扩展)
            /// </summary>
            /// <remarks>
            /// 销售单执行电子券付款接口前的校验,前端计算销售单数据，传到该接口进行电子券的校验，如果执行该校验接口后，后续又做临时优惠等计算数据变更，需重新执行该接口做校验。
            /// </remarks>
            public const string OrderElecCouponCheckExtend = "order.elecCoupon.check.extend";

            /// <summary>
            /// 导入会员(开卡)
            /// </summary>
            /// <remarks>
            /// 已经开好实体卡或虚拟卡,导入卡信息用于会员查询、会员卡支付等功能
            /// </remarks>
            public const string MemberOpen = "member.open";

            /// <summary>
            /// 开新卡导入会员
            /// </summary>
            /// <remarks>
            /// 开新卡导入会员(扩展)：线下门店开通会员卡,由服务端生成卡信息,开卡成功后,返回新开卡信息
            /// </remarks>
            public const string MemberOpenNewCard = "member.open.newcard";

            /// <summary>
            /// 会员信息修改
            /// </summary>
            public const string MemberUpdate = "member.update";

            /// <summary>
            /// 会员卡类型
            /// </summary>
            public const string MemberCardType = "member.card.type";

            /// <summary>
            /// 检查会员注销(扩展)
            /// </summary>
            public const string MemberCardCancelCheck = "member.card.cancel.check";

            /// <summary>
            /// 会员注销(扩展)
            /// </summary>
            public const string MemberCardCancel = "member.card.cancel";

            /// <summary>
            /// 会员卡换卡
            /// </summary>
            public const string MemberCardExchange = "member.card.exchange";

            /// <summary>
            /// 会员卡升级
            /// </summary>
            public const string MemberCardChange = "member.card.change";

            /// <summary>
            /// 会员卡充值方案
            /// </summary>
            public const string MemberCardRechargeSchemeQuery = "member.card.recharge.scheme.query";

            /// <summary>
            /// 会员卡充值
            /// </summary>
            public const string MemberCardRecharge = "member.card.recharge";

            /// <summary>
            /// 查询会员卡(小额)充值赠送营销活动
            /// </summary>
            public const string MemberSmallRechargeMarketingQuery = "member.small.recharge.marketing.query";

            /// <summary>
            /// 会员卡(小额)充值
            /// </summary>
            public const string MemberSmallRecharge = "member.small.recharge";
            
            /// <summary>
            /// 会员充值记录
            /// </summary>
            public const string MemberRechargeList = "member.recharge.list";

            /// <summary>
            /// 会员卡反充
            /// </summary>
            public const string MemberCardRechargeReverse = "member.card.recharge.reverse";

            /// <summary>
            /// 会员次数卡方案
            /// </summary>
            public const string MemberTimesCountSchemeQuery = "member.times.count.scheme.query";

            /// <summary>
            /// 次数卡购买
            /// </summary>
            public const string MemberTimesCountProjectRecharge = "member.times.count.project.recharge";

            /// <summary>
            /// 会员次数卡信息查询
            /// </summary>
            public const string MemberTimesCountMemberTimesQuery = "member.times.count.memberTimesQuery";

            /// <summary>
            /// 次数卡消费
            /// </summary>
            public const string MemberTimesCountProjectConsume = "member.times.count.project.consume";

            /// <summary>
            /// 会员近期消费商品
            /// </summary>
            public const string MemberPurchasedProductList = "member.purchased.product.list";

            /// <summary>
            /// 会员商品销量排行
            /// </summary>
            public const string MemberPurchasedProducSortList = "member.purchased.product.sort.list";

            /// <summary>
            /// 会员品牌销量排行
            /// </summary>
            public const string MemberPurchasedBrandSortList = "member.purchased.brand.sort.list";

            /// <summary>
            /// 会员流水查询
            /// </summary>
            public const string MemberTradeQuery = "member.trade.query";

            /// <summary>
            /// 会员余额支付校验
            /// </summary>
            public const string MemberTradePayCheck = "member.trade.pay.check";

            /// <summary>
            /// 会员余额支付
            /// </summary>
            public const string MemberTradePay = "member.trade.pay";

            /// <summary>
            /// 会员赠品兑换记录
            /// </summary>
            public const string MemberGiftInfoList = "member.gift.info.list";

            /// <summary>
            /// 积分兑换商品
            /// </summary>
            public const string MemberGiftExchangeProduct = "member.gift.exchange.product";

            /// <summary>
            /// 积分兑换现金
            /// </summary>
            public const string MemberGiftExchangeAmount = "member.gift.exchange.amount";

            /// <summary>
            /// 电子卡激活(扩展)
            /// </summary>
            public const string GiftCardActive = "giftcard.active";

            /// <summary>
            /// 礼品卡查询(新)
            /// </summary>
            public const string GiftCardQuery = "giftcard.query";

            /// <summary>
            /// 礼品卡支付检查
            /// </summary>
            public const string GiftCardTradePayCheck = "giftcard.trade.pay.check";

            /// <summary>
            /// 礼品卡支付
            /// </summary>
            public const string GiftCardTradePay = "giftcard.trade.pay";

            /// <summary>
            /// 礼品卡销售单上传
            /// </summary>
            public const string GiftCardSaleOrderUpload = "gift.card.sale.order.upload";

            /// <summary>
            /// 礼品卡交易流水查询
            /// </summary>
            public const string GiftCardTradeQuery = "giftcard.trade.query";

            /// <summary>
            /// 会员储值卡余额/冻结金额增减数据储存
            /// </summary>
            public const string MemberChangeAmounSave = "member.change.amount.save";

            /// <summary>
            /// 会员储值卡余额/冻结金额增减支付
            /// </summary>
            public const string MemberChangeAmounPay = "member.change.amount.pay";
            
            /// <summary>
            /// 会员列表查询
            /// </summary>
            public const string MemberList = "member.list";

            /// <summary>
            /// 会员列表查询(扩展)
            /// </summary>
            public const string MemberListExtend = "member.list.extend";

            /// <summary>
            /// 验证码发送
            /// </summary>
            public const string MemberVerificationCodeSend = "member.verification.code.send";

            /// <summary>
            /// 会员查询
            /// </summary>
            public const string MemberQuery = "member.query";
            
            /// <summary>
            /// 会员卡重置密码
            /// </summary>
            public const string MemberCardUpdatePwd = "member.card.updatePwd";
            
            /// <summary>
            /// 校验密码
            /// </summary>
            public const string MemberPwdValid = "member.pwd.valid";

            /// <summary>
            /// 拓客方案列表（扩展）
            /// </summary>
            public const string PlusProgrammeLists = "plus.programme.lists";

            /// <summary>
            /// 拓客方案核销（扩展）
            /// </summary>
            public const string PlusProgrammeOrderUpload = "plus.programme.order.upload";
        }
        
        /// <summary>
        /// Holds one name, which is the same string as CommonApiManager.UploadOrder.
        /// </summary>
        public class OrderApiManager
        {
            public const string UploadBusinessOrder = "upload.business.order";
        }

        /// <summary>
        /// The single promotion quantity query; its value is sent exactly as written.
        /// </summary>
        public class PromotionApiManager
        {
            public const string SalePromotionQuantityQuery = "sale.promotion.quanty.query";
        }
        
        /// <summary>
        /// Names for stock summary by warehouse and for loss entries.
        /// </summary>
        public class StockApiManager
        {
            /// <summary>
            /// The two stock summary names differ only by the ".signSpec" suffix of this one; the
            /// constant names are used as spelled.
            /// </summary>
            public const string StockSummaryWareHouseExetndSignSpec = "stock.summary.warehouse.extend.signSpec";
            public const string StockSummaryWareHouseExetnd = "stock.summary.warehouse.extend";
            public const string FrmLossInventoryAdd = "frmLoss.inventory.add";
        }
    }
}
