/*
 * Extends the product record with data gathered around it for display and sale: category, unit,
 * supplier, brand and spec names, a full set of spec-level prices, nested spec, binding and
 * promotion lists, and stock. The nested lists and SelectedSpec are marked Ignore, so they never
 * map to SQLite columns, while the lists still travel in JSON. ReplaceSpecInfo copies one
 * ProductSpec's prices and identity onto the flat fields. StatusStr and ManagerTypeStr turn the
 * inherited Status and ManagerType codes into Chinese labels on every read.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// No Table attribute is given, so sqlite-net would use the class name as the table name
    /// wherever it maps this type. Under OptIn, properties without JsonProperty, such as Pager,
    /// StatusStr, ManagerTypeStr, ProductPriceLabelTicket and SelectedSpec, are left out of JSON.
    /// Properties with JsonProperty but no Column, such as SupplierNo or SpecialPrice, keep their
    /// property name as their column name.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ProductExt : Product
    {
        /// <summary>
        /// 类别Id
        /// </summary>
        [JsonProperty(PropertyName = "categoryNo")]
        [Column("categoryNo")]
        public string CategoryNo { get; set; }
        
        /// <summary>
        /// 类别名称
        /// </summary>
        [JsonProperty(PropertyName = "categoryName")]
        [Column("categoryName")]
        public string CategoryName { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [JsonProperty(PropertyName = "unitName")]
        [Column("unitName")]
        public string UnitName { get; set; }

        /// <summary>
        /// 供应商Id
        /// </summary>
        [JsonProperty(PropertyName = "supplierNo")]
        public string SupplierNo { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        [JsonProperty(PropertyName = "supplierName")]
        [Column("supplierName")]
        public string SupplierName { get; set; }
        

        /// <summary>
        /// 品牌名称
        /// </summary>
        [JsonProperty(PropertyName = "brandName")]
        [Column("brandName")]
        public string BrandName { get; set; }

        /// <summary>
        /// 商品规格
        /// </summary>
        [JsonProperty(PropertyName = "specName")]
        [Column("specName")]
        public string SpecName { get; set; }

        /// <summary>
        /// 商品规格即条码
        /// </summary>
        [JsonProperty(PropertyName = "specCode")]
        [Column("specCode")]
        public string SpecCode { get; set; }

        /// <summary>
        /// 规格Id
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        [Column("specId")]
        public string SpecId { get; set; }

        /// <summary>
        /// 是否称重  1 表示称重
        /// </summary>
        [JsonProperty(PropertyName = "isBag")]
        [Column("isBag")]
        public int isBag { get; set; }

        /// <summary>
        /// 是否默认
        /// </summary>
        [JsonProperty(PropertyName = "isDefault")]
        [Column("isDefault")]
        public int IsDefault { get; set; }

        /// <summary>
        /// 商品下的规格
        /// </summary>
        [JsonProperty(PropertyName = "specList")]
        [Ignore]
        public List<ProductSpec> SpecList { get; set; }


        /// <summary>
        /// 绑定商品列表
        /// </summary>
        [JsonProperty(PropertyName = "bindingList")]
        [Ignore]
        public List<ProductExt> BindingList { get; set; }

        /// <summary>
        /// 价格标签打印信息
        /// </summary>
        [Ignore]
        public string ProductPriceLabelTicket { get; set; }

        /// <summary>
        /// 换算系数
        /// </summary>
        [JsonProperty(PropertyName = "slaveNum")]
        [Column("slaveNum")]
        public decimal SlaveNum { get; set; }


        /// <summary>
        /// 采购价
        /// </summary>
        [JsonProperty(PropertyName = "purPrice")]
        [Column("purPrice")]
        public decimal PurPrice { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [JsonProperty(PropertyName = "salePrice")]
        [Column("salePrice")]
        public decimal SalePrice { get; set; }

        /// <summary>
        /// 特价
        /// </summary>
        [JsonProperty(PropertyName = "specialPrice")]
        public decimal SpecialPrice { get; set; }

        /// <summary>
        /// 特价限制时间描述
        /// </summary>
        [JsonProperty(PropertyName = "specialPriceLimitDateDesc")]
        public string SpecialPriceLimitDateDesc { get; set; }

        /// <summary>
        /// 商品是否参加促销，参加促销才会展开商品规格
        /// </summary>
        [JsonProperty(PropertyName = "promotionNow")]
        public bool PromotionNow { get; set; }

        /// <summary>
        /// 商品促销
        /// </summary>
        [JsonProperty(PropertyName = "promotionList")]
        [Ignore]
        public List<ProductPromotion> PromotionList { get; set; }

        /// <summary>
        /// 最低售价
        /// </summary>
        [JsonProperty(PropertyName = "minPrice")]
        [Column("minPrice")]
        public decimal MinPrice { get; set; }


        /// <summary>
        /// 会员价
        /// </summary>
        [JsonProperty(PropertyName = "vipPrice")]
        [Column("vipPrice")]
        public decimal VipPrice { get; set; }

        /// <summary>
        /// 会员价2
        /// </summary>
        [JsonProperty(PropertyName = "vipPrice2")]
        [Column("vipPrice2")]
        public decimal VipPrice2 { get; set; }

        /// <summary>
        /// 会员价3
        /// </summary>
        [JsonProperty(PropertyName = "vipPrice3")]
        [Column("vipPrice3")]
        public decimal VipPrice3 { get; set; }
        /// <summary>
        /// 会员价4
        /// </summary>
        [JsonProperty(PropertyName = "vipPrice4")]
        [Column("vipPrice4")]
        public decimal VipPrice4 { get; set; }

        /// <summary>
        /// 会员价5
        /// </summary>
        [JsonProperty(PropertyName = "vipPrice5")]
        [Column("vipPrice5")]
        public decimal VipPrice5 { get; set; }

        /// <summary>
        /// 邮购价
        /// </summary>
        [JsonProperty(PropertyName = "postPrice")]
        [Column("postPrice")]
        public decimal PostPrice { get; set; }

        /// <summary>
        /// 批发价
        /// </summary>
        [JsonProperty(PropertyName = "batchPrice")]
        [Column("batchPrice")]
        public decimal BatchPrice { get; set; }

        /// <summary>
        /// 其它价
        /// </summary>
        [JsonProperty(PropertyName = "otherPrice")]
        [Column("otherPrice")]
        public decimal OtherPrice { get; set; }


        /// <summary>
        /// 采购规格
        /// </summary>
        [JsonProperty(PropertyName = "purchaseSpec")]
        [Column("purchaseSpec")]
        public decimal PurchaseSpec { get; set; }

        /// <summary>
        /// 优惠差价标志
        /// </summary>
        [JsonProperty(PropertyName = "plusFlag")]
        [Column("plusFlag")]
        public bool PlusFlag { get; set; }


        /// <summary>
        /// 优惠差价
        /// </summary>
        [JsonProperty(PropertyName = "plusPrice")]
        [Column("plusPrice")]
        public decimal PlusPrice { get; set; }

        /// <summary>
        /// 优惠差价开始生效日期
        /// </summary>
        [JsonProperty(PropertyName = "validStartDate")]
        [Column("validStartDate")]
        public string ValidStartDate { get; set; }

        /// <summary>
        /// 优惠差价结束生效日期
        /// </summary>
        [JsonProperty(PropertyName = "validendDate")]
        [Column("validendDate")]
        public string ValidendDate { get; set; }

        /// <summary>
        /// Integer flag carried unchanged between JSON and the mallFlag column; nothing in this
        /// class reads it.
        /// </summary>
        [JsonProperty(PropertyName = "mallFlag")]
        [Column("mallFlag")]
        public int MallFlag { get; set; }

        /// <summary>
        /// Has no JsonProperty, so it is never serialized, and no Ignore, so sqlite-net still
        /// treats it as a column named Pager.
        /// </summary>
        public int Pager { get; set; }

        /// <summary>
        /// 选中的规格
        /// </summary>
        [Ignore]
        public ProductSpec SelectedSpec { get; set; }

        /// <summary>
        /// Label for the inherited Status code, recomputed on every read and not part of JSON.
        /// </summary>
        public string StatusStr
        {
            get
            {
                // Starting from an empty string means any code outside 1 to 4, including 0, yields
                // "" rather than a label.
                string result = string.Empty;
                switch(Status)
                {
                    // For example, Status 3 yields 停售 (sale stopped), and 1 yields 正常 (normal).
                    case 1:
                        result = "正常";
                        break;
                    case 2:
                        result = "停购";
                        break;
                    case 3:
                        result = "停售";
                        break;
                    case 4:
                        result = "淘汰";
                        break;
                }
                return result;
            }
            // The empty setter keeps the property writable but discards whatever is assigned; the
            // getter always derives the value from Status.
            set { }
        }
        /// <summary>
        /// Label for the inherited ManagerType string code, matched case-sensitively against the
        /// four single letters below; recomputed on every read and not part of JSON.
        /// </summary>
        public string ManagerTypeStr
        {
            get
            {
                // Unmatched codes, null, lowercase letters or longer strings all fall through to
                // an empty string.
                string result = string.Empty;
                switch(ManagerType)
                {
                    // For example, "K" yields 扣率代销, while "k" yields "".
                    case "G":
                        result = "购销";
                        break;
                    case "D":
                        result = "代销";
                        break;
                    case "L":
                        result = "联营";
                        break;
                    case "K":
                        result = "扣率代销";
                        break;
                }
                return result;
            }
            // Assignments are discarded, as with StatusStr.
            set { }
        }

        /// <summary>
        /// Comes in through JSON only; Ignore keeps it out of SQLite, so an instance read from a
        /// database row has 0 here until code sets it.
        /// </summary>
        [JsonProperty(PropertyName = "stockQuantity")]
        [Ignore]
        public decimal StockQuantity { get; set; }

        /// <summary>
        /// Copies a chosen spec's prices, plus-price settings and identity onto this product, so
        /// the flat price fields then describe that spec. SpecialPrice, SpecCode, SlaveNum and
        /// SelectedSpec are left as they were. A null spec throws NullReferenceException on the
        /// first read.
        /// </summary>
        public void ReplaceSpecInfo(ProductSpec spec)
        {
            // Example: a spec with SalePrice 12.50 and VipPrice 11.00 leaves this product
            // reporting exactly 12.50 and 11.00, whatever its own prices were.
            this.SalePrice = spec.SalePrice;
            this.PurPrice = spec.PurPrice;
            this.MinPrice = spec.MinPrice;
            this.VipPrice = spec.VipPrice;
            this.VipPrice2 = spec.VipPrice2;
            this.VipPrice3 = spec.VipPrice3;
            this.VipPrice4 = spec.VipPrice4;
            this.VipPrice5 = spec.VipPrice5;
            this.BatchPrice = spec.BatchPrice;
            this.OtherPrice = spec.OtherPrice;
            // PlusFlag, PlusPrice and both validity date strings are copied together, so all the
            // plus-price settings come from the same spec.
            this.PlusFlag = spec.PlusFlag;
            this.PlusPrice = spec.PlusPrice;
            this.ValidStartDate = spec.ValidStartDate;
            this.ValidendDate = spec.ValidendDate;
            this.PostPrice = spec.PostPrice;

            // SpecId takes the spec's own Id and SpecName takes its Specification text, so after
            // the call both name the copied spec.
            this.SpecId = spec.Id;
            this.PurchaseSpec = spec.PurchaseSpec;
            this.SpecName = spec.Specification;
        }
    }

    /// <summary>
    /// 商品基本信息
    /// </summary>
    public class ProductExtendInfo
    {
        /// <summary>
        /// 产品标准号
        /// </summary>
        public string safetyStandard { get; set; }

        /// <summary>
        /// 执行标准
        /// </summary>
        public string executiveStandard { get; set; }

        /// <summary>
        /// 面料成分
        /// </summary>
        public string shellFabric { get; set; }

        /// <summary>
        /// 里料成分
        /// </summary>
        public string lining { get; set; }

        /// <summary>
        /// 产品特性
        /// </summary>
        public string characteristic { get; set; }

        /// <summary>
        /// 适用季节
        /// </summary>
        public string season { get; set; }

 

        /// <summary>
        /// 年份
        /// </summary>
        public string year { get; set; }

        /// <summary>
        /// 毛【细/羊绒】针织披肩
        /// </summary>
        public string texture { get; set; }


    }
}
