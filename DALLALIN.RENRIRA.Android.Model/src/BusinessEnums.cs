/*
 * Holds the model's enums and string or integer constants for stored columns, promotion codes and
 * API result checks. Enums without explicit values number their members in declaration order.
 * Several enums give one value two names, so converting such a value back to a name returns only
 * one of them.
 */
namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
/// 日志操作类型（按名称保存到 pos_log.action）
/// </summary>
public enum LogAction
{
    /// <summary>
    /// Values run from 0 to 25 in declaration order (Login = 1, ADD = 6), so inserting a member
    /// renumbers every member after it.
    /// </summary>
    OTHER = 0,
    Login,
    Logout,
    EXITSYSTEM,
    Create,
    Add,
    ADD,
    New,
    INSERT,
    Update,
    UPDATE,
    Modify,
    Edit,
    Delete,
    OPERATE,
    OPERATOR,
    Operator,
    OperatorCashbox,
    NORMAL,
    Main,
    KeySuccess,
    BaseData,
    回车,
    执行,
    核对,
    营销
}

/// <summary>
/// 交班支付业务类型（pos_shift_over_ticket_pay.businessType，取值同 ShiftBusinessType）
/// </summary>
public enum BusinessType
{
    /// <summary>
    /// Values are taken from ShiftBusinessType, so the two enums stay equal when cast to int.
    /// </summary>
    POS = (int)ShiftBusinessType.POS销售,
    /// <summary>
    /// Alias of POS; once stored as a number, Order and POS cannot be told apart.
    /// </summary>
    Order = POS,
    TakerOut = (int)ShiftBusinessType.微店销售,
    TimesCard = (int)ShiftBusinessType.计次充值,
    Other = (int)ShiftBusinessType.购买PLUS,
    GIFT_CARD_SALE = (int)ShiftBusinessType.购买礼品卡,
    GiftCardSale = GIFT_CARD_SALE,
    PLUS_MEMBER_SMALL_CHANGE = (int)ShiftBusinessType.会员零钱,
    SmallChangeDeposit = PLUS_MEMBER_SMALL_CHANGE
}

/// <summary>
/// 是否标记：0否 1是
/// </summary>
public enum TrueOrFalse
{
    Fail = 0,
    Success = 1
}

/// <summary>
/// 上传状态：0未上传 1已上传
/// </summary>
public enum UploadStatusEnum
{
    WAIT = 0,
    SUCCESS = 1
}

/// <summary>
/// 促销日期类型：M每月，W每周，N自定义时间
/// </summary>
public static class DayTypeEnums
{
    public const string Monthly = "M";
    public const string Weekly = "W";
    public const string EveryDay = "N";
}

/// <summary>
/// 促销范围类型（01 全部 02 门店 03 等级 04 商品）
/// </summary>
public static class ScopeTypeEnums
{
    /// <summary>
    /// Only the product scope has a constant; it is text with a leading zero, not a number.
    /// </summary>
    public const string Product = "04";
}

/// <summary>
/// 是否只限会员
/// </summary>
public enum OnlyMemberFlagEnum
{
    NoNeed = 0,
    Need = 1
}

/// <summary>
/// 商品类型：2、8为捆绑/组合商品（生成分组行）
/// </summary>
public enum ProductType
{
    /// <summary>
    /// Shares the numbers 2 and 8 with ProductTypeEnum, so a cast between the two keeps the same
    /// value.
    /// </summary>
    Composite = 2,
    Assembly = 8
}

/// <summary>
/// 打印用商品类型：套餐商品与多口味商品只打印主行
/// </summary>
public enum ProductTypeEnum
{
    PackageProduct = 2,
    StepTasteProduct = 8
}

/// <summary>
/// 商品类型（Product.Type：0原料,1半成品,2产成品）
/// </summary>
public static class GoodsType
{
    /// <summary>
    /// Only 0 and 2 have names here; the 1 in the type comment has none.
    /// </summary>
    public const int Raw = 0;
    public const int PackageFixed = 2;
}

/// <summary>
/// 流水号长度
/// </summary>
public enum SerialNumberType
{
    /// <summary>
    /// Equals LongTimeEnum.Days (4), but the two are separate constants, and changing one leaves
    /// the other as it is.
    /// </summary>
    BASE = 4
}

/// <summary>
/// 流水号长度（按日编号）
/// </summary>
public static class LongTimeEnum
{
    public const int Days = 4;
}

/// <summary>
/// 上传返回状态：0成功 1参数错误 2异常
/// </summary>
public static class ResultCode
{
    /// <summary>
    /// Result codes are strings, unlike ReturnResult's integers, so "0" must be compared as text.
    /// </summary>
    public const string Success = "0";
    public const string Fail = "1";
    public const string Execption = "2";
}

