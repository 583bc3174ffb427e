/*
 * One sold product line, flattening order, product, pricing, member, worker and promotion fields
 * into a single object. Every member is a plain auto-property, so nothing keeps the per-portion
 * and total amounts in step: totalAmount and totalReceivableAmount hold whatever is assigned.
 * Dates such as saleDate and finishDate are strings, and many flags are ints rather than bools.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class ReportProductSaleData
    {
        public string id { get; set; }
        public string tenantId { get; set; }
        public string orderId { get; set; }
        public string tradeNo { get; set; }
        /// <summary>
        /// orderNo is an int, while the id and trade number fields above are strings.
        /// </summary>
        public int orderNo { get; set; }
        public string productId { get; set; }
        public  string productName { get; set; }

        public string shortName { get; set; }

        public string specId { get; set; }
        public string specName { get; set; }

        /// <summary>
        /// Unset decimals read 0, so a quantity of 0 cannot be told apart from a value never
        /// assigned.
        /// </summary>
        public decimal quantity { get; set; }

        public decimal refundQuantity { get; set; }

        public decimal refundAmount { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public decimal salePrice { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal price { get; set; }


        /// <summary>
        /// 改价原因
        /// </summary>
        public string bargainReason { get; set; }

        /// <summary>
        /// 折扣价
        /// </summary>
        public decimal discountPrice { get; set; }

        /// <summary>
        /// 会员价
        /// </summary>
        public decimal vipPrice { get; set; }

        /// <summary>
        /// 第三方价格
        /// </summary>
        public decimal otherPrice { get; set; }

        /// <summary>
        /// 最低价
        /// </summary>
        public decimal minPrice { get; set; }

        /// <summary>
        /// 进货价
        /// </summary>
        public decimal purPrice { get; set; }

        //赠送数量
        public decimal giftQuantity { get; set; }

        /// <summary>
        /// Independent of giftQuantity; no code here derives one from the other.
        /// </summary>
        public decimal giftAmount { get; set; }

        //赠送原因
        public string giftReason { get; set; }

        //套菜配方金额
        public decimal flavorAmount { get; set; }

        //套菜做法附加金额
        public decimal flavorDiscountAmount { get; set; }


        //套菜做法金额
        public decimal flavorReceivableAmount { get; set; }


        /// <summary>
        /// All flavor names share one string, not a list.
        /// </summary>
        public string flavorNames { get; set; }

        //一份金额
        public decimal amount { get; set; }

        //总价
        public decimal totalAmount{ get; set; }

        //一份单项优惠
        public decimal discountAmount { get; set; }

        //一份应付
        public decimal receivableAmount { get; set; }


        //单项优惠总额
        public decimal totalDiscountAmount { get; set; }

        //应付总额
        public decimal totalReceivableAmount { get; set; }

        //折扣率
        public decimal discountRate { get; set; }

        /// <summary>
        /// Stored as given, not computed from discountRate.
        /// </summary>
        public decimal totalDiscountRate { get; set; }


        //销售日期
        public string saleDate { get; set; }

        //完成日期
        public string finishDate { get; set; }

        //备注
        public string remark { get; set; }

        //开单来源
        public OrderSource itemSource { get; set; }

        //下单机号
        public string posNo { get; set; }

        //套菜相关
        public string parentId { get; set; }
        public string scheme { get; set; }
        /// <summary>
        /// Typed OrderRowType, so only values of that type fit, unlike the string fields around it.
        /// </summary>
        public OrderRowType rowType { get; set; }
        public string suitId { get; set; }
        /// <summary>
        /// Not tied to quantity by any code here.
        /// </summary>
        public decimal suitQuantity { get; set; }
        public decimal suitAddPrice { get; set; }
        //套菜做法金额
        public decimal suitAmount { get; set; }

        /// <summary>
        /// An int with no range check here.
        /// </summary>
        public int productType { get; set; }

        //以下是商品扩展信息

        //商户条码
        public string barCode { get; set; }
        //客户自编码
        public string subNo { get; set; }

        //跟踪码
        public string batchNo { get; set; }

        //多单位信息
        public string productUnitId { get; set; }
        public string productUnitName { get; set; }

        //分类信息
        public string categoryId { get; set; }
        public string categoryName { get; set; }
        //品牌信息
        public string brandId { get; set; }
        public string brandName { get; set; }
        //计价方式
        public int weightFlag { get; set; }

        /// <summary>
        /// weightWay and weightFlag are separate ints and are not checked against each other here.
        /// </summary>
        public int weightWay { get; set; }
        //积分方式
        public int pointFlag { get; set; }
        //积分比例
        public decimal pointValue { get; set; }
        //库存控制
        public int stockFlag { get; set; }
        //批次说明
        public int batchStockFlag { get; set; }

        //进货税率
        public decimal purchaseTax { get; set; }
        //销售税率
        public decimal saleTax { get; set; }

        /// <summary>
        /// The supplier, managerType and sales fields are all plain strings.
        /// </summary>
        public string supplierId { get; set; }
        public string supplierName { get; set; }
        public string managerType { get; set; }
        //业务员信息
        public string salesCode { get; set; }

        public string salesName { get; set; }

        //促销信息
        public string promotionInfo { get; set; }
        /// <summary>
        /// A second OrderSource member besides itemSource; the two are set independently and may
        /// differ.
        /// </summary>
        public OrderSource orderSource { get; set; }
        /// <summary>
        /// An int, not a bool, so values other than 0 and 1 can be stored; onlineFlag below is the
        /// same.
        /// </summary>
        public int isMember { get; set; }

        ///会员名
        public string memberName {get; set; }

        //会员电话
        public string memberMobileNo {get; set; }

        //会员卡号
        public string cardFaceNo { get; set; }

        public string memberNo { get; set; }
        public string workerNo { get; set; }

        public string workerName { get; set; }

        public string refundCause { get; set; }

        public string orgTradeNo { get; set; }

        public int onlineFlag { get; set; }

        /// <summary>
        /// Null for a line without promotion (the left join finds none), so it is not read as gift (0).
        /// </summary>
        public PromotionType? promotionType { get; set; }

        /// <summary>
        /// Reads 0 when never set, including when promotionType is null, so a 0 alone does not show
        /// whether a promotion applies.
        /// </summary>
        public decimal proDiscountRate { get; set; }
    }
}
