/*
 * Holds one operation log entry, mapped to the SQLite table pos_log and to JSON under matching
 * names. It records who acted (tenant, store, register, worker, authorizer), what was done
 * (action, module, trade, product, spec, amount) and the entry's upload state. It declares no
 * constructor, so the two property initializers on ServerId and UploadStatus are the only defaults
 * it adds. Every other member keeps its type default until set.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 日志
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [Table("pos_log")]
    public class Log : BaseEntity
    {
        /// <summary>
        /// 租户号
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        [Column("tenantId")]
        public string TenantId
        {
            get;
            set;
        }

        /// <summary>
        /// 门店号
        /// </summary>
        [JsonProperty(PropertyName = "storeNo")]
        [Column("storeNo")]
        public string StoreNo
        {
            get;
            set;
        }

        /// <summary>
        /// 收银机号
        /// </summary>
        [JsonProperty(PropertyName = "posNo")]
        [Column("posNo")]
        public string PosNo
        {
            get;
            set;
        }

        /// <summary>
        /// 员工号
        /// </summary>
        [JsonProperty(PropertyName = "workerNo")]
        [Column("workerNo")]
        public string WorkerNo
        {
            get;
            set;
        }

        /// <summary>
        /// 授权人编号
        /// </summary>
        [JsonProperty(PropertyName = "authNo")]
        [Column("authNo")]
        public string AuthNo
        {
            // Kept beside WorkerNo as a separate string, so an entry can name both the operator
            // and the person who authorized the action; it stays null when nothing sets it.
            get;
            set;
        } 

        /// <summary>
        /// 操作类型[授权，储值，外部充值，零售，微维修，微仓库]
        /// </summary>
        [JsonProperty(PropertyName = "action")]
        [Column("action")]
        public string Action
        {
            // Free text. The kinds listed in the summary are not enforced, so any string is
            // stored.
            get;
            set;
        }

        /// <summary>
        /// 模块
        /// </summary>
        [JsonProperty(PropertyName = "module")]
        [Column("module")]
        public string Module
        {
            get;
            set;
        }

        /// <summary>
        /// 交易号
        /// </summary>
        [JsonProperty(PropertyName = "tradeNo")]
        [Column("tradeNo")]
        public string TradeNo
        {
            get;
            set;
        }

        /// <summary>
        /// 商品编号
        /// </summary>
        [JsonProperty(PropertyName = "productNo")]
        [Column("productNo")]
        public string ProductNo
        {
            get;
            set;
        }

        /// <summary>
        /// 规格编号
        /// </summary>
        [JsonProperty(PropertyName = "specId")]
        [Column("specId")]
        public string SpecId
        {
            get;
            set;
        }

        /// <summary>
        /// 数量
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        [Column("amount")]
        public decimal Amount
        {
            // Sent and stored under the key amount; as a decimal with no initializer, it is 0 when
            // unset.
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(PropertyName = "memo")]
        [Column("memo")]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// 服务器数据ID[默认为空]
        /// </summary>
        [JsonProperty(PropertyName = "serverId")]
        [Column("serverId")]
        public string ServerId
        {
            // Starts as string.Empty rather than null, so a test for a missing server id must
            // treat both empty and null. Reading a JSON payload without serverId keeps this
            // initial value.
            get; set;
        } = string.Empty;

        /// <summary>
        /// 上传状态（0为未上传，1为上传中，2为上传完成，-1上传失败）
        /// </summary>
        [JsonProperty(PropertyName = "uploadStatus")]
        [Column("uploadStatus")]
        public int UploadStatus
        {
            // Initialized to -1, and that value also remains after reading a JSON object that
            // lacks uploadStatus. The numbers here mean other states than on
            // DepositOrder.UploadStatus, so code handling both entities needs separate constants.
            get;
            set;
        } = -1;

        /// <summary>
        /// 上传异常错误
        /// </summary>
        [JsonProperty(PropertyName = "uploadErrors")]
        [Column("uploadErrors")]
        public int UploadErrors
        {
            // An int with no initializer, so it starts at 0; nothing here increases it or resets
            // it after an upload succeeds.
            get;
            set;
        }

        /// <summary>
        /// 上传异常信息
        /// </summary>
        [JsonProperty(PropertyName = "uploadMessage")]
        [Column("uploadMessage")]
        public string UploadMessage
        {
            get;
            set;
        }

        /// <summary>
        /// 扩展值1
        /// </summary>
        [JsonProperty(PropertyName = "ext1")]
        [Column("ext1")]
        public string Ext1
        {
            // Ext1 to Ext3 carry no fixed meaning in this class and are stored and sent as given.
            get;
            set;
        }
        /// <summary>
        /// 扩展值2
        /// </summary>
        [JsonProperty(PropertyName = "ext2")]
        [Column("ext2")]
        public string Ext2
        {
            get;
            set;
        }
        /// <summary>
        /// 扩展值3
        /// </summary>
        [JsonProperty(PropertyName = "ext3")]
        [Column("ext3")]
        public string Ext3
        {
            get;
            set;
        }

        /// <summary>
        /// 门店ID
        /// </summary>
        [JsonProperty(PropertyName = "storeId")]
        [Column("storeId")]
        public string StoreId
        {
            // Store, worker, product and spec names are kept as text beside their ids and numbers.
            // The class does not look them up, so the entry keeps whatever names were set on it.
            get;
            set;
        }

        /// <summary>
        /// 员工姓名
        /// </summary>
        [JsonProperty(PropertyName = "workerName")]
        [Column("workerName")]
        public string WorkerName
        {
            get;
            set;
        }

        /// <summary>
        /// 商品名称
        /// </summary>
        [JsonProperty(PropertyName = "productName")]
        [Column("productName")]
        public string ProductName
        {
            get; set;
        }

        /// <summary>
        /// 规格名称
        /// </summary>
        [JsonProperty(PropertyName = "specName")]
        [Column("specName")]
        public string SpecName
        {
            get; set;
        }

        /// <summary>
        /// 门店名称
        /// </summary>
        [JsonProperty(PropertyName = "storeName")]
        [Column("storeName")]
        public string StoreName
        {
            get;
            set;
        }
    }
}
