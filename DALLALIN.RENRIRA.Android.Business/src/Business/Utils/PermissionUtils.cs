/*
 * Maps application module keys to a permission code string and a web route string, and answers
 * lookups for either value by module key. PermissionUtils keeps one static dictionary with a
 * PermissionObject for each listed ModuleKeyCode. The dictionary is built on the first read of
 * PermissionDic and reused for the rest of the process. GetModulePermission and GetWebModuleUrl
 * both read through PermissionDic, so whichever runs first triggers the build. Both methods fall
 * back to an empty string when a key is absent or its entry is null.
 */
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business.Utils;

/// <summary>
/// Every member of this class is static and instances hold no state, so callers use it through the
/// type name. The dictionary below is the single source for both lookup methods.
/// </summary>
public class PermissionUtils
{

    /// <summary>
    /// 权限集合
    /// </summary>
    private static Dictionary<ModuleKeyCode, PermissionObject>? _permissionDic;
    /// <summary>
    /// Builds the table on first read and returns the live dictionary itself, not a copy. Any
    /// caller that adds, removes or replaces entries through this property changes what
    /// GetModulePermission and GetWebModuleUrl return from then on.
    /// </summary>
    public static Dictionary<ModuleKeyCode, PermissionObject> PermissionDic
    {
        get
        {
            // Only the first read finds the field null and fills it; later reads skip the whole
            // block and get the same instance. Because Dictionary.Add throws ArgumentException on
            // a key it already holds, each ModuleKeyCode may appear at most once below. A repeated
            // key would make the first read of PermissionDic throw, and so would whichever lookup
            // method happened to be called first.
            if (_permissionDic == null)
            {
                _permissionDic = new Dictionary<ModuleKeyCode, PermissionObject>();
                // Entries like this store an empty code and an empty URL, so both lookups return
                // an empty string for them. That is the same result as for a key that is not
                // listed at all, so a caller cannot tell the two cases apart from the returned
                // value.
                _permissionDic.Add(ModuleKeyCode.ModuleSystem, PermissionObject.Wrapper(string.Empty, string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleWelcome, PermissionObject.Wrapper(string.Empty, string.Empty));
                // Only the URL is set here. GetModulePermission(ModulePromotion) returns an empty
                // string, while GetWebModuleUrl(ModulePromotion) returns
                // "admin/browsertab/promotiontab/list".
                _permissionDic.Add(ModuleKeyCode.ModulePromotion, PermissionObject.Wrapper(string.Empty, "admin/browsertab/promotiontab/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleLogin, PermissionObject.Wrapper(string.Empty, string.Empty));
                // Same URL-only shape as the promotion entry: the permission lookup yields an
                // empty string and the route lookup yields the bespeak tab path.
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak, PermissionObject.Wrapper(string.Empty, "admin/browsertab/bespeaktab/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleMember, PermissionObject.Wrapper(string.Empty, string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleWarehouse, PermissionObject.Wrapper(string.Empty, string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleAccount, PermissionObject.Wrapper(string.Empty, string.Empty));
                // Also URL-only. Whether a module has a route is decided per entry, not by where
                // the entry sits in this block.
                _permissionDic.Add(ModuleKeyCode.ModuleVisit, PermissionObject.Wrapper(string.Empty, "admin/aboutsystem/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleCash, PermissionObject.Wrapper(string.Empty, string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleDebug, PermissionObject.Wrapper(string.Empty, string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleAdmin, PermissionObject.Wrapper(string.Empty, string.Empty));
                // From here on many entries carry only a code. For example,
                // GetModulePermission(ModuleSale) returns "10001" and GetWebModuleUrl(ModuleSale)
                // returns an empty string. Codes are stored and returned as plain strings; nothing
                // in this file parses or compares them.
                _permissionDic.Add(ModuleKeyCode.ModuleSale, PermissionObject.Wrapper("10001", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos, PermissionObject.Wrapper("10002", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleSaleBack, PermissionObject.Wrapper("10003", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Detail, PermissionObject.Wrapper("10004", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Clear_All, PermissionObject.Wrapper("10005", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Discount, PermissionObject.Wrapper("10006", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Discount_Assbill, PermissionObject.Wrapper("10007", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Discount_Detail, PermissionObject.Wrapper("10008", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Pay, PermissionObject.Wrapper("10009", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Present, PermissionObject.Wrapper("10010", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_SellBackOrder, PermissionObject.Wrapper("10011", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_BackBill, PermissionObject.Wrapper("10012", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_BackBill2POS, PermissionObject.Wrapper("10013", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Reset_Price, PermissionObject.Wrapper("10014", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Cancel_Present, PermissionObject.Wrapper("10015", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Exchange, PermissionObject.Wrapper("10016", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Update_Count, PermissionObject.Wrapper("10017", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Coupon, PermissionObject.Wrapper("10018", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Coupon2Li, PermissionObject.Wrapper("10019", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Coupon2Price, PermissionObject.Wrapper("10020", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleSale_Points, PermissionObject.Wrapper("10021", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleSale_Points_Coupon, PermissionObject.Wrapper("10022", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Other, PermissionObject.Wrapper("10023", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Deposit, PermissionObject.Wrapper("10024", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Deposit_other, PermissionObject.Wrapper("10025", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Deposit_Out, PermissionObject.Wrapper("10026", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleSale_Multiple, PermissionObject.Wrapper("10027", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Deposit_In, PermissionObject.Wrapper("10028", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Deposit_List, PermissionObject.Wrapper("10029", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleSale_Refund, PermissionObject.Wrapper("10030", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleStock_OnlinePurchase, PermissionObject.Wrapper("10031", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Reton_S, PermissionObject.Wrapper("10032", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Retion_D, PermissionObject.Wrapper("10033", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Bill_Detail, PermissionObject.Wrapper("10034", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Discount_Limit_Sale, PermissionObject.Wrapper("10035", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModulePos_Bill_HandOrder, PermissionObject.Wrapper("10036", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_IndentAccept, PermissionObject.Wrapper("10037", string.Empty));
                // Entries need not be added in numeric order of their codes ("10047" comes before
                // "10038" here). Insertion order has no effect on keyed lookups, and only the keys
                // must be distinct. Values may repeat, as the next two entries show by reusing
                // these same codes under other keys.
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_IANDENTLIST, PermissionObject.Wrapper("10047", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_IANDENTDEAL, PermissionObject.Wrapper("10038", string.Empty));
                // 网店页签（TakeoutIndex）沿用订单列表、订单处理的权限
                _permissionDic.Add(ModuleKeyCode.网店订单, PermissionObject.Wrapper("10047", string.Empty));
                _permissionDic.Add(ModuleKeyCode.网店管理, PermissionObject.Wrapper("10038", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleSale_Extend1, PermissionObject.Wrapper("10039", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleSale_Extend2, PermissionObject.Wrapper("10040", string.Empty));
                // The lookup methods return this code verbatim. Gaps or jumps between successive
                // code strings in this block have no effect on this class.
                _permissionDic.Add(ModuleKeyCode.ModuleRecharge, PermissionObject.Wrapper("20001", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage2, PermissionObject.Wrapper("20002", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage3, PermissionObject.Wrapper("20004", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage4, PermissionObject.Wrapper("20005", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage5, PermissionObject.Wrapper("20006", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage6, PermissionObject.Wrapper("20007", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage7, PermissionObject.Wrapper("20008", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage8, PermissionObject.Wrapper("20009", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage9, PermissionObject.Wrapper("20010", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage10, PermissionObject.Wrapper("20011", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage11, PermissionObject.Wrapper("20012", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage12, PermissionObject.Wrapper("20013", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage13, PermissionObject.Wrapper("20014", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Manage14, PermissionObject.Wrapper("20015", string.Empty));
                // First entry in the table that carries both parts. GetModulePermission returns
                // "20016" and GetWebModuleUrl returns "admin/browsertab/cardtab/list" for
                // ModuleCard_MemberCardManage.
                _permissionDic.Add(ModuleKeyCode.ModuleCard_MemberCardManage, PermissionObject.Wrapper("20016", "admin/browsertab/cardtab/list"));
                //会员管理中的会员积分、积分兑换权限移到权限微信公众号顾客管理
                _permissionDic.Add(ModuleKeyCode.ModuleCard_MemberCardManage_Integral, PermissionObject.Wrapper("20017", "admin/member/point/report/list"));
                // Carries both a code and a route, like the integral entry above it. The
                // surrounding entries in this run mix code-only and code-plus-route shapes.
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Exchange, PermissionObject.Wrapper("20018", "admin/report/member/point/exchange"));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Points, PermissionObject.Wrapper("20034", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_ChargeBack, PermissionObject.Wrapper("20035", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_ChargeBack_OnlinePurchase, PermissionObject.Wrapper("20036", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberCard_Extend1, PermissionObject.Wrapper("20037", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberCard_Extend2, PermissionObject.Wrapper("20038", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberCard_Extend3, PermissionObject.Wrapper("20039", string.Empty));
                // Code "20021" is added after "20039" above, which again has no bearing on lookup
                // results.
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberIntegralAdjustment, PermissionObject.Wrapper("20021", "admin/report/member/point/adjust"));
                _permissionDic.Add(ModuleKeyCode.MemberIntegralExchangeGift, PermissionObject.Wrapper("20022", string.Empty));
                // Both parts are set. The route lookup for ReportForms_AcquisitionPoints returns
                // "admin/report/member/point/product".
                _permissionDic.Add(ModuleKeyCode.ReportForms_AcquisitionPoints, PermissionObject.Wrapper("20033", "admin/report/member/point/product"));
                //会员统计
                //会员充值统计、会员消费统计、次卡充值统计、次卡消费统计、会员余额变动明细
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberReport_MemberCardChanges, PermissionObject.Wrapper("20023", "admin/card/amount/change/list"));//会员余额变动明细
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberReport_MemberCardAnalysis, PermissionObject.Wrapper("20024", "admin/personal/card/analysis/list"));//会员账户统计
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberReport_CardAnalysis, PermissionObject.Wrapper("20025", "admin/store/card/analysis/list"));//会员账户汇总
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberReport_MemberCardRecharge, PermissionObject.Wrapper("20026", "admin/card/recharge/rpt"));//会员充值统计
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberReport_MemberCardConsume, PermissionObject.Wrapper("20027", "admin/card/consume/rpt"));//会员消费统计
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberReport_MemberTimesCardRecharge, PermissionObject.Wrapper("20028", "admin/times/recharge/detail/list"));//次卡充值统计
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberReport_MemberTimesCardRechargeDetail, PermissionObject.Wrapper("20029", "admin/times/recharge/rpt"));//次卡充值统计明细
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberReport_MemberTimesCardConsume, PermissionObject.Wrapper("20030", "admin/times/consume/detail/list"));//次卡消费统计
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_MemberReport_MemberTimesCardConsumeDetail, PermissionObject.Wrapper("20031", "admin/times/consume/rpt"));//次卡消费统计明细

                //商品资料
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Commodity_Edit, PermissionObject.Wrapper("30001", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Commodity_Price, PermissionObject.Wrapper("30002", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Commodity_Cost_Price, PermissionObject.Wrapper("30003", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Type_Edit, PermissionObject.Wrapper("30004", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Cost_Price_Edit, PermissionObject.Wrapper("30005", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Price_Aollow_More, PermissionObject.Wrapper("30006", string.Empty));
                // Most product-data entries are code-only, but this one and the cross-store pick
                // entry below also return a route from GetWebModuleUrl.
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_ProductBatch, PermissionObject.Wrapper("30007", "admin/report/deposit/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_StockWarning, PermissionObject.Wrapper("30008", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_CrossPickStore, PermissionObject.Wrapper("30009", "admin/cross/pick/store"));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_ProductPriceRpt, PermissionObject.Wrapper("30010", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_ImeiNumber, PermissionObject.Wrapper("30011", string.Empty));
                //商品报表
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_ProductStock, PermissionObject.Wrapper("40001", string.Empty));
                // The product-report run from here to ModuleMaterial_Report19 is code-only, so
                // every route lookup on these keys returns an empty string.
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_ProductFlow, PermissionObject.Wrapper("40002", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report3, PermissionObject.Wrapper("40003", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report4, PermissionObject.Wrapper("40004", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report5, PermissionObject.Wrapper("40005", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report6, PermissionObject.Wrapper("40006", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report7, PermissionObject.Wrapper("40007", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report8, PermissionObject.Wrapper("40008", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report9, PermissionObject.Wrapper("40009", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report10, PermissionObject.Wrapper("40010", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report11, PermissionObject.Wrapper("40011", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report12, PermissionObject.Wrapper("40012", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report13, PermissionObject.Wrapper("40013", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report14, PermissionObject.Wrapper("40014", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report15, PermissionObject.Wrapper("40015", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report16, PermissionObject.Wrapper("40016", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report17, PermissionObject.Wrapper("40017", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report18, PermissionObject.Wrapper("40018", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Report19, PermissionObject.Wrapper("40019", string.Empty));
                //入库出库
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_ProductIn, PermissionObject.Wrapper("50001", string.Empty));
                // The stock in/out run is code-only except for the two temporary stock entries and
                // the new-product entry further down.
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_ProductAllocation, PermissionObject.Wrapper("50002", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_ProductStocktaking, PermissionObject.Wrapper("50003", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_DispatchMaterial, PermissionObject.Wrapper("50004", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Otherin, PermissionObject.Wrapper("50005", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Otherout, PermissionObject.Wrapper("50006", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Query_Is_Exsit, PermissionObject.Wrapper("50007", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage8, PermissionObject.Wrapper("50008", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage9, PermissionObject.Wrapper("50009", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage10, PermissionObject.Wrapper("50010", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage11, PermissionObject.Wrapper("50011", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage12, PermissionObject.Wrapper("50012", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage13, PermissionObject.Wrapper("50013", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage14, PermissionObject.Wrapper("50014", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage15, PermissionObject.Wrapper("50015", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage16, PermissionObject.Wrapper("50016", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage17, PermissionObject.Wrapper("50017", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage18, PermissionObject.Wrapper("50018", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage19, PermissionObject.Wrapper("50019", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage20, PermissionObject.Wrapper("50020", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage21, PermissionObject.Wrapper("50021", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage22, PermissionObject.Wrapper("50022", string.Empty));
                // One of the few stock entries with a route. GetWebModuleUrl(ModuleTem_Out_Stock)
                // returns "admin/other/storage/out/ticket/list", while its neighbours return an
                // empty string.
                _permissionDic.Add(ModuleKeyCode.ModuleTem_Out_Stock, PermissionObject.Wrapper("50023", "admin/other/storage/out/ticket/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleTem_Out_In_Stock, PermissionObject.Wrapper("50024", "admin/other/storage/ticket/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage25, PermissionObject.Wrapper("50025", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Storage26, PermissionObject.Wrapper("50026", string.Empty));
                // Its code "50033" does not continue the sequence of the entries above. Only the
                // key has to be unique, so this does not affect any lookup.
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_NewProduct, PermissionObject.Wrapper("50033", "admin/newProduct/list"));

                //商品调价
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Price1, PermissionObject.Wrapper("60001", string.Empty));
                // The price-adjust run ends with the one entry below that also carries a route.
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_Price2, PermissionObject.Wrapper("60002", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleMaterial_ProductAdjustPrice, PermissionObject.Wrapper("60003", "admin/adjustPrice/list"));

                //采购管理
                _permissionDic.Add(ModuleKeyCode.ModuleBuying_Purchase, PermissionObject.Wrapper("70001", "admin/purchaseorder/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleBuying_Entry, PermissionObject.Wrapper("70002", "admin/purchasereceipt/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleBuying_Succe, PermissionObject.Wrapper("70003", "admin/purchasereturn/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleBuying_Purchase_Promotion, PermissionObject.Wrapper("70004", "admin/purchase/promotion/list"));

                // Supplier report entries continue the same code run as the purchase entries
                // above. The blank line before them does not separate anything in the dictionary.
                _permissionDic.Add(ModuleKeyCode.ModuleReports_PurchasingAgent, PermissionObject.Wrapper("70005", "admin/supplier/bill/ly/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_Supplier, PermissionObject.Wrapper("70006", "admin/supplier/bill/dx/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_ConductSupplier, PermissionObject.Wrapper("70007", "admin/supplier/bill/kldx/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_ExpenseProvider, PermissionObject.Wrapper("70008", "admin/supplier/fee/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_ReceivablesProvider, PermissionObject.Wrapper("70009", "admin/supplier/prepay/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_ePaymentSupplier, PermissionObject.Wrapper("70010", "admin/supplier/settle/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_CompleteceSupplier, PermissionObject.Wrapper("70011", "admin/supplier/pay/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_Compensatory_Data, PermissionObject.Wrapper("70012", "admin/compensation/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_PurchaseBill, PermissionObject.Wrapper("70013", "admin/purchase/detail/rpt"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_PurchaseSummary, PermissionObject.Wrapper("70014", "admin/purchase/summary/rpt"));

                // The query variants sit beside their report counterparts with separate keys,
                // codes and routes. None of these values is shared between the two groups.
                _permissionDic.Add(ModuleKeyCode.ModuleReports_PurchasingAgentQuery, PermissionObject.Wrapper("70015", "admin/supplier/ly/query/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_SupplierQuery, PermissionObject.Wrapper("70016", "admin/supplier/dx/query/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleReports_ConductSupplierQuery, PermissionObject.Wrapper("70017", "admin/supplier/kldx/query/list"));
                
                //促销管理
                _permissionDic.Add(ModuleKeyCode.ModulePromotion_StrategyManagement, PermissionObject.Wrapper("80001", "admin/promotion/schedule/list"));
                // Promotion entries carry both parts, so callers can get a permission code and a
                // route from the same key.
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Member_Coupon_Management, PermissionObject.Wrapper("80002", "admin/promotion/ticket/list"));
                _permissionDic.Add(ModuleKeyCode.ModuleRetail_Member_Coupon_Query, PermissionObject.Wrapper("80003", "admin/promotion/query/list"));
               
                //预约模块
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_ManageWork, PermissionObject.Wrapper("90001", "admin/bespeak/worker"));
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_ManageFixTime, PermissionObject.Wrapper("90002", "admin/bespeak/shifts"));
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_ManagePaiban, PermissionObject.Wrapper("90003", "admin/bespeak/scheduling"));
                // Code-only: GetWebModuleUrl(ModuleBespeak_ManagePaiban_Manager) returns an empty
                // string, and GetModulePermission returns "90004".
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_ManagePaiban_Manager, PermissionObject.Wrapper("90004", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_ManagePaiban_BillBoard, PermissionObject.Wrapper("90005", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_ManagePaiban_Cashier, PermissionObject.Wrapper("90006", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_ManagePaiban_Card1, PermissionObject.Wrapper("90007", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_ManagePaiban_Card2, PermissionObject.Wrapper("90008", string.Empty));
                _permissionDic.Add(ModuleKeyCode.ModuleBespeak_ManagePaiban_Card3, PermissionObject.Wrapper("90009", string.Empty));
                //系统设置 把登录显示到系统设置当中
                _permissionDic.Add(ModuleKeyCode.ModuleSystemSetting, PermissionObject.Wrapper("90010", "admin/account/login"));
            }
            // Returned on every read, including the first one, after the block has filled the
            // dictionary.
            return _permissionDic;
        }
    }


    /// <summary>
    /// 获取模块对应的权限信息
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public static string GetModulePermission(ModuleKeyCode code)
    {
        // The key is looked up twice, once by ContainsKey and once by the indexer. The indexer is
        // reached only after the key is known to exist, so it does not throw KeyNotFoundException
        // here. Worked case: ModulePos is present and maps to "10002". A ModuleKeyCode that was
        // never added skips to the final return and yields an empty string.
        if (PermissionDic.ContainsKey(code))
        {
            PermissionObject? value = PermissionDic[code];
            // The dictionary is public and mutable, so an entry stored as null is turned into an
            // empty string rather than dereferenced.
            if (value == null)
            {
                return string.Empty;
            }

            // The stored code is returned exactly as held. If an entry was created through Wrapper
            // with a null code, that null comes back here instead of an empty string.
            return value.Code;
        }
        // An absent key gives the same empty result as a present entry whose code is empty.
        return string.Empty;
    }

    /// <summary>
    /// 获取模块对应的Web跳转路由
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public static string GetWebModuleUrl(ModuleKeyCode code)
    {
        // Follows the same steps as GetModulePermission but reads Url instead of Code. For
        // ModuleSystemSetting it returns "admin/account/login", for ModulePos it returns an empty
        // string, and for an unlisted key it also returns an empty string.
        if (PermissionDic.ContainsKey(code))
        {
            PermissionObject? value = PermissionDic[code];
            // Same guard as in GetModulePermission, for entries that callers replaced with null
            // through the public dictionary.
            if (value == null)
            {
                return string.Empty;
            }

            // Returned as stored, so a null URL passed to Wrapper would come back as null rather
            // than an empty string.
            return value.Url;
        }
        return string.Empty;
    }
}
/// <summary>
/// A two-string holder pairing a permission code with a web route. The table above creates one
/// instance per entry, so no two keys share an instance even when they share a code string.
/// </summary>
public class PermissionObject
{
    /// <summary>
    /// The empty-string initializers are overwritten by the constructor on every construction path.
    /// The values they leave behind are therefore exactly the arguments given to Wrapper.
    /// </summary>
    public string Code = string.Empty;
    public string Url = string.Empty;
    /// <summary>
    /// Private, so outside code can create instances only through Wrapper. The fields stay public
    /// and writable, so a caller holding an instance from PermissionDic can change what later
    /// lookups return.
    /// </summary>
    private PermissionObject(string code, string url)
    {
        Code = code;
        Url = url;
    }
    /// <summary>
    /// Passes both arguments through unchanged, with no check for null or empty. For example,
    /// Wrapper("10001", string.Empty) yields Code "10001" and an empty Url.
    /// </summary>
    public static PermissionObject Wrapper(string code, string url)
    {
        return new PermissionObject(code, url);
    }
}
