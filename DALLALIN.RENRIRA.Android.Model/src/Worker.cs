/*
 * Describes a staff record that two stores share. SQLite-net maps it to the pos_worker table
 * through Table and Column, and Newtonsoft.Json maps it in opt-in mode through JsonProperty.
 * Fields with both attributes move from JSON straight into the local table. Fields marked Ignore,
 * such as MaxDiscountRate, MaxFreeAmount, Tenant, AuthToken, Pager, the screen marketing settings,
 * LoginLogId and Permission, exist only in JSON and memory, so objects loaded from the table hold
 * their defaults. Column names match the JSON keys except Memo, which reads JSON key description
 * but is stored in column memo.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 员工
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_worker")]
    public class Worker : BaseEntity
    {
        /// <summary>
        /// An explicit parameterless constructor with an empty body. SQLite-net's generic queries
        /// need one to create row objects, and Newtonsoft.Json uses it before filling properties.
        /// Initializers such as Permission's empty list still run through it.
        /// </summary>
        public Worker()
        {
        }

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
        /// 编号
        /// </summary>
        [JsonProperty(PropertyName = "no")]
        [Column("no")]
        public string No { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        [Column("name")]
        public string Name { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        [JsonProperty(PropertyName = "sex")]
        [Column("sex")]
        public int Sex { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        [JsonProperty(PropertyName = "birthday")]
        [Column("birthday")]
        public string Birthday { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        [Column("mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 密码类型
        /// </summary>
        [JsonProperty(PropertyName = "pwdType")]
        [Column("pwdType")]
        public int PwdType { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [JsonProperty(PropertyName = "passwd")]
        [Column("passwd")]
        public string Passwd { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("memo")]
        public string Memo { get; set; }

        /// <summary>
        /// 微信id
        /// </summary>
        [JsonProperty(PropertyName = "openId")]
        [Column("openId")]
        public string OpenId { get; set; }

        /// <summary>
        /// 绑定状态
        /// </summary>
        [JsonProperty(PropertyName = "bindingStatus")]
        [Column("bindingStatus")]
        public int BindingStatus { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Column("type")]
        public string Type { get; set; }

        /// <summary>
        /// 销售提成比例
        /// </summary>
        [JsonProperty(PropertyName = "salesRate")]
        [Column("salesRate")]
        public decimal SalesRate { get; set; }

        /// <summary>
        /// 工作
        /// </summary>
        [JsonProperty(PropertyName = "job")]
        [Column("job")]
        public string Job { get; set; }

        /// <summary>
        /// 礼品提成比例
        /// </summary>
        [JsonProperty(PropertyName = "giftRate")]
        [Column("giftRate")]
        public decimal GiftRate { get; set; }

        /// <summary>
        /// 工作提成比例
        /// </summary>
        [JsonProperty(PropertyName = "jobRate")]
        [Column("jobRate")]
        public decimal JobRate { get; set; }

        /// <summary>
        /// 上级Id
        /// </summary>
        [JsonProperty(PropertyName = "superId")]
        [Column("superId")]
        public string SuperId { get; set; }

        /// <summary>
        /// 上次操作时间
        /// </summary>
        [JsonProperty(PropertyName = "lastTime")]
        [Column("lastTime")]
        public string LastTime { get; set; }

        /// <summary>
        /// 折扣上限
        /// </summary>
        [JsonProperty(PropertyName = "discount")]
        [Column("discount")]
        public decimal Discount { get; set; }

        /// <summary>
        /// 赠送金额上限
        /// </summary>
        [JsonProperty(PropertyName = "freeAmount")]
        [Column("freeAmount")]
        public decimal FreeAmount { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }

        /// <summary>
        /// 删除标志
        /// </summary>
        [JsonProperty(PropertyName = "deleteFlag")]
        [Column("deleteFlag")]
        public int DeleteFlag { get; set; }

        /// <summary>
        /// 云端登录标志
        /// </summary>
        [JsonProperty(PropertyName = "cloudLoginFlag")]
        [Column("cloudLoginFlag")]
        public int CloudLoginFlag { get; set; }

        /// <summary>
        /// Pos端登录标志
        /// </summary>
        [JsonProperty(PropertyName = "posLoginFlag")]
        [Column("posLoginFlag")]
        public int PosLoginFlag { get; set; }

        /// <summary>
        /// 数据权限
        /// </summary>
        [JsonProperty(PropertyName = "dataAuthFlag")]
        [Column("dataAuthFlag")]
        public int DataAuthFlag { get; set; }

        /// <summary>
        /// 区域规则
        /// </summary>
        [JsonProperty(PropertyName = "areaRuleFlag")]
        [Column("areaRuleFlag")]
        public int AreaRuleFlag { get; set; }

        /// <summary>
        /// 折扣上限
        /// </summary>
        [JsonProperty(PropertyName = "maxDiscountRate")]
        [Ignore]
        public decimal MaxDiscountRate { get; set; }

        /// <summary>
        /// 赠送上限
        /// </summary>
        [JsonProperty(PropertyName = "maxFreeAmount")]
        [Ignore]
        public decimal MaxFreeAmount { get; set; }

        /// <summary>
        /// 商户对象
        /// </summary>
        [JsonProperty(PropertyName = "tenant")]
        [Ignore]
        public object Tenant { get; set; }

        /// <summary>
        /// auth token
        /// </summary>
        [JsonProperty(PropertyName = "authToken")]
        [Ignore]
        public string AuthToken { get; set; }

        /// <summary>
        /// 扩展1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 扩展2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }

        /// <summary>
        /// pager
        /// </summary>
        [JsonProperty(PropertyName = "pager")]
        [Ignore]
        public int Pager { get; set; }

        /// <summary>
        /// 是否开启支付营销语音
        /// </summary>
        [JsonProperty(PropertyName = "enabledScreenPayMarketingVoice")]
        [Ignore]
        public bool EnabledScreenPayMarketingVoice { get; set; }

        /// <summary>
        /// 是否开启支付营销
        /// </summary>
        [JsonProperty(PropertyName = "isOpenScreenPayMarketing")]
        [Ignore]
        public bool IsOpenScreenPayMarketing { get; set; }

        /// <summary>
        /// 是否开启广告轮播
        /// </summary>
        [JsonProperty(PropertyName = "enabledScreenMarketing")]
        [Ignore]
        public bool EnabledScreenMarketing { get; set; }

        /// <summary>
        /// 设置支付音频文件
        /// </summary>
        [JsonProperty(PropertyName = "screenPayMarketingVoiceFile")]
        [Ignore]
        public string ScreenPayMarketingVoiceFile { get; set; }

        /// <summary>
        /// 支付广告图片
        /// </summary>
        [JsonProperty(PropertyName = "screenPayMarketingAdImage")]
        [Ignore]
        public string ScreenPayMarketingAdImage { get; set; }

        /// <summary>
        /// 赠送数量
        /// </summary>
        [JsonProperty(PropertyName = "giftLimit")]
        [Column("giftLimit")]
        public int GiftLimit { get; set; }

        /// <summary>
        /// 登录日志Id
        /// </summary>
        [JsonProperty(PropertyName = "loginLogId")]
        [Ignore]
        public string LoginLogId { get; set; }

        /// <summary>
        /// Initialized to an empty list, so callers can read or add entries without a null check
        /// when the permission key is missing from JSON. An explicit JSON null still replaces it
        /// with null. Because it is marked Ignore, it is never written to pos_worker, and objects
        /// loaded from the table start with this empty list.
        /// </summary>
        [JsonProperty(PropertyName = "permission")]
        [Ignore]
        public List<string> Permission { get; set; } = new List<string>();
    }
}