/// <summary>
/// 接口返回码
/// </summary>
public static class ReturnResult
{
    /// <summary>
    /// 1001 is the only failure code named here.
    /// </summary>
    public const int Success = 0;
    /// <summary>
    /// 租户已冻结
    /// </summary>
    public const int WebTenantFreezeStatus = 1001;
}

/// <summary>
/// 促销方案编码（PromotionTicket.Type）
/// </summary>
public static class PromotionPlan
{
    /// <summary>
    /// Each code equals its own identifier, so the constant name and the stored Type text are the
    /// same.
    /// </summary>
    public const string p_t_s_fullquantity = "p_t_s_fullquantity";
    public const string p_d_s_zjzk = "p_d_s_zjzk";
    public const string b_d_s_zjzk = "b_d_s_zjzk";
    public const string c_d_s_zjzk = "c_d_s_zjzk";
    public const string a_d_s_zjzk = "a_d_s_zjzk";
    public const string p_t_s_zjtj = "p_t_s_zjtj";
    public const string cab_d_m_zjzk = "cab_d_m_zjzk";
    public const string p_t_s_doubleprice = "p_t_s_doubleprice";
    public const string c_t_s_doubleprice = "c_t_s_doubleprice";
    public const string b_t_s_doubleprice = "b_t_s_doubleprice";
}

/// <summary>
/// 页面与组件之间传递的动作
/// </summary>
public enum TransparentAction
{
    /// <summary>
    /// Only None is numbered explicitly; the rest count up from 1 in listed order (Accept = 1,
    /// Cancel = 2, Canel = 3).
    /// </summary>
    None = 0,
    Accept, Cancel, Canel, Close, Confirm, Yes, No, Enter, Submit, SubmitOk, Success, Reject,
    Add, Edit, Modify, Delete, Clear, Change, Restore, Select, SelectItem, SelectAndGoBack, Value, Function, InputForm,
    AddProduct, ADD_PRODUCTSPEC, MODIFY_PRODUCTSPEC, Bargain, BargainOK, BargainCancel, WeightRound,
    VIP, CheckMember, CancelMember, QUERY_MEMBER_INFO, CLOSE_MEMMBER_CARD, SELECT_COUPON, UserInputElecCoupon,
    UsePromotionGift, ExecutePromotion, SetNullSalesman, ReplaceSalesman, RefundNotOrder, PrintExchangeTicket,
    PointPayFormClose, DepositForm_Accept, SyncOrder, SettingNoticeStatus, HasNewState_StoreNotice, BusinessEvent,
    称重凑整, 编辑, 退货, 验证手机号
}

/// <summary>
/// 商品称重方式（Product.WeightWay：1计重）
/// </summary>
public static class ProductWeightWay
{
    public const int Steelyard = 1;
    public const int CountWeight = 2;
}

/// <summary>
/// 全局配置键
/// </summary>
public static class GlobalConfigKey
{
    public static class KeyConstant
    {
        /// <summary>
        /// The key text equals the constant's name.
        /// </summary>
        public const string guestshowEnable = "guestshowEnable";
    }
}

/// <summary>
/// 是否：0否 1是
/// </summary>
public enum YesOrNoEnum
{
    N = 0,
    Y = 1
}

/// <summary>
/// 券/凭证支付状态（OrderPay.Status：0未付款 1已付款）
/// </summary>
public enum VoucherPayStatus
{
    Unpaid = 0,
    Success = 1
}

/// <summary>
/// 线上优惠标识（PromotionItem.OnlineFlag，本地计算的促销为 0）
/// </summary>
public static class PromotionOnlineFlag
{
    /// <summary>
    /// Only the offline flag, 0, has a constant.
    /// </summary>
    public const int OFFLINE = 0;
}

/// <summary>
/// PLUS会员购买单状态（1待批准 9已完成）
/// </summary>
public enum PlusMemberRechargeOrderStatus
{
    /// <summary>
    /// Codes jump from 1 to 9, and the values in between have no name.
    /// </summary>
    Unfinished = 1,
    Finished = 9
}

/// <summary>
/// PLUS会员购买单支付状态（1待付款 9已付款）
/// </summary>
public enum PlusMemberRechargeOrderPaymentStatus
{
    Unfinished = 1,
    Finished = 9
}

/// <summary>
/// PLUS会员购买单付款状态
/// </summary>
public enum PlusMemberRechargePaysStatus
{
    /// <summary>
    /// This pay status uses 0 and 1, unlike the 1 and 9 of the two order enums above.
    /// </summary>
    Unpay = 0,
    Paid = 1
}

/// <summary>
/// 电子券折扣类型（ElecCoupon.DiscountType：0全额折扣 1金额折扣 2兑换消费）
/// </summary>
public enum DiscountTypeEnum
{
    PERCENT = 0,
    AMOUNT = 1,
    EXCHANGE = 2
}
