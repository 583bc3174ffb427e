/*
 * Static helpers for order handling: checking a member's plus end date, computing an EAN-13 style
 * check digit, cutting decimals to a precision, deciding whether a weighed item skips price
 * calculation, spreading refund points over refund items, and building printed scale barcodes.
 * GeneratePrintBarcode reads its layout settings from the shared BusinessDataCache and calls
 * CalculateEAN13LastNum for the final digit. CalculateRefundMemberPoint uses ToRound and writes
 * into the items of both orders it is given. Most failures are logged through LogUtil rather than
 * thrown, with fallback values such as a check digit of 9.
 */
using System.Text;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Business.Utils
{
    /// <summary>
    /// 订单相关工具类
    /// </summary>
    public class OrderUtils
    {
        /// <summary>
        /// 校验plus会员生效时间
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public static bool CheckPlusMemberDate(Member member, DateTime calTime)
        {
            bool result = false;
            // A null member counts as not a plus member.
            if(member == null)
            {
                return result;
            }

            // An empty end date string also gives false; only a stored end date can make the
            // result true.
            if (!String.IsNullOrEmpty(member.PlusEndDateStr))
            {
                // Convert.ToDateTime parses with the current culture and throws FormatException on
                // an unparsable string, which is not caught here.
                DateTime EndDate = Convert.ToDateTime(member.PlusEndDateStr);
                // The comparison is inclusive, but a date-only string parses to midnight, so a
                // later time on that same day counts as past the end.
                if (calTime.CompareTo(EndDate) <= 0)
                {
                    return true;
                }
            }
          
            return result;
        }

        /// <summary>
        /// 生成EAN13条码的最后检验位
        /// </summary>
        /// <param name="inputVal">码流前12位（生成14位时为前13位）</param>
        /// <returns></returns>
        static public int CalculateEAN13LastNum(string inputVal)
        {
            // 9 is returned when the loop throws, for example on a null input or a non-digit
            // character that int.Parse rejects.
            int lastNum = 9;
            try
            {
                List<int> oddDigits = new List<int>();
                List<int> evenDigits = new List<int>();
                for (int i = 0; i <= inputVal.Length - 1; i++)
                {
                    // 0-based even positions get weight 1 and odd positions weight 3; for
                    // "690123456789" that is 6+0+2+4+6+8 = 26 and (9+1+3+5+7+9)*3 = 102.
                    if ((i % 2) == 0)
                    {
                        oddDigits.Add(int.Parse(inputVal[i].ToString()));
                    }
                    else
                    {
                        evenDigits.Add(int.Parse(inputVal[i].ToString()));
                    }
                }
                // Continuing the example, 128 % 10 = 8 and 10 - 8 = 2, so the check digit is 2.
                lastNum = 10 - ((oddDigits.Sum() + evenDigits.Sum() * 3) % 10);
                // A weighted sum that is a multiple of 10, including the empty string's 0, would
                // give 10 and is mapped to 0.
                if (lastNum == 10)
                {
                    lastNum = 0;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "生成EAN13条码的最后检验位异常");
            }

            return lastNum;
        }

        /// <summary>
        /// 按指定精度截取数值
        /// </summary>
        /// <param name="num">原始数</param>
        /// <param name="scale">精度</param>
        /// <returns></returns>
        public static decimal ToRound(decimal num, int scale)
        {
            string result = string.Empty;

            // The "0.###" format keeps up to three decimals rather than making an integer, so
            // 1.23456 becomes "1.235".
            if (scale == 0)
            {
                result = num.ToString("0.###");
            }
            else
            {
                // Math.Round accepts scale only from 0 to 28 and throws otherwise; the rounded
                // text is then checked for its decimal point.
                result = Math.Round(num, scale, MidpointRounding.AwayFromZero).ToString();
                int floatingPointIndex = result.IndexOf(".");
                // With no '.' (a whole number, or a culture using a comma) or fewer decimals than
                // scale, F formatting pads zeros, so 2.5 with scale 2 becomes "2.50".
                if (floatingPointIndex == -1 || result.Length < floatingPointIndex + scale + 1)
                {
                    result = string.Format("{0:F" + scale.ToString() + "}", num);
                }
                else
                {
                    int length = floatingPointIndex;
                    if (scale != 0)
                    {
                        length = floatingPointIndex + scale + 1;
                    }

                    // Keeps the point plus scale digits: 3.14159 with scale 2 rounds to "3.14",
                    // the point is at index 1 and Substring(0, 4) gives "3.14".
                    result = result.Substring(0, length);
                }
            }

            // If the text cannot be parsed, TryParse leaves 0, so the method returns 0.
            decimal.TryParse(result, out var resultDecimal);

            return resultDecimal;
        }

        /// <summary>
        /// 金额取整（原two_point设置为0，默认2位）
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static decimal ToRound(decimal num)
        {
            // Uses the scale 0 path, so amounts keep up to three decimals, for example 1.23456
            // becomes 1.235.
            return ToRound(num, 0);
        }

        /// <summary>
        /// 跳过称重商品价格金额计算（散装称重商品无需计算明细金额）
        /// </summary>
        /// <param name="orderItem"></param>
        /// <returns></returns>
        public static bool SkipWeigthPrice(OrderItem orderItem)
        {
            // An item with WeightFlag 0 always skips the price calculation.
            if (orderItem.WeightFlag == 0)
            {
                return true;
            }

            //PMT-595称重商品原价清零特殊设定
            if (orderItem.AttendPromotions == null || orderItem.AttendPromotions.Count == 0)
            {
                // With neither attended nor plain promotions, a weighed item is calculated
                // normally.
                if (orderItem.Promotions == null || orderItem.Promotions.Count == 0)
                {
                    return false;
                }
            }

            // An attended promotion with reason "直接特价" skips the calculation whatever Promotions
            // holds.
            if (orderItem.AttendPromotions != null && orderItem.AttendPromotions.Exists(t => t.Reason == "直接特价"))
            {
                return true;
            }

            if (orderItem.Promotions != null)
            {
                // Otherwise the item skips only when one of its promotions has type
                // PromotionType._11.
                return orderItem.Promotions.Exists(t => t.PromotionType == PromotionType._11);
            }

            return false;
        }

        /// <summary>
        /// 计算退单积分
        /// </summary>
        public static decimal CalculateRefundMemberPoint(OrderObject orgOrder, OrderObject refundOrder)
        {
            decimal refundMemberPoint = 0;

            // The usable refund point is only tested for being positive; when it is not, no items
            // are touched and 0 is returned.
            if (orgOrder.UsableRefundPoint > 0)
            {
                //逐个计算退单明细积分，如有退货或者退调明细积分累加，计算方式：货品退货/退调=原单货品积分/货品数量*退单货品数量
                foreach (var refundItem in refundOrder.Items)
                {
                    // Refund items are matched by OrgItemId; an unmatched item keeps its own
                    // AddPoint, which still counts in the total below.
                    var orgItem = orgOrder.Items.FirstOrDefault(x => x.Id == refundItem.OrgItemId);
                    if (orgItem == null)
                    {
                        continue;
                    }

                    // Points of the original item not yet returned by earlier refunds; items with
                    // none left are skipped.
                    decimal usablePoint = orgItem.AddPoint - orgItem.RefundPoint;
                    if (usablePoint <= 0)
                    {
                        continue;
                    }

                    // While the original quantity is not fully refunded, points are shared by
                    // quantity; once it is, the refund item takes all remaining points.
                    if (orgItem.Quantity > orgItem.RefundQuantity)
                    {
                        // With 10 points on 4 units and a refund quantity of -2: 10 / 4 * -2 * -1
                        // = 5.00, within the 10 usable, so the refund item gets -5 and the
                        // original's RefundPoint rises by 5.
                        decimal refundPoint = ToRound((orgItem.AddPoint / orgItem.Quantity * refundItem.Quantity) * -1, 2);
                        if (refundPoint > usablePoint)
                        {
                            refundPoint = usablePoint;
                        }

                        refundItem.AddPoint = -1 * refundPoint;
                    }
                    else
                    {
                        // The negated remaining points go to this refund item, so the original
                        // item ends with nothing left to return.
                        refundItem.AddPoint = -1 * usablePoint;
                    }

                    //统计原单明细已退货/退调积分
                    orgItem.RefundPoint += (refundItem.AddPoint * -1);
                }

                //计算退货会员总积分
                refundMemberPoint = -1 * refundOrder.Items.Sum(x => x.AddPoint);
            }

            // The total is the negated sum of all refund item points, rounded to two places; the
            // 5-point example above returns 5.00.
            return ToRound(refundMemberPoint, 2);
        }

        /// <summary>
        /// 生成打印条码
        /// 打印小票：根据标识位+商品编码+金额/重量生成打印用条码
        /// </summary>
        /// <param name="barcode">条码</param>
        /// <param name="weightWay">重量方式</param>
        /// <param name="amount">金额</param>
        /// <param name="weight">重量</param>
        /// <param name="barcodeLength">条码长度</param>
        /// <returns></returns>
        public static Tuple<bool, string> GeneratePrintBarcode(string barcode, int weightWay, decimal amount, decimal weight, int barcodeLength = 13)
        {
            try
            {
                // Only a 5-character item code is accepted; it sits right after the flag in the
                // printed code.
                if (string.IsNullOrEmpty(barcode))
                {
                    return new Tuple<bool, string>(false, "条码不能为空");
                }

                if (barcode.Length != 5)
                {
                    return new Tuple<bool, string>(false, "条码只能为5位");
                }

                // Scale settings come from the STEELYARD group of the line system settings, each
                // with a logged default when missing.
                string electronicCodeIdentification = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_identification");
                if (string.IsNullOrEmpty(electronicCodeIdentification))
                {
                    LogUtil.Error("称重商品标识位未设置，默认22");
                    electronicCodeIdentification = "22";
                }

                string electronicCodeType = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_type");
                // "12" puts the amount first and "07" the weight; any other value is treated as
                // "12".
                if (electronicCodeType != "12" && electronicCodeType != "07")
                {
                    LogUtil.Error("未设置条码类型，默认按金额码处理");
                    electronicCodeType = "12";
                }

                string electronicCodeAmount = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_amount");
                string electronicCodeWeight = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_weight");
                string weightFormCode = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "count_product_weight");
                if (string.IsNullOrEmpty(electronicCodeAmount))
                {
                    LogUtil.Error("未设置条码金额精度,默认2位");
                    electronicCodeAmount = "2";
                }

                if (string.IsNullOrEmpty(electronicCodeWeight))
                {
                    LogUtil.Error("未设置条码重量精度,默认2位");
                    electronicCodeWeight = "2";
                }

                // The count-weight precision falls back to "0" without logging.
                if (string.IsNullOrEmpty(weightFormCode))
                {
                    weightFormCode = "0";
                }

                //打印条码
                StringBuilder printBarcodeStringBuilder = new StringBuilder(electronicCodeIdentification);
                printBarcodeStringBuilder.Append(barcode);
                string amountCode = string.Empty;
                string weightCode = string.Empty;
                // Decimal.ToInt64 truncates, so 12.345 with precision 2 becomes 1234; a precision
                // outside "0" to "3" leaves the code empty, which pads to "00000".
                switch (electronicCodeAmount)
                {
                    case "0":
                        amountCode = Decimal.ToInt64(amount).ToString(); ;
                        break;
                    case "1":
                        amountCode = Decimal.ToInt64((amount * 10)).ToString();
                        break;
                    case "2":
                        amountCode = Decimal.ToInt64((amount * 100)).ToString();
                        break;
                    case "3":
                        amountCode = Decimal.ToInt64((amount * 1000)).ToString();
                        break;
                }

                // Weighing way 2 scales the weight by the count_product_weight precision instead
                // of the electronic_code_weight one.
                if (weightWay == 2)
                {
                    switch (weightFormCode)
                    {
                        case "0":
                            weightCode = Decimal.ToInt64(weight).ToString();
                            break;
                        case "1":
                            weightCode = Decimal.ToInt64((weight * 10)).ToString();
                            break;
                        case "2":
                            weightCode = Decimal.ToInt64((weight * 100)).ToString();
                            break;
                        case "3":
                            weightCode = Decimal.ToInt64((weight * 1000)).ToString();
                            break;
                    }
                }
                else
                {
                    switch (electronicCodeWeight)
                    {
                        case "0":
                            weightCode = Decimal.ToInt64(weight).ToString();
                            break;
                        case "1":
                            weightCode = Decimal.ToInt64((weight * 10)).ToString();
                            break;
                        case "2":
                            weightCode = Decimal.ToInt64((weight * 100)).ToString();
                            break;
                        case "3":
                            weightCode = Decimal.ToInt64((weight * 1000)).ToString();
                            break;
                    }
                }

                if (electronicCodeType == "12")
                {
                    // PadLeft never shortens, so a value over five digits lengthens the code and
                    // removes the check digit calculation below.
                    printBarcodeStringBuilder.Append(amountCode.PadLeft(5, '0'));
                }
                else
                {
                    printBarcodeStringBuilder.Append(weightCode.PadLeft(5, '0'));
                }

                // The 18-character layout appends the other field as a second 5-digit block.
                if (barcodeLength == 18)
                {
                    if (electronicCodeType == "12")
                    {
                        printBarcodeStringBuilder.Append(weightCode.PadLeft(5, '0'));
                    }
                    else
                    {
                        printBarcodeStringBuilder.Append(amountCode.PadLeft(5, '0'));
                    }
                }

                int printEan13LastNum = 9;
                // The check digit is computed only for exactly 12 characters, or 17 with the
                // 18-length layout. An over-long value or a flag that is not two characters always
                // ends in 9.
                if (printBarcodeStringBuilder.ToString().Length == 12 || (barcodeLength == 18 && printBarcodeStringBuilder.ToString().Length == 17))
                {
                    printEan13LastNum = OrderUtils.CalculateEAN13LastNum(printBarcodeStringBuilder.ToString());
                }

                // With flag "22", code "12345" and amount 12.34 at precision 2, the text
                // "221234501234" gets check digit 3, giving "2212345012343".
                printBarcodeStringBuilder.Append(printEan13LastNum);

                return new Tuple<bool, string>(true, printBarcodeStringBuilder.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, including an overflow from Decimal.ToInt64, is logged and
                // returned as a failed result instead of being thrown.
                LogUtil.Error(ex, "生成打印条码异常");
                return new Tuple<bool, string>(false, "生成打印条码异常");
            }
        }
    }
}
