/*
 * Holds the order logic of a point-of-sale cashier. It builds new orders, order lines and pay
 * records from the cached tenant, store, shift and worker data, finds payment gateway parameters,
 * works out the rounding-off (maling) amount, and keeps a power-off protection copy of the order
 * in progress. That copy lives in LocalBackOrder and in the single-slot powerOffOrders queue.
 * WritePowerOffOrderFile writes it to one fixed file on a background task under powerOffOrderLock,
 * and DeletePowerOffOrderFile clears both the memory copy and the file. At startup LoadLocalOrder
 * reads the file back and drops it if the order is already saved, and LoadUnFinishedOrder only
 * returns that in-memory copy, so LoadLocalOrder must run first for a restart to recover anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 订单业务类,处理一些订单业务
    /// </summary>
    public partial class OrderBusiness : BaseBusiness
    {


        #region 初始化

        private bool? _canSendTotalAmountToGuestShow;

        public static OrderBusiness Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new OrderBusiness();
                        }
                    }
                }
                return _instance;
            }
        }

        // 公开：结账窗体存入零钱时自建一个实例（ChangeWalletAsync 不用实例的状态）
        public OrderBusiness()
        {

        }
        #endregion
        #region 订单断电保护

        /// <summary>
        /// Sets LocalBackOrder at once, so LoadUnFinishedOrder sees the newest order before the
        /// file write finishes. orderId is used only in the log text.
        /// </summary>
        public void WritePowerOffOrderFile(string orderId, OrderObject order)
        {
            LocalBackOrder = order;

            //订单队列仅保留最后一笔数据
            powerOffOrders.Clear();
            powerOffOrders.Enqueue(order);
            // Fire and forget: the caller does not wait for the write, and write errors are only
            // logged inside the task.
            Task.Run(() =>
            {
                lock (powerOffOrderLock)
                {
                    // The queue can be empty because an earlier task already wrote this order or
                    // because DeletePowerOffOrderFile cleared it. In both cases nothing is
                    // written.
                    if (!powerOffOrders.TryDequeue(out var queueOrder))
                    {
                        return;
                    }
                    // The order is serialized when the task runs, not when the method was called,
                    // so changes made to the object in between are included in the file.
                    string powerOffOrderStr = JsonUtils.Serialize(queueOrder);
                    LogUtil.Info($"收银订单(断电保护)<{orderId}>准备写入文件系统");

                    try
                    {
                        string filePath = BusinessConsts.PowerOffOrderFileDataPath;
                        if (!Directory.Exists(filePath))
                        {
                            Directory.CreateDirectory(filePath);
                        }
                        // Each write replaces the whole file "protectPoweroffOrder", the same name
                        // that DeletePowerOffOrderFile removes and CheckLocalOrderExists reads, so
                        // the file only ever holds the latest snapshot.
                        File.WriteAllText(Path.Combine(filePath, "protectPoweroffOrder"), powerOffOrderStr);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error("收银订单(断电保护)写入文件系统异常" + ex.Message);
                    }
                    finally
                    {
                        // Runs even when the write fails, so the in-memory copy is replaced with a
                        // clone. This is the object state when the task runs, not when the method
                        // was called. A copy cleared (DeletePowerOffOrderFile) or replaced by a later
                        // write since this call stays as it is.
                        if (ReferenceEquals(LocalBackOrder, order)) LocalBackOrder = order.DeepCloneByEmit();
                    }
                }
            });
        }

        /// <summary>
        /// Clears the memory copy right away but deletes the file on a background task. The delete
        /// takes powerOffOrderLock, so a write task that already holds the lock finishes first and
        /// its file is then removed. isCatchEx only wraps the clearing and scheduling: an error
        /// from File.Delete happens on the background thread and does not reach this try.
        /// </summary>
        public void DeletePowerOffOrderFile(bool isCatchEx = true)
        {
            Action fun = () =>
            {
                powerOffOrders.Clear();
                LocalBackOrder = null; // 内存中的断电保护订单一并清除（LoadUnFinishedOrder 读它）
                Task.Run(() =>
                {

                    lock (powerOffOrderLock)
                    {
                        string filePath = Path.Combine(BusinessConsts.PowerOffOrderFileDataPath, "protectPoweroffOrder");
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                            LogUtil.Info("从文件系统中删除收银订单(断电保护)");
                        }
                        // Clearing again under the lock also drops any order queued since the
                        // outer clear. That write's task then finds the queue empty and writes no
                        // file.
                        powerOffOrders.Clear();
                    }
                });
            };

            if (isCatchEx)
            {
                try
                {
                    fun();
                }
                catch (Exception ex)
                {
                    LogUtil.Error("删除收银订单(断电保护)发生异常" + ex.Message);
                }
            }
            else
            {
                fun();
            }
        }

        /// <summary>
        /// Returns true only when Get finds a stored order with the same Id, which
        /// CheckLocalOrderExists takes to mean the order was already checked out. A null order or
        /// any exception gives false, so if the lookup fails the protection copy is kept.
        /// </summary>
        private async Task<bool> OrderCheckOutEnable(OrderObject orderObject)
        {
            bool result = false;

            try
            {
                if (orderObject != null)
                {
                    var savedOrder = await Get<OrderObject>(x => x.Id == orderObject.Id);
                    if (savedOrder != null)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error($"判断保存的收银订单(断电保护)是否为已结账订单发生异常{ex}");
            }

            return result;
        }
        #endregion

        #region 业务处理
        /// <summary>
        /// 开启或关闭连续开关->进入此页面则开启连续称重开关
        /// 扦样机称重时,可连续称重,扦样
        /// </summary>
        /// <returns></returns>
        public static async Task ChangeWeightContinueSwitch()
        {
            try
            {
                //重量连续开关，用在依乐芙连续称重扦样
                var value = BusinessDataCache.Cache.GlobalConfigBoolValue("enableWeightContinue");
                // Flips the stored flag: it reads the current value and saves the opposite under
                // the "steelyard" group, for example true saves "0". Errors are logged and
                // swallowed, so the caller is not told when the save fails.
                await BusinessDataCache.Cache.SaveConfig("steelyard", "enableWeightContinue", value ? "0" : "1");
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "开启或关闭连续开关发生异常");
            }
        }

        /// <summary>
        /// 连续称重标志,返回true代表可以连续称重
        /// 扦样机称重时,首先检查该方法判断是否启动连续称重
        /// </summary>
        /// <returns></returns>
        public bool WeightContinueSwitch()
        {
            //1) 如果SteelyardEnable不为true，则直接返回false，连续称重不可用
            //2) 如果SteelyardEnable为true，则使用后续判断依据确定是否允许连译称重
            if(BusinessDataCache.Cache.GlobalConfigBoolValue("SteelyardEnable") == false)
            {
                return false;
            }
            //1) 是否支持连续称重（"enableWeightContinue"是否为false），“开启连续称重”
            return BusinessDataCache.Cache.GlobalConfigBoolValue("enableWeightContinue");
        }


        /// <summary>
        /// Item1 tells whether it succeeded, Item2 holds the error message and Item3 the parameter.
        /// The grouped parameters (PaymentGroupParameters) are tried first, but only for the four
        /// listed business types. Any other case falls through to the PaymentParameters list.
        /// </summary>
        public Tuple<bool, string, PaymentParameter> GetPayParameter(PayParameterSignEnum sign, OnLinePayBusTypeEnum busType)
        {
            string signName = string.Empty;
            // signName is used only in the error text. Any sign other than Alipay or WeChat gets
            // the default label.
            switch (sign)
            {
                case PayParameterSignEnum.Alipay:
                    signName = "支付宝";
                    break;
                case PayParameterSignEnum.WeChat:
                    signName = "微信";
                    break;
                default:
                    signName = "聚好付";
                    break;
            }

            Tuple<bool, string, PaymentParameter> result = null;

            var data = BusinessDataCache.Cache.PaymentParameters;

            //2023.02.01 RFID-R标准3.0版本以上调整为读取payType
            var payType = BusinessDataCache.Cache.PaymentGroupParameters;

            PaymentParameter paymentParameter = null;
            if (payType != null && payType.Count > 0)
            {
                switch (busType)
                {
                    case OnLinePayBusTypeEnum.前台:
                    case OnLinePayBusTypeEnum.会员充值:
                    case OnLinePayBusTypeEnum.在线商城储值卡充值:
                    case OnLinePayBusTypeEnum.在线商城前台:
                        // sign.ToString() gives the enum member name, for example "Alipay", which
                        // is matched against the stored Sign string. Only gateway entries
                        // (LocalFlag 0) are searched here.
                        var pay = payType.FirstOrDefault(x => x.LocalFlag == 0 && x.Sign == sign.ToString());

                        if (pay != null)
                        {
                            // The matching group entry is copied field by field into a new
                            // PaymentParameter, so callers get the same type from either source.
                            paymentParameter = new PaymentParameter()
                            {
                                Body = pay.Body,
                                CertText = pay.CertText,
                                Enabled = pay.Enabled,
                                Id = pay.Id,
                                LocalFlag = pay.LocalFlag,
                                No = pay.No,
                                Sign = pay.Sign,
                                StoreId = pay.StoreId,
                                TenantId = pay.TenantId
                            };
                        }

                        // A miss here sets a failure result, so the fallback below is skipped for
                        // these business types.
                        if (paymentParameter == null)
                        {
                            result = new Tuple<bool, string, PaymentParameter>(false, $"未配置{signName}支付参数", null);
                            break;
                        }
                        result = new Tuple<bool, string, PaymentParameter>(true, "", paymentParameter);
                        break;
                    default:
                        break;
                }
            }

            // result is still null when the group list is empty or when busType is not one of the
            // four handled cases.
            if (result == null)
            {
                //先判断优先使用本地参数, 没有在使用支付网关参数
                if (data != null)
                {
                    // If any local entry (LocalFlag 1) exists, only local entries are searched for
                    // every sign. For example, a local Alipay entry plus a WeChat entry that
                    // exists only as a gateway entry makes the WeChat lookup fail.
                    if (data.Exists(x => x.LocalFlag == 1))
                    {
                        paymentParameter = data.FirstOrDefault(x => x.LocalFlag == 1 && x.Sign == sign.ToString());
                    }
                    else
                    {
                        paymentParameter = data.FirstOrDefault(x => x.LocalFlag == 0 && x.Sign == sign.ToString());
                    }

                    if (paymentParameter == null)
                    {
                        result = new Tuple<bool, string, PaymentParameter>(false, $"未配置{signName}支付参数", null);
                    }
                    else
                    {
                        result = new Tuple<bool, string, PaymentParameter>(true, "", paymentParameter);
                    }
                }
                else
                {
                    result = new Tuple<bool, string, PaymentParameter>(false, $"未配置{signName}支付参数", null);
                }
            }

            return result;
        }

        /// <summary>
        /// Throws through ThrowMsgExIF with the lookup message when no parameter is found.
        /// Otherwise it reads the channel and keys from the JSON Body and runs Check on the model
        /// before returning it.
        /// </summary>
        public PayParameterVModel GetPayParameterVModel(PayParameterSignEnum sign, OnLinePayBusTypeEnum busType)
        {
            Tuple<bool, string, PaymentParameter> parameterResult = GetPayParameter(sign, busType);
            ThrowMsgExIF(!parameterResult.Item1, parameterResult.Item2);

            // Body must be a JSON object. A key that is missing becomes an empty string, and any
            // value present is turned into text with ToString.
            var body = JsonUtils.Deserialize<Dictionary<string, object>>(parameterResult.Item3.Body);

            string channel = body.ContainsKey("channel") ? body["channel"].ToString() : "";
            string merchantCode = body.ContainsKey("merchant_code") ? body["merchant_code"].ToString() : "";
            string aesSecret = body.ContainsKey("aes_secret") ? body["aes_secret"].ToString() : "";
            string rsaPrivatekey = body.ContainsKey("rsa_privatekey") ? body["rsa_privatekey"].ToString() : "";

            var payPrameter = new PayParameterVModel()
            {
                Channel = channel,
                MerchantCode = merchantCode,
                AesSecret = aesSecret,
                RsaPrivatekey = rsaPrivatekey
            };

            payPrameter.Check();

            return payPrameter;
        }

        /// <summary>
        /// 尾零计算
        /// </summary>
        /// <param name="amount"></param>
        /// <returns></returns>
        public decimal CalculateMaling(decimal amount, string _rule = "malingRule", string enalble = "malingEnable")
        {
            decimal result = 0;
            // Returns 0 when the enable flag is off or the rule text is empty. If Enum.TryParse
            // fails, malingRule keeps the enum's default value and that rule is applied.
            if (BusinessDataCache.Cache.GlobalConfigBoolValue(enalble))
            {
                var _value = BusinessDataCache.Cache.GetConfigStringValue(_rule);
                if (!string.IsNullOrEmpty(_value))
                {
                    Enum.TryParse(_value, out MalingEnums malingRule);
                    result = CalculateMaling(malingRule, amount);
                }
            }

            return result;
        }

        /// <summary>
        /// 尾零金额计算规则，数值部分
        /// </summary>
        /// <param name="malingRule"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public static decimal CalculateMaling(MalingEnums malingRule, decimal amount)
        {
            // The result is the amount minus the rounded target, that is, the part to be wiped
            // off. A positive value means rounding down and a negative value means rounding up. A
            // rule not listed below returns the whole amount unchanged.
            var aveAmount = amount; //总金额取整结果, 用总金额 - 取整结果,则抹零值
            switch (malingRule)
            {
                case MalingEnums.Round:
                    {
                        // Rounds to the nearest yuan with halves going up: 12.50 rounds to 13 and
                        // gives -0.50, while 12.49 rounds to 12 and gives 0.49.
                        aveAmount = amount - Math.Round(amount, 0, MidpointRounding.AwayFromZero);
                        break;
                    }
                case MalingEnums.向下抹零到元:
                    {
                        // Drops the fraction: 12.37 gives 0.37.
                        aveAmount = amount - Math.Floor(amount);
                        break;
                    }
                case MalingEnums.TruncPlus:
                    {
                        // Ceiling to the yuan: 12.37 goes to 13 and gives -0.63, while 12.00 stays
                        // 12 and gives 0.
                        aveAmount = Math.Floor(amount);

                        if (amount > aveAmount) aveAmount += 1;

                        aveAmount = amount - aveAmount;
                        break;
                    }
                case MalingEnums.Mantissa2Round:
                    {
                        // Rounds to one decimal with halves going up: 12.35 rounds to 12.4 and
                        // gives -0.05.
                        aveAmount = amount - Math.Round(amount, 1, MidpointRounding.AwayFromZero);
                        break;
                    }
                case MalingEnums.Mantissa2Trunc:
                    {
                        // Truncates to one decimal: 12.37 goes to 12.3 and gives 0.07.
                        aveAmount = amount - Math.Floor(amount * 10) / 10;
                        break;
                    }
                case MalingEnums.向上抹零到角:
                    {
                        // Ceiling to one decimal: 12.31 goes to 12.3, then to 12.4, giving -0.09.
                        // An exact 12.30 gives 0.
                        aveAmount = Math.Floor(amount * 10) / 10;

                        if (amount > aveAmount) aveAmount += 0.1M;

                        aveAmount = amount - aveAmount;
                        break;
                    }
                case MalingEnums.Mantissa0_5Trunc:
                    {
                        // Truncates down to the nearest whole or half yuan: 12.70 goes to 12.5 and
                        // gives 0.20, while 12.30 goes to 12 and gives 0.30.
                        aveAmount = Math.Floor(amount);
                        if (amount - aveAmount >= 0.5M)
                        {
                            aveAmount = amount - (aveAmount + 0.5M);
                        }
                        else
                        {
                            aveAmount = amount - aveAmount;
                        }
                        break;
                    }
                case MalingEnums.向上抹零到5角:
                    {
                        // Rounds up to the next whole or half yuan: 12.70 goes to 13 and gives
                        // -0.30, 12.30 goes to 12.5 and gives -0.20, and 12.50 gives 0.
                        aveAmount = Math.Floor(amount);
                        if (amount - aveAmount > 0.5M)
                        {
                            aveAmount = amount - (aveAmount + 1);
                        }
                        else
                        {
                            // Whole amounts return 0 early. Without this step, 12.00 would go to
                            // 12.5 and give -0.50.
                            if (amount == 0 || amount - aveAmount == 0)
                            {
                                return 0;
                            }
                            aveAmount = amount - (aveAmount + 0.5M);
                        }

                        break;
                    }
                case MalingEnums.向下抹零到5元:
                    {
                        // Truncates down to a multiple of 5 yuan: 23.40 floors to 23, 23 % 5 = 3
                        // gives 20, and the result is 3.40.
                        aveAmount = Math.Floor(amount);

                        if (aveAmount % 5 != 0)
                        {
                            aveAmount = aveAmount - (aveAmount % 5);
                        }

                        aveAmount = amount - aveAmount;
                        break;
                    }
                case MalingEnums.Mantissa10Trunc:
                    {
                        // Truncates to a multiple of 10 yuan: 123.45 goes to 120 and gives 3.45.
                        aveAmount = Math.Floor(amount);

                        if (aveAmount % 10 != 0)
                        {
                            aveAmount = aveAmount - (aveAmount % 10);
                        }

                        aveAmount = amount - aveAmount;
                        break;
                    }
                case MalingEnums.Mantissa100Trunc:
                    {
                        // Truncates to a multiple of 100 yuan: 123.45 goes to 100 and gives 23.45.
                        aveAmount = Math.Floor(amount);

                        if (aveAmount % 100 != 0)
                        {
                            aveAmount = aveAmount - (aveAmount % 100);
                        }

                        aveAmount = amount - aveAmount;
                        break;
                    }
            }

            return aveAmount;
        }

        /// <summary>
        /// Builds one line per product spec from newMaster. A null or empty SpecList returns false
        /// with an empty message and an empty list. If an exception occurs, the lines built so far
        /// are returned with state false.
        /// </summary>
        public Tuple<bool, string, List<OrderItem>> GenerateQuickInventoryOrderItem(OrderObject orderObject, ProductExt product, OrderItem newMaster)
        {
            bool state = false;
            string message = string.Empty;

            List<OrderItem> subItem = new List<OrderItem>();

            var orderNo = newMaster.OrderNo;

            try
            {
                if (product.SpecList != null && product.SpecList.Count > 0)
                {
                    foreach (var spec in product.SpecList)
                    {
                        // The Id is not reassigned, so with a single spec Group takes the Id that
                        // the clone carries.
                        var item = newMaster.DeepCloneByEmit();
                        item.SpecId = spec.Id;
                        item.SpecName = spec.Specification;
                        item.SalePrice = spec.SalePrice;
                        item.Price = spec.SalePrice;
                        item.OrderNo = orderNo;
                        item.Group = item.Id;

                        // With several specs, the first line keeps the master's OrderNo and each
                        // next line gets one more, for example 5, 6, 7. Each line is grouped by
                        // its SpecId.
                        if (product.SpecList.Count > 1)
                        {
                            orderNo = orderNo + 1;
                            item.Group = item.SpecId;
                        }

                        item.SuitId = "";
                        item.SuitAddPrice = 0;
                        item.SuitQuantity = 0;
                        item.SuitAmount = 0;
                        item.RowType = OrderRowType.普通;
                        item.DiscountAmount = 0;
                        item.Underline = 1;
                        item.Flavor = 0;
                        item.ParentId = "";
                        item.Scheme = "";
                        item.FlavorAmount = 0;
                        item.FlavorDiscountAmount = 0;
                        item.FlavorReceivableAmount = 0;
                        item.FlavorNames = "";
                        // Lines start with quantity 0 and no suit, flavor, discount or gift data,
                        // so only their spec and price come from the product.
                        item.Quantity = 0;
                        item.RefundQuantity = 0;
                        item.GiftQuantity = 0;
                        item.GiftReason = string.Empty;

                        subItem.Add(item);

                        state = true;
                        message = "执行成功";
                    }
                }
            }
            catch (Exception ex)
            {
                state = false;
                message = "单品点单处理发生异常";
                LogUtil.Error(ex, message);
            }
            return new Tuple<bool, string, List<OrderItem>>(state, message, subItem);
        }

        /// <summary>
        ///  初始化订单商品表对象,设置默认属性
        /// </summary>
        /// <returns></returns>
        public OrderItem NewOrderItem(OrderObject orderObject, ProductExt product, OrderItemJoinType joinType)
        {
            // Id comes from the snowflake generator, and the constructor receives the
            // "pos_show_product_spec" line sales setting.
            var orderItem = new OrderItem(BusinessDataCache.Cache.GetLineSalesSetting("pos_show_product_spec"))
            {
                Id = SnowFlakeUtil.GetId().ToString(),
                TenantId = BusinessDataCache.Cache.Authc.TenantId,
                OrderId = orderObject.Id,
                TradeNo = orderObject.TradeNo
            };
            // The line number follows the current count: an order with 3 items gives 4, and a null
            // Items list gives 1.
            orderItem.OrderNo = orderObject.Items != null ? orderObject.Items.Count + 1 : 1;
            //商品价格
            orderItem.SalePrice = product.SalePrice;
            //最低保价
            orderItem.MinPrice = product.MinPrice;
            //会员价
            orderItem.VipPrice = product.VipPrice;
            //会员价2
            orderItem.VipPrice2 = product.VipPrice2;
            //会员价3
            orderItem.VipPrice3 = product.VipPrice3;
            //会员价4
            orderItem.VipPrice4 = product.VipPrice4;
            //会员价5
            orderItem.VipPrice5 = product.VipPrice5;
            //批发价
            orderItem.BatchPrice = product.BatchPrice;
            //其它价
            orderItem.OtherPrice = product.OtherPrice;
            //进货价
            orderItem.PurPrice = product.PurPrice;
            //默认为商品价格
            orderItem.Price = product.SalePrice;
            //默认为商品价格
            orderItem.DiscountPrice = orderItem.Price;
            //进货规格
            orderItem.PurchaseSpec = product.PurchaseSpec;

            //商品信息
            orderItem.ProductId = product.Id;
            //条码
            orderItem.BarCode = product.BarCode;
            //商品货号
            orderItem.SubNo = product.SubNo;
            //商品全称
            orderItem.ProductName = product.Name;
            //商品简称
            orderItem.ShortName = product.ShortName;
            //规格信息
            orderItem.SpecId = product.SpecId;
            orderItem.SpecName = product.SpecName;
            //分类信息
            orderItem.CategoryId = product.CategoryId;
            orderItem.CategoryNo = product.CategoryNo;
            orderItem.CategoryName = product.CategoryName;
            //单位信息
            orderItem.ProductUnitId = product.UnitId;
            orderItem.ProductUnitName = product.UnitName;
            //品牌
            orderItem.BrandId = product.BrandId;
            orderItem.BrandName = product.BrandName;
            //供应商
            orderItem.SupplierId = product.SupplierId;
            orderItem.SupplierName = product.SupplierName;

            orderItem.ProductType = product.Type;

            orderItem.ForeDiscount = product.ForeDiscount;
            orderItem.ForeBargain = product.ForeBargain;
            orderItem.WeightFlag = product.WeightFlag;
            orderItem.WeightWay = product.WeightWay;
            orderItem.PointFlag = product.PointFlag;
            orderItem.PointValue = product.PointValue;
            orderItem.LabelPrintFlag = product.LabelPrintFlag;
            orderItem.ForeGift = product.ForeGift;
            orderItem.StockFlag = product.StockFlag;
            orderItem.BatchStockFlag = product.BatchStockFlag;
            orderItem.PromotionFlag = product.PromotionFlag;
            orderItem.PurchaseTax = product.PurchaseTax;
            orderItem.ManagerType = product.ManagerType;
            orderItem.SaleTax = product.SaleTax;
            orderItem.LyRate = product.LyRate;

            //创建信息
            orderItem.CreateUser = BusinessConsts.Worker.Name;
            orderItem.CreateDate = DateTimeUtil.GetNowFormat();

            //行类型初始为商品
            orderItem.RowType = OrderRowType.普通;

            orderItem.PosNo = BusinessDataCache.Cache.Authc.PosNo;

            orderItem.CashierAction = orderObject.CashierAction;

            // Empty lists let later promotion, flavor and pay code add entries without null
            // checks.
            orderItem.Promotions = new List<PromotionItem>();

            orderItem.Flavors = new List<FlavorItem>();

            orderItem.ItemPayList = new List<OrderItemPay>();

            //标记为输入还是扫描
            orderItem.JoinType = joinType;
            orderItem.ProductExt = product;
            // A new line starts with quantity 1, and its Price and DiscountPrice start at the
            // product's SalePrice.
            orderItem.Quantity = 1;

            return orderItem;
        }

        /// <summary>
        ///  初始化订单对象,设置默认属性
        /// </summary>
        /// <returns></returns>
        public OrderObject NewOrderObject()
        {
            OrderObject orderObject = new OrderObject();
            return OrderObjectSetValue(orderObject);
        }       

        /// <summary>
        /// 初始化订单对象并带上会员
        /// </summary>
        public OrderObject NewOrderObject(Member member)
        {
            OrderObject orderObject = NewOrderObject();
            // The member is attached after the full default setup.
            orderObject.Member = member;
            return orderObject;
        }

        /// <summary>
        /// 加载断电保护订单
        /// </summary>
        public OrderObject LoadUnFinishedOrder()
        {
            try
            {
                // Only the in-memory copy is returned; the file is not read here. The copy is null
                // until LoadLocalOrder or WritePowerOffOrderFile sets it, and null again after
                // DeletePowerOffOrderFile.
                return LocalBackOrder;
            }
            catch (Exception ex)
            {
                LogUtil.Error($"加载收银订单(断电保护)发生异常:{ex}");
            }

            return null;
        }

        /// <summary>
        /// 加载断电保护订单
        /// </summary>
        public async Task LoadLocalOrder()
        {
            // Replaces the memory copy with what the file holds. The result is null when there is
            // no file or the order is already saved. Read or parse errors from
            // CheckLocalOrderExists are not caught and reach the caller.
            LocalBackOrder = await CheckLocalOrderExists();
        }

        /// <summary>
        /// 检查系统是否存在要恢复的订单
        /// </summary>
        /// <returns></returns>
        private async Task<OrderObject> CheckLocalOrderExists()
        {
            var filePath = Path.Combine(BusinessConsts.PowerOffOrderFileDataPath, "protectPoweroffOrder");

            //系统存在断电保护订单
            if (File.Exists(filePath))
            {
                string readText = await File.ReadAllTextAsync(filePath);
                var orderObject = JsonUtils.Deserialize<OrderObject>(readText);

                if (orderObject != null)
                {
                    LogUtil.Info("从文件系统中加载收银订单(断电保护)<" + orderObject.Id + ">");

                    //判断断点保护订单是否已经结账
                    if (await OrderCheckOutEnable(orderObject))
                    {
                        // A saved order is not offered for recovery, but its file is left in place
                        // here.
                        orderObject = null;
                    }
                }
                return orderObject;
            }

            return null;
        }

        /// <summary>
        /// 取消恢复订单
        /// </summary>
        public void CancelUnFinishedOrder()
        {
            //删除断电保护文件
            DeletePowerOffOrderFile();
        }

        /// <summary>
        /// 恢复在线支付到初始化
        /// </summary>
        /// <param name="orderObject"></param>
        public void RestoreOnlinePayToInit(OrderObject orderObject)
        {
            // Applies only to unpaid orders (等待付款) that hold Alipay or WeChat pays.
            if (orderObject.Pays != null && orderObject.OrderStatus == OrderStatus.等待付款)
            {
                var onlinePays = orderObject.Pays.FindAll(t => t.No == BusinessConsts.PAYMODE_CODE_ALIPAY || t.No == BusinessConsts.PAYMODE_CODE_WEIXIN);
                if (onlinePays.Count > 0)
                {
                    if (orderObject.Pays != null && orderObject.OrderStatus == OrderStatus.等待付款)
                    {
                        var pays = orderObject.Pays.FindAll(t => t.No == BusinessConsts.PAYMODE_CODE_ALIPAY || t.No == BusinessConsts.PAYMODE_CODE_WEIXIN);
                        if (pays.Count > 0)
                        {
                            // Sets the pay log rows with status 1 back to 0. The parameters are
                            // bound in order: the first ? takes PayNo and the second takes the pay
                            // type No.
                            string sql = "UPDATE pos_online_pay_log SET payStatus=0 WHERE payNo=? AND payStatus=1 AND payTypeNo=?";
                            foreach (var item in pays)
                            {
                                ExecuteNoneQuery(sql, item.PayNo, item.No);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 订单对象初始化
        /// </summary>
        /// <param name="orderObject"></param>
        /// <returns></returns>
        public OrderObject OrderObjectSetValue(OrderObject orderObject)
        {
            // Overwrites the identity, store, worker and shift fields of the order passed in, and
            // replaces Items, Pays, Promotions and WeightContinueItems with new empty lists, so
            // passing an existing order drops its lines. BusinessConsts.Worker,
            // BusinessConsts.Shift and Authc must be set before this runs.
            orderObject.Id = SnowFlakeUtil.GetId().ToString();
            orderObject.TenantId = BusinessDataCache.Cache.Authc.TenantId;

            orderObject.ObjectId = ObjectId.GenerateNewStringId();
            orderObject.StoreId = BusinessDataCache.Cache.Authc.StoreId;
            orderObject.StoreNo = BusinessDataCache.Cache.Authc.StoreNo;
            orderObject.StoreName = BusinessDataCache.Cache.Authc.StoreName;
            orderObject.WorkerNo = BusinessConsts.Worker.No;
            orderObject.WorkerName = BusinessConsts.Worker.Name;
            orderObject.PosNo = BusinessDataCache.Cache.Authc.PosNo;
            orderObject.TenantId = BusinessDataCache.Cache.Authc.TenantId;
            orderObject.CashierAction = CashierAction.Create;
            orderObject.MacAddress = AndroidHelper.GetMacAddress();
            orderObject.IpAddress = AndroidHelper.GetIPAddress();
            orderObject.DeviceName = AndroidHelper.GetDeviceName();
            orderObject.ShiftId = BusinessConsts.Shift.Id;
            orderObject.ShiftNo = BusinessConsts.Shift.No;
            orderObject.ShiftName = BusinessConsts.Shift.Name;
            orderObject.CreateDate = DateTimeUtil.GetNowFormat();
            orderObject.CreateUser = BusinessConsts.Worker.Name;
            orderObject.Weeker = DateTimeUtil.GetChineseWeekOfDay(System.DateTime.Now);
            orderObject.Weather = string.Empty;
            orderObject.SaleDate = DateTimeUtil.GetNowFormat();
            orderObject.PostWay = PostWay.SelfLift;
            // New orders start unpaid. RestoreOnlinePayToInit checks for this same status.
            orderObject.OrderStatus = OrderStatus.等待付款;
            orderObject.PaymentStatus = OrderPaymentStatus.None;
            orderObject.Items = new List<OrderItem>();
            orderObject.Pays = new List<OrderPay>();
            orderObject.Promotions = new List<PromotionOrder>();
            orderObject.WeightContinueItems = new List<OrderItem>();
            orderObject.IsPlus = 0;
            return orderObject;
        }
        /// <summary>
        /// 获取支付方式
        /// </summary>
        /// <param name="no">支付分式单号:01~09</param>
        /// <param name="allowDisabled">是否允许包含停用的支付方式</param>
        /// <returns></returns>
        public static PayMode GetPayMode(string no, bool allowDisabled = false)
        {
            // By default only pay modes with FrontFlag 1 are matched, and allowDisabled drops that
            // filter. It returns the first entry with that No, or null when the cache is null or
            // nothing matches.
            PayMode peyMode = null;
            var data = BusinessDataCache.Cache.PayTypes;
            if (data != null)
            {
                if (allowDisabled)
                {
                    peyMode = data.FirstOrDefault(x => x.No == no);
                }
                else
                {
                    peyMode = data.FirstOrDefault(x => x.No == no && x.FrontFlag == 1);
                }
            }
            return peyMode;
        }

        /// <summary>
        /// 订单支付对象初始化
        /// </summary>
        /// <param name="pay"></param>
        /// <param name="orderObject"></param>
        /// <returns></returns>
        public Tuple<bool, string, OrderPay> OrderPaySetValue(OrderPay pay, OrderObject orderObject)
        {
            //支付方式
            PayMode peyMode = GetPayMode(pay.No);
            if (peyMode == null)
            {
                peyMode = new PayMode()
                {
                    No = pay.No,
                    Name = pay.Name,
                    IncomeFlag = 1,
                    PointFlag = 1,
                };
                LogUtil.Error($"云端未设置[{pay.No}]{pay.Name}支付方式");
            }
            pay.Id = SnowFlakeUtil.GetId().ToString();
            pay.TenantId = BusinessDataCache.Cache.Authc.TenantId;
            pay.No = peyMode.No;
            pay.Name = peyMode.Name;
            pay.TradeNo = orderObject.TradeNo;
            pay.OrderId = orderObject.Id;
            // new decimal(0, 0, 0, false, 2) is zero with scale 2, so it prints as 0.00.
            pay.OverAmount = new decimal(0, 0, 0, false, 2);
            pay.ChangeAmount = new decimal(0, 0, 0, false, 2);
            pay.PlatformDiscount = new decimal(0, 0, 0, false, 2);
            pay.PlatformPaid = new decimal(0, 0, 0, false, 2);
            // InputAmount is copied from PaidAmount, so PaidAmount must be set before this call.
            pay.InputAmount = pay.PaidAmount;
            pay.PayNo = null; // 线上支付返回的交易单号
            pay.Status = 1; // 是否有效
            pay.PayTime = DateTimeUtil.GetNowFormat();
            pay.IncomeFlag = peyMode.IncomeFlag;
            pay.PointFlag = peyMode.PointFlag;
            pay.ShiftId = BusinessConsts.Shift.Id;
            pay.ShiftNo = BusinessConsts.Shift.No;
            pay.ShiftName = BusinessConsts.Shift.Name;
            pay.CreateUser = BusinessConsts.Worker.No;
            pay.CreateDate = DateTimeUtil.GetNowFormat();
            return new Tuple<bool, string, OrderPay>(true, "", pay);
        }
        #endregion
    }

}
