/*
 * Declares six plain data classes that carry point-of-sale records between JSON and a local SQLite
 * database: per-shift cash totals, per-payment-mode totals, a per-warehouse stock summary, stock
 * document types, store details and per-store product prices. Each class uses
 * MemberSerialization.OptIn, so Newtonsoft.Json reads and writes only the members marked with
 * JsonProperty, under the camelCase names given there. Four of the classes also carry sqlite-net
 * Table and Column attributes whose names match the JSON names. That lets one object be filled
 * from a JSON payload and then stored as a row without any remapping. StockSummaryWarehouse and
 * StockTicketType have no Table or Column attributes and map only to JSON. The only logic is in
 * StoreInfo, whose DisplayName and PrintName getters build text from Code and Name.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 出纳交班金额明细
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_shiftover_ticket_cash")]
    public class ShiftOverTicketCash : BaseEntity
    {
        /// <summary>
        /// The parameterless constructor leaves every string null and every decimal at 0;
        /// sqlite-net needs a public parameterless constructor to build objects when reading rows
        /// of pos_shiftover_ticket_cash, and Newtonsoft.Json can use it too. None of the amounts
        /// below is computed in this class: nothing adds the income, refund and imprest fields into
        /// TotalCash, which is stored and serialised exactly as assigned.
        /// </summary>
        public ShiftOverTicketCash() { }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 门店Id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public string StoreName { get; set; }

        /// <summary>
        /// POS小票Id
        /// </summary>
        [JsonProperty(PropertyName = "ticketId")]
        [Column("ticketId")]
        public string TicketId { get; set; }

        /// <summary>
        /// 当前班次id
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string ShiftId { get; set; }

        /// <summary>
        /// 当前班次编号
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo")]
        [Column("shiftNo")]
        public string ShiftNo { get; set; }

        /// <summary>
        /// 当前班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName")]
        [Column("shiftName")]
        public string ShiftName { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [JsonProperty(PropertyName = "consumeCash")]
        [Column("consumeCash")]
        public decimal ConsumeCash { get; set; }

        /// <summary>
        /// 消费退现
        /// </summary>
        [JsonProperty(PropertyName = "consumeCashRefund")]
        [Column("consumeCashRefund")]
        public decimal ConsumeCashRefund { get; set; }

        /// <summary>
        /// 找彩金额
        /// </summary>
        [JsonProperty(PropertyName = "smallChangeAmount")]
        [Column("smallChangeAmount")]
        public decimal SmallChangeAmount { get; set; }

        /// <summary>
        /// 储值卡充值现金
        /// </summary>
        [JsonProperty(PropertyName = "cardRechargeCash")]
        [Column("cardRechargeCash")]
        public decimal CardRechargeCash { get; set; }

        /// <summary>
        /// 充值现退
        /// </summary>
        [JsonProperty(PropertyName = "cardCashRefund")]
        [Column("cardCashRefund")]
        public decimal CardCashRefund { get; set; }

        /// <summary>
        /// 非交易收款
        /// </summary>
        [JsonProperty(PropertyName = "noTransCashIn")]
        [Column("noTransCashIn")]
        public decimal NoTransCashIn { get; set; }

        /// <summary>
        /// 非交易付款
        /// </summary>
        [JsonProperty(PropertyName = "noTransCashOut")]
        [Column("noTransCashOut")]
        public decimal NoTransCashOut { get; set; }

        /// <summary>
        /// 次卡充值现金
        /// </summary>
        [JsonProperty(PropertyName = "timesCashRecharge")]
        [Column("timesCashRecharge")]
        public decimal TimesCashRecharge { get; set; }

        /// <summary>
        /// 会员余额充值
        /// </summary>
        [JsonProperty(PropertyName = "plusCashRecharge")]
        [Column("plusCashRecharge")]
        public decimal PlusCashRecharge { get; set; }

        /// <summary>
        /// 礼品卡售出
        /// </summary>
        [JsonProperty(PropertyName = "giftCardSaleCash")]
        [Column("giftCardSaleCash")]
        public decimal GiftCardSaleCash { get; set; }

        /// <summary>
        /// 备用金额
        /// </summary>
        [JsonProperty(PropertyName = "imprest")]
        [Column("imprest")]
        public decimal Imprest { get; set; }

        /// <summary>
        /// 合计现金
        /// </summary>
        [JsonProperty(PropertyName = "totalCash")]
        [Column("totalCash")]
        public decimal TotalCash { get; set; }

        /// <summary>
        /// 保留字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string? Ext1 { get; set; }

        /// <summary>
        /// 保留字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string? Ext2 { get; set; }

        /// <summary>
        /// 保留字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string? Ext3 { get; set; }
    }

    /// <summary>
    /// 日结POS班次支付方式表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_shiftover_ticket_pay")]
    public class ShiftOverTicketPay : BaseEntity
    {
        /// <summary>
        /// Same construction as the cash rows, here for table pos_shiftover_ticket_pay. A row
        /// carries a BusinessType int and a payment mode given both as PayModeNo and PayModeName,
        /// plus an int Quantity and a decimal Amount. Nothing in the class checks that Quantity and
        /// Amount agree, that the number matches the name, or that each pay mode appears only once
        /// per shift. Any such rule depends on the code that fills these objects.
        /// </summary>
        public ShiftOverTicketPay() { }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 门店Id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public string StoreName { get; set; }

        /// <summary>
        /// POS小票Id
        /// </summary>
        [JsonProperty(PropertyName = "ticketId")]
        [Column("ticketId")]
        public string TicketId { get; set; }

        /// <summary>
        /// 当前班次id
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string ShiftId { get; set; }

        /// <summary>
        /// 当前班次编号
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo")]
        [Column("shiftNo")]
        public string ShiftNo { get; set; }

        /// <summary>
        /// 当前班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName")]
        [Column("shiftName")]
        public string ShiftName { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        [JsonProperty(PropertyName = "businessType")]
        [Column("businessType")]
        public int BusinessType { get; set; }

        /// <summary>
        /// 支付方式编号
        /// </summary>
        [JsonProperty(PropertyName = "payModeNo")]
        [Column("payModeNo")]
        public string PayModeNo { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        [JsonProperty(PropertyName = "payModeName")]
        [Column("payModeName")]
        public string PayModeName { get; set; }

        /// <summary>
        /// 记录数量
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        [Column("quantity")]
        public int Quantity { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        [Column("amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// 保留字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string? Ext1 { get; set; }

        /// <summary>
        /// 保留字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string? Ext2 { get; set; }

        /// <summary>
        /// 保留字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string? Ext3 { get; set; }
    }

    /// <summary>
    /// This class has no BaseEntity base, no Table attribute and no Column attributes, so it exists
    /// only as a JSON shape. Under OptIn, each property below is read or written only under its
    /// JsonProperty name, and other keys in a payload are ignored by default. With no explicit
    /// constructor, the compiler's parameterless one is used, leaving strings null and decimals 0.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class StockSummaryWarehouse
    {
        /// <summary>
        /// Store identity comes as three separate strings (Id, number and name); each stays null
        /// when its key is absent, and nothing checks that they describe the same store.
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        public string StoreId { get; set; }

        [JsonProperty(PropertyName = "storeNo")]
        public string StoreNo { get; set; }

        [JsonProperty(PropertyName = "storeName")]
        public string StoreName { get; set; }

        /// <summary>
        /// The warehouse Id, number and name follow the same pattern as the store fields. No key
        /// property is declared, so nothing in this type says which combination of store,
        /// warehouse, product, spec and unit makes a summary row unique.
        /// </summary>
        [JsonProperty(PropertyName = "warehouseId")]
        public string WarehouseId { get; set; }

        [JsonProperty(PropertyName = "warehouseNo")]
        public string WarehouseNo { get; set; }

        [JsonProperty(PropertyName = "warehouseName")]
        public string WarehouseName { get; set; }

        /// <summary>
        /// Product identity again comes as Id, number and name strings that are set independently
        /// of each other.
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        public string ProductId { get; set; }

        [JsonProperty(PropertyName = "productNo")]
        public string ProductNo { get; set; }

        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// Serialised under the key subNo. Like the other strings, it has no default and stays null
        /// when the payload omits it.
        /// </summary>
        [JsonProperty(PropertyName = "subNo")]
        public string SubNo { get; set; }

        /// <summary>
        /// 规格Id
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        public string SpecId { get; set; }

        /// <summary>
        /// Paired with SpecId above; the Id and the name are set separately and are not
        /// cross-checked.
        /// </summary>
        [JsonProperty(PropertyName = "specName")]
        public string SpecName { get; set; }

        /// <summary>
        /// Only the unit's Id is carried here, with no unit number or name alongside it.
        /// </summary>
        [JsonProperty(PropertyName = "unitId")]
        public string UnitId { get; set; }

        /// <summary>
        /// 总数
        /// </summary>
        [JsonProperty(PropertyName = "totalQuantity")]
        public decimal TotalQuantity { get; set; }

        /// <summary>
        /// Both CostAmount and TotalQuantity are decimal, so fractional quantities and money
        /// amounts survive a JSON round trip without binary floating-point rounding. This type does
        /// not derive a per-unit cost from the two.
        /// </summary>
        [JsonProperty(PropertyName = "costAmount")]
        public decimal CostAmount { get; set; }
    }

    /// <summary>
    /// 进销存单据类型
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class StockTicketType : BaseEntity
    {
        /// <summary>
        /// Derives from BaseEntity but, unlike the table-backed classes, declares no Table or
        /// Column attributes. Its three members map only to the JSON keys sign, name and value. All
        /// three are strings, so a code such as "01" in Value keeps its leading zero exactly as
        /// received.
        /// </summary>
        public StockTicketType() { }

        /// <summary>
        /// 标记
        /// </summary>
        [JsonProperty(PropertyName = "sign")]
        public string Sign { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// 门店信息
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_store_info")]
    public class StoreInfo : BaseEntity
    {
        /// <summary>
        /// Backing field for PrintName, starting as an empty string. Until a non-empty print name
        /// is assigned, the PrintName getter falls back to Name, and assigning null or "" later
        /// brings that fallback back.
        /// </summary>
        private string _printName = string.Empty;
        /// <summary>
        /// A parameterless constructor lets sqlite-net build objects from pos_store_info rows and
        /// lets Newtonsoft.Json deserialise into them. All strings other than _printName start
        /// null, and all ints and decimals start at 0.
        /// </summary>
        public StoreInfo() { }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        [Column("code")]
        public string Code { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// DisplayName is computed, not stored. Ignore keeps sqlite-net from mapping it to a
        /// column, while JsonProperty still writes the computed text when serialising. When
        /// deserialising, an incoming displayName reaches the empty setter and is dropped, so the
        /// value always reflects the current Code and Name.
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        [Ignore]
        public string DisplayName
        {
            // Built from Code and Name on every read; nothing is cached, so changes to either
            // field show up at once.
            get
            {
                // IsNullOrEmpty treats null and "" alike, so a store without a code shows just its
                // name with no leading hyphen. A whitespace-only Code such as " " is not empty and
                // would yield " -Downtown".
                if (string.IsNullOrEmpty(Code))
                {
                    // Returns Name unchanged, which is null when neither Code nor Name has been
                    // set.
                    return Name;
                }
                // Example: Code "A01" and Name "Downtown" give "A01-Downtown". A null Name is
                // rendered as empty text by the interpolation, giving "A01-".
                return $"{Code}-{Name}";
            }
            // Accepts and discards any value, whether assigned in code or by the JSON reader;
            // reading DisplayName afterwards still returns the computed text.
            set
            {

            }
        }

        /// <summary>
        /// 门店类别
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public int Type { get; set; }

        /// <summary>
        /// 分组Id
        /// </summary>
        [JsonProperty(PropertyName = "groupId")]
        [Column("groupId")]
        public string GroupId { get; set; }

        /// <summary>
        /// 分组编号
        /// </summary>
        [JsonProperty(PropertyName = "groupNo")]
        [Column("groupNo")]
        public string GroupNo { get; set; }

        /// <summary>
        /// 上级门店Id
        /// </summary>
        [JsonProperty(PropertyName = "upOrg")]
        [Column("upOrg")]
        public string UpOrg { get; set; }

        /// <summary>
        /// 上级门店
        /// </summary>
        [JsonProperty(PropertyName = "upOrgName")]
        [Column("upOrgName")]
        public string UpOrgName { get; set; }

        /// <summary>
        /// 核算门店Id
        /// </summary>
        [JsonProperty(PropertyName = "askOrg")]
        [Column("askOrg")]
        public string AskOrg { get; set; }

        /// <summary>
        /// 核算门店
        /// </summary>
        [JsonProperty(PropertyName = "askOrgName")]
        [Column("askOrgName")]
        public string AskOrgName { get; set; }

        /// <summary>
        /// 平衡比率
        /// </summary>
        [JsonProperty(PropertyName = "balanceRate")]
        [Column("balanceRate")]
        public int BalanceRate { get; set; }

        /// <summary>
        /// 账本价
        /// </summary>
        [JsonProperty(PropertyName = "postPrice")]
        [Column("postPrice")]
        public int PostPrice { get; set; }

        /// <summary>
        /// 附加费率
        /// </summary>
        [JsonProperty(PropertyName = "addRate")]
        [Column("addRate")]
        public decimal AddRate { get; set; }

        /// <summary>
        /// 省市县地区
        /// </summary>
        [JsonProperty(PropertyName = "areaId")]
        [Column("areaId")]
        public string AreaId { get; set; }

        /// <summary>
        /// 省市县
        /// </summary>
        [JsonProperty(PropertyName = "areaPath")]
        [Column("areaPath")]
        public string AreaPath { get; set; }

        /// <summary>
        /// 门店状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        [JsonProperty(PropertyName = "contacts")]
        [Column("contacts")]
        public string Contacts { get; set; }

        /// <summary>
        /// 座机
        /// </summary>
        [JsonProperty(PropertyName = "tel")]
        [Column("tel")]
        public string Tel { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        [Column("mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 当地呼叫号码
        /// </summary>
        [JsonProperty(PropertyName = "orderTel")]
        [Column("orderTel")]
        public string OrderTel { get; set; }

        /// <summary>
        /// PrintName is both a JSON key and a stored column, but its getter puts Name in place of a
        /// missing print name. sqlite-net and Newtonsoft.Json read the value through this getter,
        /// so a store saved or serialised without a print name writes its Name as printName.
        /// </summary>
        [JsonProperty(PropertyName = "printName")]
        [Column("printName")]
        public string PrintName
        {
            // Chooses between the explicit value and the fallback on every read.
            get
            {
                // Tests the backing field rather than the property itself, so the check cannot
                // recurse into this getter.
                if (!string.IsNullOrEmpty(_printName))
                {
                    // A non-empty value that was assigned explicitly wins, even if Name changes
                    // afterwards.
                    return _printName;
                }
                // Fallback: with _printName "" and Name "Downtown", the result is "Downtown". When
                // Name is also null, null is returned.
                return Name;
            }
            // Stores whatever it is given, including null or an empty string.
            set
            {
                // When a row saved with the fallback is read back, this setter receives the copied
                // Name. From then on PrintName keeps that copied text even if Name changes later.
                // Assigning null or "" turns the fallback back on.
                _printName = value;
            }
        }

        /// <summary>
        /// 传真
        /// </summary>
        [JsonProperty(PropertyName = "fax")]
        [Column("fax")]
        public string Fax { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        [JsonProperty(PropertyName = "postcode")]
        [Column("postcode")]
        public string Postcode { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
        [JsonProperty(PropertyName = "address")]
        [Column("address")]
        public string Address { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        [JsonProperty(PropertyName = "email")]
        [Column("email")]
        public string Email { get; set; }

        /// <summary>
        /// 面积
        /// </summary>
        [JsonProperty(PropertyName = "acreage")]
        [Column("acreage")]
        public decimal Acreage { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        [JsonProperty(PropertyName = "lng")]
        [Column("lng")]
        public decimal Lng { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        [JsonProperty(PropertyName = "lat")]
        [Column("lat")]
        public decimal Lat { get; set; }

        /// <summary>
        /// 删除标记
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }

        /// <summary>
        /// 专柜宽度
        /// </summary>
        [JsonProperty(PropertyName = "width")]
        [Column("width")]
        public int Width { get; set; }

        /// <summary>
        /// 专柜高度
        /// </summary>
        [JsonProperty(PropertyName = "height")]
        [Column("height")]
        public int Height { get; set; }

        /// <summary>
        /// 库位类型 0-门店库位 1-品类库位 
        /// </summary>
        [JsonProperty(PropertyName = "storageType")]
        [Column("storageType")]
        public int StorageType { get; set; }

        /// <summary>
        /// 库位地址,编号+名称
        /// </summary>
        [JsonProperty(PropertyName = "storageAddress")]
        [Column("storageAddress")]
        public string StorageAddress { get; set; }

        /// <summary>
        /// 授权标记 0-否 1-是
        /// </summary>
        [JsonProperty(PropertyName = "authFlag")]
        [Column("authFlag")]
        public int AuthFlag { get; set; }

        /// <summary>
        /// 第三方编号
        /// </summary>
        [JsonProperty(PropertyName = "thirdNo")]
        [Column("thirdNo")]
        public string ThirdNo { get; set; }

        /// <summary>
        /// 总信用额度
        /// </summary>
        [JsonProperty(PropertyName = "creditAmount")]
        [Column("creditAmount")]
        public decimal CreditAmount { get; set; }

        /// <summary>
        /// 已用信用额度
        /// </summary>
        [JsonProperty(PropertyName = "creditAmountUsed")]
        [Column("creditAmountUsed")]
        public decimal CreditAmountUsed { get; set; }

        /// <summary>
        /// 配货额度
        /// </summary>
        [JsonProperty(PropertyName = "chargeLimit")]
        [Column("chargeLimit")]
        public decimal ChargeLimit { get; set; }

        /// <summary>
        /// 已用配货额度
        /// </summary>
        [JsonProperty(PropertyName = "chargeLimitUsed")]
        [Column("chargeLimitUsed")]
        public decimal ChargeLimitUsed { get; set; }

        /// <summary>
        /// 默认标记 0-否 1-是
        /// </summary>
        [JsonProperty(PropertyName = "defaultFlag")]
        [Column("defaultFlag")]
        public int DefaultFlag { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        [JsonProperty(PropertyName = "warehouseId")]
        [Column("warehouseId")]
        public string WarehouseId { get; set; }

        /// <summary>
        /// 仓库编号
        /// </summary>
        [JsonProperty(PropertyName = "warehouseNo")]
        [Column("warehouseNo")]
        public string WarehouseNo { get; set; }

        /// <summary>
        /// An int stored and serialised as given; this type does not define what its values mean or
        /// check their range.
        /// </summary>
        [JsonProperty(PropertyName = "storePaySetting")]
        [Column("storePaySetting")]
        public int StorePaySetting { get; set; }

        /// <summary>
        /// 商城开始时间
        /// </summary>
        [JsonProperty(PropertyName = "mallStart")]
        [Column("mallStart")]
        public string MallStart { get; set; }

        /// <summary>
        /// 商城结束时间
        /// </summary>
        [JsonProperty(PropertyName = "mallEnd")]
        [Column("mallEnd")]
        public string MallEnd { get; set; }

        /// <summary>
        /// 商城营业标识
        /// </summary>
        [JsonProperty(PropertyName = "mallBusinessFlag")]
        [Column("mallBusinessFlag")]
        public int MallBusinessFlag { get; set; }

        /// <summary>
        /// 商城发货门店标志
        /// </summary>
        [JsonProperty(PropertyName = "mallStroeFlag")]
        [Column("mallStroeFlag")]
        public int MallStroeFlag { get; set; }

        /// <summary>
        /// 允许下单填写
        /// </summary>
        [JsonProperty(PropertyName = "allowPurchase")]
        [Column("allowPurchase")]
        public int AllowPurchase { get; set; }
    }

    /// <summary>
    /// 门店商品
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_store_product")]
    public class StoreProduct : BaseEntity
    {
        /// <summary>
        /// A parameterless constructor serves sqlite-net when reading pos_store_product rows and
        /// Newtonsoft.Json when deserialising. A row pairs StoreId with ProductId and SpecId, but
        /// no key or uniqueness is declared here. Every price is a decimal that starts at 0, so a
        /// price missing from JSON reads as 0 rather than as "no price". Nothing in this class
        /// checks SalePrice against MinPrice or any ordering among the five VipPrice or eight
        /// BatchPrice tiers.
        /// </summary>
        public StoreProduct() { }

        /// <summary>
        /// 租户Id
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId { get; set; }

        /// <summary>
        /// 门店Id
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        [JsonProperty(PropertyName = "productId")]
        [Column("productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// 规格Id
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        [Column("specId")]
        public string SpecId { get; set; }

        /// <summary>
        /// 门店进价
        /// </summary>
        [JsonProperty(PropertyName = "purPrice")]
        [Column("purPrice")]
        public decimal PurPrice { get; set; }

        /// <summary>
        /// 门店零售价
        /// </summary>
        [JsonProperty(PropertyName = "salePrice")]
        [Column("salePrice")]
        public decimal SalePrice { get; set; }

        /// <summary>
        /// 门店最低售价
        /// </summary>
        [JsonProperty(PropertyName = "minPrice")]
        [Column("minPrice")]
        public decimal MinPrice { get; set; }

        /// <summary>
        /// 会员价1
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
        /// 账本价
        /// </summary>
        [JsonProperty(PropertyName = "postPrice")]
        [Column("postPrice")]
        public decimal PostPrice { get; set; }

        /// <summary>
        /// 批发价1
        /// </summary>
        [JsonProperty(PropertyName = "batchPrice")]
        [Column("batchPrice")]
        public decimal BatchPrice { get; set; }

        /// <summary>
        /// 批发价2
        /// </summary>
        [JsonProperty(PropertyName = "batchPrice2")]
        [Column("batchPrice2")]
        public decimal BatchPrice2 { get; set; }

        /// <summary>
        /// 批发价3
        /// </summary>
        [JsonProperty(PropertyName = "batchPrice3")]
        [Column("batchPrice3")]
        public decimal BatchPrice3 { get; set; }

        /// <summary>
        /// 批发价4
        /// </summary>
        [JsonProperty(PropertyName = "batchPrice4")]
        [Column("batchPrice4")]
        public decimal BatchPrice4 { get; set; }

        /// <summary>
        /// 批发价5
        /// </summary>
        [JsonProperty(PropertyName = "batchPrice5")]
        [Column("batchPrice5")]
        public decimal BatchPrice5 { get; set; }

        /// <summary>
        /// 批发价6
        /// </summary>
        [JsonProperty(PropertyName = "batchPrice6")]
        [Column("batchPrice6")]
        public decimal BatchPrice6 { get; set; }

        /// <summary>
        /// 批发价7
        /// </summary>
        [JsonProperty(PropertyName = "batchPrice7")]
        [Column("batchPrice7")]
        public decimal BatchPrice7 { get; set; }

        /// <summary>
        /// 批发价8
        /// </summary>
        [JsonProperty(PropertyName = "batchPrice8")]
        [Column("batchPrice8")]
        public decimal BatchPrice8 { get; set; }

        /// <summary>
        /// 其他价
        /// </summary>
        [JsonProperty(PropertyName = "otherPrice")]
        [Column("otherPrice")]
        public decimal OtherPrice { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        [JsonProperty(PropertyName = "supplierId")]
        [Column("supplierId")]
        public string SupplierId { get; set; }

        /// <summary>
        /// ManagerType is a string, unlike neighbouring flags such as MallFlag and StockFlag, which
        /// are ints. Its values are held as text both in JSON and in the managerType column, with
        /// no range or format check.
        /// </summary>
        [JsonProperty(PropertyName = "managerType")]
        [Column("managerType")]
        public string ManagerType { get; set; }

        /// <summary>
        /// 参商城
        /// </summary>
        [JsonProperty(PropertyName = "mallFlag")]
        [Column("mallFlag")]
        public int MallFlag { get; set; }

        /// <summary>
        /// 商品状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }

        /// <summary>
        /// 库存上限
        /// </summary>
        [JsonProperty(PropertyName = "topLimit")]
        [Column("topLimit")]
        public decimal TopLimit { get; set; }

        /// <summary>
        /// 库存下限
        /// </summary>
        [JsonProperty(PropertyName = "lowerLimit")]
        [Column("lowerLimit")]
        public decimal LowerLimit { get; set; }

        /// <summary>
        /// 首次进货时间
        /// </summary>
        [JsonProperty(PropertyName = "purchaseDate")]
        [Column("purchaseDate")]
        public string PurchaseDate { get; set; }

        /// <summary>
        /// 最后交易时间
        /// </summary>
        [JsonProperty(PropertyName = "lastDate")]
        [Column("lastDate")]
        public string LastDate { get; set; }

        /// <summary>
        /// 允许积分
        /// </summary>
        [JsonProperty(PropertyName = "pointFlag")]
        [Column("pointFlag")]
        public int PointFlag { get; set; }

        /// <summary>
        /// 预搭赠
        /// </summary>
        [JsonProperty(PropertyName = "foreGift")]
        [Column("foreGift")]
        public int ForeGift { get; set; }

        /// <summary>
        /// 预打折
        /// </summary>
        [JsonProperty(PropertyName = "foreDiscount")]
        [Column("foreDiscount")]
        public int ForeDiscount { get; set; }

        /// <summary>
        /// 参与进销存
        /// </summary>
        [JsonProperty(PropertyName = "stockFlag")]
        [Column("stockFlag")]
        public int StockFlag { get; set; }

        /// <summary>
        /// 预砍价
        /// </summary>
        [JsonProperty(PropertyName = "foreBargain")]
        [Column("foreBargain")]
        public int ForeBargain { get; set; }

        /// <summary>
        /// 调整分公司价
        /// </summary>
        [JsonProperty(PropertyName = "branchPrice")]
        [Column("branchPrice")]
        public int BranchPrice { get; set; }

        /// <summary>
        /// 保留字段1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 保留字段2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 保留字段3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
    }
}
