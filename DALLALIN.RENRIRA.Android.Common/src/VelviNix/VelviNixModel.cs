using DALLALIN.RENRIRA.Android.Common;
using System;
using System.Collections.Generic;

namespace VelviNix
{
    #region 请求参数

    /// <summary>
    /// Base for every signed request; it carries the merchant code and a nonce that changes per
    /// instance.
    /// </summary>
    public class ApiParam
    {
        public ApiParam()
        {
            // The hash of a new GUID gives a signed 32-bit integer, so the nonce can start with
            // "-" and is at most 11 characters, e.g. "-1482093475".
            nonce_str = Guid.NewGuid().GetHashCode().ToString();
        }

        /// <summary>
        /// 获取参与签名的属性,属性值转换成string
        /// </summary>
        /// <returns></returns>
        internal SortedDictionary<string, string> ToSortedDictionaryForSign()
        {
            var dic = new SortedDictionary<string, string>();

            foreach (var property in TypeMetaDataManager.GetPublicProperties(this.GetType(), new[] { "sign" }))
            {
                var value = property.GetValue(this, null);
                // Value types are always included, so an int property of 0 is signed as "0", while
                // a null string is skipped.
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    // SortedDictionary orders keys with the default string comparer, so the
                    // signing order follows the property names and not their declaration order.
                    dic.Add(property.Name, value.ToString());
                }
            }

            return dic;
        }
        /// <summary>
        /// 商户号
        /// </summary>
        public string merchant_code { get; set; }

