/*
 * Represents one catalog product, stored in the pos_product table and exchanged as opt-in JSON
 * under matching camelCase keys. Most settings are integer flags whose values the field comments
 * define, alongside decimal tax, rate, period and point values and string ids linking to category,
 * unit, brand and supplier records. Two computed members carry both JsonIgnore and Ignore, so they
 * are neither serialized nor stored. WeightWayName yields 计重 only when WeightWay equals
 * ProductWeightWay.Steelyard and 计数 for any other value, and ExtendInfoData parses the ExtendInfo
 * text. BarCode, SubNo and Rem start as string.Empty, and the other strings start as null.
 */
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Common.Utils;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 商品信息
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_product")]
    public class Product: BaseEntity
    {
        /// <summary>
        /// 租户
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }
        /// <summary>
        /// 类别ID
        /// </summary>
        [JsonProperty(PropertyName = "categoryId")]
        [Column("categoryId")]
        public string CategoryId { get; set; }
        /// <summary>
        /// 路径类别名称
        /// </summary>
        [JsonProperty(PropertyName = "categoryPath")]
        [Column("categoryPath")]
        public string CategoryPath { get; set; }
        /// <summary>
        /// 产品类型: 0是原料,1是半成品,2是产成品
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public int Type { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }
        /// <summary>
        /// 商品单据编号
        /// </summary>
        [JsonProperty(PropertyName = "otherNo")]
        [Column("otherNo")]
        public string OtherNo { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }
        /// <summary>
        /// 其它名称
        /// </summary>
        [JsonProperty(PropertyName = "english")]
        [Column("english")]
        public string English { get; set; }
        /// <summary>
        /// 简称/短名称
        /// </summary>
        [JsonProperty(PropertyName = "shortName")]
        [Column("shortName")]
        public string ShortName { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        [JsonProperty(PropertyName = "unitId")]
        [Column("unitId")]
        public string UnitId { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        [JsonProperty(PropertyName = "brandId")]
        [Column("brandId")]
        public string BrandId { get; set; }
        /// <summary>
        /// 仓储类型
        /// </summary>
        [JsonProperty(PropertyName = "storageType")]
        [Column("storageType")]
        public int StorageType { get; set; }
        /// <summary>
        /// 存储位置
        /// </summary>
        [JsonProperty(PropertyName = "storageAddress")]
        [Column("storageAddress")]
        public string StorageAddress { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        [JsonProperty(PropertyName = "supplierId")]
        [Column("supplierId")]
        public string SupplierId { get; set; }
        /// <summary>
        /// 库存管理方式
        /// </summary>
        [JsonProperty(PropertyName = "managerType")]
        [Column("managerType")]
        public string ManagerType { get; set; }
        /// <summary>
        /// 采购控制
        /// </summary>
        [JsonProperty(PropertyName = "purchaseControl")]
        [Column("purchaseControl")]
        public int PurchaseControl { get; set; }
        /// <summary>
        /// 采购周期
        /// </summary>
        [JsonProperty(PropertyName = "purchaserCycle")]
        [Column("purchaserCycle")]
        public decimal PurchaserCycle { get; set; }
        /// <summary>
        /// 有效期天数
        /// </summary>
        [JsonProperty(PropertyName = "validDays")]
        [Column("validDays")]
        public decimal ValidDays { get; set; }
        /// <summary>
        /// 商品产地
        /// </summary>
        [JsonProperty(PropertyName = "productArea")]
        [Column("productArea")]
        public string ProductArea { get; set; }
        /// <summary>
        /// 状态，0是在售，1是停售
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }
        /// <summary>
        /// 特价类别：0不是特价；1是特价
        /// </summary>
        [JsonProperty(PropertyName = "spNum")]
        [Column("spNum")]
        public int SpNum { get; set; }
        /// <summary>
        /// 库存显示 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "stockFlag")]
        [Column("stockFlag")]
        public int StockFlag { get; set; }
        /// <summary>
        /// 批次库存显示 0否 1是
        /// </summary>
        [JsonProperty(PropertyName = "batchStockFlag")]
        [Column("batchStockFlag")]
        public int BatchStockFlag { get; set; }
        /// <summary>
        /// 标识商品是否是称重商品 0 否, 1 是
        /// </summary>
        [JsonProperty(PropertyName = "weightFlag")]
        [Column("weightFlag")]
        public int WeightFlag { get; set; }

        /// <summary>
        /// 标识称重商品1计重 0计数
        /// </summary>
        [JsonProperty(PropertyName = "weightWay")]
        [Column("weightWay")]
        public int WeightWay { get; set; }

        /// <summary>
        /// 标识称重商品1计重 0计数
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string WeightWayName => WeightWay == ProductWeightWay.Steelyard ? "计重" : "计数";

        /// <summary>
        /// 电子秤码
        /// </summary>
        [JsonProperty(PropertyName = "steelyardCode")]
        [Column("steelyardCode")]
        public string SteelyardCode { get; set; }

        /// <summary>
        /// 标签打印标志
        /// </summary>
        [JsonProperty(PropertyName = "labelPrintFlag")]
        [Column("labelPrintFlag")]
        public int LabelPrintFlag { get; set; }

        /// <summary>
        /// 是否常规折扣商品
        /// </summary>
        [JsonProperty(PropertyName = "foreDiscount")]
        [Column("foreDiscount")]
        public int ForeDiscount { get; set; }

        /// <summary>
        /// 是否常规赠品商品
        /// </summary>
        [JsonProperty(PropertyName = "foreGift")]
        [Column("foreGift")]
        public int ForeGift { get; set; }

        /// <summary>
        /// 促销促销标志 0:非促销，1：存在促销，2：手动打折
        /// </summary>
        [JsonProperty(PropertyName = "promotionFlag")]
        [Column("promotionFlag")]
        public int PromotionFlag { get; set; }

        /// <summary>
        /// 多门店存储手工调价功能开启标识：0不开启 1开启  开启后门店可以在店铺中心-业务规则中设置进销项，默认使用主商品进销项信息
        /// </summary>
        [JsonProperty(PropertyName = "branchPrice")]
        [Column("branchPrice")]
        public int BranchPrice { get; set; }

        /// <summary>
        /// 允许调价 0:允许 1:不允许
        /// </summary>
        [JsonProperty(PropertyName = "foreBargain")]
        [Column("foreBargain")]
        public int ForeBargain { get; set; }

        /// <summary>
        /// 是否存在退货规则 0：没有，1：存在退货规则
        /// </summary>
        [JsonProperty(PropertyName = "returnType")]
        [Column("returnType")]
        public int ReturnType { get; set; }

        /// <summary>
        /// 退货规则比例 
        /// </summary>
        [JsonProperty(PropertyName = "returnRate")]
        [Column("returnRate")]
        public decimal ReturnRate { get; set; }

        /// <summary>
        /// 计算奖扣积分标志：0否，1是
        /// </summary>
        [JsonProperty(PropertyName = "pointFlag")]
        [Column("pointFlag")]
        public int PointFlag { get; set; }

        /// <summary>
        /// 可获取积分
        /// </summary>
        [JsonProperty(PropertyName = "pointValue")]
        [Column("pointValue")]
        public decimal PointValue { get; set; }

        /// <summary>
        /// 商品简介
        /// </summary>
        [JsonProperty(PropertyName = "introduction")]
        [Column("introduction")]
        public string Introduction { get; set; }
        /// <summary>
        /// 商品进项税
        /// </summary>
        [JsonProperty(PropertyName = "purchaseTax")]
        [Column("purchaseTax")]
        public decimal PurchaseTax { get; set; }
        /// <summary>
        /// 商品销项税
        /// </summary>
        [JsonProperty(PropertyName = "saleTax")]
        [Column("saleTax")]
        public decimal SaleTax { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        [JsonProperty(PropertyName = "lyRate")]
        [Column("lyRate")]
        public decimal LyRate { get; set; }
        /// <summary>
        /// 税类简码
        /// </summary>
        [JsonProperty(PropertyName = "allCode")]
        [Column("allCode")]
        public string AllCode { get; set; }

        /// <summary>
        /// 删除标记，0未删除，1已删除
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }

        /// <summary>
        /// 允许采购修改供应商信息 “0”代表不允许，“1”代表允许
        /// </summary>
        [JsonProperty(PropertyName = "allowEditSup")]
        [Column("allowEditSup")]
        public int AllowEditSup { get; set; }

        /// <summary>
        /// 库存快速理算标志：0否，1是
        /// </summary>
        [JsonProperty(PropertyName = "quickInventoryFlag")]
        [Column("quickInventoryFlag")]
        public int QuickInventoryFlag { get; set; }

        /// <summary>
        /// POS机端是否允许自主销售 "0":不允许，”1”允许
        /// </summary>
        [JsonProperty(PropertyName = "posSellFlag")]
        [Column("posSellFlag")]
        public int PosSellFlag { get; set; }

        /// <summary>
        /// 预留1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 预留2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 预留3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
        /// <summary>
        /// 颜色批量，逗号隔开
        /// </summary>
        [JsonProperty(PropertyName = "colorIds")]
        [Column("colorIds")]
        public string ColorIds { get; set; }

        /// <summary>
        /// 尺寸批量，逗号隔开
        /// </summary>
        [JsonProperty(PropertyName = "sizeIds")]
        [Column("sizeIds")]
        public string SizeIds { get; set; }

        /// <summary>
        /// 配置信息
        /// </summary>
        [JsonProperty(PropertyName = "extendInfo")]
        [Column("extendInfo")]
        public string ExtendInfo { get; set; }

        /// <summary>
        /// 标识该商品是否是颜色/尺寸商品 0 否, 1 是
        /// </summary>
        [JsonProperty(PropertyName = "colorSizeFlag")]
        [Column("colorSizeFlag")]
        public int ColorSizeFlag { get; set; }

        /// <summary>
        /// 条码自动规则 0码段，计量后面展示5位，条码一样会变化，  
        /// 1码段，计量后面展示5位，条码一样会变化， 
        /// 2码段，计量不会展示多余，条码一样会变化， 3码段，计量不会展示多余，条码一样会变化
        /// </summary>
        [JsonProperty(PropertyName = "specNoRule")]
        [Column("specNoRule")]
        public int SpecNoRule { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        [Column("barCode")]
        [JsonProperty(PropertyName = "barCode")]
        public string BarCode { get; set; } = string.Empty;

        /// <summary>
        /// 自动生成条码 1,2,3时，分割条码的后半段使用
        /// </summary>
        [Column("subNo")]
        [JsonProperty(PropertyName = "subNo")]
        public string SubNo { get; set; } = string.Empty;

        /// <summary>
        /// 备注
        /// </summary>
        [Column("rem")]
        [JsonProperty(PropertyName = "rem")]
        public string Rem { get; set; } = string.Empty;

        /// <summary>
        /// Typed view of the ExtendInfo JSON text as a ProductExtendInfo. It has only a getter and
        /// is excluded from both the JSON form and the table, so it is rebuilt from ExtendInfo on
        /// demand and nothing flows back. Editing the returned object leaves ExtendInfo unchanged,
        /// and a change persists only if it is serialized back into ExtendInfo.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public ProductExtendInfo ExtendInfoData
        {
            // Deserializes on every access without caching, so each read costs a full parse and
            // returns a new object. Two non-null reads are never the same instance, and a later
            // read does not see edits made to an earlier result.
            get
            {
                // IsNullOrWhiteSpace treats null, empty and whitespace-only text such as "" or "
                // " alike, so each counts as having no extended information and never reaches the
                // parser.
                if (string.IsNullOrWhiteSpace(this.ExtendInfo))
                {
                    // Absent information gives null, not an empty ProductExtendInfo, so callers
                    // must check the result before reading its members.
                    return null;
                }
                // Any other text goes to Newtonsoft.Json. A JSON object such as {} yields a
                // ProductExtendInfo with default members, keys with no matching member are skipped
                // under default settings, and the literal null also yields null. Malformed text
                // makes the getter throw an exception derived from JsonException instead of
                // returning null.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<ProductExtendInfo>(this.ExtendInfo);
            }
        }
    }
}
