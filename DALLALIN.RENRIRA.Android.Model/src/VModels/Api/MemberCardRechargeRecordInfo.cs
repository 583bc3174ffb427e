using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    /// <summary>
    /// 会员充值卡充值记录
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberCardRechargeRecordInfo
    {


        /// <summary>
        ///集团
        /// </summary>
        [JsonProperty(PropertyName = "groupNo")]
        public string GroupNo { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        [JsonProperty(PropertyName = "batchNo")]
        public string BatchNo { get; set; }

        /// <summary>
        /// 批次序号
        /// </summary>
        [JsonProperty(PropertyName = "batchSerialNum")]
        public string BatchSerialNum { get; set; }

        /// <summary>
        /// 充值号
        /// </summary>
        [JsonProperty(PropertyName = "rechargeNo")]
        public string RechargeNo { get; set; }

        /// <summary>
        /// 原交易订单号
        /// </summary>
        [JsonProperty(PropertyName = "outTradeNo")]
        public string OutTradeNo { get; set; }

        /// <summary>
        /// 会员id
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        public long MemberId { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        public string MemberName { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 卡Id
        /// </summary>
        [JsonProperty(PropertyName = "cardId")]
        public long CardId { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        public string CardNo { get; set; }

        /// <summary>
        /// 卡面号
        /// </summary>
        [JsonProperty(PropertyName = "cardFaceNo")]
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 凭证号
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo")]
        public string VoucherNo { get; set; }

        /// <summary>
        /// 支付类型编号
        /// </summary>
        [JsonProperty(PropertyName = "payTypeNo")]
        public string PayTypeNo { get; set; }

        /// <summary>
        /// 支付类型名称
        /// </summary>
        [JsonProperty(PropertyName = "payTypeName")]
        public string PayTypeName { get; set; }

        /// <summary>
        /// 方案Id
        /// </summary>
        [JsonProperty(PropertyName = "schemeId")]
        public long SchemeId { get; set; }

        /// <summary>
        //方案编号
        /// </summary>
        [JsonProperty(PropertyName = "schemeNo")]
        public string SchemeNo { get; set; }

        /// <summary>
        /// 方案名称
        /// </summary>
        [JsonProperty(PropertyName = "schemeName")]
        public string SchemeName { get; set; }

        /// <summary>
        /// 方案明细Id
        /// </summary>
        [JsonProperty(PropertyName = "schemeDetailId")]
        public long SchemeDetailId { get; set; }

        /// <summary>
        /// 充值类型（线上0、线下1、门店2、POS3）
        /// </summary>
        [JsonProperty(PropertyName = "rechargeType")]
        public int RechargeType { get; set; }

        /// <summary>
        /// 充值描述
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// 状态（0：待支付、1：已完成、2：已取消）
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }


        /// <summary>
        /// 充值前金额
        /// </summary>
        [JsonProperty(PropertyName = "preAmount")]
        public decimal PreAmount { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        [JsonProperty(PropertyName = "chargeAmount")]
        public decimal ChargeAmount { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        [JsonProperty(PropertyName = "actualAmount")]
        public decimal ActualAmount { get; set; }

        /// <summary>
        /// 总计金额
        /// </summary>
        [JsonProperty(PropertyName = "totalChargeAmount")]
        public decimal TotalChargeAmount { get; set; }

        /// <summary>
        /// 优惠券比率
        /// </summary>
        [JsonProperty(PropertyName = "rate")]
        public decimal Rate { get; set; }

        /// <summary>
        /// 实际充值金额
        /// </summary>
        [JsonProperty(PropertyName = "realAmount")]
        public decimal RealAmount { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        [JsonProperty(PropertyName = "giftAmount")]
        public decimal GiftAmount { get; set; }

        /// <summary>
        /// 充值后余额
        /// </summary>
        [JsonProperty(PropertyName = "aftAmount")]
        public decimal AftAmount { get; set; }

        /// <summary>
        /// 充值前积分
        /// </summary>
        [JsonProperty(PropertyName = "prePoint")]
        public decimal PrePoint { get; set; }

        /// <summary>
        /// 赠送积分
        /// </summary>
        [JsonProperty(PropertyName = "giftPoint")]
        public decimal GiftPoint { get; set; }

        /// <summary>
        /// 充值后积分
        /// </summary>
        [JsonProperty(PropertyName = "aftPoint")]
        public decimal AftPoint { get; set; }

        /// <summary>
        /// 充值前团队积分
        /// </summary>
        [JsonProperty(PropertyName = "preGroupPoint")]
        public decimal PreGroupPoint { get; set; }

        /// <summary>
        /// 充值后团队积分
        /// </summary>
        [JsonProperty(PropertyName = "aftGroupPoint")]
        public decimal AftGroupPoint { get; set; }

        /// <summary>
        /// 赠送优惠券信息
        /// </summary>
        [JsonProperty(PropertyName = "giftDetail")]
        public string GiftDetail { get; set; }

        /// <summary>
        /// 发出优惠券信息
        /// </summary>
        [JsonProperty(PropertyName = "couponDetail")]
        public string CouponDetail { get; set; }

        /// <summary>
        /// 充值人编码
        /// </summary>
        [JsonProperty(PropertyName = "salesCode")]
        public string SalesCode { get; set; }

        /// <summary>
        /// 充值人名字
        /// </summary>
        [JsonProperty(PropertyName = "salesName")]
        public string SalesName { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        public string WorkerNo { get; set; }

        /// <summary>
        /// 充值门店Id
        /// </summary>
        [JsonProperty(PropertyName = "shopId")]
        public long ShopId { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [JsonProperty(PropertyName = "shopNo")]
        public string ShopNo { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "shopName")]
        public string ShopName { get; set; }

        /// <summary>
        /// POS机号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        public string PosNo { get; set; }

        /// <summary>
        /// 数据来源标识
        /// </summary>
        [JsonProperty(PropertyName = "sourceSign")]
        public string SourceSign { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        [JsonProperty(PropertyName = "operateTime")]
        public string OperateTime { get; set; }

        /// <summary>
        /// 赠送金额是否退返（0：不退返，1：退返，2：退返完成）
        /// </summary>
        [JsonProperty(PropertyName = "giftAmountReturnFlag")]
        public int GiftAmountReturnFlag { get; set; }

        /// <summary>
        /// 是否摊销消耗（0：是，1：否）
        /// </summary>
        [JsonProperty(PropertyName = "isAmortization")]
        public int IsAmortization { get; set; }


        /// <summary>
        /// 原交易单号
        /// </summary>
        [JsonProperty(PropertyName = "originalTradeNo")]
        public string OriginalTradeNo { get; set; }


        /// <summary>
        /// 摊销Id
        /// </summary>
        [JsonProperty(PropertyName = "amorizationId")]
        public long AmorizationId { get; set; }

        /// <summary>
        /// 是否首充（0：否；1：是）
        /// </summary>
        [JsonProperty(PropertyName = "firstRechargeFlag")]
        public int FirstRechargeFlag { get; set; }

        /// <summary>
        /// 配送Id
        /// </summary>
        [JsonProperty(PropertyName = "distributionId")]
        public long DistributionId { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [JsonProperty(PropertyName = "createUser")]
        public string CreateUser { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonProperty(PropertyName = "createDate")]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        [JsonProperty(PropertyName = "modifyUser")]
        public string ModifyUser { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [JsonProperty(PropertyName = "modifyDate")]
        public DateTime ModifyDate { get; set; }
    }
}
