/*
 * Records the cancellation of a stored-value card as a row of pos_card_account_destory and as a
 * JSON object. It captures the member, mobile and card number, the store, cashier, POS and shift
 * that handled it, the pay method, the amounts paid out and refunded as decimals, the voucher, a
 * status code, a description and three spare text fields. Each property carries a JsonProperty and
 * a Column attribute with the same camelCase name, and none is marked Ignore. A payload read with
 * Json.NET can therefore go straight into the table, and a row read back serializes under the same
 * keys.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 储值卡注销表
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_card_account_destory")]
    public class CardAccountDestory : BaseEntity
    {
        /// <summary>
        /// sqlite-net calls this parameterless constructor for every row it reads from
        /// pos_card_account_destory, and Json.NET calls it before assigning payload values. No
        /// property has an initializer, so a new instance has DebitMoney and RefundMoney at 0m,
        /// Status at 0 and every string at null. A JSON payload that leaves out refundMoney
        /// therefore yields a record with a refund of 0 and no error, and a missing status reads as
        /// 0. Code that checks for a refund must treat 0 both as no refund and as a field that was
        /// absent.
        /// </summary>
        public CardAccountDestory():base() {
               
        }

        /// <summary>
        /// 企业编码
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]//租户
        public string TenantId { get; set; }
        
        /// <summary>
        /// 营业点ID
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]//门店Id
        public string StoreId { get; set; }

        /// <summary>
        /// 营业点编码
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string StoreNo { get; set; }

        /// <summary>
        /// 营业点名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public string StoreName { get; set; }
                
        /// <summary>
        /// 收银员ID
        /// </summary>
        [JsonProperty(PropertyName = "workerId")]
        [Column("workerId")]
        public string WorkerId { get; set; }
                
        /// <summary>
        /// 收银员编码
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        [Column("workerNo")]
        public string WorkerNo { get; set; }
                
        /// <summary>
        /// 收银员名称
        /// </summary>
        [JsonProperty(PropertyName = "workerName")]
        [Column("workerName")]
        public string WorkerName { get; set; }
                  
        /// <summary>
        /// POS机编码
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo { get; set; }
        /// <summary>
        /// 班次Id
        /// </summary>
        [JsonProperty(PropertyName = "shiftId")]
        [Column("shiftId")]
        public string ShiftId { get; set; }

        /// <summary>
        /// 班次编号
        /// </summary>
        [JsonProperty(PropertyName = "shiftNo")]
        [Column("shiftNo")]
        public string ShiftNo { get; set; }

        /// <summary>
        /// 班次名称
        /// </summary>
        [JsonProperty(PropertyName = "shiftName")]
        [Column("shiftName")]
        public string ShiftName { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        [JsonProperty(PropertyName = "memberId")]
        [Column("memberId")]
        public string MemberId { get; set; }
        
        /// <summary>
        /// 会员名称
        /// </summary>
        [JsonProperty(PropertyName = "memberName")]
        [Column("memberName")]
        public string MemberName { get; set; }
        
        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty(PropertyName = "mobile")]
        [Column("mobile")]
        public string Mobile { get; set; }
        
        /// <summary>
        /// 卡号
        /// </summary>
        [JsonProperty(PropertyName = "cardNo")]
        [Column("cardNo")]
        public string CardNo { get; set; }

        /// <summary>
        /// 支付方式编码
        /// </summary>
        [JsonProperty(PropertyName = "payNo")]
        [Column("payNo")]
        public string PayNo { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        [JsonProperty(PropertyName = "payName")]
        [Column("payName")]
        public string PayName { get; set; }


        /// <summary>
        /// 支出金额
        /// </summary>
        [JsonProperty(PropertyName = "debitMoney")]
        [Column("debitMoney")]
        public decimal DebitMoney { get; set; }


        /// <summary>
        /// 退款金额
        /// </summary>
        [JsonProperty(PropertyName = "refundMoney")]
        [Column("refundMoney")]
        public decimal RefundMoney { get; set; }
        
        /// <summary>
        /// 交易订单号
        /// </summary>
        [JsonProperty(PropertyName = "voucherNo")]
        [Column("voucherNo")]
        public string VoucherNo { get; set; }
          
        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Column("description")]
        public string Description { get; set; }

        /// <summary>
        ///  状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [Column("status")]
        public int Status { get; set; }
        

        /// <summary>
        /// 扩展字段1
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1 { get; set; }

        /// <summary>
        /// 扩展字段2
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2 { get; set; }

        /// <summary>
        /// 扩展字段3
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3 { get; set; }
    }
}
