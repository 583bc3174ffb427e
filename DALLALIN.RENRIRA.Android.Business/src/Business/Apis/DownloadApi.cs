/*
 * Builds request objects for the point-of-sale terminal's data downloads and hands each one to the
 * inherited Post method, along with an endpoint name and the expected response type as its type
 * argument. Each method makes exactly one Post call and keeps no instance state. The only shared
 * inputs are the static BusinessConsts.StoreId and StoreNo, which are read at the moment a request
 * object is built. Most calls take a page number and size, the promotion detail calls take a list
 * of ticket ids, and the new-product and new-promotion calls take id lists. Two worker calls
 * replace the ids of the rows they receive before returning them.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

#nullable disable
namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    /// <summary>
    /// Wraps the server's download endpoints for the store's master data. Every request is posted
    /// with useExtendApi: false, i.e. signed to BusinessConsts.ApiUrl. Almost every request carries BusinessConsts.StoreId, so the store must
    /// be set before any call. The paged methods pass pageNumber and pageSize through unchanged,
    /// and callers own the paging loop and its stop condition.
    /// </summary>
    public class DownloadApi : BaseApi
    {
        #region --检查服务器最新数据版本--

        /// <summary>
        /// Asks for the server's data versions for the current store. The request has no paging,
        /// and the result is a plain list with one CheckDataVersionResponse per entry returned.
        /// </summary>
        public Task<List<CheckDataVersionResponse>> GetServerDataVersions()
        {
            // StoreId is read from BusinessConsts when this object is built, so a later change to
            // it affects only later calls.
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
            };
            return this.Post<List<CheckDataVersionResponse>>("server.data.version", requestParam, useExtendApi: false);
        }

        #endregion

        #region --商品品牌下载--

        /// <summary>
        /// Fetches one page of brands into a dedicated response wrapper rather than a bare list.
        /// Zero or negative paging values are not rejected here.
        /// </summary>
        public Task<DownProductBrandResponse> DownProductBrand(int pageNumber, int pageSize)
        {
            // The anonymous type's member names, mixed casing included, are what Post receives.
            // Renaming StoreId, pageNumber or pageSize changes the shape of the request.
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownProductBrandResponse>("product.brand.lists",
                 requestParam, useExtendApi: false);
        }

        #endregion

        #region --商品品类下载--

        /// <summary>
        /// Same request shape as the brand call. Only the endpoint name and the response type
        /// differ.
        /// </summary>
        public Task<DownloadProductCategoryResponse> DownloadProductCategory(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadProductCategoryResponse>("product.category.lists",
                 requestParam, useExtendApi: false);
        }

        #endregion

        #region --单位下载--

        /// <summary>
        /// Units come from their own endpoint, so unit rows are not part of the product page.
        /// </summary>
        public Task<DownloadProductUnitResponse> DownloadProductUnit(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadProductUnitResponse>("product.unit.lists",
                 requestParam, useExtendApi: false);
        }

        #endregion

        #region --商品品目下载--

        /// <summary>
        /// Product rows only. Barcodes, ingredients, specs and extension info each have a separate
        /// paged endpoint and must be fetched separately.
        /// </summary>
        public Task<DownloadProductResponse> DownloadProduct(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadProductResponse>("product.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --商品条码下载--

        /// <summary>
        /// Barcode rows are paged on their own, so their page count can differ from the product
        /// page count for the same page size.
        /// </summary>
        public Task<DownloadProductCodeResponse> DownloadProductCode(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadProductCodeResponse>("product.code.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --商品配料下载--

        /// <summary>
        /// Paged like the other product detail lists, with StoreId and paging as the only inputs.
        /// </summary>
        public Task<DownloadProductContactResponse> DownloadProductContact(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadProductContactResponse>("product.contact.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --商品规格下载--

        /// <summary>
        /// Spec rows arrive independently of the product rows they belong to.
        /// </summary>
        public Task<DownloadProductSpecResponse> DownloadProductSpec(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadProductSpecResponse>("product.spec.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --收银台 商品表 下载--

        /// <summary>
        /// Store-level product rows from store.product.lists, separate from the product.lists data
        /// above.
        /// </summary>
        public Task<DownloadStoreProductResponse> DownloadStoreProduct(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadStoreProductResponse>("store.product.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --员工信息下载--

        /// <summary>
        /// Worker rows are returned as the server sends them. Unlike the two calls below, no ids
        /// are rewritten.
        /// </summary>
        public Task<DownloadWorkerResponse> DownloadWorker(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadWorkerResponse>("worker.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --员工POS模块--

        /// <summary>
        /// Unlike the plain pass-through calls, this method awaits the response so it can replace
        /// every row's Id before returning it.
        /// </summary>
        public async Task<DownloadPosWorkerModuleResponse> DownloadPosWorkerModule(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            var result = await this.Post<DownloadPosWorkerModuleResponse>("worker.posmodule.lists",
                requestParam, useExtendApi: false);

            // Requires result and result.list to be non-null. An empty list leaves the response
            // unchanged.
            foreach (var item in result.list)
            {
                // Whatever Id the server sent is overwritten with a fresh SnowFlakeUtil id in
                // string form. Downloading the same page twice therefore yields rows with
                // different ids, so code that matches these rows to earlier ones cannot rely on
                // Id.
                item.Id = SnowFlakeUtil.GetId().ToString();
            }

            return result;
        }

        #endregion

        #region --员工POS角色--

        /// <summary>
        /// Follows the same await-then-rewrite pattern as DownloadPosWorkerModule, for role rows.
        /// </summary>
        public async Task<DownloadWorkerRoleResponse> DownloadWorkerRole(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            var result = await this.Post<DownloadWorkerRoleResponse>("worker.pos.role.lists",
                requestParam, useExtendApi: false);

            // Same precondition as the module call: result and result.list must be non-null.
            foreach (var item in result.list)
            {
                // Each role row gets a new id generated on this device, replacing the server's
                // value.
                item.Id = SnowFlakeUtil.GetId().ToString();
            }
            return result;
        }

        #endregion

        #region --员工通用规则--

        /// <summary>
        /// The endpoint name is the singular worker.rule.list, unlike worker.lists. The result is
        /// returned without id rewriting.
        /// </summary>
        public Task<DownloadWorkerDataResponse> DownloadWorkerData(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadWorkerDataResponse>("worker.rule.list",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --供应商信息下载--

        /// <summary>
        /// Supplier rows, paged, with no post-processing.
        /// </summary>
        public Task<DownloadSupplierResponse> DownloadSupplier(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadSupplierResponse>("supplier.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --支付方式下载--

        /// <summary>
        /// The request carries no store field, only paging, so BusinessConsts.StoreId need not be
        /// set for this call.
        /// </summary>
        public Task<DownloadPayModeResponse> DownloadPayMode(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                pageNumber,
                pageSize
            };
            return this.Post<DownloadPayModeResponse>("payMode.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --门店信息下载--

        /// <summary>
        /// This call also omits StoreId and sends only pageNumber and pageSize.
        /// </summary>
        public Task<DownloadStoreInfoResponse> DownloadStoreInfo(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                pageNumber,
                pageSize
            };
            return this.Post<DownloadStoreInfoResponse>("store.list",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --仓库信息下载--

        /// <summary>
        /// Warehouse rows for the current store, returned as received.
        /// </summary>
        public Task<DownloadWarehouseResponse> DownloadWarehouse(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadWarehouseResponse>("warehouse.list",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员体系设置信息下载--

        /// <summary>
        /// Returns a bare list of rows with no count field beside it. Paging must therefore be
        /// judged from the rows returned for each page.
        /// </summary>
        public Task<List<LineSystemSet>> DownloadMemberSetting(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<List<LineSystemSet>>("member.setting",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员等级信息下载--

        /// <summary>
        /// Bare list again, with the same paging inputs as the member setting call.
        /// </summary>
        public Task<List<MemberLevel>> DownloadMemberLevel(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<List<MemberLevel>>("member.level",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员等级商品品类折扣信息下载--

        /// <summary>
        /// Category discounts per member level, returned as a bare list.
        /// </summary>
        public Task<List<MemberLevelCategoryDiscount>> DownloadMemberLevelCategoryDiscount(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<List<MemberLevelCategoryDiscount>>("member.level.category.discount",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员类型信息下载--

        /// <summary>
        /// Member types, as a bare list.
        /// </summary>
        public Task<List<MemberType>> DownloadMemberType(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<List<MemberType>>("member.type",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员标签分组信息下载--

        /// <summary>
        /// Tag groups are fetched separately from the tags inside them, which come from the next
        /// call.
        /// </summary>
        public Task<List<MemberTagGroup>> DownloadMemberTagGroup(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<List<MemberTagGroup>>("member.tag.group",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员标签信息下载--

        /// <summary>
        /// Tag rows, as a bare list.
        /// </summary>
        public Task<List<MemberTag>> DownloadMemberTag(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<List<MemberTag>>("member.tag",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员积分规则信息下载--

        /// <summary>
        /// Point rules come back without their category and brand rows, which the next two calls
        /// fetch.
        /// </summary>
        public Task<List<MemberPointRule>> DownloadMemberPointRule(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<List<MemberPointRule>>("member.point.rule",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员积分规则商品品类信息下载--

        /// <summary>
        /// Category rows for point rules, as a bare list.
        /// </summary>
        public Task<List<MemberPointRuleCategory>> DownloadMemberPointRuleCategory(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<List<MemberPointRuleCategory>>("member.point.rule.category",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员积分规则商品品牌信息下载--

        /// <summary>
        /// Brand rows for point rules, as a bare list.
        /// </summary>
        public Task<List<MemberPointRuleBrand>> DownloadMemberPointRuleBrand(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<List<MemberPointRuleBrand>>("member.point.rule.brand",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员卡类型信息下载--

        /// <summary>
        /// Card types, as a bare list. Their consume ranges come from the next call.
        /// </summary>
        public Task<List<MemberCardType>> DownloadMemberCardType(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<List<MemberCardType>>("member.card.type",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员卡类型消费范围信息下载--

        /// <summary>
        /// Switches back to a dedicated response wrapper instead of a bare list.
        /// </summary>
        public Task<DownloadMemberCardTypeConsumeRangeResponse> DownloadMemberCardTypeConsumeRange(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadMemberCardTypeConsumeRangeResponse>("member.card.type.consume.range",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --促销活动信息下载--

        /// <summary>
        /// Paged promotion tickets. The promotion detail calls below take ticket ids instead of
        /// page numbers.
        /// </summary>
        public Task<DownloadPromotionTicketResponse> DownloadPromotionTicket(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadPromotionTicketResponse>("promotion.ticket.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --促销活动商品黑名单信息下载--

        /// <summary>
        /// There is no paging here: all given ticket ids go out in a single request.
        /// </summary>
        public Task<DownloadPromotionProductBlackResponse> DownloadPromotionProductBlack(List<string> promotionTicketIds)
        {
            // The id list passes through JoinString(",") and is sent as that single joined value
            // rather than as an array. DownloadNewProduct further down sends its list unjoined.
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                promotionTicketIds = promotionTicketIds.JoinString(",")
            };
            return this.Post<DownloadPromotionProductBlackResponse>("promotion.product.black.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --促销活动商品品牌信息下载--

        /// <summary>
        /// Same joined-id request as the blacklist call, for promotion brands.
        /// </summary>
        public Task<DownloadPromotionBrandResponse> DownloadPromotionBrand(List<string> promotionTicketIds)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                promotionTicketIds = promotionTicketIds.JoinString(",")
            };
            return this.Post<DownloadPromotionBrandResponse>("promotion.brand.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --促销活动商品品类信息下载--

        /// <summary>
        /// Same joined-id request, for promotion categories.
        /// </summary>
        public Task<DownloadPromotionCategoryResponse> DownloadPromotionCategory(List<string> promotionTicketIds)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                promotionTicketIds = promotionTicketIds.JoinString(",")
            };
            return this.Post<DownloadPromotionCategoryResponse>("promotion.category.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --促销活动商品信息下载--

        /// <summary>
        /// Same joined-id request, for the products in each promotion.
        /// </summary>
        public Task<DownloadPromotionProductResponse> DownloadPromotionProduct(List<string> promotionTicketIds)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                promotionTicketIds = promotionTicketIds.JoinString(",")
            };
            return this.Post<DownloadPromotionProductResponse>("promotion.product.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --促销活动组合规则信息下载--

        /// <summary>
        /// Same joined-id request, for mix rules.
        /// </summary>
        public Task<DownloadPromotionMixRuleResponse> DownloadPromotionMixRule(List<string> promotionTicketIds)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                promotionTicketIds = promotionTicketIds.JoinString(",")
            };
            return this.Post<DownloadPromotionMixRuleResponse>("promotion.mix.rule.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --促销活动组合规则赠品信息下载--

        /// <summary>
        /// Same joined-id request, for gift products of mix rules.
        /// </summary>
        public Task<DownloadPromotionGiftProductResponse> DownloadPromotionGiftProduct(List<string> promotionTicketIds)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                promotionTicketIds = promotionTicketIds.JoinString(",")
            };
            return this.Post<DownloadPromotionGiftProductResponse>("promotion.gift.product.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员次卡项目下载--

        /// <summary>
        /// Counted-card projects, paged, with a dedicated response wrapper.
        /// </summary>
        public Task<DownloadTimesCountProjectResponse> DownloadTimesCountProject(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadTimesCountProjectResponse>("member.times.count.project.list",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --会员次卡项目详情下载--

        /// <summary>
        /// Project details are paged separately from the projects they belong to.
        /// </summary>
        public Task<DownloadTimesCountProjectDetailResponse> DownloadTimesCountProjectDetail(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadTimesCountProjectDetailResponse>("member.times.count.project.detail.list",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --下载支付参数设置--

        /// <summary>
        /// Also sends BusinessConsts.StoreNo, so both StoreId and StoreNo must be set. The same
        /// holds for the payment group and sales setting calls.
        /// </summary>
        public Task<List<PaymentParameter>> DownloadPaymentParameter(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                StoreNo = BusinessConsts.StoreNo,
                pageNumber,
                pageSize
            };
            return this.Post<List<PaymentParameter>>("pay.setting.list",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --下载支付分组参数设置--

        /// <summary>
        /// Sends StoreId and StoreNo, and returns a bare list of group parameters.
        /// </summary>
        public Task<List<PaymentGroupParameter>> DownloadPaymentGroupParameter(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                StoreNo = BusinessConsts.StoreNo,
                pageNumber,
                pageSize
            };
            return this.Post<List<PaymentGroupParameter>>("pay.group.setting.list",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --下载销售设置--

        /// <summary>
        /// The endpoint is pos.sale.setting.template. The request carries both store fields and
        /// returns a bare list.
        /// </summary>
        public Task<List<LineSalesSetting>> DownloadSalesSetting(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                StoreNo = BusinessConsts.StoreNo,
                pageNumber,
                pageSize
            };
            return this.Post<List<LineSalesSetting>>("pos.sale.setting.template",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --下载副屏信息广告图片--

        /// <summary>
        /// Advert picture rows for the second screen. Captions come from the next call.
        /// </summary>
        public Task<DownloadViceScreenResponse> DownloadViceScreen(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadViceScreenResponse>("advert.picture.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --下载副屏信息广告标题--

        /// <summary>
        /// Advert captions, paged separately from the pictures.
        /// </summary>
        public Task<DownloadViceScreenCaptionResponse> DownloadViceScreenCaption(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadViceScreenCaptionResponse>("advert.caption.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --下载平台信息--

        /// <summary>
        /// Platform rows, paged with StoreId.
        /// </summary>
        public Task<DownloadPlateformResponse> DownloadPlateform(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadPlateformResponse>("plateform.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --下载基础参数--

        /// <summary>
        /// Base parameters, paged with StoreId.
        /// </summary>
        public Task<DownloadBaseparameterResponse> DownloadBaseparameter(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadBaseparameterResponse>("baseparameter.list",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --下载商品扩展信息--

        /// <summary>
        /// Product extension rows, fetched apart from the product.lists rows.
        /// </summary>
        public Task<DownloadProductPlusResponse> DownloadProductPlus(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadProductPlusResponse>("product.plus.lists",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --打印图片信息下载--

        /// <summary>
        /// Print image rows, paged with StoreId.
        /// </summary>
        public Task<DownloadPrintImgResponse> DownloadPrintImg(int pageNumber, int pageSize)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            return this.Post<DownloadPrintImgResponse>("print.image.list",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --加工的操作类型--

        /// <summary>
        /// Returns the pager response whole, so the caller pages over its totalCount.
        /// </summary>
        public async Task<BasePagerResponseData<MakeCategory>> DownloadMakeCategory(int pageNumber, int pageSize)
        {
            // Same paging request as the other list calls.
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            var response = await this.Post<BasePagerResponseData<MakeCategory>>("make.category.lists",
                requestParam, useExtendApi: false);

            // The response is returned unchanged; the await adds no processing.
            return response;
        }

        #endregion

        #region --加工单--

        /// <summary>
        /// Returns the paged processing orders whole in the same way, with their totalCount.
        /// </summary>
        public async Task<BasePagerResponseData<MakeInfo>> DownloadMakeInfo(int pageNumber, int pageSize)
        {
            // Same paging request, for processing orders.
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                pageNumber,
                pageSize
            };
            var response = await this.Post<BasePagerResponseData<MakeInfo>>("make.info.lists",
                requestParam, useExtendApi: false);

            // Returned unchanged, like DownloadMakeCategory.
            return response;
        }

        #endregion

        #region --数据版本校验--

        /// <summary>
        /// Sends the caller's version and type strings as given, together with StoreId. There is no
        /// paging.
        /// </summary>
        public Task<DateVersionCheckResponse> DataVersionCheck(string version, string type)
        {
            // version and type are placed in the request unchecked, so a null or empty value is
            // sent as such.
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                version,
                type
            };
            return this.Post<DateVersionCheckResponse>("data.version.check",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --新增商品信息下载--

        /// <summary>
        /// productIds is placed in the request as the list itself, not joined into one string like
        /// the promotion id calls.
        /// </summary>
        public Task<DownloadNewProductResponse> DownloadNewProduct(List<string> productIds)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                productIds
            };
            return this.Post<DownloadNewProductResponse>("download.new.product",
                requestParam, useExtendApi: false);
        }

        #endregion

        #region --新增促销信息下载--

        /// <summary>
        /// promotionIds is likewise sent as a list, with StoreId and no paging.
        /// </summary>
        public Task<DownloadNewPromotionResponse> DownloadNewPromotion(List<string> promotionIds)
        {
            var requestParam = new
            {
                StoreId = BusinessConsts.StoreId,
                promotionIds
            };
            return this.Post<DownloadNewPromotionResponse>("download.new.promotion",
                requestParam, useExtendApi: false);
        }

        #endregion
    }
}