        /// <summary>
        /// 商户随机字符串(字母加数字5~32位)
        /// </summary>
        public string nonce_str { get; set; }
    }

    public class ApiResponse
    {
        public string order_no { get; set; }

        public string resp_code { get; set; }

        public string resp_msg { get; set; }

        public string result_code { get; set; }

        public string result_msg { get; set; }

        public string sign { get; set; }

        /// <summary>
        /// Success needs both the transport code and the business code to be "0"; either one alone
        /// is not enough.
        /// </summary>
        public bool BusinessSuccessful => resp_code == "0" && result_code == "0";

        /// <summary>
        /// Prefers the business message and falls back to the transport message when it is empty.
        /// </summary>
        public string Msg => string.IsNullOrEmpty(result_msg) ? resp_msg : result_msg;
    }

    public class BarcodePayOrderParam : ApiParam
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 订单金额 以分为单位
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// 通知URL
        /// </summary>
        public string notify_url { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        public string auth_code { get; set; }

        /// <summary>
        /// 订单描述
        /// </summary>
        public string body { get; set; }
    }

    public class BarcodePayOrderResult : ApiResponse
    {
        public string out_trade_no { get; set; }

        /// <summary>
        /// TD码内容
        /// </summary>
        public string td_code { get; set; }

        /// <summary>
        /// 交易接口内容
        /// </summary>
        public string jspay_info { get; set; }

        /// <summary>
        /// 交易接口url
        /// </summary>
        public string jspay_url { get; set; }

        /// <summary>
        /// 微信H5好支付跳转链接
        /// </summary>
        public string wap_url { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStaus status { get; set; }
    }

    /// <summary>
    /// Payload of the payment callback; CheckSign must run before its fields are trusted.
    /// </summary>
    public class CallBackParam
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string merchant_code { get; set; }

        /// <summary>
        /// 平台订单号
        /// </summary>
        public string order_no { get; set; }

        /// <summary>
        /// 外部订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 支付时间
        /// </summary>
        public string pay_time { get; set; }

        /// <summary>
        /// 支付状态：支付成功=1，支付中=2
        /// </summary>
        public OrderStaus status { get; set; }

        /// <summary>
        /// 订单金额总数，以分为单位
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// 订单支付方式(枚举 目前为1微信 2支付宝 3银联，当below_card为true时则返回 ：绑卡码支付时：支付账户类型，6银行卡，8借贷卡，9存折)
        /// </summary>
        public int pay_way { get; set; }

        /// <summary>
        /// 回调规则同一笔订单支付成功后进行3次通知，通知间隔为 3、4、5秒。通知超时时间为5秒。
        /// </summary>
        public string sign { get; set; }

        /// <summary>
        /// Serializes every property, including sign and the status enum as its number.
        /// </summary>
        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public void CheckSign(string aesKey)
        {
            CheckSign(this, aesKey);
        }

        /// <summary>
        /// Rebuilds the signed set from every property, drops sign and empty values, then hands the
        /// rest to Signer for comparison.
        /// </summary>
        private static void CheckSign(CallBackParam param, string aesKey)
        {
            //加密字段
            var model = new SortedDictionary<string, string>();
            var props = param.GetType().GetProperties();
            foreach (var property in props)
            {
                var value = property.GetValue(param, null);
                if (property.Name == nameof(status))
                {
                    // Status is signed as its numeric value, not its enum name; Enum.Parse throws
                    // if the name is not a defined OrderStaus member.
                    value = (int)Enum.Parse(typeof(OrderStaus), value.ToString());
                }
                // An int property of 0 becomes "0" and stays in the signed set; only null or empty
                // strings are removed below.
                model.Add(property.Name, value?.ToString());
            }
            // This check always passes because sign is a declared property; a missing sign value
            // becomes null and is removed as empty.
            if (!model.ContainsKey(nameof(sign)))
            {
                throw new ArgumentException($"缺少参数{nameof(sign)}");
            }

            //移除空值属性
            var removeKeys = new List<string> { nameof(sign) }; //sign不参与签名，需要移除
            foreach (var key in model.Keys)
            {
                // Keys are collected first and removed afterwards because changing the dictionary
                // while looping over its keys would throw.
                if (model[key] == null || string.IsNullOrEmpty(model[key]))
                {
                    removeKeys.Add(key);
                }
            }
            // Sign is always in the list, so it never takes part in the comparison.
            RemoveKeys(model, removeKeys.ToArray());

            //检查签名
            Signer.CheckSign(model, aesKey, param.sign);
        }

        /// <summary>
        /// Removes each listed key that is present; absent keys and an empty list are ignored.
        /// </summary>
        private static void RemoveKeys(SortedDictionary<string, string> source, params string[] keys)
        {
            if (keys == null || keys.Length == 0)
            {
                return;
            }

            for (int i = 0; i < keys.Length; i++)
            {
                var key = keys[i];
                if (source.ContainsKey(key))
                {
                    source.Remove(key);
                }
            }
        }

    }

    public class CloseOrderParam : ApiParam
    {
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string out_trade_no { get; set; }
    }

    public class CloseOrderResult : ApiResponse
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string merchant_code { get; set; }

        /// <summary>
        /// 订单状态 枚举 1:已支付    2:已关闭    3:未支付    4:转入退款    5:待支付
        /// </summary>
        public OrderStaus status { get; set; }

        /// <summary>
        /// 订单金额，以分为单位
        /// </summary>
        public string amount { get; set; }

        /// <summary>
        /// 微信支付方式(枚举 目前为1微信 2支付宝)
        /// <para>当below_card为true时则返回 ：绑卡码支付时：支付账户类型，6银行卡，8借贷卡，9存折</para>
        /// </summary>
        public int pay_way { get; set; }

        /// <summary> 商户平台订单号 </summary>
        public string out_trade_no { get; set; }
    }

    public class H5PayOrderParam : ApiParam
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public int pay_way { get; set; }

        /// <summary>
        /// 订单金额 以分为单位
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// 跳转url
        /// </summary>
        public string jump_url { get; set; }

        /// <summary>
        /// 通知URL
        /// </summary>
        public string notify_url { get; set; }

        /// <summary>
        /// 订单描述
        /// </summary>
        public string body { get; set; }
    }

    public class H5PayOrderResult : ApiResponse
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// TD码内容
        /// </summary>
        public string td_code { get; set; }

        /// <summary>
        /// 交易接口内容
        /// </summary>
        public string jspay_info { get; set; }

        /// <summary>
        /// 交易接口url
        /// </summary>
        public string jspay_url { get; set; }

        /// <summary>
        /// 微信H5好支付跳转链接
        /// </summary>
        public string wap_url { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStaus status { get; set; }
    }

    public class JsPayOrderParam : ApiParam
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 支付方式(1微信 2支付宝 8快捷 13京东 14QQ扫码)
        /// </summary>
        public int pay_way { get; set; }

        /// <summary>
        /// 订单金额 以分为单位
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        ///通知URL
        /// </summary>
        public string notify_url { get; set; }

        /// <summary>
        /// 订单描述
        /// </summary>
        public string body { get; set; }

        /// <summary>
        /// 微信支付-公众号支付/微信支付-服务窗支付/支付宝-服务窗支付/微信小程序支付时，需要传入用户openId
        /// </summary>
        public string openid { get; set; }

        /// <summary>
        /// 微信支付-公众号支付/微信支付-服务窗支付/支付宝-服务窗支付/微信小程序支付时，需要传入固定的应用id
        /// </summary>
        public string appid { get; set; }
        


        /// <summary>
        /// 是否是金豆抵现。1:普通支付；2:金豆抵现支付;为null表示该聚合不支持金豆抵现
        /// </summary>
        public sbyte? gold_plan_type { get; set; }
        /// <summary>
        /// 金豆规划接口地址
        /// </summary>
        public string gold_plan_url { get; set; }

        public string attach { get; set; }
    }

    public class JsPayOrderResult : ApiResponse
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// TD码内容
        /// </summary>
        public string td_code { get; set; }

        /// <summary>
        /// 交易接口内容
        /// </summary>
        public string jspay_info { get; set; }

        /// <summary>
        /// 交易接口url
        /// </summary>
        public string jspay_url { get; set; }

        /// <summary>
        /// 微信H5好支付跳转链接
        /// </summary>
        public string wap_url { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStaus status { get; set; }
    }

    public class QrCodePayOrderParam : ApiParam
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 支付方式 见枚举PayWay
        /// </summary>
        public int pay_way { get; set; }

        /// <summary>
        /// 订单金额 以分为单位
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// 通知URL
        /// </summary>
        public string notify_url { get; set; }

        /// <summary>
        /// 订单描述
        /// </summary>
        public string body { get; set; }
    }

    public class QrCodePayOrderResult : ApiResponse
    {

        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// TD码内容
        /// </summary>
        public string td_code { get; set; }

        /// <summary>
        /// 交易接口内容
        /// </summary>
        public string jspay_info { get; set; }

        /// <summary>
        /// 交易接口url
        /// </summary>
        public string jspay_url { get; set; }

        /// <summary>
        /// 微信H5好支付跳转链接
        /// </summary>
        public string wap_url { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStaus status { get; set; }
    }

    public class QueryOpenidParam : ApiParam
    {
        /// <summary>
        /// 应用ID
        /// </summary>
        public string appid { get; set; }

        /// <summary>
        /// 扫码枪扫码获取的授权码
        /// </summary>
        public string auth_code { get; set; }
    }

    public class QueryOpenidResult : ApiResponse
    {
        /// <summary>
        /// openid
        /// </summary>
        public string openid { get; set; }

        public string sub_openid { get; set; }
    }

    public class QueryOrderParam : ApiParam
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }
    }

    public class QueryOrderResult : ApiResponse
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string merchant_code { get; set; }

        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 支付时间
        /// </summary>
        public DateTime pay_time { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStaus status { get; set; }

        /// <summary>
        /// 订单金额总数，以分为单位
        /// </summary>
        public decimal amount { get; set; }

        /// <summary>
        /// 订单支付方式(枚举 目前为1微信 2支付宝 3银联,下同)
        /// </summary>
        public int pay_way { get; set; }
    }

    public class QueryRefundOrderParam : ApiParam
    {
        /// <summary>
        /// 商户退款单号
        /// </summary>
        public string out_refund_no { get; set; }
    }

    public class QueryRefundOrderResult : ApiResponse
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string merchant_code { get; set; }

        /// <summary>
        ///订单状态 枚举 1:已退款    2:退款失败    3:处理中    4:退款关闭    5:退款异常
        /// </summary>
        public OrderStaus status { get; set; }

        /// <summary>
        /// 商户原订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 平台退款订单号
        /// </summary>
        public string refund_no { get; set; }

        /// <summary>
        /// 商户退款单号
        /// </summary>
        public string out_refund_no { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public string refund_amount { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        public string total_amount { get; set; }

        /// <summary>
        /// 退款时间,如果退款没有成功返回0000-00-00 00:00:00
        /// </summary>
        public string refund_time { get; set; }
    }

    public class QuickPayOrderParam : ApiParam
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 订单金额 以分为单位
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// 通知URL
        /// </summary>
        public string notify_url { get; set; }

        /// <summary>
        /// 订单描述
        /// </summary>
        public string body { get; set; }

        /// <summary>
        /// 分期期数 枚举3，6，12
        /// </summary>
        public int installment_number { get; set; }
    }

    public class RefundParam : ApiParam
    {
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 商户退款单号
        /// </summary>
        public string out_refund_no { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public int refund_amount { get; set; }

        /// <summary>
        /// 支付时间（yyyyMMddHHmmss)
        /// </summary>
        public string pay_time { get; set; }
    }

    public class RefundResult : ApiResponse
    {
        /// <summary>
        /// 商户平台退款订单号
        /// </summary>
        public string out_refund_no { get; set; }

        /// <summary>
        ///商户原订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 平台退款订单号
        /// </summary>
        public string refund_no { get; set; }

        /// <summary>
        /// 订单总金额
        /// </summary>
        public string total_amount { get; set; }

        /// <summary>
        ///订单可退金额
        /// </summary>
        public string order_balance { get; set; }
    }

    /// <summary>
    /// Not derived from ApiParam through a shown send path; SyncOrderStatus takes a serialized body
    /// string instead.
    /// </summary>
    public class SyncOrderStatusParam : ApiParam
    {
        /// <summary>
        /// 微信公众号ID
        /// </summary>
        public string sub_appid { get; set; }

        /// <summary>
        ///商户门店编号
        /// </summary>
        public string out_shop_no { get; set; }

        /// <summary>
        /// 买家微信openid
        /// </summary>
        public string sub_openid { get; set; }

        /// <summary>
        /// 登录token
        /// </summary>
        public string login_token { get; set; }
        
        /// <summary>
        ///订单来源(1:自主下单  2:加盟口碑下单  3:加盟饿了么 4:餐易佳   5:支付宝外卖  6:加盟美团(加盟口碑) 7:加盟美团(加盟ai294) 8:加盟饿了么(加盟ai294) 9:加盟快的外卖(加盟ai294))
        /// </summary>
        public string order_entry { get; set; }

        /// <summary>
        /// 订单总金额  单位 分
        /// </summary>
        public int total_amount { get; set; }

        /// <summary>
        ///优惠金额  单位 分
        /// </summary>
        public int discount_amount { get; set; }

        /// <summary>
        ///用户实际须支付的金额  单位 分
        /// </summary>
        public int user_amount { get; set; }

        /// <summary>
        /// 订单状态 3:待支付    5:已支付    7:退款关闭   9:支付完成    11:订单取消    13:退款处理中    15:已退款    17:退款失败    19:转入退款    21:已撤销    23:支付异常
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 订单状态变更时间  yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string action_time { get; set; }

        /// <summary>
        /// 订单支付时间  yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string pay_time { get; set; }

        /// <summary>
        /// 聚合支付订单号   等于订单系统商户订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 第三方系统订单号
        /// </summary>
        public string out_order_no { get; set; }

        /// <summary>
        ///桌台号
        /// </summary>
        public string out_table_no { get; set; }

        /// <summary>
        ///（餐饮必填）用餐人数
        /// </summary>
        public int people_count { get; set; }

        /// <summary>
        ///平台商户号，非聚合支付商户号
        /// </summary>
        public string renrira_merchant_code { get; set; }

        /// <summary>
        ///菜品信息
        /// </summary>
        public List<SyncOrderDish> dish_list { get; set; }

    }

    public class SyncOrderDish
    {
        /// <summary>
        ///菜品编码  SPU编码
        /// </summary>
        public string out_dish_no { get; set; }

        /// <summary>
        /// 菜品名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 菜品价格，单位为分
        /// </summary>
        public int price { get; set; }

        /// <summary>
        /// 计量单位(份)
        /// </summary>
        public string unit { get; set; }

        /// <summary>
        /// 购买数量
        /// </summary>
        public decimal count { get; set; }

        /// <summary>
        /// 折扣数量
        /// </summary>
        public int discount { get; set; }

        /// <summary>
        /// 菜品类型   常规菜品：REGULAR_DISH 加价配菜： ADD_ON_DISH 折扣配菜 ：DISCOUNT_ADD_ON_DISH  赠送菜品 ：
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 菜品优先级(数字越大越靠前)
        /// </summary>
        public int priority { get; set; }

        /// <summary>
        ///菜品属性
        /// </summary>
        public SyncOrderDishProperties properties { get; set; }
    }

    public class SyncOrderDishProperties
    {
        /// <summary>
        ///口味
        /// </summary>
        public string taste { get; set; }

        /// <summary>
        ///菜系
        /// </summary>
        public string cuisine { get; set; }

        /// <summary>
        ///主材料
        /// </summary>
        public string main_material { get; set; }

        /// <summary>
        ///主辅料
        /// </summary>
        public string ingredients { get; set; }

        /// <summary>
        ///其他
        /// </summary>
        public string others { get; set; }
    }

    public class SyncOrderStatusResult : ApiResponse
    {
        /// <summary>
        ///错误码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        ///错误描述
        /// </summary>
        public string message { get; set; }
    }

    public class SyncOrderStatusDetail
    {
        /// <summary>
        ///具体出问题的域名
        /// </summary>
        public string field { get; set; }

        /// <summary>
        ///字段对应的值
        /// </summary>
        public string value { get; set; }

        /// <summary>
        ///字段问题
        /// </summary>
        public string issue { get; set; }

        /// <summary>
        ///问题字段位于那块数据当中
        /// </summary>
        public string location { get; set; }
    }

    public class WapPayOrderParam : ApiParam
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 订单金额 以分为单位
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public int pay_way { get; set; }

        /// <summary>
        /// 通知URL
        /// </summary>
        public string notify_url { get; set; }

        /// <summary>
        /// 订单描述
        /// </summary>
        public string body { get; set; }
    }

    public class WapPayOrderResult : ApiResponse
    {
        /// <summary>
        /// 商户平台订单号
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// TD码内容
        /// </summary>
        public string td_code { get; set; }

        /// <summary>
        /// 交易接口内容
        /// </summary>
        public string jspay_info { get; set; }

        /// <summary>
        /// 交易接口url
        /// </summary>
        public string jspay_url { get; set; }

        /// <summary>
        /// 微信H5好支付跳转链接
        /// </summary>
        public string wap_url { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStaus status { get; set; }
    }
    #endregion
}
