/*
 * Builds the variables that fill a ticket print template from one order: each is a VariableValue
 * with a Key, a DataType of Simple (one placeholder dictionary) or List (a list of dictionaries),
 * and a Value holding that data serialized to JSON by JsonUtils. Seven variables are appended in a
 * fixed order: order header, member card, gift cards, remaining coupons, promotions, item lines
 * with a total row, and payments. Values come from the order, the store constants in
 * BusinessConsts, the global config and cached print images in BusinessDataCache, and member
 * display helpers. Placeholder keys are wrapped in @ signs, and most sections also write a "是否打印…"
 * flag with the text "true" or "false". Elapsed time is logged in a finally block, and any
 * exception propagates to the caller.
 */
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using VariableValue = DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.VariableValue;

namespace DALLALIN.RENRIRA.Android.Business
{
    public static partial class PrintHelper
    {
        /// <summary>
        /// 默认数据源(小票模板使用)
        /// </summary>
        private static List<VariableValue> BuilderTicketVariable(OrderObject orderObject)
        {
            // The stopwatch starts before any work so that the finally block can log the elapsed
            // milliseconds whether the build completes or throws.
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Sections are appended in the order they are built, so the list order matches the
            // order of the code below.
            List<VariableValue> resultVariables = new List<VariableValue>();

            // There is no catch, so a failure in any section leaves the method after the log line,
            // and the partly built list is never returned.
            try
            {
                // The first variable is a Simple entry: one dictionary of header placeholders,
                // serialized into Value at the end of this section.
                VariableValue _orderVar = new VariableValue();
                _orderVar.Key = "默认数据源";
                _orderVar.DataType = DataType.Simple;
                // Keys are added with Dictionary.Add, which throws on a duplicate key, so each
                // placeholder may be added at most once per dictionary across all branches.
                Dictionary<string, string> orderVarValues = new Dictionary<string, string>();
                // The serial number is filled only when the config flag tickets_number_enable is
                // set (false when unset). The print flag is written in both branches, so the
                // template always finds it.
                if (BusinessDataCache.Cache.GlobalConfigBoolValue("tickets_number_enable", false))
                {
                    orderVarValues.Add("@序号@", orderObject.OrderNo);
                    orderVarValues.Add("@是否打印序号@", "true");
                }
                else
                {
                    orderVarValues.Add("@是否打印序号@", "false");
                }
    
                // The trade number is used as the ticket number here and again as the QR content
                // below.
                string ticketNo = orderObject.TradeNo; 
                orderVarValues.Add("@票号@", ticketNo);

                // Images come from the cached PrintImg list. The first entry with Type 1 is used
                // as the header image and the first with Type 2 as the footer image.
                List<PrintImg> printImages = BusinessDataCache.Cache.PrintImags;
                if (printImages != null && printImages.Count > 0)
                {
                    // Only the file name is taken from the stored address. It is looked up in the
                    // local print image folder under the application base directory.
                    string printImgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, BusinessConsts.PrintImgPath);

                    PrintImg topPrintImg = printImages.FirstOrDefault(x => x.Type == 1);
                    if (topPrintImg != null && !string.IsNullOrEmpty(topPrintImg.StorageAddress) && topPrintImg.StorageAddress.Contains("/"))
                    {
                        // Example: StorageAddress "a/b/top.png" gives imgName "top.png" and the
                        // path BaseDirectory/PrintImgPath/top.png. An address without '/' never
                        // reaches this line, and the path and description keys are added only when
                        // that local file exists. Otherwise only the false flag is written.
                        string imgName = topPrintImg.StorageAddress.Substring(topPrintImg.StorageAddress.LastIndexOf('/') + 1);
                        string topImgPath = Path.Combine(printImgPath, imgName);
                        if (File.Exists(topImgPath))
                        {
                            orderVarValues.Add("@票头图片@", topImgPath);
                            orderVarValues.Add("@票头图片说明@", topPrintImg.Description);
                            orderVarValues.Add("@是否打印票头图片@", "true");
                        }
                        else
                        {
                            orderVarValues.Add("@是否打印票头图片@", "false");
                        }
                    }
                    else
                    {
                        orderVarValues.Add("@是否打印票头图片@", "false");
                    }


                    // The footer image follows the same rules as the header image, using the first
                    // entry with Type 2.
                    PrintImg bottomPrintImg = printImages.FirstOrDefault(x => x.Type == 2);
                    if (bottomPrintImg != null && !string.IsNullOrEmpty(bottomPrintImg.StorageAddress) && bottomPrintImg.StorageAddress.Contains("/"))
                    {
                        string imgName = bottomPrintImg.StorageAddress.Substring(bottomPrintImg.StorageAddress.LastIndexOf('/') + 1);
                        string bottomImgPath = Path.Combine(printImgPath, imgName);
                        if (File.Exists(bottomImgPath))
                        {
                            orderVarValues.Add("@票尾图片@", bottomImgPath);
                            orderVarValues.Add("@票尾图片说明@", bottomPrintImg.Description);
                            orderVarValues.Add("@是否打印票尾图片@", "true");
                        }
                        else
                        {
                            orderVarValues.Add("@是否打印票尾图片@", "false");
                        }
                    }
                    else
                    {
                        orderVarValues.Add("@是否打印票尾图片@", "false");
                    }
                }
                else
                {
                    // With no cached images, both flags are false and no image path or description
                    // keys exist.
                    orderVarValues.Add("@是否打印票头图片@", "false");
                    orderVarValues.Add("@是否打印票尾图片@", "false");
                }


                // Store details come from BusinessConsts.Store and not from the order, so they
                // reflect the store settings at print time.
                orderVarValues.Add("@门店编码@", BusinessConsts.Store.Code);
                orderVarValues.Add("@门店名称@", BusinessConsts.Store.PrintName);
                orderVarValues.Add("@门店地址@", BusinessConsts.Store.Address);
                orderVarValues.Add("@门店电话@", BusinessConsts.Store.OrderTel);

                // An order in Send status is labelled as a refund document. Any other status gets
                // the checkout label, with a practice-mode suffix when the cashier menu mode is
                // 练习模式.
                if (orderObject.OrderStatus == OrderStatus.Send)
                {
                    orderVarValues.Add("@单据类型@", "退款单");
                }
                else
                {
                    if (BusinessConsts.CashierMenuItemMode == CashierMenuItemModeEnum.练习模式)
                    {
                        orderVarValues.Add("@单据类型@", "结账单(练习模式)");
                    }
                    else
                    {
                        orderVarValues.Add("@单据类型@", "结账单");
                    }
                }
                orderVarValues.Add("@重打标识@", orderObject.RePrint.ToString());

                // The salesperson appears as code, a hyphen and the name, but only when SalesCode
                // is non-empty. For example, code "012" gives "012-" followed by SalesName.
                // Otherwise the value is an empty string.
                string salesCs = "";
                if (!string.IsNullOrEmpty(orderObject.SalesCode))
                {
                    salesCs = orderObject.SalesCode + "-" + orderObject.SalesName;
                }
                orderVarValues.Add("@营业员@", salesCs);
                orderVarValues.Add("@收银员编码@", orderObject.WorkerNo);
                orderVarValues.Add("@收银员名称@", orderObject.WorkerName);
                orderVarValues.Add("@POS编码@", orderObject.PosNo);

                // Both the barcode flag and the QR code flag are always "true"; the QR content is
                // the trade number.
                string qrData = orderObject.TradeNo;
                orderVarValues.Add("@二维码信息@", qrData);
                orderVarValues.Add("@是否打印票号条码@", "true");
                orderVarValues.Add("@是否打印票号二维码@", "true");


                // The table name is always added, even when null or empty. Its flag key is added
                // only when the name is empty, with "false", so for a named table the flag key is
                // absent from the dictionary.
                orderVarValues.Add("@桌号@", orderObject.TableName);
                if (string.IsNullOrEmpty(orderObject.TableName)) 
                {
                    orderVarValues.Add("@是否打印桌号@", "false");
                }


                // Total quantity uses the one-argument ToRound, while the money fields below pass
                // 2 as the second argument.
                orderVarValues.Add("@商品总数@", DecimalUtils.ToRound(orderObject.TotalQuantity).ToString());
                orderVarValues.Add("@销售时间@", orderObject.FinishDate);
                orderVarValues.Add("@消费金额@", DecimalUtils.ToRound(orderObject.Amount, 2).ToString() ?? "");
                orderVarValues.Add("@优惠金额@", DecimalUtils.ToRound(orderObject.DiscountAmount, 2).ToString() ?? "");
                orderVarValues.Add("@应收金额@", DecimalUtils.ToRound(orderObject.PaidAmount, 2).ToString() ?? "");
                orderVarValues.Add("@实收金额@", DecimalUtils.ToRound(orderObject.PaidAmount, 2).ToString() ?? "");
                orderVarValues.Add("@找零金额@", DecimalUtils.ToRound(orderObject.ChangeAmount, 2).ToString() ?? "");
                orderVarValues.Add("@抹零金额@", DecimalUtils.ToRound(orderObject.MalingAmount, 2).ToString() ?? "");
                orderVarValues.Add("@打印时间@", orderObject.FinishDate);
                // Remark uses the same pattern as the table: the value is always present, and the
                // flag "false" is added only when the remark is null or empty.
                orderVarValues.Add("@备注@", orderObject.Remark);
                if (string.IsNullOrEmpty(orderObject.Remark))
                {
                    orderVarValues.Add("@是否打印备注@", "false");
                }

                // The plus discount is written unrounded. Its flag is added, as "false", only when
                // the amount is zero or negative; otherwise the flag key is absent.
                orderVarValues.Add("@plus优惠金额@", orderObject.PlusDiscountAmount.ToString() ?? "");
                if (orderObject.PlusDiscountAmount <= 0)
                {
                    orderVarValues.Add("@是否打印plus优惠@", "false");
                }


                // The coupon flag is true only when at least one coupon is not Selected. The same
                // test decides the contents of the remaining-coupon list further down.
                if (orderObject.CouponList != null && orderObject.CouponList.Count > 0)
                {
                    List<ElecCoupon> leftCoupons = orderObject.CouponList.FindAll(x => !x.Selected);
                    if (leftCoupons != null && leftCoupons.Count > 0)
                    {
                        orderVarValues.Add("@是否打印优惠券@", "true");
                    }
                    else
                    {
                        orderVarValues.Add("@是否打印优惠券@", "false");
                    }
                }
                else
                {
                    orderVarValues.Add("@是否打印优惠券@", "false");
                }



                // The promotion flag is true when the order has order-level promotions or any item
                // carries promotions. Both collections are read here without a null check.
                if (orderObject.Promotions.Count > 0 || orderObject.Items.FindAll(x => (x.Promotions.Count > 0)).Count > 0)
                {
                    orderVarValues.Add("@是否打印优惠信息@", "true");
                }
                else
                {
                    orderVarValues.Add("@是否打印优惠信息@", "false");
                }



                // The gift card flag is true when any payment's No equals the gift card pay-mode
                // code.
                if (orderObject.Pays.Exists(x=>x.No== BusinessConsts.PAYMODE_CODE_GIFTCARD))
                {
                    orderVarValues.Add("@是否打印礼品卡@","true");
                }
                else
                {
                    orderVarValues.Add("@是否打印礼品卡@","false");
                }



                // The header dictionary becomes one JSON string in Value, so the template receives
                // it as a single serialized object.
                _orderVar.Value = JsonUtils.Serialize(orderVarValues);
                resultVariables.Add(_orderVar);



                ///////会员卡数据源//////////////
                _orderVar = new VariableValue();
                // The variable reference is replaced with a new instance. The previous instance is
                // already in resultVariables and is not affected.
                _orderVar.Key = "会员卡信息";
                _orderVar.DataType = DataType.Simple;
                orderVarValues = new Dictionary<string, string>();

                // IsMember is an int compared with YesOrNoEnum.Y. Member placeholders are filled
                // only for member orders, and non-members get only the false flag.
                if (orderObject.IsMember == (int)YesOrNoEnum.Y) 
                {
                    // The card number and the name are formatted by MemberBusiness display
                    // helpers. A null MemberName becomes an empty string without calling the
                    // helper.
                    orderVarValues.Add("@会员号@", MemberBusiness.Instance.GetMemberCardNoShow(orderObject.CardFaceNo, orderObject.MemberNo, orderObject.MemberMobileNo));
                    orderVarValues.Add("@会员姓名@", orderObject.MemberName == null ? "" : MemberBusiness.Instance.GetMemberNameShow(orderObject.MemberName));
                    orderVarValues.Add("@消费前积分@", DecimalUtils.ToRound(orderObject.PrePoint).ToString());
                    orderVarValues.Add("@本次积分@", DecimalUtils.ToRound(orderObject.AddPoint).ToString());
                    orderVarValues.Add("@当前积分@", DecimalUtils.ToRound(orderObject.AftPoint).ToString());

                    decimal aftAmount = 0;
                    decimal changeAmount = 0;
                    // When any card payment exists, deduction and balance are sums over card
                    // payments whose CardNo equals MemberNo. Example: a single card payment with a
                    // different CardNo still enters this branch, but both sums are 0, and the
                    // order's AftAmount is not used.
                    if (orderObject.Pays.Exists(x => x.No == BusinessConsts.PAYMODE_CODE_CARD))
                    {
                        aftAmount = orderObject.Pays.Where(x => x.No == BusinessConsts.PAYMODE_CODE_CARD && x.CardNo == orderObject.MemberNo).Sum(x => x.CardAftAmount);
                        changeAmount = orderObject.Pays.Where(x => x.No == BusinessConsts.PAYMODE_CODE_CARD && x.CardNo == orderObject.MemberNo).Sum(x => x.CardChangeAmount);
                        orderVarValues.Add("@扣款金额@", DecimalUtils.ToRound(changeAmount).ToString());
                        orderVarValues.Add("@会员余额@", DecimalUtils.ToRound(aftAmount).ToString());
                    }
                    else
                    {
                        // Without a card payment, the deduction is a rounded zero and the balance
                        // falls back to the order's AftAmount.
                        orderVarValues.Add("@扣款金额@", DecimalUtils.ToRound(0).ToString());
                        orderVarValues.Add("@会员余额@", DecimalUtils.ToRound(orderObject.AftAmount).ToString());
                    }

                    orderVarValues.Add("@是否打印会员@", "true");
                }
                else
                {
                    orderVarValues.Add("@是否打印会员@", "false");
                }



                _orderVar.Value = JsonUtils.Serialize(orderVarValues);
                resultVariables.Add(_orderVar);


                ///////礼品卡数据源//////////////
                _orderVar = new VariableValue();
                _orderVar.Key = "礼品卡信息";
                // This is a List variable with one dictionary per gift card payment.
                _orderVar.DataType = DataType.List;
                List<Dictionary<string, string>> orderVarValues_list1 = new List<Dictionary<string, string>>();

                if (orderObject.Pays.Exists(x => x.No == BusinessConsts.PAYMODE_CODE_GIFTCARD))
                {
                    foreach (OrderPay orderPay in orderObject.Pays.FindAll(x => x.No == BusinessConsts.PAYMODE_CODE_GIFTCARD))
                    {
                        // The card face number is preferred when it is not blank; otherwise CardNo
                        // is used.
                        string giftCardNo = !string.IsNullOrWhiteSpace(orderPay.CardFaceNo) ? orderPay.CardFaceNo : orderPay.CardNo;
                        // Only 16-character numbers are masked. The first 14 characters are
                        // replaced by "***", leaving the last two. Example: "1234567890123456"
                        // becomes "***56". Numbers of any other length print unmasked.
                        string giftCardNoLast = giftCardNo.Length == 16 ? giftCardNo.Substring(0, 14) : "";
                        if (!string.IsNullOrEmpty(giftCardNoLast))
                        {
                            giftCardNo = giftCardNo.Replace(giftCardNoLast, "***");
                        }
                        Dictionary<string, string> orderVarValues_ = new Dictionary<string, string>();
                        orderVarValues_.Add("@礼品卡号@", giftCardNo);
                        orderVarValues_.Add("@礼品卡余额@", DecimalUtils.ToRound(orderPay.CardAftAmount).ToString());
                        orderVarValues_.Add("@是否打印礼品卡@", "true");

                        orderVarValues_list1.Add(orderVarValues_);
                    }
                }
                else
                { 
                    // With no gift card payment, the list still holds one dictionary carrying only
                    // the false flag. The coupon and promotion lists below follow the same
                    // pattern, so none of them is ever empty.
                    Dictionary<string, string> orderVarValues_ = new Dictionary<string, string>();
                    orderVarValues_.Add("@是否打印礼品卡@","false");
                    orderVarValues_list1.Add(orderVarValues_);
                }


                _orderVar.Value = JsonUtils.Serialize(orderVarValues_list1);
                resultVariables.Add(_orderVar);




                ///////优惠券数据源//////////////
                _orderVar = new VariableValue();
                _orderVar.Key = "剩余优惠券";
                _orderVar.DataType = DataType.List;
                List<Dictionary<string, string>> orderVarValues_list = new List<Dictionary<string, string>>(); 
          
                if (orderObject.CouponList != null && orderObject.CouponList.Count > 0)
                {
                    List<ElecCoupon> leftCoupons = orderObject.CouponList.FindAll(x => !x.Selected);
                    if (leftCoupons != null && leftCoupons.Count > 0)
                    {
                        // Unselected coupons are grouped by Name, giving one row per distinct name
                        // with its count. Example: unselected coupons named A, A, B give rows (A,
                        // 2) and (B, 1), in order of first appearance.
                        foreach (var group in leftCoupons.GroupBy(x => x.Name))
                        {
                            string couponName = group.Key;
                            int count = group.Count();

                            Dictionary<string, string> orderVarValues_ = new Dictionary<string, string>();
                            orderVarValues_.Add("@优惠券类型@", couponName);
                            orderVarValues_.Add("@优惠券数量@", count.ToString());
                            orderVarValues_.Add("@是否打印优惠券@", "true");
                            orderVarValues_list.Add(orderVarValues_);
                        }
                    }
                    else
                    { 
                       Dictionary<string, string> orderVarValues_ = new Dictionary<string, string>();
                       orderVarValues_.Add("@是否打印优惠券@", "false");
                       orderVarValues_list.Add(orderVarValues_);
                    }
                }
                else
                {
                    Dictionary<string, string> orderVarValues_ = new Dictionary<string, string>();
                    orderVarValues_.Add("@是否打印优惠券@", "false");
                    orderVarValues_list.Add(orderVarValues_);
                }

                _orderVar.Value = JsonUtils.Serialize(orderVarValues_list);
                resultVariables.Add(_orderVar);


                ///////折扣信息数据源//////////////
                _orderVar = new VariableValue();
                _orderVar.Key = "优惠信息";
                _orderVar.DataType = DataType.List;
                List<Dictionary<string, string>> orderVarValues_list2 = new List<Dictionary<string, string>>();

                // Order-level promotions are listed first. Each row's name is
                // PromotionType.ToString() and its amount is the unrounded DiscountAmount.
                if (orderObject.Promotions != null && orderObject.Promotions.Count > 0)
                {
                    foreach (PromotionOrder promotionOrder in orderObject.Promotions)
                    {
                        Dictionary<string, string> orderVarValues_ = new Dictionary<string, string>();

                        orderVarValues_.Add("@优惠名称@", promotionOrder.PromotionType.ToString());
                        orderVarValues_.Add("@优惠金额@", promotionOrder.DiscountAmount.ToString());
                        orderVarValues_.Add("@是否打印优惠信息@", "true");

                        orderVarValues_list2.Add(orderVarValues_);
                    }

                    // When order-level promotions exist, item-level promotions are appended only
                    // for types other than PLUS会员价优惠 and Weige. The Exists pre-check lets the
                    // loops run only if at least one item has such a promotion.
                    if (orderObject.Items.Count > 0 && orderObject.Items.Exists(x => x.Promotions != null && x.Promotions.Count > 0 && x.Promotions.FindAll(y => y.PromotionType !=  PromotionType.PLUS会员价优惠
                                                                                                                                                                      && y.PromotionType != PromotionType.Weige).Count > 0))
                    {
                        foreach (OrderItem item in orderObject.Items)
                        {
                           foreach (PromotionItem promotion in item.Promotions.FindAll(x=>x.PromotionType != PromotionType.PLUS会员价优惠 && x.PromotionType != PromotionType.Weige))
                           {
                                Dictionary<string, string> orderVarValues_ = new Dictionary<string, string>();

                                orderVarValues_.Add("@优惠名称@", promotion.PromotionType.ToString());
                                orderVarValues_.Add("@优惠金额@", promotion.DiscountAmount.ToString());
                                orderVarValues_.Add("@是否打印优惠信息@", "true");

                                orderVarValues_list2.Add(orderVarValues_);
                            }
                        }
                    }
                }
                else
                {
                    // Without order-level promotions, every item-level promotion is listed,
                    // including the two types excluded above.
                    if (orderObject.Items.Count > 0 && orderObject.Items.Exists(x =>  x.Promotions != null && x.Promotions.Count > 0))
                    {
                        foreach (OrderItem item in orderObject.Items)
                        {
                            foreach (PromotionItem promotion in item.Promotions)
                            {
                                Dictionary<string, string> orderVarValues_ = new Dictionary<string, string>();

                                orderVarValues_.Add("@优惠名称@", promotion.PromotionType.ToString());
                                orderVarValues_.Add("@优惠金额@", promotion.DiscountAmount.ToString());
                                orderVarValues_.Add("@是否打印优惠信息@", "true");

                                orderVarValues_list2.Add(orderVarValues_);
                            }
                        }
                    }
                    else 
                    {
                        // When there are no promotions anywhere, the list holds a single row with
                        // the false flag.
                        Dictionary<string, string> orderVarValues_ = new Dictionary<string, string>();
                        orderVarValues_.Add("@是否打印优惠信息@", "false");
                        orderVarValues_list2.Add(orderVarValues_);
                    } 
                }

                _orderVar.Value = JsonUtils.Serialize(orderVarValues_list2);
                resultVariables.Add(_orderVar);



                ////点单列表
                _orderVar = new VariableValue();
                // Item rows follow item OrderNo order. Rows whose RowType is Package are skipped
                // entirely and add nothing to the totals.
                _orderVar.Key = "点单列表";
                _orderVar.DataType = DataType.List;
                List<Dictionary<string, string>> itemVariables = new List<Dictionary<string, string>>();
                // Running totals feed the total row appended after the loop.
                decimal totalQuantity = 0;
                decimal totalAmount = 0;
                decimal totalDiscountAmount = 0;
                foreach (var _sale in orderObject.Items.OrderBy(x => x.OrderNo))
                {
                    if (_sale.RowType != OrderRowType.Package)
                    {

                        Dictionary<string, string> currentProduct = new Dictionary<string, string>();

                        string productName = 0 != 0 && !string.IsNullOrEmpty(_sale.ShortName) ? _sale.ShortName : _sale.ProductName;
                        // The spec name is wrapped between BusinessConsts.Additional.Item1 and
                        // Item2 and appended to the product name. A missing spec adds nothing.
                        string productSpecName = string.IsNullOrEmpty(_sale.SpecName) ? "" : BusinessConsts.Additional.Item1 + _sale.SpecName + BusinessConsts.Additional.Item2;
                        string specName = productName + productSpecName;
                        if (_sale.ProductExt != null && _sale.ProductExt.SpecList != null && _sale.ProductExt.SpecList.Count == 1)
                        {
                            // Any value other than "0", including a null or empty setting, keeps
                            // the spec name.
                            string isShowSpecName = BusinessDataCache.Cache.GetLineSalesSetting("pos_show_product_spec");
                            //打印时 如果在该门店配置中 隐藏规格 且 门店规格数量为1 则 打印不显示 规格名称
                            if (!string.IsNullOrEmpty(isShowSpecName) && isShowSpecName.Equals("0"))
                            {
                                specName = productName;//不显示规格名称
                            } 
                        }

                        if (_sale.RowType == OrderRowType.Package)
                        {
                            specName = BusinessConsts.Additional.Item1 + "捆" + BusinessConsts.Additional.Item2 + specName;
                        }
                        // "(折扣)" is appended to the name when show_discount_enable is set and the
                        // line has a positive DiscountAmount. "kg" is appended to the quantity
                        // when show_kg_enable is set and WeightFlag is 1.
                        string zheKou = (BusinessDataCache.Cache.GlobalConfigBoolValue("show_discount_enable", false) && _sale.DiscountAmount > 0) ? "(折扣)" : "";

                        string quantity = (BusinessDataCache.Cache.GlobalConfigBoolValue("show_kg_enable", false) && _sale.WeightFlag == 1) ? "kg" : "";

                        currentProduct.Add("@条码@", _sale.BarCode);
                        currentProduct.Add("@品名@", specName + zheKou);
                        currentProduct.Add("@数量@", DecimalUtils.ToRound(_sale.Quantity).ToString() + quantity);
                        currentProduct.Add("@单位@", _sale.ProductUnitName);


                        decimal _Price = _sale.Price;
                        decimal _receivableAmount = _sale.ReceivableAmount;

                        if (_sale.RowType == OrderRowType.Package)
                        {

                            currentProduct.Add("@原价@", "");
                            currentProduct.Add("@单价@", "");
                            currentProduct.Add("@小计@", "");
                            currentProduct.Add("@优惠@", "");
                        }
                        else
                        {
                            // The original price column comes from SalePrice and the unit price
                            // from Price. Both are rounded to two places and then passed through
                            // ToRound again.
                            decimal SalePrice = DecimalUtils.ToRound(_sale.SalePrice, 2);
                            decimal _price = DecimalUtils.ToRound(_Price, 2);

                            currentProduct.Add("@原价@", DecimalUtils.ToRound(SalePrice).ToString() ?? "");
                            currentProduct.Add("@单价@", DecimalUtils.ToRound(_price).ToString() ?? "");
                            // The row subtotal and discount use ReceivableAmount and
                            // DiscountAmount. These differ from the Total… fields that feed the
                            // running totals further down.
                            currentProduct.Add("@小计@", DecimalUtils.ToRound(_receivableAmount, 2).ToString() ?? "");
                            currentProduct.Add("@优惠@", DecimalUtils.ToRound(_sale.DiscountAmount, 2).ToString() ?? "");
                        }
                       
                        // The parent row is added before its flavor rows so that flavors print
                        // directly beneath it, with names indented by two spaces.
                        itemVariables.Add(currentProduct);

                        int flagZero = 0;
                        bool hasPricedFlavor = _sale.Flavors?.Exists(x => x.Price != 0) ?? false;
                        if (flagZero == 0 || hasPricedFlavor)
                        {
                            // Every flavor of a line gets its own row. Flavors with a non-zero
                            // Price show price columns; zero-priced flavors leave them blank.
                            if (_sale.Flavors != null)
                            {
                                foreach (var flavor in _sale.Flavors)
                                {
                                    //口味子项
                                    currentProduct = new Dictionary<string, string>();
                                    currentProduct.Add("@条码@", flavor.Code);
                                    currentProduct.Add("@品名@", "  " + flavor.Name);
                                    currentProduct.Add("@数量@", DecimalUtils.ToRound(flavor.Quantity, 2).ToString() ?? "");
                                    currentProduct.Add("@单位@", "");
                                    if (flavor.Price != 0)
                                    {
                                        decimal flavorSalePrice = DecimalUtils.ToRound(flavor.SalePrice, 2);
                                        decimal flavorPrice = DecimalUtils.ToRound(flavor.Price, 2);

                                        currentProduct.Add("@原价@", DecimalUtils.ToRound(flavorSalePrice).ToString() ?? "");
                                        currentProduct.Add("@单价@", DecimalUtils.ToRound(flavorPrice).ToString() ?? "");
                                        currentProduct.Add("@小计@", DecimalUtils.ToRound(flavor.Amount, 2).ToString() ?? "");
                                        currentProduct.Add("@优惠@", DecimalUtils.ToRound(flavor.DiscountAmount, 2).ToString() ?? "");
                                    }
                                    else
                                    {

                                        currentProduct.Add("@原价@", string.Empty);
                                        currentProduct.Add("@单价@", string.Empty);
                                        currentProduct.Add("@小计@", string.Empty);
                                        currentProduct.Add("@优惠@", string.Empty);
                                    }

                                    itemVariables.Add(currentProduct);

                                    // Flavor quantity, amount and discount go into the running
                                    // totals on top of the parent line's own contribution.
                                    totalQuantity = totalQuantity + flavor.Quantity;
                                    totalAmount = totalAmount + flavor.Amount;
                                    totalDiscountAmount = totalDiscountAmount + flavor.DiscountAmount;
                                }
                            }
                        }

                        if (_sale.RowType != OrderRowType.Package)
                        {
                            // Parent quantity is counted net of RefundQuantity. Example: Quantity
                            // 3 with RefundQuantity 1 adds 2 to the total, while the row itself
                            // shows 3.
                            totalQuantity = totalQuantity + _sale.Quantity - _sale.RefundQuantity;
                            // The total uses TotalReceivableAmonut and TotalDiscountAmount, so the
                            // total row need not equal the sum of the printed row subtotals.
                            totalAmount = totalAmount + _sale.TotalReceivableAmonut;
                            totalDiscountAmount = totalDiscountAmount + _sale.TotalDiscountAmount;
                        }
                    }
                }
               
                ////合计行
                Dictionary<string, string> totalRow = new Dictionary<string, string>();
                // The total row is appended last, under the name 合计. Unlike item rows, it has no
                // @单位@ key.
                totalRow.Add("@条码@", "");
                totalRow.Add("@品名@", "合计");
                totalRow.Add("@数量@", DecimalUtils.ToRound(totalQuantity, 2).ToString() ?? "");
                totalRow.Add("@原价@", "");
                totalRow.Add("@单价@", "");
                totalRow.Add("@小计@", DecimalUtils.ToRound(totalAmount, 2).ToString() ?? "");
                totalRow.Add("@优惠@", DecimalUtils.ToRound(totalDiscountAmount, 2).ToString() ?? "");
                itemVariables.Add(totalRow);

                _orderVar.Value = JsonUtils.Serialize(itemVariables);
                resultVariables.Add(_orderVar);


                ////支付方式列表
                _orderVar = new VariableValue
                {
                    Key = "支付方式列表",
                    DataType = DataType.List
                };
                itemVariables = new List<Dictionary<string, string>>();

                // The rounding-off (maling) pay mode is looked up by its code. A null result means
                // no payment is filtered below.
                PayMode malingPayMode = OrderBusiness.GetPayMode(BusinessConsts.PAYMODE_CODE_MALING);
                // IsMultiPayMode is true, so a payment is skipped only when it matches the maling
                // pay mode and its StatusDesc is not PAYMODE_MALING_HAND.
                bool IsMultiPayMode = true;
                if (orderObject.Pays != null && orderObject.Pays.Count > 0)
                {
                    foreach (var pay in orderObject.Pays)
                    {
                        if (!IsMultiPayMode || malingPayMode == null || malingPayMode.No.Equals(pay.No) == false || pay.StatusDesc == BusinessConsts.PAYMODE_MALING_HAND)
                        {
                            ////支付方式明细行
                            Dictionary<string, string> record1 = new Dictionary<string, string>();
                            string name = pay.Name;
                            // A null payment name or voucher number is written as an empty string.
                            record1.Add("@支付名称@", name ?? "");
                            record1.Add("@支付金额@", DecimalUtils.ToRound(pay.InputAmount, 2).ToString() ?? "");
                            record1.Add("@支付凭证@", pay.VoucherNo ?? "");
                            itemVariables.Add(record1);
                        }
                    }

                    // If every payment was filtered out, one blank row keeps the list non-empty.
                    if (itemVariables.Count == 0) 
                    {
                        Dictionary<string, string> record1 = new Dictionary<string, string>();
                        record1.Add("@支付名称@", "");
                        record1.Add("@支付金额@", "" );
                        record1.Add("@支付凭证@", "");
                        itemVariables.Add(record1);
                    }

                    // A change row is appended after the payments whenever ChangeAmount is
                    // non-zero, including negative values.
                    if (orderObject.ChangeAmount != 0)
                    {
                        //添加找零
                        Dictionary<string, string> record1 = new Dictionary<string, string>();
                        record1.Add("@支付名称@", "找零");
                        record1.Add("@支付金额@", DecimalUtils.ToRound(orderObject.ChangeAmount, 2).ToString() ?? "");
                        record1.Add("@支付凭证@", "");
                        itemVariables.Add(record1);
                    }
                }
                else
                {
                    // A null or empty payment list yields a single 未支付 row with blank amount and
                    // voucher.
                    Dictionary<string, string> record1 = new Dictionary<string, string>();
                    record1.Add("@支付名称@", "未支付");
                    record1.Add("@支付金额@","");
                    record1.Add("@支付凭证@", "");
                    itemVariables.Add(record1);
                }

                _orderVar.Value = JsonUtils.Serialize(itemVariables);
                resultVariables.Add(_orderVar);
            }
            finally
            {
                // The log line runs on both success and failure and records only the elapsed
                // milliseconds.
                LogUtil.Info(string.Format("BuilderTicketVariable 耗时<{0}>", stopwatch.ElapsedMilliseconds));
            }

            // This is reached only when every section was built without an exception.
            return resultVariables;
        }
 
    }
}
