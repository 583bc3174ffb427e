/*
 * Provides the point-of-sale member services as a lazily created singleton. It masks member
 * numbers, mobiles and names for display according to cached settings, computes an order's earned
 * points and spreads them over its lines, screens and applies electronic coupons, works out how
 * much of an order a member card may pay, and writes local recharge, gift-card sale and
 * card-cancel records. Rule data is read from BusinessDataCache.Cache. Remote operations go
 * through the MemberApi held in _memberApi, except CardRefund and QueryMemberCardRechargeScheme,
 * which build a fresh one. Point calculation runs InitOrderSharePoints, then GetFinePointItems and
 * DoSharePoints for the rule type, then DoDoublePoint for day multipliers and DoShareDiffer to
 * match the line shares to the rounded total. Each payment-status or recharge-result update looks
 * up the saved rows by trade number inside one ExecuteForTran call.
 */
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using Newtonsoft.Json;
using SQLite;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// Callers reach the service through Instance. ShowWatermarkText and JudgeCardWay are static
    /// and need no instance.
    /// </summary>
    public class MemberBusiness : BaseBusiness
    {
        /// <summary>
        /// Guards the first creation of _instance so that two threads racing on Instance cannot
        /// each build a MemberBusiness.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Built on the first read of Instance and reused after that.
        /// </summary>
        private static MemberBusiness _instance = null;

        /// <summary>
        /// Remote client for the server calls in this class, except CardRefund and
        /// QueryMemberCardRechargeScheme, which create their own MemberApi.
        /// </summary>
        private MemberApi _memberApi = new MemberApi();

        public static MemberBusiness Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists.
                // The inner test, made while holding the lock, stops a thread that was waiting on
                // the lock from creating a second instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new MemberBusiness();
                        }
                    }
                }
                return _instance;
            }
        }

        //按编号获取会员等级
        public MemberLevel GetMemberLevel(string memberLevelNo)
        {
            // Matches the cached member levels on their exact No. The result is null when the
            // cache list is unset or no level carries that number.
            MemberLevel model = null;
            var levels = BusinessDataCache.Cache.MemberLevels;
            if (levels != null)
                model = levels.FirstOrDefault(x => x.No == memberLevelNo);
            return model;
        }
        /// <summary>
        /// 获取会员类型名称
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public string GetMemberTypeName(string no)
        {
            // A null or empty number returns an empty string at once, without reading the cache.
            if (string.IsNullOrEmpty(no))
            {
                return string.Empty;
            }
            // Stays empty when the cached type list is null or no type has a matching No, so
            // callers never receive null from this method.
            var name = string.Empty;
            var memberTypes = BusinessDataCache.Cache.MemberTypes;
            if (memberTypes != null)
            {
                var model = memberTypes.FirstOrDefault(x => x.No == no);
                if (model != null)
                {
                    name = model.Name;
                }
            }
            return name;
        }
        /// <summary>
        /// 获取会员卡号展示形式
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public string GetMemberCardNoShow(string cardFaceNo, string cardNo, string mobileNo = null, string cardMedium = null)
        {
            // Takes the first non-empty value in this order: card face number, card number,
            // mobile. If all three are empty, an empty string comes back and nothing is masked.
            var memberNo = cardFaceNo;
            if (string.IsNullOrEmpty(memberNo))
            {
                memberNo = cardNo;
            }
            if (string.IsNullOrEmpty(memberNo))
            {
                memberNo = mobileNo;
            }
            if (string.IsNullOrEmpty(memberNo))
            {
                return string.Empty;
            }
            var isRuleEnable = "0";
            // Masking happens only when the member group's cardDisplayFlag setting reads "1". A
            // value of "0", any other value or a null setting leaves the number as chosen above.
            isRuleEnable = BusinessDataCache.Cache.GetLineSystemSet(LineSystemSetGroupEnum.member.ToString(), "cardDisplayFlag");

            switch (isRuleEnable)
            {
                case "1":
                    var result = "";
                    // The slice to hide depends on length. Over 12 characters hides 6 from index
                    // 5; exactly 11 hides 6 from index 3; 7 to 10 or exactly 12 hides 3 from index
                    // 2; 3 to 6 hides the single character at index 1. Values of 1 or 2 characters
                    // are left untouched.
                    if (memberNo.Length > 12)
                    {
                        result = memberNo.Substring(5, 6);
                    }
                    else if (memberNo.Length == 11)
                    {
                        // For an 11-character value such as 12345678901 the slice is 456789, so
                        // the displayed value becomes 123***01.
                        result = memberNo.Substring(3, 6);
                    }
                    else if (memberNo.Length > 6)
                    {
                        result = memberNo.Substring(2, 3);
                    }
                    else if (memberNo.Length > 2)
                    {
                        result = memberNo.Substring(1, 1);
                    }
                    if (!string.IsNullOrEmpty(result))
                    {
                        // string.Replace swaps every occurrence of the slice, not only the one at
                        // the chosen position, so identical text elsewhere in the number is
                        // replaced by *** as well.
                        memberNo = memberNo.Replace(result, "***");
                    }
                    break;
                case "0":
                    break;
                default:
                    break;
            }
            return memberNo;
        }


        /// <summary>
        /// 获取会员卡号展示形式
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public string GetMemberCardNoShowForNoEncode(string cardFaceNo, string cardNo, string mobileNo)
        {
            // Uses the same fallback order as GetMemberCardNoShow, but the result is never masked,
            // whatever the display settings say.
            var memberNo = cardFaceNo;
            if (string.IsNullOrEmpty(memberNo))
            {
                memberNo = cardNo;
            }
            if (string.IsNullOrEmpty(memberNo))
            {
                memberNo = mobileNo;
            }
            if (string.IsNullOrEmpty(memberNo))
            {
                return string.Empty;
            }
           
            return memberNo;
        }
        public string GetMemberMobileShow(string mobile)
        {
            // Only null gives an empty string. An empty mobile passes through unchanged because no
            // slice is taken from it.
            if (mobile == null)
            {
                return "";
            }
            var str = mobile;
            var isRuleEnable = "0";
            // Masking depends on the member group's mobileDisplayFlag setting. Only "1" masks;
            // every other value returns the mobile as given.
            isRuleEnable = BusinessDataCache.Cache.GetLineSystemSet(LineSystemSetGroupEnum.member.ToString(), "mobileDisplayFlag");

            switch (isRuleEnable)
            {
                case "1":
                    // Only values longer than 10 characters are masked, and the 5 characters from
                    // index 3 are hidden. For example, 12345678901 has the slice 45678 and
                    // displays as 123***901.
                    var result = mobile.Length > 10 ? mobile.Substring(3, 5) : ""; //加判断，为保证手机号8位 避免闪退（暂时处理）
                    if (!string.IsNullOrEmpty(result))
                    {
                        str = mobile.Replace(result, "***");
                    }
                    break;

                case "0":
                    str = mobile;
                    break;
                default:
                    str = mobile;
                    break;
            }
            return str;
        }

        /// <summary>
        /// 获取姓名
        /// </summary>
        /// <param name="memberName"></param>
        /// <returns></returns>
        public string GetMemberNameShow(string memberName)
        {
            // Null, empty or blank names give an empty string. Any other name has its surrounding
            // spaces trimmed before its length is measured.
            if (string.IsNullOrWhiteSpace(memberName))
            {
                return string.Empty;
            }
            memberName = memberName.Trim();
            // When memberNameDisplayFlag is "1", only the first character stays visible. A
            // three-character name becomes its first character followed by two stars, and a
            // one-character name becomes a single star. Any other setting returns the trimmed
            // name.
            var isShow = BusinessDataCache.Cache.GetLineSystemSet(LineSystemSetGroupEnum.member.ToString(), "memberNameDisplayFlag");
          
            if (isShow == "1")
            {
                if (memberName.Length == 1)
                {
                    return "*";
                }

                // PadRight on a single star up to length-1 produces length-1 stars. A
                // two-character name therefore keeps its first character plus one star.
                return memberName.Substring(0, 1) + "*".PadRight(memberName.Length - 1, '*');
            }
            return memberName;
        }
        /// <summary>
        /// 订单积分计算
        /// </summary>
        /// <param name="member"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public async Task<Tuple<bool, string, decimal>> CalculateMemberOrderPoint(Member member, OrderObject order)
        {
            // Returns (success, message, points). Early exits yield 0 points for a missing member
            // or order, a return, or a card type that earns no points; the cases with no rule
            // still report success. The stopwatch feeds the timing log in the finally block, which
            // runs on every exit, including the early returns.
            var sw = Stopwatch.StartNew();
            decimal resultPoint = 0;
            try
            {
                // Each line's AddPoint is reset first. This keeps shares left by an earlier
                // calculation of the same order out of the new total and out of the final
                // comparison with order.Items.Sum.
                InitOrderSharePoints(order);

                if (member == null)
                {
                    return new Tuple<bool, string, decimal>(false, "会员不存在", 0);
                }
                if (order == null)
                {
                    return new Tuple<bool, string, decimal>(false, "订单不存在", 0);
                }
                //如果是退货订单 不计算
                if (order.CashierAction == CashierAction.退货)
                {
                    return new Tuple<bool, string, decimal>(false, "退货不计算积分", 0);
                }
                //计算积分
                var defCard = member.DefaultCard;
                // A card whose IsConsumePoint equals TrueOrFalse.Fail earns nothing for the whole
                // order, and the rule lookup is never reached.
                if (defCard.IsConsumePoint == (int)TrueOrFalse.Fail)
                {
                    return new Tuple<bool, string, decimal>(false, "卡类型不积分", 0);
                }
                string? levelId = null;
                if (member.MemberLevel != null)
                    levelId = member.MemberLevel.Id;
                //查询会员积分规则
                var qlist = BusinessDataCache.Cache.MemberPointRules;
                if (qlist == null)
                {
                    return new Tuple<bool, string, decimal>(true, "未设置会员积分规则", 0);
                }
                MemberPointRule? rule;
                // Rule choice: a rule whose LevelId matches the member's level wins. Otherwise, or
                // when the member has no level, the rule with LevelId "1" is the fallback. If
                // neither exists, the method returns success with 0 points.
                if (string.IsNullOrEmpty(levelId))
                {
                    rule = qlist.FirstOrDefault(x => "1".Equals(x.LevelId));
                }
                else
                {
                    rule = qlist.FirstOrDefault(x => levelId.Equals(x.LevelId));
                    if (rule == null)
                    {
                        rule = qlist.FirstOrDefault(x => "1".Equals(x.LevelId));
                    }
                }
                if (rule == null)
                {
                    return new Tuple<bool, string, decimal>(true, "未设置会员积分规则", 0);
                }
                //计费方式，   积分后置处理_积分是否取整
                var integralFlag = rule.IntegralFlag;
                //积分后置处理_商品参加全场活动是否积分 (2-0.5)
                var proGoodsFlag = rule.ProGoodsFlag;
                //积分后置处理_会员类活动商品是否积分
                var memberProGoodsFlag = rule.MemberProGoodsFlag;
                //积分后置处理_是否开启手工调价后不积分
                var handFlag = rule.HandFlag;
                //积分后置处理_是否按商品利润率控制积分 ( 但分类为之前报错的ruleOpenFlag)
                int? goodsSetFlag = rule.GoodsSetFlag;
                //积分后置处理_是否按商品利润率控制积分
                int? goodsProfitType = rule.GoodsProfitType;
                //积分后置处理_设置%
                var goodsProfitValue = rule.GoodsProfitValue;
                //积分后置处理_全场满减之后不计 ( 但分类为之前报错的 goodsProfitBaseFlag)
                var proFullFlag = rule.ProFullFlag;
                //获取最低消费金额
                var consumeMinMoney = rule.ConsumeMinMoney;
                //开启限次
                var limitCount = rule.LimitCount;
                //积分后置处理_不积分付款方式
                var payNoPointAmount = order.Pays.Where(x => x.PointFlag == 0).Sum(x => x.PaidAmount);
                /*
             * 积分后置处理_积分类型
             * 0.不积分
             * 1.按消费金额
             * 2.按消费金额(整单)
             * 3.按商品规则
             * 4.按商品分类规则
             * 5.按品牌规则
            */
                //根据积分类型计算可用积分
                var pointType = rule.PointType;
                // Daily limit: today's orders for this member with addPoint above zero are counted
                // only when LimitCount is between 1 and 999. A LimitCount of 1000 or more leaves
                // the count at 0 and so never blocks, and 0 or less disables the limit. With
                // LimitCount 3 and three such orders already today, this order earns 0.
                int limitCountNum = 0;
                //如果限次数并且小于1000次
                if (limitCount < 1000 && limitCount > 0)
                {
                    //汇总该会员当天积分次数
                    limitCountNum = await ExecuteScalar<int>($"SELECT COUNT(*) FROM pos_order WHERE finishDate>='{DateTime.Now.ToString("yyyy-MM-dd 00:00:00")}' AND finishDate<='{DateTime.Now.ToString("yyyy-MM-dd 23:59:59")}' AND addPoint>0 AND memberId=?", member.Id);
                }
                if (limitCount <= limitCountNum && limitCount > 0)
                {
                    resultPoint = 0;
                }
                else
                {
                    // pointType selects the formula. Any value outside 0 to 5 matches no case and
                    // leaves resultPoint at 0.
                    switch (pointType)
                    {
                        //不积分
                        case 0:
                            resultPoint = 0;
                            break;
                        //按消费金额
                        case 1:
                            // Type 1, by spend: the pointable lines' receivable total, minus what
                            // was paid through pay modes with PointFlag 0, is divided by Rate.
                            // With 105 receivable, 5 paid by such a mode and a Rate of 10, the
                            // base is 100 and earns 10 points. A base below ConsumeMinMoney earns
                            // nothing.
                            var fineItems = GetFinePointItems(rule, order);
                            var rate = rule.Rate;
                            if (rate == 0)
                            {
                                resultPoint = 0;
                            }
                            else if (rate > 0)
                            {
                                if (fineItems != null && fineItems.Count > 0)
                                {
                                    var receivableAmount = fineItems.Sum(x => x.TotalReceivableAmonut) - payNoPointAmount;
                                    if (receivableAmount < consumeMinMoney)
                                    {
                                        resultPoint = 0;
                                    }
                                    else
                                    {
                                        resultPoint = receivableAmount / rate;
                                    }
                                }
                            }
                            else
                            {
                                // A negative Rate is only logged, and resultPoint stays 0.
                                LogUtil.Error("会员积分规则：按消费金额积分，设置的比率为负数，设置错误");
                            }
                            // Runs for every Rate branch, so the lines always receive their share
                            // of resultPoint. That share is 0 when the rate was zero or negative,
                            // or when the minimum was not reached.
                            DoSharePoints(fineItems, resultPoint);
                            break;
                        //按消费金额(整单)
                        case 2:
                            //获取满
                            var countFullValue = rule.CountFullValue;
                            //送积分
                            var countPointValue = rule.CountPointValue;
                            // Type 2, whole order: once the pointable total, less no-point
                            // payments, reaches CountFullValue, the order earns the fixed
                            // CountPointValue, however far above the threshold it is. A total
                            // between ConsumeMinMoney and CountFullValue earns 0. With
                            // CountFullValue 100 and CountPointValue 5, totals of 100 and 900 both
                            // earn 5.
                            var wholeItems = GetFinePointItems(rule, order);
                            if (wholeItems != null && wholeItems.Count > 0)
                            {
                                var countPointTotal = wholeItems.Sum(x => x.TotalReceivableAmonut) - payNoPointAmount;
                                if (countPointTotal < consumeMinMoney)
                                {
                                    resultPoint = 0;
                                }
                                else if (countPointTotal >= countFullValue)
                                {
                                    resultPoint = countPointValue;
                                }
                            }
                            //share
                            DoSharePoints(wholeItems, resultPoint);
                            break;
                        //按商品规则
                        case 3:
                            // Type 3, per product: the minimum spend is tested on the pointable
                            // net total, but the points are each line's PointValue times Quantity,
                            // rounded to two places. The line shares are therefore set directly
                            // rather than through DoSharePoints. A 3-unit line at PointValue 1.5
                            // and a 1-unit line at 2 give 4.5 + 2 = 6.5.
                            var fineItemsProduct = GetFinePointItems(rule, order);
                            if (fineItemsProduct == null || fineItemsProduct.Count <= 0)
                            {
                                // An empty pointable list leaves resultPoint at 0. No sharing is
                                // needed because InitOrderSharePoints already zeroed every line.
                                break;
                            }
                            decimal itemReceivable = fineItemsProduct.Sum(x => x.TotalReceivableAmonut) - payNoPointAmount;
                            if (itemReceivable < consumeMinMoney)
                            {
                                resultPoint = 0;
                                break;
                            }
                            fineItemsProduct.ForEach(x => x.AddPoint = (x.PointValue * x.Quantity).ToRound(2));
                            resultPoint = fineItemsProduct.Sum(x => x.AddPoint);
                            break;
                        //按商品分类规则
                        case 4:
                            var fineItemsCategory = GetFinePointItems(rule, order);
                            if (fineItemsCategory == null || fineItemsCategory.Count <= 0)
                            {
                                break;
                            }
                            decimal categoryReceivable = fineItemsCategory.Sum(x => x.TotalReceivableAmonut) - payNoPointAmount;
                            // Type 4 also refuses a net total of exactly zero, even when
                            // ConsumeMinMoney is zero or negative.
                            if (categoryReceivable < consumeMinMoney || categoryReceivable == 0)
                            {
                                resultPoint = 0;
                                break;
                            }
                            // With a CategoryList, lines are grouped by CategoryNo. A listed
                            // category with Amount above 0 earns group total / Amount * Point; an
                            // unlisted category earns group total / CategoryValue when
                            // CategoryValue is positive. Each group's points are shared only over
                            // its own lines. A group of 200 in a category with Amount 50 and Point
                            // 2 earns 8. Group totals leave out the no-point payment deduction.
                            var categoryValue = rule.CategoryValue;
                            var categoryList = rule.CategoryList;
                            if (categoryList != null)
                            {
                                var categoryGroupList = fineItemsCategory.GroupBy(item => item.CategoryNo).ToList();
                                foreach (var categoryKey in categoryGroupList)
                                {
                                    string categoryNo = categoryKey.Key;
                                    var theCategory = categoryList.FirstOrDefault(x => x.No.Equals(categoryNo));
                                    var rowItems = categoryKey.ToList();
                                    var itemCategoryTotal = rowItems.Sum(x => x.TotalReceivableAmonut);

                                    if (theCategory != null)
                                    {
                                        var theAmount = theCategory.Amount;
                                        var thePoint = theCategory.Point;
                                        if (theAmount > 0)
                                        {
                                            var itemTempCategoryPoint = (itemCategoryTotal / theAmount * thePoint).ToRound(2);
                                            resultPoint += itemTempCategoryPoint;
                                            DoSharePoints(rowItems, itemTempCategoryPoint);
                                        }
                                    }
                                    else
                                    {
                                        if (categoryValue > 0)
                                        {
                                            var itemTempCategoryPoint = (itemCategoryTotal / categoryValue * 1).ToRound(2);
                                            resultPoint += itemTempCategoryPoint;
                                            DoSharePoints(rowItems, itemTempCategoryPoint);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without a CategoryList, the net total (after the no-point
                                // payment deduction) is divided by CategoryValue and spread over
                                // all pointable lines. A CategoryValue of 0 or less earns nothing.
                                if (categoryValue > 0)
                                {
                                    var calPoint = (categoryReceivable / categoryValue * 1).ToRound(2);
                                    resultPoint = calPoint;
                                    DoSharePoints(fineItemsCategory, calPoint);
                                }
                            }
                            break;
                        //按品牌规则
                        case 5:
                            // Type 5 follows type 4, using BrandId, BrandList and BrandValue. A
                            // zero net total is refused here only through the ConsumeMinMoney
                            // test.
                            var brandItems = GetFinePointItems(rule, order);
                            if (brandItems != null && brandItems.Count > 0)
                            {
                                decimal brandReceivable = brandItems.Sum(x => x.TotalReceivableAmonut) - payNoPointAmount;
                                if (brandReceivable < consumeMinMoney)
                                {
                                    resultPoint = 0;
                                }
                                else
                                {
                                    var brandValue = rule.BrandValue;
                                    var brandList = rule.BrandList;

                                    if (brandList != null)
                                    {
                                        // Groups lines by BrandId. A listed brand with Amount
                                        // above 0 earns group total / Amount * Point; an unlisted
                                        // brand falls back to BrandValue. Each group's points are
                                        // shared only over that group's lines.
                                        var brandGroupList = brandItems.GroupBy(item => item.BrandId).ToList();
                                        foreach (var brandKey in brandGroupList)
                                        {
                                            string brandId = brandKey.Key;
                                            var theBrand = brandList.FirstOrDefault(x => x.BrandId.Equals(brandId));
                                            var rowItems = brandKey.ToList();
                                            var itemBrandTotal = rowItems.Sum(x => x.TotalReceivableAmonut);

                                            if (theBrand != null)
                                            {
                                                var theAmount = theBrand.Amount;
                                                var thePoint = theBrand.Point;
                                                if (theAmount > 0)
                                                {
                                                    var itemTempCategoryPoint = (itemBrandTotal / theAmount * thePoint).ToRound(2);
                                                    resultPoint += itemTempCategoryPoint;
                                                    DoSharePoints(rowItems, itemTempCategoryPoint);
                                                }
                                            }
                                            else
                                            {
                                                if (brandValue > 0)
                                                {
                                                    var itemTempCategoryPoint = (itemBrandTotal / brandValue * 1).ToRound(2);
                                                    resultPoint += itemTempCategoryPoint;
                                                    DoSharePoints(rowItems, itemTempCategoryPoint);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (brandValue > 0)
                                        {
                                            var calPoint = (brandReceivable / brandValue * 1).ToRound(2);
                                            resultPoint = calPoint;
                                            DoSharePoints(brandItems, calPoint);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }

                //生日倍率
                if (resultPoint > 0)
                {
                    // Multipliers apply only to a positive result. Each enabled multiplier that
                    // applies today is compared with the best candidate so far, and only a larger
                    // product replaces it, so multipliers never add up. With 10 base points, a
                    // birthday rate of 2 and a week rate of 3, the result is 30. DoDoublePoint
                    // rescales the line shares whenever a candidate wins.
                    var maxPoint = resultPoint;
                    //生日倍率
                    var birthdayFlag = rule.BirthdayFlag;
                    var birthdayValue = rule.BirthdayValue;
                    if (birthdayFlag == (int)TrueOrFalse.Success && birthdayValue > 0 && !string.IsNullOrEmpty(member.Birthday))
                    {
                        var birthday = member.Birthday;
                        // The birthday text is parsed with Convert.ToDateTime and compared with
                        // today as MM-dd, so the birth year plays no part. Text that cannot be
                        // parsed throws into the catch, which fails the whole calculation.
                        var birthdayDayStr = Convert.ToDateTime(birthday).ToString("MM-dd");
                        var nowDayStr = DateTime.Now.ToString("MM-dd");
                        if (birthdayDayStr.Equals(nowDayStr))
                        {
                            var birthdayPoint = resultPoint * birthdayValue;
                            if (birthdayPoint > maxPoint)
                            {
                                maxPoint = birthdayPoint;
                                DoDoublePoint(order, birthdayValue);
                            }
                        }
                    }
                    //生日月倍率
                    var birthdayMonthFlag = rule.BirthdayMonthFlag;
                    var birthdayMonthValue = rule.BirthdayMonthValue;
                    if (birthdayMonthFlag == (int)TrueOrFalse.Success && birthdayMonthValue > 0 && !string.IsNullOrEmpty(member.Birthday))
                    {
                        var birthday = member.Birthday;
                        // The month test looks for -MM- (today's month between dashes) inside the
                        // stored birthday text. It therefore matches only birthdays stored in a
                        // dash-separated year-month-day form.
                        if (birthday.Contains(DateTime.Now.ToString("-MM-")))
                        {
                            var birthdayPoint = resultPoint * birthdayMonthValue;
                            if (birthdayPoint > maxPoint)
                            {
                                maxPoint = birthdayPoint;
                                DoDoublePoint(order, birthdayMonthValue);
                            }
                        }
                    }
                    //指定固定天倍率
                    var monthPointFlag = rule.MonthPointFlag;
                    var monthRate = rule.DayRate;
                    if (monthPointFlag == (int)TrueOrFalse.Success && monthRate > 0)
                    {
                        // MonthDays is a comma-separated list compared as text with
                        // DateTime.Now.Day, which has no leading zero. The fifth of the month must
                        // therefore be written as 5, not 05.
                        var monthDays = rule.MonthDays;
                        if (!string.IsNullOrEmpty(monthDays))
                        {
                            var monthDayArray = monthDays.Split(',');
                            if (monthDayArray.Contains(DateTime.Now.Day.ToString()))
                            {
                                var monthPoint = resultPoint * monthRate;
                                if (monthPoint > maxPoint)
                                {
                                    maxPoint = monthPoint;
                                    DoDoublePoint(order, monthRate);
                                }
                            }
                        }
                    }
                    //指定固定周倍率
                    var weekPointFlag = rule.WeekPointFlag;
                    var weekRate = rule.WeekRate;
                    if (weekPointFlag == (int)TrueOrFalse.Success && weekRate > 0)
                    {
                        var weekDays = rule.WeekDays;
                        if (!string.IsNullOrEmpty(weekDays))
                        {
                            // DayOfWeek reports Sunday as 0. It is turned into 7 so that WeekDays
                            // uses 1 for Monday through 7 for Sunday.
                            int weekday = (int)DateTime.Now.DayOfWeek;
                            if (weekday == 0)
                            {
                                weekday = 7;
                            }
                            var weekDayArray = weekDays.Split(',');
                            if (weekDayArray.Contains(weekday.ToString()))
                            {
                                var weekPoint = resultPoint * weekRate;
                                if (weekPoint > maxPoint)
                                {
                                    maxPoint = weekPoint;
                                    DoDoublePoint(order, weekRate);
                                }
                            }
                        }
                    }
                    resultPoint = maxPoint;
                }

                // The line shares are summed before the final rounding, so the gap between them
                // and the rounded total can be pushed back onto the lines.
                var allShareTempPoints = order.Items.Sum(x => x.AddPoint);
                // IntegralFlag 1 truncates toward zero through Decimal.ToInt32, so 10.9 becomes
                // 10. Any other value rounds to two places with ToRound(2).
                if (integralFlag == 1)
                {
                    resultPoint = Decimal.ToInt32(resultPoint);
                }
                else
                {
                    resultPoint = resultPoint.ToRound(2);
                }

                // When the lines do not add up to the final figure, DoShareDiffer moves the
                // difference onto them. For example, a 10.5 result truncated to 10, with shares
                // summing to 10.5, has -0.5 taken back from the lines in order.
                if (allShareTempPoints != resultPoint)
                {
                    DoShareDiffer(order, resultPoint - allShareTempPoints);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the trade number and reported as a failure with 0
                // points. The finally block still logs the timing.
                LogUtil.Error(ex, string.Format("计算订单<{0}>积分数量发生异常", order.TradeNo));
                return new Tuple<bool, string, decimal>(false, "订单计算积分发生异常", 0);
            }
            finally
            {
                // Logs resultPoint as it stood when the method left, which is 0 after the early
                // returns.
                LogUtil.Info($"订单<{order.TradeNo}>计算积分<{resultPoint}>耗时<{sw.ElapsedMilliseconds}>");
            }
            return new Tuple<bool, string, decimal>(true, "成功", resultPoint);
        }

        /// <summary>
        /// Pushes the difference between the rounded total and the summed line shares back onto
        /// order.Items. A negative difference is taken from the lines in order; each line gives up
        /// at most its own AddPoint, so no line drops below zero, and sharedDiff records how much
        /// has been taken. With -0.5 to remove and lines holding 0.3 and 0.4, the first line drops
        /// to 0 and the second to 0.2.
        /// </summary>
        private void DoShareDiffer(OrderObject order, decimal diff)
        {
            decimal sharedDiff = 0;
            order.Items.ForEach(x =>
            {
                if (diff >= 0)
                {
                    x.AddPoint += diff;
                    sharedDiff = diff;
                }
                else
                {
                    // _diff is the amount still to remove. Once it reaches zero, the remaining
                    // lines are left alone.
                    var _diff = diff - sharedDiff;
                    if (_diff >= 0)
                        return;

                    if (x.AddPoint + _diff >= 0)
                    {
                        x.AddPoint += _diff;
                        sharedDiff = sharedDiff + _diff;
                    }
                    else
                    {
                        sharedDiff = sharedDiff - x.AddPoint;
                        x.AddPoint = 0;
                    }
                }
            });

            // sharedDiff equals diff only when the whole difference was absorbed. Otherwise the
            // gap is logged with the serialized order instead of being thrown.
            if (sharedDiff != diff)
            {
                LogUtil.Error($"积分小数分摊失败,差额：<{diff}>{JsonUtils.Serialize(order)}");
            }
        }

        /// <summary>
        /// Multiplies each line's current AddPoint by rate and rounds each result to two places, so
        /// the line shares follow a winning day multiplier. Any gap this per-line rounding leaves
        /// is dealt with by the DoShareDiffer step at the end of CalculateMemberOrderPoint.
        /// </summary>
        private void DoDoublePoint(OrderObject order, decimal rate)
        {
            order.Items.ForEach(x =>
            {
                x.AddPoint = (x.AddPoint * rate).ToRound(2);
            });
        }

        /// <summary>
        /// Zeroes AddPoint on every order line, pointable or not. Afterwards, only lines that the
        /// sharing steps touch carry points.
        /// </summary>
        private void InitOrderSharePoints(OrderObject order)
        {
            order.Items.ForEach(x =>
            {
                x.AddPoint = 0;
            });
        }

        /// <summary>
        /// Splits totalPoint over itemList in proportion to each line's TotalReceivableAmonut. The
        /// last line gets whatever is left, so the unrounded shares add up exactly to totalPoint.
        /// For 10 points over lines of 60 and 40, the shares are 6 and 4. Each stored share is
        /// rounded to two places, while the running sum keeps the unrounded value.
        /// </summary>
        private void DoSharePoints(List<OrderItem> itemList, decimal totalPoint)
        {
            decimal calTotalPoint = 0;
            var totalReceivable = itemList.Sum(x => x.TotalReceivableAmonut);
            if (totalReceivable == 0)
            {
                // When the receivable total is 0, Quantity is used instead, which avoids dividing
                // by zero. Lines of 3 and 1 units sharing 8 points get 6 and 2.
                var totalQty = itemList.Sum(x => x.Quantity);
                for (int i = 0; i < itemList.Count; i++)
                {
                    // Once the running sum has passed totalPoint, later lines are skipped and keep
                    // whatever AddPoint they already had.
                    if (totalPoint - calTotalPoint < 0)
                        continue;

                    var item = itemList[i];
                    decimal calTempPoint = 0;
                    // The last line takes totalPoint minus what the earlier lines received, which
                    // absorbs the rounding left by the proportional splits.
                    if (i == itemList.Count - 1)
                    {
                        calTempPoint = totalPoint - calTotalPoint;
                    }
                    else
                    {
                        calTempPoint = (item.Quantity / totalQty) * totalPoint;
                    }
                    item.AddPoint = (calTempPoint).ToRound(2);
                    calTotalPoint += calTempPoint;
                }
                return;
            }
            for (int i = 0; i < itemList.Count; i++)
            {
                if (totalPoint - calTotalPoint < 0)
                    continue;

                var item = itemList[i];
                decimal calTempPoint = 0;
                if (i == itemList.Count - 1)
                {
                    calTempPoint = totalPoint - calTotalPoint;
                }
                else
                {
                    calTempPoint = (item.TotalReceivableAmonut / totalReceivable) * totalPoint;
                }
                item.AddPoint = (calTempPoint).ToRound(2);
                calTotalPoint += calTempPoint;
            }
        }

        /// <summary>
        /// 获取可以积分的商品
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public List<OrderItem> GetFinePointItems(MemberPointRule rule, OrderObject order)
        {
            //计费方式
            var integralFlag = rule.IntegralFlag;
            //积分后置处理_商品参加全场活动是否积分 (2-0.5)
            var proGoodsFlag = rule.ProGoodsFlag;
            //积分后置处理_会员类活动商品是否积分
            var memberProGoodsFlag = rule.MemberProGoodsFlag;
            //积分后置处理_是否开启手工调价后不积分
            var handFlag = rule.HandFlag;
            //积分后置处理_是否按商品利润率控制积分 ( 但分类为之前报错的ruleOpenFlag)
            int? goodsSetFlag = rule.GoodsSetFlag;
            //积分后置处理_是否按商品利润率控制积分
            int? goodsProfitType = rule.GoodsProfitType;
            //积分后置处理_设置%
            var goodsProfitValue = rule.GoodsProfitValue;
            //积分后置处理_全场满减之后不计 ( 但分类为之前报错的 goodsProfitBaseFlag)
            var proFullFlag = rule.ProFullFlag;
            //获取最低消费金额
            var consumeMinMoney = rule.ConsumeMinMoney;

            // Starts from every non-giveaway line whose own PointFlag is 1, then narrows the list
            // using the rule's switches; a switch at 0 excludes the matching kind of line. FindAll
            // always returns a list, so callers get an empty list, not null, when nothing
            // qualifies.
            var items = order.Items.FindAll(x => x.RowType != OrderRowType.ProductGiveaway);
            //可进行积分的商品
            items = items.FindAll(x => x.PointFlag == 1);
            if (items != null && items.Count > 0)
            {
                // ProGoodsFlag 0 drops lines that carry any promotion with OnlineFlag 1.
                if (proGoodsFlag == 0)
                {
                    //除去参加了线上活动的商品
                    items = items.FindAll(x => (x.Promotions == null || !x.Promotions.Exists(y => y.OnlineFlag == 1)));
                }
                // MemberProGoodsFlag 0 drops lines that carry a member-level promotion, unless the
                // same line also carries an openmembercard promotion; such a line stays pointable.
                if (memberProGoodsFlag == 0)
                {
                    //除去让利，捆绑
                    items = items.FindAll(x => (x.Promotions == null ||
                    ((!x.Promotions.Exists(y => y.PromotionType == PromotionType.会员等级优惠) || x.Promotions.Exists(y => y.PromotionType == PromotionType.openmembercard))
                    )));
                }
                // ProFullFlag 0 drops lines that carry a promotion whose PromotionPlan text
                // contains npmgiftproduct.
                if (proFullFlag == 0)
                {
                    //除去全场满减带出来的赠送商品
                    items = items.FindAll(x => (x.Promotions == null ||
                    !x.Promotions.Exists(y => y.PromotionPlan != null &&
                    y.PromotionPlan.Contains("npmgiftproduct"))));
                }
                // HandFlag 0 drops lines that carry a proprice, comprice, special_price or 单品议价
                // promotion. The profit-rate filter below sits in the else branch, so it runs only
                // when HandFlag is not 0.
                if (handFlag == 0)
                {
                    //除开调价的商品
                    items = items.FindAll(x => (x.Promotions == null ||
                    !x.Promotions.Exists(y => y.PromotionType == PromotionType.proprice ||
                    y.PromotionType == PromotionType.comprice ||
                    y.PromotionType == PromotionType.special_price ||
                    y.PromotionType == PromotionType.单品议价)));
                }
                else if (goodsSetFlag == 1)
                {
                    // GoodsProfitValue is a percentage: 80 becomes 0.8, and lines with a
                    // DiscountRate above 0.8 are dropped.
                    var calGoodsProfitValue = goodsProfitValue / 100;
                    items = items.FindAll(x => x.DiscountRate <= calGoodsProfitValue);
                }
            }
            return items;
        }

        /// <summary>
        /// 会员积分支付检验
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <param name="memberId"></param>
        /// <param name="mobile"></param>
        /// <param name="cardNo"></param>
        /// <param name="isNoPwd"></param>
        /// <param name="passwd"></param>
        /// <param name="totalAmount"></param>
        /// <param name="pointValue"></param>
        /// <returns></returns>
        public async Task<MemberPointPayResponse> MemberPointPayCheck(string tradeNo, string memberId, string? mobile, string cardNo, bool isNoPwd, string? passwd, int totalAmount, int pointValue, decimal exchangeRate)
        {

            // Logs the request, then calls MemberApi.MemberPointPay with true as the last
            // argument. MemberPointPay below makes the same call with false; apart from that, only
            // the log wording differs.
            LogUtil.Info($"会员<ID:{memberId} 手机号:{mobile}>卡<{cardNo}>发起积分支付校验金额<{totalAmount}>积分<{pointValue}>");
            return await _memberApi.MemberPointPay(tradeNo, memberId, mobile, cardNo, isNoPwd, passwd, totalAmount, pointValue, exchangeRate, true);

        }


        /// <summary>
        /// 会员积分支付
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <param name="memberId"></param>
        /// <param name="mobile"></param>
        /// <param name="cardNo"></param>
        /// <param name="isNoPwd"></param>
        /// <param name="passwd"></param>
        /// <param name="totalAmount"></param>
        /// <param name="pointValue"></param>
        /// <returns></returns>
        public async Task<MemberPointPayResponse> MemberPointPay(string tradeNo, string memberId, string? mobile, string cardNo, bool isNoPwd, string? passwd, int totalAmount, int pointValue, decimal exchangeRate)
        {
           
            // Same remote call as MemberPointPayCheck, but with false as the last argument.
            LogUtil.Info($"会员<ID:{memberId} 手机号:{mobile}>卡<{cardNo}>发起积分支付金额<{totalAmount}>积分<{pointValue}>");
            return await _memberApi.MemberPointPay(tradeNo, memberId, mobile, cardNo, isNoPwd, passwd, totalAmount, pointValue, exchangeRate, false);

        }

        /// <summary>
        /// 优惠券查询
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="couponNo"></param>
        /// <param name="status"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ElecCouponResponse> ElecCouponList(string? memberId, string? couponNo, int status, int pageNumber, int pageSize)
        {
           // The filters and paging values go to the API unchecked.
           return await _memberApi.ElecCouponList(memberId, couponNo, status, pageNumber, pageSize);
        }

        /// <summary>
        /// 订单支付成功后的优惠券核销
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, object>?> OrderElecCouponChargeOff(OrderObject order)
        {
            // Gathers charge-off details from two places. For order-level coupon promotions the
            // DiscountAmount is used; for coupon pay lines (pay mode
            // BusinessConsts.PAYMODE_CODE_COUPON) the PaidAmount is used. Entries without a
            // CouponId are left out. The result stays null when the charge-off call below is not
            // made.
            Dictionary<string, object>? result = null;
            List<ElecCouponCheckDetail> details = new List<ElecCouponCheckDetail>();
            //订单中的优惠券
            var coupons = order.Promotions?.FindAll(x => x.PromotionType == PromotionType.优惠券 && !string.IsNullOrEmpty(x.CouponId));
            if (coupons != null && coupons.Count > 0)
            {
                coupons.ForEach(x =>
                {
                    ElecCouponCheckDetail detail = new ElecCouponCheckDetail();
                    detail.CouponId = x.CouponId;
                    detail.ConsumAmount = x.DiscountAmount;
                    details.Add(detail);
                });
            }
            //订单支付的优惠券
            var payCoupons = order.Pays?.FindAll(x => x.No == BusinessConsts.PAYMODE_CODE_COUPON && !string.IsNullOrEmpty(x.CouponId));
            if (payCoupons != null && payCoupons.Count > 0)
            {
                payCoupons.ForEach(x =>
                {
                    ElecCouponCheckDetail detail = new ElecCouponCheckDetail();
                    detail.CouponId = x.CouponId;
                    detail.ConsumAmount = x.PaidAmount;
                    details.Add(detail);
                });
            }
            // memberId and card stay empty strings when the order has no member or the member has
            // no default card.
            var card = "";
            var memberId = "";
            if (order.Member != null)
            {
                memberId = order.Member.Id;
                if (order.Member.DefaultCard != null)
                {
                    card = order.Member.DefaultCard.CardNo;
                }
            }
            //未查询会员状态，并且未绑定会员 或者绑定了会员，再去核销
            if ((BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "scanCoupon_queryMember_auto") ?? "0") == "1" && string.IsNullOrWhiteSpace(memberId) || !string.IsNullOrWhiteSpace(memberId))
            {
                // The charge-off is sent whenever a member is bound. With no member, it is sent
                // only when the MEMBER setting scanCoupon_queryMember_auto is "1"; a missing
                // setting counts as "0". Because && binds tighter than ||, the condition groups
                // exactly this way. An empty details list is still sent.
                result = await ElecCouponChargeOff(order.Id, order.TradeNo, memberId, card, details);
            }
            return result;
        }

        /// <summary>
        /// 优惠券核销
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="orderNo"></param>
        /// <param name="memberId"></param>
        /// <param name="cardNo"></param>
        /// <param name="details"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, object>?> ElecCouponChargeOff(string orderId, string orderNo, string? memberId, string cardNo, List<ElecCouponCheckDetail> details)
        {
            var tips = "优惠券核销";
            Dictionary<string, object>? result = null;
            try
            {
                // An exception from the API is logged and also written as a business log under
                // elec_coupon_chargeoff. The method then returns null, which is what callers see
                // after a failure.
                result = await _memberApi.ElecCouponChargeOff(orderId, orderNo, memberId, cardNo, details);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, tips + "查询发生异常");
                var bizLogContent = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[卡券核销]操作出现异常";
                WriteBizLog(LogAction.Create, ModuleKeyCode.elec_coupon_chargeoff, bizLogContent);
            }
            return result;
        }

        /// <summary>
        /// 优惠券状态校验
        /// </summary>
        /// <param name="allCoupons"></param>
        /// <returns></returns>
        public bool CheckCouponEffect(List<ElecCoupon> allCoupons, OrderObject orderObject)
        {
            // Sets Enable and Reason on each unselected coupon, then applies the combination rules
            // against the coupons already selected; selected coupons are not re-checked. Each
            // check runs only while the coupon is still enabled, so Reason holds a single cause.
            // Returns true unless an exception occurred, in which case it returns false and the
            // flags may be only partly set.
            bool result = false;
            try
            {
                //没有优惠券不判断
                if (allCoupons == null || allCoupons.Count == 0)
                {
                    // A null or empty coupon list counts as a successful check.
                    return true;
                }
                var now = DateTime.Now;
                var notCoupons = allCoupons.FindAll(x => x.Selected == false);
                notCoupons.ForEach(coupon =>
                {
                    bool enable = true;
                    StringBuilder reason = new StringBuilder();
                    //每日使用次数
                    var selected = allCoupons.FindAll(x => x.Selected && x.CouponPlanId == coupon.CouponPlanId).Count;
                    if (enable && coupon.DayLimitQuantity != 0 && (coupon.UsedNum + selected) >= coupon.DayLimitQuantity)
                    {
                        enable = false;
                        reason.Append($"今日使用次数已达{coupon.DayLimitQuantity}次;");
                    }
                    //优惠券状态校验
                    if (enable && coupon.Status != 1)
                    {
                        enable = false;
                        reason.Append($"不可用状态:{coupon.StatusDes};");
                    }
                    if (enable && coupon.IsFreeze == 1)
                    {
                        enable = false;
                        reason.Append($"已冻结;");
                    }
                    // BeginEffectiveTime is parsed even when the coupon is already disabled. Text
                    // that DateTime.Parse cannot read throws into the catch, and the method
                    // returns false.
                    var preDate = DateTime.Parse(coupon.BeginEffectiveTime);
                    if (enable && now.CompareTo(preDate) < 0)
                    {
                        enable = false;
                        reason.Append("未生效;");
                    }

                    // A blank end time is replaced on the coupon object itself with
                    // DateTime.MaxValue text, so the caller's coupon changes.
                    if (string.IsNullOrWhiteSpace(coupon.EndEffectiveTime))
                    {
                        coupon.EndEffectiveTime = DateTime.MaxValue.ToString();
                    }
                    var endDate = DateTime.Parse(coupon.EndEffectiveTime);
                    // An end time whose long time string reads 0:00:00 is moved one day later, so
                    // an end given as a bare date still allows use for that whole day.
                    if (endDate.ToLongTimeString() == "0:00:00")
                    {
                        endDate = endDate.AddDays(1);
                    }
                    if (enable && now.CompareTo(endDate) >= 0)
                    {
                        enable = false;
                        reason.Append("已过期;");
                    }

                    //优惠券使用时间
                    if (enable && coupon.UseTimeFlag == 1)
                    {
                        // With UseTimeFlag 1 and a non-empty UseTimeList, at least one entry must
                        // report CheckTime as true. An empty or null list imposes no time window.
                        var useTimeList = coupon.UseTimeList;
                        if (useTimeList != null && useTimeList.Count > 0)
                        {
                            var timeInRange = false;
                            foreach (var timeInfo in useTimeList)
                            {
                                if (timeInfo.CheckTime)
                                {
                                    timeInRange = true;
                                    break;
                                }
                            }
                            if (!timeInRange)
                            {
                                enable = false;
                                reason.Append("不在使用时间段内;");
                            }
                        }
                    }
                    if (enable && coupon.ConsumeStoreFlag == 1)
                    {
                        // ConsumeStoreFlag 1 limits use to the stores in ConsumeStoreList, matched
                        // against BusinessConsts.Store.Id.
                        var storeInRange = coupon.ConsumeStoreList.Exists(x => x.StoreId.Equals(BusinessConsts.Store.Id));
                        if (!storeInRange)
                        {
                            enable = false;
                            reason.Append($"不能在该门店核销;");
                        }
                    }
                    //适用范围：整单：关联最低消费金额
                    if (enable && orderObject != null && orderObject.Items.Count > 0)
                    {
                        decimal mayUseOrderAmount = 0;
                        // Candidate lines for the spend test are non-giveaway lines with something
                        // left after coupons (TotalReceivableRemoveCouponLeastCost above 0).
                        // Coupons whose DiscountType is not AMOUNT also require the line's
                        // ForeDiscount to be 1.
                        var useItems = orderObject.Items.FindAll(x => x.RowType != OrderRowType.ProductGiveaway && x.TotalReceivableRemoveCouponLeastCost > 0 && (coupon.DiscountType == (int)DiscountTypeEnum.AMOUNT || x.ForeDiscount == 1));
                        // Each CanUseFor flag at 0 removes lines carrying the matching kinds of
                        // promotion. Bargain covers proprice and 单品议价, discount covers comprice
                        // and special_price, member covers 会员等级优惠 and openmembercard, and
                        // promotion covers 线上促销. If no line survives, the coupon is disabled as
                        // having no usable goods.
                        if (coupon.CanUseForBargin == 0 || coupon.CanUseForDiscount == 0 || coupon.CanUseForMemberDiscount == 0 || coupon.CanUseForPromotion == 0)
                        {
                            var allNormalUseItems = useItems;
                            if (coupon.CanUseForBargin == 0)
                            {
                                allNormalUseItems = allNormalUseItems.FindAll(x => x.Promotions == null || x.Promotions.Count == 0 || !x.Promotions.Exists(t => t.PromotionType == PromotionType.proprice || t.PromotionType == PromotionType.单品议价));
                            }
                            if (coupon.CanUseForDiscount == 0)
                            {
                                allNormalUseItems = allNormalUseItems.FindAll(x => x.Promotions == null || x.Promotions.Count == 0 || !x.Promotions.Exists(t => t.PromotionType == PromotionType.comprice || t.PromotionType == PromotionType.special_price));
                            }
                            if (coupon.CanUseForMemberDiscount == 0)
                            {
                                allNormalUseItems = allNormalUseItems.FindAll(x => x.Promotions == null || x.Promotions.Count == 0 || !x.Promotions.Exists(t => t.PromotionType == PromotionType.会员等级优惠 || t.PromotionType == PromotionType.openmembercard));
                            }
                            if (coupon.CanUseForPromotion == 0)
                            {
                                allNormalUseItems = allNormalUseItems.FindAll(x => x.Promotions == null || x.Promotions.Count == 0 || !x.Promotions.Exists(t => t.PromotionType == PromotionType.线上促销));
                            }
                            if (allNormalUseItems != null && allNormalUseItems.Count > 0)
                            {
                                mayUseOrderAmount = allNormalUseItems.Sum(x => x.TotalReceivableRemoveCouponLeastCost);
                            }
                            else
                            {
                                enable = false;
                                reason.Append("无可用商品;");
                            }
                        }
                        else
                        {
                            mayUseOrderAmount = useItems.Sum(x => x.TotalReceivableRemoveCouponLeastCost);
                        }

                        // A zero eligible amount and an amount below LeastCost both disable the
                        // coupon. With LeastCost 100 and eligible lines of 60 and 30, the total of
                        // 90 falls short.
                        if(enable && mayUseOrderAmount == 0)
                        {
                            enable = false;
                            reason.Append("可用券金额为0;");
                        }
                        if (enable && mayUseOrderAmount < coupon.LeastCost)
                        {
                            enable = false;
                            reason.Append($"未达到使用条件，消费满[{coupon.LeastCost}]可用;");
                        }
                    }
                    //根据规则判断订单
                    if (enable && orderObject != null && orderObject.Items.Count > 0)
                    {
                        // The range test rebuilds the candidate lines without the CanUseFor
                        // filters, then checks LeastCost again against only the lines the range
                        // admits.
                        var useItems = orderObject.Items.FindAll(x => x.RowType != OrderRowType.ProductGiveaway && x.TotalReceivableRemoveCouponLeastCost > 0 && (coupon.DiscountType == (int)DiscountTypeEnum.AMOUNT || x.ForeDiscount == 1));
                        var fitRange = coupon.FitRange;
                        switch (fitRange)
                        {
                            // Range 1 admits every candidate except the specs in ExgoodsList. An
                            // empty or missing exclusion list admits them all.
                            case 1://特殊商品外
                                decimal mayUseOrderAmount = 0;
                                if (coupon.ExgoodsList != null && coupon.ExgoodsList.Count > 0)
                                {
                                    var useItems2 = useItems.FindAll(x => !coupon.ExgoodsList.Exists(y => y.SpecId == x.SpecId));
                                    if (useItems2 != null && useItems2.Count > 0)
                                    {
                                        mayUseOrderAmount = useItems2.Sum(x => x.TotalReceivableRemoveCouponLeastCost);
                                    }
                                    else
                                    {
                                        enable = false;
                                        reason.Append($"无可用商品;");
                                    }
                                }
                                else
                                {
                                    mayUseOrderAmount = useItems.Sum(x => x.TotalReceivableRemoveCouponLeastCost);
                                }
                                if (enable && mayUseOrderAmount == 0)
                                {
                                    enable = false;
                                    reason.Append("可用券金额为0;");
                                }
                                if (enable && mayUseOrderAmount < coupon.LeastCost)
                                {
                                    enable = false;
                                    reason.Append($"未达到使用条件，消费满[{coupon.LeastCost}]可用;");
                                }
                                break;
                            // Range 2 admits only lines whose SpecId appears in GoodsList. An
                            // empty or missing list disables the coupon.
                            case 2://限定商品
                                if (coupon.GoodsList != null && coupon.GoodsList.Count > 0)
                                {
                                    var useItems2 = useItems.FindAll(x => coupon.GoodsList.Exists(y => y.SpecId == x.SpecId));
                                    if (useItems2 != null && useItems2.Count > 0)
                                    {
                                        decimal itemAmount = useItems2.Sum(x => x.TotalReceivableRemoveCouponLeastCost);
                                        if(itemAmount == 0)
                                        {
                                            enable = false;
                                            reason.Append("可用券金额为0;");
                                        }
                                        if (enable && itemAmount < coupon.LeastCost)
                                        {
                                            enable = false;
                                            reason.Append($"未达到使用条件，部分商品消费满[{coupon.LeastCost}]可用,当前参与金额[{itemAmount}];");
                                        }
                                    }
                                    else
                                    {
                                        enable = false;
                                        reason.Append($"无可用商品;");
                                    }
                                }
                                else
                                {
                                    enable = false;
                                    reason.Append($"无可用商品;");
                                }
                                break;
                            // Range 3 matches CategoryId against CategoryList and still honours
                            // ExgoodsList exclusions. Range 4 below does the same with BrandId and
                            // BrandList, and any other FitRange value disables the coupon.
                            case 3://限定品类
                                var couponCategorys = coupon.CategoryList;
                                if (couponCategorys != null && couponCategorys.Count > 0)
                                {
                                    var useItems2 = useItems.FindAll(x => couponCategorys.Exists(y => y.CategoryId == x.CategoryId)
                                    && (coupon.ExgoodsList == null || !coupon.ExgoodsList.Exists(z => z.SpecId == x.SpecId)));
                                    if (useItems2 != null && useItems2.Count > 0)
                                    {
                                        decimal itemAmount = useItems2.Sum(x => x.TotalReceivableRemoveCouponLeastCost);
                                        if (itemAmount == 0)
                                        {
                                            enable = false;
                                            reason.Append("可用券金额为0;");
                                        }
                                        if (enable && itemAmount < coupon.LeastCost)
                                        {
                                            enable = false;
                                            reason.Append($"未达到使用条件,部分品类消费满[{coupon.LeastCost}]可用,当前参与金额[{itemAmount}];");
                                        }
                                    }
                                    else
                                    {
                                        enable = false;
                                        reason.Append($"无可折扣品类;");
                                    }
                                }
                                else
                                {
                                    enable = false;
                                    reason.Append($"无可折扣品类;");
                                }
                                break;
                            case 4://限定品牌
                                var couponBrands = coupon.BrandList;
                                if (couponBrands != null && couponBrands.Count > 0)
                                {
                                    var useItems2 = useItems.FindAll(x => couponBrands.Exists(y => y.BrandId == x.BrandId)
                                    && (coupon.ExgoodsList == null || !coupon.ExgoodsList.Exists(z => z.SpecId == x.SpecId)));
                                    if (useItems2 != null && useItems2.Count > 0)
                                    {
                                        decimal itemAmount = useItems2.Sum(x => x.TotalReceivableRemoveCouponLeastCost);
                                        if (itemAmount == 0)
                                        {
                                            enable = false;
                                            reason.Append("可用券金额为0;");
                                        }
                                        if (enable && itemAmount < coupon.LeastCost)
                                        {
                                            enable = false;
                                            reason.Append($"未达到使用条件,部分品牌消费满[{coupon.LeastCost}]可用,当前参与金额[{itemAmount}];");
                                        }
                                    }
                                    else
                                    {
                                        enable = false;
                                        reason.Append($"无可折扣品牌;");
                                    }
                                }
                                else
                                {
                                    enable = false;
                                    reason.Append($"无可折扣品牌;");
                                }
                                break;
                            default:
                                enable = false;
                                reason.Append($"不支持的范围;");
                                break;
                        }
                    }
                    // Enable and Reason are written back onto the caller's coupon objects. An
                    // enabled coupon gets an empty Reason.
                    if (enable)
                    {
                        coupon.Enable = true;
                        coupon.Reason = string.Empty;
                    }
                    else
                    {
                        coupon.Enable = false;
                        coupon.Reason = reason.ToString();
                    }
                });

                //已选中的
                var selectedCoupons = allCoupons.FindAll(x => x.Selected);
                // Only the first selected coupon drives the combination rules. If it, or the
                // unselected candidate, has CanUnionUse 0, the candidate is disabled.
                if (selectedCoupons.Count > 0)
                {
                    var notSelectedCoupons = allCoupons.FindAll(x => x.Selected == false && x.Enable);
                    var firstCoupon = selectedCoupons.First();
                    foreach (var nonCoupon in notSelectedCoupons)
                    {
                        if (firstCoupon.CanUnionUse == 0)
                        {
                            nonCoupon.Enable = false;
                            nonCoupon.Reason = "已选券不能与其他券共用";
                        }
                        else if (nonCoupon.CanUnionUse == 0)
                        {
                            nonCoupon.Enable = false;
                            nonCoupon.Reason = "已选券不能与其他券共用";
                        }
                    }
                    // Once any coupon is selected, every unselected coupon of DiscountType 2 that
                    // is still enabled is disabled. If the first selected coupon is an AMOUNT
                    // coupon the reason is 折扣券请优先使用; otherwise it is 只能用一张折扣券.
                    var dicountCoupons = allCoupons.FindAll(x => x.Selected == false && x.Enable && x.DiscountType == 2);
                    if (dicountCoupons != null && dicountCoupons.Count > 0)
                    {
                        dicountCoupons.ForEach(x =>
                        {
                            x.Enable = false;
                            if (firstCoupon.DiscountType == (int)DiscountTypeEnum.AMOUNT)
                                x.Reason = "折扣券请优先使用";
                            else
                                x.Reason = "只能用一张折扣券";
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception sets result, so the method returns false. Flags set before the
                // failure stay on the coupons.
                result = true;
                LogUtil.Error(ex, "计算券是否可用异常");
            }
            return !result;
        }

        /// <summary>
        /// Returns the order lines one coupon may discount: non-giveaway lines with a positive
        /// TotalReceivableRemoveCouponLeastCost (and ForeDiscount 1 unless it is an AMOUNT coupon),
        /// minus lines blocked by the CanUseFor flags, then narrowed by FitRange. Ranges 2 to 4
        /// with an empty list, unknown ranges and an order without lines all give an empty list,
        /// never null. LeastCost is not tested here.
        /// </summary>
        private List<OrderItem> GetFineCouponItem(OrderObject orderObject, ElecCoupon coupon)
        {
            List<OrderItem>? useItems = null;
            if (orderObject != null && orderObject.Items.Count > 0)
            {
                //根据规则判断订单
                useItems = orderObject.Items.FindAll(x => x.RowType != OrderRowType.ProductGiveaway && x.TotalReceivableRemoveCouponLeastCost > 0 && (coupon.DiscountType == (int)DiscountTypeEnum.AMOUNT || x.ForeDiscount == 1));
                if (coupon.CanUseForBargin == 0)
                {
                    useItems = useItems.FindAll(x => x.Promotions == null || x.Promotions.Count == 0 || !x.Promotions.Exists(t => t.PromotionType == PromotionType.proprice || t.PromotionType == PromotionType.单品议价));
                }
                if (coupon.CanUseForDiscount == 0)
                {
                    useItems = useItems.FindAll(x => x.Promotions == null || x.Promotions.Count == 0 || !x.Promotions.Exists(t => t.PromotionType == PromotionType.comprice || t.PromotionType == PromotionType.special_price));
                }
                if (coupon.CanUseForMemberDiscount == 0)
                {
                    useItems = useItems.FindAll(x => x.Promotions == null || x.Promotions.Count == 0 || !x.Promotions.Exists(t => t.PromotionType == PromotionType.会员等级优惠 || t.PromotionType == PromotionType.openmembercard));
                }
                if (coupon.CanUseForPromotion == 0)
                {
                    useItems = useItems.FindAll(x => x.Promotions == null || x.Promotions.Count == 0 || !x.Promotions.Exists(t => t.PromotionType == PromotionType.线上促销));
                }
                var fitRange = coupon.FitRange;
                switch (fitRange)
                {
                    case 1://特殊商品外
                        if (coupon.ExgoodsList != null && coupon.ExgoodsList.Count > 0)
                        {
                            useItems = useItems.FindAll(x => !coupon.ExgoodsList.Exists(y => y.SpecId == x.SpecId));
                        }
                        break;
                    case 2://限定商品
                        if (coupon.GoodsList != null && coupon.GoodsList.Count > 0)
                        {
                            useItems = useItems.FindAll(x => coupon.GoodsList.Exists(y => y.SpecId == x.SpecId));
                        }
                        else
                        {
                            useItems = new List<OrderItem>();
                        }
                        break;
                    case 3://限定品类
                        var couponCategorys = coupon.CategoryList;
                        if (couponCategorys != null && couponCategorys.Count > 0)
                        {
                            useItems = useItems.FindAll(x => couponCategorys.Exists(y => y.CategoryId == x.CategoryId)
                            && (coupon.ExgoodsList == null || !coupon.ExgoodsList.Exists(z => z.SpecId == x.SpecId)));
                        }
                        else
                        {
                            useItems = new List<OrderItem>();
                        }
                        break;
                    case 4://限定品牌
                        var couponBrands = coupon.BrandList;
                        if (couponBrands != null && couponBrands.Count > 0)
                        {
                            useItems = useItems.FindAll(x => couponBrands.Exists(y => y.BrandId == x.BrandId)
                            && (coupon.ExgoodsList == null || !coupon.ExgoodsList.Exists(z => z.SpecId == x.SpecId)));
                        }
                        else
                        {
                            useItems = new List<OrderItem>();
                        }
                        break;
                    default:
                        useItems = new List<OrderItem>();
                        break;
                }
            }
            else
            {
                useItems = new List<OrderItem>();
            }
            return useItems;
        }

        /// <summary>
        /// 应用折扣券
        /// </summary>
        /// <param name="orderObject"></param>
        /// <param name="coupon"></param>
        public Tuple<bool, string> ApplyDiscountCoupon(OrderObject orderObject, ElecCoupon coupon)
        {
            // Starts as a failure tuple. The error branches below replace it with a more specific
            // message.
            Tuple<bool, string> result = new Tuple<bool, string>(false, "折扣券应用失败");
            try
            {
                if (orderObject != null && orderObject.Items.Count > 0)
                {
                    // Eligible lines come from GetFineCouponItem. An empty list leads to 没有适用的商品
                    // without touching the order.
                    var useItems = GetFineCouponItem(orderObject, coupon);

                    if (useItems.Count > 0)
                    {
                        /*
                         * 折扣券比较特殊，订单有优惠券的情况下，需先将其他优惠券取消再去计算折扣情况
                         */
                        if (orderObject.Promotions != null)
                        {
                            // Existing coupon promotions are cleared from the order and from the
                            // eligible lines, and those lines and the order are recalculated, so
                            // the discount below is worked out on coupon-free amounts. Lines
                            // outside useItems keep their coupon promotions.
                            if (orderObject.Promotions.Exists(x => x.PromotionType == PromotionType.优惠券))
                            {
                                orderObject.Promotions.RemoveAll(x => x.PromotionType == PromotionType.优惠券);
                                foreach (var item in orderObject.Items)
                                {
                                    if (useItems.Contains(item))
                                    {
                                        item.Promotions.RemoveAll(y => y.PromotionType == PromotionType.优惠券);
                                        OrderBusiness.Calculate(item, false);
                                    }
                                }
                                OrderBusiness.Calculate(orderObject);
                            }
                        }
                        useItems.ForEach(orderItem =>
                        {
                            var promotion = PromotionBusiness.NewPromotion(orderItem, PromotionType.优惠券);
                            promotion.CouponId = coupon.CouponId;
                            promotion.CouponNo = coupon.CouponNo;
                            promotion.SourceSign = coupon.SourceSign;
                            promotion.CouponName = coupon.Name;
                            promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                            promotion.Reason = coupon.Name;
                            promotion.Amount = orderObject.Amount;
                            //这里即使折扣金额为0
                            promotion.DiscountRate = (coupon.DiscountValue / 100).ToRound(2);
                            promotion.BargainPrice = (orderItem.ReceivableAmount * promotion.DiscountRate).ToRound(2) / orderItem.Quantity;
                            // the line's whole discount at the coupon's price (the item keeps its last promotion's discount)
                            promotion.DiscountAmount = (orderItem.Amount - promotion.BargainPrice * orderItem.Quantity).ToRound(2);
                            promotion.Enabled = false;
                            orderItem.Promotions.Add(promotion);
                        });
                        // the order keeps the coupon too: checkout finds it there (not applied twice, charged off before closing)
                        var orderPromotion = PromotionBusiness.NewPromotion(orderObject, PromotionType.优惠券);
                        orderPromotion.CouponId = coupon.CouponId;
                        orderPromotion.CouponNo = coupon.CouponNo;
                        orderPromotion.SourceSign = coupon.SourceSign;
                        orderPromotion.CouponName = coupon.Name;
                        orderPromotion.Reason = coupon.Name;
                        orderPromotion.DiscountRate = (coupon.DiscountValue / 100).ToRound(2);
                        // The order promotion's DiscountAmount adds up the promotions just
                        // created, read as the last promotion on each eligible line.
                        orderPromotion.DiscountAmount = useItems.Sum(x => x.Promotions.Last().DiscountAmount);
                        orderPromotion.Enabled = false;
                        (orderObject.Promotions ??= new List<PromotionOrder>()).Add(orderPromotion);

                        var logMsg = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[优惠券]操作,券号为[{coupon.CouponNo}],折扣为[{coupon.DiscountValue}]";
                        LogUtil.Info(logMsg);
                        // The coupon use is written to the business log together with the trade
                        // number and the order's receivable amount.
                        WriteBizLog(LogAction.Create, ModuleKeyCode.elec_coupon, logMsg, referenceNo: orderObject.TradeNo, referenceAmount: orderObject.ReceivableAmount);
                    }
                    else
                    {
                        result = new Tuple<bool, string>(false, "没有适用的商品");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a division by a line Quantity of 0 in the price step,
                // is logged and reported as 应用异常.
                result = new Tuple<bool, string>(false, "应用异常");
                LogUtil.Error(ex, "应用折扣券发生异常");
            }
            return result;
        }


        /// <summary>
        /// 应用代金券
        /// </summary>
        /// <param name="orderObject"></param>
        /// <param name="pay"></param>
        /// <returns></returns>
        public Tuple<bool, string> ApplyMoneyCoupon(OrderObject orderObject, OrderPay pay)
        {
            Tuple<bool, string> result = new Tuple<bool, string>(false, "代金券应用失败");
            try
            {
                if (orderObject != null && orderObject.Items.Count > 0)
                {
                    // payOverAmount is the part of the order's PaidAmount carried by this pay
                    // alone: the total paid minus every other pay line. No line's share may exceed
                    // it.
                    var payOverAmount = orderObject.PaidAmount - orderObject.Pays.Where(x => x.Id != pay.Id).Sum(x => x.PaidAmount);
                    var items = GetFineCouponItem(orderObject, pay.Coupon);
                    if (items.Count > 0)
                    {
                        decimal itemAmount = items.Sum(x => x.TotalReceivableRemoveCouponLeastCost);
                        // The face amount and the least cost are spread together. The least cost
                        // that is spread is never smaller than the face amount, so a face of 20
                        // with a least cost of 0 spreads 20 for both.
                        decimal couponAmount = pay.FaceAmount; //平摊到商品的券抵扣金额
                        decimal couponLeastCost = pay.CouponLeastCost > pay.FaceAmount ? pay.CouponLeastCost : pay.FaceAmount; //平摊到商品的券最低消费金额
                        decimal shareCouponAmount = 0;
                        decimal shareCouponLeastCost = 0;
                        var i = 0;
                        foreach (var item in items)
                        {
                            i++;
                            if (item.RowType == OrderRowType.ProductGiveaway)
                                continue;
                            decimal itemCouponAmout2 = 0;
                            decimal itemCouponLeastCost2 = 0;
                            // Lines share in proportion to their
                            // TotalReceivableRemoveCouponLeastCost over the eligible total, and
                            // the last line takes the remainder. A face of 20 over lines of 60 and
                            // 40 gives 12 and 8. Each share is rounded with ToRound().
                            if (i >= items.Count)
                            {
                                itemCouponAmout2 = couponAmount - shareCouponAmount;
                                itemCouponLeastCost2 = couponLeastCost - shareCouponLeastCost;
                            }
                            else if (itemAmount != 0)
                            {
                                var itemRate = item.TotalReceivableRemoveCouponLeastCost / itemAmount;
                                itemCouponAmout2 = (couponAmount * itemRate).ToRound();
                                itemCouponLeastCost2 = (couponLeastCost * itemRate).ToRound();
                            }
                            //如果分摊金额大于商品优惠后的应收金额，那么就把分摊值替换为该商品优惠后的应收金额
                            if (itemCouponAmout2 > item.TotalReceivableRemoveCouponAmount)
                            {
                                itemCouponAmout2 = item.TotalReceivableRemoveCouponAmount;
                            }
                            //如果分摊金额大于本次实收金额，分摊金额替换为实收金额
                            if (itemCouponAmout2 > payOverAmount)
                            {
                                itemCouponAmout2 = payOverAmount;
                            }
                            // After the two caps (the line's remaining receivable and this pay's
                            // amount), only a positive share creates an OrderItemPay. That line is
                            // recalculated at once, and the running totals grow only by what was
                            // actually assigned.
                            if (couponAmount > 0 && itemCouponAmout2 > 0)
                            {
                                var itemPay = new OrderItemPay()
                                {
                                    Id = SnowFlakeUtil.GetId().ToString(),
                                    TenantId = pay.TenantId,
                                    OrderId = pay.OrderId,
                                    TradeNo = pay.TradeNo,
                                    PayId = pay.Id,
                                    ItemId = item.Id,
                                    No = pay.No,
                                    Name = pay.Name,
                                    ProductId = item.ProductId,
                                    SpecId = item.SpecId,
                                    CouponId = pay.CouponId,
                                    CouponNo = pay.CouponNo,
                                    SourceSign = pay.SourceSign,
                                    CouponName = pay.CouponName,
                                    FaceAmount = pay.FaceAmount,
                                    ShareAmount = itemCouponAmout2,
                                    ShareCouponLeastCost = itemCouponLeastCost2,
                                    RefundAmount = 0,
                                };
                                item.ItemPayList.Add(itemPay);
                                //需要重新计算商品
                                OrderBusiness.Calculate(item, false);
                                shareCouponAmount = (shareCouponAmount + itemCouponAmout2);
                                shareCouponLeastCost = (shareCouponLeastCost + itemCouponLeastCost2);
                            }
                        }
                        // The order as a whole is recalculated once, after every line has its
                        // share.
                        OrderBusiness.Calculate(orderObject);
                        // If the caps or rounding left the shared total different from the face
                        // value, the pay's Amount, InputAmount and PaidAmount become what was
                        // shared, and OverAmount records the rest. A face of 20 with 18 shared
                        // leaves an OverAmount of 2. The success tuple is returned in both cases.
                        if (shareCouponAmount != pay.FaceAmount)
                        {
                            pay.Amount = shareCouponAmount;
                            pay.InputAmount = shareCouponAmount;
                            pay.PaidAmount = shareCouponAmount;
                            pay.OverAmount = pay.FaceAmount - shareCouponAmount;
                        }
                        result = new Tuple<bool, string>(true, "success");
                    }
                    else
                    {
                        // An empty eligible list here is logged as an error and reported as
                        // 没有适用的商品.
                        LogUtil.Error("代金券分摊，没有适用的商品，都不应该到这里");
                        result = new Tuple<bool, string>(false, "没有适用的商品");
                    }
                }
            }
            catch (Exception ex)
            {
                result = new Tuple<bool, string>(false, "应用异常");
                LogUtil.Error(ex, "应用代金券进行商品分摊发生异常");
            }
            return result;
        }

        /// <summary>
        /// 优惠券计算
        /// </summary>
        /// <param name="orderObject"></param>
        /// <param name="allCoupons"></param>
        /// <param name="unusable"></param>
        /// <param name="selectedCoupons"></param>
        /// <param name="unSelectCoupon"></param>
        /// <returns></returns>
        public OrderObject? CouponCalculate(OrderObject orderObject, List<ElecCoupon> allCoupons, Dictionary<string, string> unusable, List<ElecCoupon>? selectedCoupons = null, ElecCoupon? unSelectCoupon = null)
        {
            var tips = "优惠券计算";
            // Returns a recalculated deep copy of the order with the selected coupons spread onto
            // its lines. It also fills unusable with coupon number → reason. Null comes back for a
            // missing order, an order without lines, or after any exception, so the caller's order
            // is never changed.
            OrderObject? result = null;
            try
            {
                if (orderObject == null || orderObject.Items.Count == 0)
                {
                    return result;
                }
                result = ObjectCopyUtil.DeepCloneByEmit(orderObject);

                // Coupon promotions are stripped from the copy's lines and the copy is
                // recalculated, so every pass starts from coupon-free amounts.
                foreach (var item in result.Items)
                {
                    if (item.Promotions != null)
                    {
                        if (item.Promotions.Exists(x => x.PromotionType == PromotionType.优惠券))
                        {
                            item.Promotions.RemoveAll(x => x.PromotionType == PromotionType.优惠券);
                            OrderBusiness.Calculate(item, false);
                        }
                    }
                }
                OrderBusiness.Calculate(result);
                //没有优惠券
                if (allCoupons == null || allCoupons.Count == 0)
                {
                    // With no coupons, the stripped copy is returned as it is.
                    return result;
                }
                List<ElecCoupon> useCouponse = new List<ElecCoupon>();
                Dictionary<string, List<OrderItem>> couponOrderItem = new Dictionary<string, List<OrderItem>>();

                // CheckCouponInfo fills useCouponse with the coupons that pass the basic checks,
                // and fills couponOrderItem with each checked coupon's lines, keyed by CouponId.
                CheckCouponInfo(allCoupons, unusable, useCouponse, orderInfo: result, couponOrderItem: couponOrderItem);

                //已选中的
                if (selectedCoupons != null && selectedCoupons.Count > 0)
                {
                    foreach (var scoupon in selectedCoupons)
                    {
                        // The coupon being deselected is skipped so its discount is not reapplied.
                        // Selected coupons with no map entry are skipped as well.
                        if (unSelectCoupon != null && unSelectCoupon.CouponNo.Equals(scoupon.CouponNo))
                        {
                            continue;
                        }
                        if (couponOrderItem.ContainsKey(scoupon.CouponId))
                        {
                            //折扣品类
                            var couponItems = couponOrderItem[scoupon.CouponId];
                            if (couponItems.Count > 0)
                            {
                                decimal itemTotalAmount = 0;
                                foreach (var couponItem in couponItems)
                                {
                                    itemTotalAmount += couponItem.TotalReceivableAmonut;
                                }
                                itemTotalAmount = itemTotalAmount.ToRound(2);
                                var theLeastCost = scoupon.LeastCost.ToRound(2);
                                // LeastCost is compared with the lines' TotalReceivableAmonut
                                // total, both rounded to two places. A shortfall is recorded in
                                // unusable and the coupon is not applied. If that coupon number is
                                // already present, Add throws, and the catch turns the whole
                                // result into null.
                                if (theLeastCost > itemTotalAmount)
                                {
                                    unusable.Add(scoupon.CouponNo, $"不满足条件，满[{theLeastCost.ToString()}]可用，当前合计[{itemTotalAmount.ToString()}]");
                                    continue;
                                }
                                var theDiscountValue = scoupon.DiscountValue;
                                // DiscountType 2 turns a percentage into an amount: lines
                                // totalling 200 with a DiscountValue of 80 give 200 * 20 / 100 =
                                // 40 off. Other types use DiscountValue directly as the amount.
                                if (scoupon.DiscountType == 2)
                                {
                                    theDiscountValue = (itemTotalAmount * (100 - scoupon.DiscountValue) / 100).ToRound(2);
                                }
                                decimal shareDiscount = 0;
                                // The discount is spread by each line's ReceivableAmount over the
                                // total, and the last line takes the remainder. Every share is
                                // capped at the line's ReceivableAmount. A discount of 40 over
                                // lines of 150 and 50 gives 30 and 10. Lines with a
                                // ReceivableAmount of 0 get nothing.
                                foreach (var item in couponItems)
                                {
                                    if (item.ReceivableAmount != 0)
                                    {
                                        decimal tempShareAmount = 0;
                                        if (couponItems.IndexOf(item) == (couponItems.Count - 1))
                                        {
                                            tempShareAmount = (theDiscountValue - shareDiscount).ToRound(2);
                                            if (tempShareAmount > item.ReceivableAmount)
                                            {
                                                //尾门分摊不能超出商品应收金额
                                                tempShareAmount = item.ReceivableAmount;
                                            }
                                        }
                                        else
                                        {
                                            tempShareAmount = (item.ReceivableAmount / itemTotalAmount * theDiscountValue).ToRound(2);
                                            if (tempShareAmount > item.ReceivableAmount)
                                            {
                                                //尾门分摊不能超出商品应收金额
                                                tempShareAmount = item.ReceivableAmount;
                                            }
                                            shareDiscount = shareDiscount + tempShareAmount;
                                        }
                                        // The promotion records the line's receivable before and
                                        // after its share. DiscountRate is the fraction kept, and
                                        // BargainPrice is SalePrice scaled by it. A 150 line with
                                        // 30 off keeps 0.8, so a SalePrice of 75 becomes 60.
                                        var tempReceivable = (item.ReceivableAmount - tempShareAmount);
                                        var discountRate = tempReceivable / item.ReceivableAmount;
                                        var discountPrice = (item.SalePrice * discountRate).ToRound(2);
                                        var promotion = PromotionBusiness.NewPromotion(item, PromotionType.优惠券);
                                        promotion.OnlineFlag = PromotionOnlineFlag.OFFLINE;
                                        promotion.CouponId = scoupon.CouponId;
                                        promotion.CouponNo = scoupon.CouponNo;
                                        promotion.SourceSign = scoupon.SourceSign;
                                        promotion.CouponName = scoupon.Name;
                                        promotion.Amount = item.ReceivableAmount;
                                        promotion.DiscountAmount = tempShareAmount;
                                        promotion.ReceivableAmount = tempReceivable;
                                        promotion.DiscountRate = discountRate;
                                        promotion.BargainPrice = discountPrice;
                                        promotion.Reason = scoupon.Name;
                                        promotion.Enabled = false;
                                        item.Promotions.Add(promotion);
                                        OrderBusiness.Calculate(item, false);
                                    }
                                }
                                OrderBusiness.Calculate(result);
                            }
                        }
                    }
                    // Removing unSelectCoupon changes the caller's selectedCoupons list, which the
                    // rules below then read.
                    selectedCoupons.Remove(unSelectCoupon);
                    //判断是否能使用其他优惠券
                    if (selectedCoupons.Count > 0)
                    {
                        bool checkUnusable = false;
                        //如果只使用一张不允许共享使用的优惠券
                        if (selectedCoupons.Count == 1)
                        {
                            var theCoupon = selectedCoupons.First();
                            if (theCoupon.CanUnionUse == 0)
                            {
                                checkUnusable = true;
                                //不是已选的优惠券都为不可用
                                foreach (var ocoupon in useCouponse)
                                {
                                    if (ocoupon.CouponNo != theCoupon.CouponNo)
                                    {
                                        unusable[ocoupon.CouponNo] = "已选券不能与其他券共用";
                                    }
                                }
                            }
                        }
                        var dicountCount = selectedCoupons.FindAll(x => x.DiscountType == 2).Count;

                        // Otherwise each usable but unselected coupon is judged. CanUnionUse 0
                        // blocks it. A DiscountType 2 coupon is blocked with a message that
                        // depends on whether a discount coupon is already selected. The rest are
                        // tested against LeastCost on their lines' totals after the selected
                        // coupons were applied.
                        if (checkUnusable == false)
                        {
                            foreach (var coupon in useCouponse)
                            {
                                var scoupon = selectedCoupons.Find(x => x.CouponNo.Equals(coupon.CouponNo));
                                //为null说明是没有选择的优惠券
                                if (scoupon == null)
                                {
                                    if (coupon.CanUnionUse == 0)
                                    {
                                        unusable.Add(coupon.CouponNo, "不能与其他券一同使用");
                                    }
                                    else if (coupon.DiscountType == 2)
                                    {
                                        if (dicountCount > 0)
                                        {
                                            unusable.Add(coupon.CouponNo, "只能用一张折扣券");
                                        }
                                        else
                                        {
                                            unusable.Add(coupon.CouponNo, "折扣券请优先使用");
                                        }
                                    }
                                    else
                                    {
                                        var couponItems = couponOrderItem[coupon.CouponId];
                                        decimal itemTotalAmount = 0;
                                        foreach (var couponItem in couponItems)
                                        {
                                            itemTotalAmount += couponItem.TotalReceivableAmonut;
                                        }
                                        itemTotalAmount = itemTotalAmount.ToRound(2);
                                        var theLeastCost = coupon.LeastCost.ToRound(2);
                                        if (theLeastCost > itemTotalAmount)
                                        {
                                            unusable.Add(coupon.CouponNo, $"不满足条件，满[{theLeastCost.ToString()}]可用 目前合计[{itemTotalAmount.ToString()}]");
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                result = null;
                LogUtil.Error(ex, tips + "时发生异常");

            }
            return result;
        }

        /// <summary>
        /// 校验券信息
        /// </summary>
        /// <param name="allCoupons"></param>
        /// <param name="unusable"></param>
        /// <param name="useCouponse"></param>
        /// <param name="orderInfo"></param>
        /// <param name="couponOrderItem"></param>
        public void CheckCouponInfo(List<ElecCoupon> allCoupons, Dictionary<string, string> unusable, List<ElecCoupon> useCouponse, OrderObject? orderInfo = null, Dictionary<string, List<OrderItem>>? couponOrderItem = null)
        {
            // Sorts allCoupons into useCouponse or into unusable (coupon number → reason); the
            // first failing check decides. Given an order and a couponOrderItem map, it also
            // records which lines each coupon covers. The checks run in this order: status 1, not
            // frozen, begun, not ended, inside a use-time window, allowed store, fit range. An
            // exception, such as Add meeting a duplicate number, ends the loop, is only logged,
            // and leaves the later coupons unsorted.
            var tips = "校验券基本信息并筛选可用优惠券";
            try
            {
                var now = DateTime.Now;
                foreach (var coupon in allCoupons)
                {
                    if (coupon.Status != 1)
                    {
                        unusable.Add(coupon.CouponNo, "状态非法");
                        continue;
                    }
                    if (coupon.IsFreeze == 1)
                    {
                        unusable.Add(coupon.CouponNo, "使用中");
                        continue;
                    }
                    // A BeginEffectiveTime or EndEffectiveTime that cannot be parsed throws and
                    // ends the loop. A blank end time means no expiry. An end time at midnight is
                    // not extended here.
                    var preDate = DateTime.Parse(coupon.BeginEffectiveTime);
                    if (now.CompareTo(preDate) < 0)
                    {
                        unusable.Add(coupon.CouponNo, "未生效");
                        continue;
                    }
                    var endDate = string.IsNullOrWhiteSpace(coupon.EndEffectiveTime) ? DateTime.MaxValue : DateTime.Parse(coupon.EndEffectiveTime);
                    if (now.CompareTo(endDate) >= 0)
                    {
                        unusable.Add(coupon.CouponNo, "已过期");
                        continue;
                    }
                    //优惠券使用时间
                    if (coupon.UseTimeFlag == 1)
                    {
                        var useTimeList = coupon.UseTimeList;
                        if (useTimeList != null && useTimeList.Count > 0)
                        {
                            var timeInRange = false;
                            foreach (var timeInfo in useTimeList)
                            {
                                // CurrentTime is set to the shared now before CheckTime is read,
                                // so every window is judged against the same instant.
                                timeInfo.CurrentTime = now;
                                if (timeInfo.CheckTime)
                                {
                                    timeInRange = true;
                                    break;
                                }
                            }
                            if (!timeInRange)
                            {
                                unusable.Add(coupon.CouponNo, "不在使用时间内");
                                continue;
                            }
                        }
                    }
                    if (coupon.ConsumeStoreFlag == 1)
                    {
                        var storeInRange = coupon.ConsumeStoreList.FirstOrDefault(x => x.StoreId.Equals(BusinessConsts.Store.Id));
                        if (storeInRange == null)
                        {
                            unusable.Add(coupon.CouponNo, "不能在该门店核销");
                            continue;
                        }

                    }
                    //计算券规则
                    if (orderInfo != null && orderInfo.Items.Count > 0)
                    {
                        // The map entry is created before the range checks, so a coupon rejected
                        // below still leaves an entry, possibly partly filled, in couponOrderItem.
                        if (couponOrderItem != null)
                        {
                            List<OrderItem> coupounItems;
                            if (couponOrderItem.ContainsKey(coupon.CouponId))
                            {
                                coupounItems = couponOrderItem[coupon.CouponId];
                            }
                            else
                            {
                                coupounItems = new List<OrderItem>();
                                couponOrderItem.Add(coupon.CouponId, coupounItems);
                            }
                            var fitRange = coupon.FitRange;
                            switch (fitRange)
                            {
                                case 1://特殊商品外
                                    // Range 1 compares LeastCost with the whole order's
                                    // ReceivableAmount, then adds each non-giveaway line whose
                                    // SpecId is not excluded by ExgoodsList.
                                    if (coupon.LeastCost > orderInfo.ReceivableAmount)
                                    {
                                        unusable.Add(coupon.CouponNo, $"未达到使用条件，消费满[{coupon.LeastCost.ToString()}]可用");
                                        continue;
                                    }
                                    foreach (var item in orderInfo.Items)
                                    {
                                        if (coupounItems.IndexOf(item) < 0 && item.RowType != OrderRowType.ProductGiveaway && (coupon.ExgoodsList == null || !coupon.ExgoodsList.Exists(y => y.SpecId == item.SpecId)))
                                        {
                                            coupounItems.Add(item);
                                        }
                                    }
                                    break;
                                case 2://限定商品
                                    // Range 2 matches GoodsList on ProductId. Each matching line
                                    // is added once while its TotalReceivableAmonut is summed for
                                    // the LeastCost test. An empty or missing list makes the
                                    // coupon unusable.
                                    var couponGoods = coupon.GoodsList;
                                    if (couponGoods != null && couponGoods.Count > 0)
                                    {
                                        decimal itemTotal = 0;
                                        foreach (var goods in couponGoods)
                                        {
                                            foreach (var item in orderInfo.Items)
                                            {
                                                if (goods.ProductId.Equals(item.ProductId))
                                                {
                                                    if (coupounItems.IndexOf(item) < 0)
                                                    {
                                                        coupounItems.Add(item);
                                                    }
                                                    itemTotal += item.TotalReceivableAmonut;
                                                }
                                            }
                                        }
                                        if (coupon.LeastCost > itemTotal)
                                        {
                                            unusable.Add(coupon.CouponNo, $"未达到使用条件，部分商品消费满[{coupon.LeastCost.ToString()}]可用");
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        unusable.Add(coupon.CouponNo, "无可折扣商品");
                                        continue;
                                    }
                                    break;
                                case 3://限定品类
                                    // Ranges 3 and 4 follow the same pattern with CategoryId and
                                    // BrandId. They apply neither a giveaway filter nor
                                    // ExgoodsList here.
                                    var couponCategorys = coupon.CategoryList;
                                    if (couponCategorys != null && couponCategorys.Count > 0)
                                    {
                                        decimal itemTotal = 0;
                                        foreach (var category in couponCategorys)
                                        {
                                            foreach (var item in orderInfo.Items)
                                            {
                                                if (category.CategoryId.Equals(item.CategoryId))
                                                {
                                                    if (coupounItems.IndexOf(item) < 0)
                                                    {
                                                        coupounItems.Add(item);
                                                    }
                                                    itemTotal += item.TotalReceivableAmonut;
                                                }
                                            }
                                        }
                                        if (coupon.LeastCost > itemTotal)
                                        {
                                            unusable.Add(coupon.CouponNo, $"未达到使用条件，部分品类消费满[{coupon.LeastCost.ToString()}]可用");
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        unusable.Add(coupon.CouponNo, "无可折扣品类");
                                        continue;
                                    }
                                    break;
                                case 4://限定品牌
                                    var couponBrands = coupon.BrandList;
                                    if (couponBrands != null && couponBrands.Count > 0)
                                    {
                                        decimal itemTotal = 0;
                                        foreach (var brand in couponBrands)
                                        {
                                            foreach (var item in orderInfo.Items)
                                            {
                                                if (brand.BrandId.Equals(item.BrandId))
                                                {
                                                    if (coupounItems.IndexOf(item) < 0)
                                                    {
                                                        coupounItems.Add(item);
                                                    }
                                                    itemTotal += item.TotalReceivableAmonut;
                                                }
                                            }
                                        }
                                        if (coupon.LeastCost > itemTotal)
                                        {
                                            unusable.Add(coupon.CouponNo, $"未达到使用条件，部分品牌消费满[{coupon.LeastCost.ToString()}]可用");
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        unusable.Add(coupon.CouponNo, "无可折扣品牌");
                                        continue;
                                    }
                                    break;
                            }
                            // Every range, including an unknown one that adds nothing, ends with
                            // the coupon marked unusable if it covers no lines.
                            if (coupounItems.Count == 0)
                            {
                                unusable.Add(coupon.CouponNo, $"没有适用商品");
                                continue;
                            }
                        }
                    }

                    useCouponse.Add(coupon);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, tips + "时发生异常");

            }
        }


        /// <summary>
        /// 开通新卡
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="cardNo"></param>
        /// <param name="cardTypeId"></param>
        /// <param name="cardPassword"></param>
        /// <param name="description"></param>
        /// <param name="creditAmount"></param>
        /// <param name="mobile"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, object>?> OpenNewCard(string? memberId, string? cardNo, string cardTypeId, string cardPassword, string description, decimal creditAmount, string? mobile)
        {

            // The request goes to the API as given; the password is passed through unchanged.
            return await _memberApi.OpenNewCard(memberId, cardNo, cardTypeId, cardPassword, description, creditAmount, mobile);
        }

        /// <summary>
        /// 获取会员卡类型列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<MemberCardType>?> GetMemberCardList()
        {
            // Fetched from the server on each call; nothing is cached here.
            return await _memberApi.GetMemberCardList();
        }

        /// <summary>
        /// 获取会员储值小额充
        /// </summary>
        /// <param name="cardNo"></param>
        /// <param name="receivableAmount"></param>
        /// <returns></returns>
        public async Task<MemberSmallRechargeResponse> GetMemberSmallRecharge(string cardNo, decimal receivableAmount)
        {
            return await _memberApi.GetMemberSmallRecharge(cardNo, receivableAmount);
        }

        /// <summary>
        /// 会员储值小额充支付
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<MemberCardRechargeResponse> MemberCardSmallRecharge(MemberSmallRechargeRequest request)
        {

            // The recharge and gift amounts are logged before the request is sent.
            LogUtil.Info($"卡<cardNo:{request.CardNo}>小额充值金额<{request.RechargeAmount}>赠送金额<{request.GiftAmount}>");
            return await _memberApi.MemberCardSmallRecharge(request);
        }

        /// <summary>
        /// 检查是否是储值卡
        /// </summary>
        /// <param name="cardtypeId"></param>
        /// <param name="operation">操作名称：充值</param>
        /// <returns></returns>
        public async Task<Tuple<bool, string, MemberCardType?>> CheckIfStoreValuedCard(string cardtypeId, string operation = "充值")
        {
            var tips = "检验是否是储值卡";
            Tuple<bool, string, MemberCardType?>? result = null;
            try
            {
                // The card type list is fetched through GetMemberCardList and matched on Id. A
                // null list makes FirstOrDefault throw, which ends in the catch as a query
                // failure.
                var memberCardList = await GetMemberCardList();
                var memberCardType = memberCardList.FirstOrDefault(x => x.Id.Equals(cardtypeId));
                if (memberCardType != null)
                {
                    // IsStoredValue 1 gives success with the card type attached. Any other value
                    // fails with a message that names the operation.
                    if (memberCardType.IsStoredValue == 1)//存储卡
                    {
                        result = new Tuple<bool, string, MemberCardType?>(true, "储值卡", memberCardType);
                    }
                    else
                    {
                        result = new Tuple<bool, string, MemberCardType?>(false, "当前卡类型没有开启储值功能，不允许[ " + operation + " ]", null);
                    }
                }
                else
                {
                    result = new Tuple<bool, string, MemberCardType?>(false, "卡类型不存在", null);
                }
            }
            catch (Exception ex)
            {
                result = new Tuple<bool, string, MemberCardType?>(false, tips + "查询发生异常", null);
                LogUtil.Error(ex, tips + "查询会员卡类型发生异常");
            }
            return result;
        }


        /// <summary>
        /// 积分兑换金额信息
        /// </summary>
        /// <param name="exchangePoint"></param>
        /// <returns></returns>
        public Tuple<bool, string, decimal> PointExchangeAmount(decimal exchangePoint)
        {
            // Reads pointConsumeValue (points) and pointConsumeMoneyValue (money) from the cached
            // system settings. The money per 100 points is rounded to two places before it is
            // applied: 100 points worth 1 gives a rate of 1.00, so 250 points exchange for 2.50.
            // With 3 points worth 1, the rate is 33.33, so 300 points yield 99.99. A null settings
            // list throws into the catch.
            Tuple<bool, string, decimal> result = null;
            try
            {
                decimal exchangeAmount = 0;
                List<LineSystemSet> lineCache = BusinessDataCache.Cache.SystemSetting;
                if (lineCache.Count > 0)
                {
                    var pointSet = lineCache.Find(x => x.SetKey.Equals("pointConsumeValue"));
                    var moneySet = lineCache.Find(x => x.SetKey.Equals("pointConsumeMoneyValue"));
                    if (pointSet != null && moneySet != null)
                    {
                        decimal pointSetVal = pointSet.SetValue.GetDecimal();
                        // A point value of 0 or less fails with 积分兑换比例积分不能小于0 instead of being
                        // used as a divisor.
                        if (pointSetVal > 0)
                        {
                            decimal lineSet = (moneySet.SetValue.GetDecimal() / pointSetVal * 100).ToRound(2);
                            exchangeAmount = (exchangePoint * lineSet / 100).ToRound(2);
                            return new Tuple<bool, string, decimal>(true, "", exchangeAmount);
                        }
                        else
                        {
                            result = new Tuple<bool, string, decimal>(false, "积分兑换比例积分不能小于0", 0);
                        }
                    }
                    else
                    {
                        result = new Tuple<bool, string, decimal>(false, "积分兑换比例不能为空", 0);
                    }
                }
                else
                {
                    result = new Tuple<bool, string, decimal>(false, "积分兑换比例设置不存在", 0);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "积分兑换金额异常");
                result = new Tuple<bool, string, decimal>(false, "积分兑换金额异常", 0);
            }
            return result;
        }

        /// <summary>
        /// 会员购买过的商品列表
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<Dictionary<string, object>>?> GetMemberPurchasedProductList(string memberId, int pageSize, int pageNumber)
        {
            // Recent purchases. The two methods below call the same API with the frequently bought
            // goods and brand record types.
            return _memberApi.GetMemberPurchasedProductList(memberId, pageSize, pageNumber, MemberApi.MemberPurchaseType.最近购买商品记录);
        }


        /// <summary>
        /// 会员常购商品
        /// </summary>
        /// <returns></returns>
        public Task<BasePagerResponseData<Dictionary<string, object>>?> GetMemberPurchasedProductSortList(string memberId, int pageSize, int pageNumber)
        {
            return _memberApi.GetMemberPurchasedProductList(memberId, pageSize, pageNumber, MemberApi.MemberPurchaseType.常购商品记录);
        }

        /// <summary>
        /// 会员常购品牌
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public async Task<BasePagerResponseData<Dictionary<string, object>>?> GetMemberPurchasedBrandSortList(string memberId, int pageSize, int pageNumber)
        {
            return await _memberApi.GetMemberPurchasedProductList(memberId, pageSize, pageNumber, MemberApi.MemberPurchaseType.会员常购品牌记录);
        }

        /// <summary>
        /// 获取可以允许支付的金额
        /// </summary>
        /// <param name="card"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Tuple<bool, decimal> GetCardAllowPayAmount(MemberCard card, OrderObject order)
        {
            // Works out how much of the order a card may pay from the card type's consume ranges,
            // which set a percentage per category. Each line uses the range for its own
            // CategoryId, or else the first range found among its other CategoryPath entries,
            // taken from last to first. A line of 100 in a category at 50 percent allows 50.
            // Returns (false, 0) when the card, order, type, ranges or IsProportion test fails.
            Tuple<bool, decimal> resultTuple = new Tuple<bool, decimal>(false, 0);
            // No goods order (a PLUS purchase paid by card): no category limit applies.
            if (card == null || order == null)
            {
                return resultTuple;
            }
            //卡类型
            var cardTypes = BusinessDataCache.Cache.MemberCardTypes;
            if (cardTypes != null && cardTypes.Exists(x => x.Id == card.CardTypeId))
            {
                var cardType = cardTypes.FirstOrDefault(x => x.Id == card.CardTypeId);
                var ranges = BusinessDataCache.Cache.MemberCardTypeConsumeRanges;
                if (ranges != null)
                {
                    var discountRanges = ranges.FindAll(x => x.CardTypeId == card.CardTypeId);
                    if (discountRanges != null && discountRanges.Count > 0)
                    {
                        decimal discountAmount = 0;
                        foreach (var item in order.Items)
                        {
                            //商品
                            var range = discountRanges.FirstOrDefault(x => x.CategoryId == item.CategoryId);
                            if (range != null)
                            {
                                // Each line's allowance is rounded with ToRound() before it is
                                // added to the total.
                                discountAmount = discountAmount + (item.TotalReceivableAmonut * range.Proportion / 100).ToRound();
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(item.ProductExt.CategoryPath))
                                {
                                    //大类
                                    var categoryPaths = item.ProductExt.CategoryPath.Split(',').ToList();
                                    if (categoryPaths != null && categoryPaths.Count > 1)
                                    {
                                        // The line's own category is removed from the path and the
                                        // rest is reversed, so the search starts from the entry
                                        // listed last.
                                        categoryPaths.Remove(item.CategoryId);
                                        categoryPaths.Reverse();
                                        foreach (var path in categoryPaths)
                                        {
                                            var dicountRange = discountRanges.FirstOrDefault(x => x.CategoryId == path);
                                            if (dicountRange != null)
                                            {
                                                discountAmount = discountAmount + (item.TotalReceivableAmonut * dicountRange.Proportion / 100).ToRound();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (cardType.IsProportion == (int)TrueOrFalse.Success)
                        {
                            // With EnabledLimitPayAmount on, LimitPayAmountType 1 scales the
                            // allowance by LimitPayAmount percent (50 at 80 becomes 40), and type
                            // 2 replaces it with LimitPayAmount itself. Other types leave the
                            // allowance unchanged.
                            if (cardType.EnabledLimitPayAmount == (int)TrueOrFalse.Success)
                            {
                                var type = cardType.LimitPayAmountType;
                                var value = cardType.LimitPayAmount;
                                switch (type)
                                {
                                    case 1://折扣
                                        discountAmount = discountAmount * (value / 100);
                                        break;
                                    case 2://金额
                                        discountAmount = value;
                                        break;
                                }
                            }
                            resultTuple = new Tuple<bool, decimal>(true, discountAmount);
                        }
                        else
                        {
                            resultTuple = new Tuple<bool, decimal>(false, 0);
                        }
                    }
                    else
                    {
                        resultTuple = new Tuple<bool, decimal>(false, 0);
                    }
                }
            }
            return resultTuple;
        }

        /// <summary>
        /// 收银服务，查询会员卡的储值卡交易结果
        /// </summary>
        /// <param name="voucherNo"></param>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public async Task<MemberTradePayResponse> MemberTradeQuery(string? voucherNo, string? tradeNo)
        {
            return await _memberApi.MemberTradeQuery(voucherNo, tradeNo);
        }

        /// <summary>
        /// 会员列表数据
        /// </summary>
        /// <param name="levelId">等级ID</param>
        /// <param name="keyword">查询条件</param>
        /// <param name="pageNumber">显示页码</param>
        /// <param name="pageSize">每页显示条数</param>
        /// <param name="openStoreFlag">是否门店开卡：0总部开卡，1门店开卡</param>
        /// <param name="status">状态：1激活，0待激活</param>
        /// <returns></returns>
        public Task<BasePagerResponseData<MemberListResponse>?> QueryMemberList(string? levelId, string keyword, int pageNumber, int pageSize, int openStoreFlag, int status)
        {
            return _memberApi.QueryMemberList(levelId, keyword, pageNumber, pageSize, openStoreFlag, status);
        }

        /// <summary>
        /// 会员卡消费校验
        /// </summary>
        /// <param name="pay"></param>
        /// <returns></returns>
        public Task<MemberTradePayResponse> MemberConsumeCheck(MemberCardPayEntity pay)
        {
            // Logs the payment request, then calls MemberApi.MemberConsume with true.
            // MemberConsume below sends the same entity with false.
            LogUtil.Info($"会员<ID:{pay.MemberId} 手机号:{pay.Mobile}>卡<{pay.CardNo}>发起支付校验金额<{pay.TotalAmount}>积分<{pay.PointValue}>");
            return _memberApi.MemberConsume(pay, true);

        }

        /// <summary>
        /// 会员卡消费
        /// </summary>
        /// <param name="pay"></param>
        /// <returns></returns>
        public Task<MemberTradePayResponse> MemberConsume(MemberCardPayEntity pay)
        {
            LogUtil.Info($"会员<ID:{pay.MemberId} 手机号:{pay.Mobile}>卡<{pay.CardNo}>发起支付金额<{pay.TotalAmount}>积分<{pay.PointValue}>");
            return _memberApi.MemberConsume(pay, false);
        }

        /// <summary>
        /// 查询会员信息
        /// </summary>
        /// <param name="value">会员编号、会员卡号、手机号、会员卡条码、会员卡面面号，如果无法明确类型就自动判断</param>
        /// <param name="forceErrWhenNull">当会员不存在时是否抛出异常</param>
        /// <returns></returns>
        public async Task<Member> GetMember(string value, bool forceErrWhenNull = true, bool checkStatus = false)
        {
            // With forceErrWhenNull, exceptions from the lookup reach the caller. Otherwise, only
            // an exception whose message is exactly 不存在此会员 becomes a null result; any other is
            // rethrown with its stack intact.
            if (forceErrWhenNull)
            {
                var (_cardType, member) = await QueryMemberInfo(value, checkStatus);
                return member;
            }
            else
            {
                try
                {
                    var (_cardType, member) = await QueryMemberInfo(value, checkStatus);
                    return member;
                }
                catch (Exception ex)
                {
                    if (ex.Message == "不存在此会员")
                    {
                        return null;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }


        /// <summary>
        /// 取消息中的会员（会员查询窗体以消息传出已查到的会员）
        /// </summary>
        /// <param name="message">事件消息</param>
        /// <returns>不是会员时返回 null</returns>
        public Member GetMember(object message)
        {
            // Returns null for anything that is not a Member, including null.
            return message as Member;
        }

        /// <summary>
        /// 会员卡状态检查：会员的卡（查询窗体选中的卡，没有正常卡时为第一张卡）不是正常状态时返回提示，正常返回空
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public string CheckMemberStatus(Member member)
        {
            var card = member.DefaultCard ?? member.CardList?.FirstOrDefault();
            if (card == null || card.Status == (int)MemberCardStatusEnum.正常)
            {
                return string.Empty;
            }
            return $"会员卡状态：{card.StatusDesc}";
        }

        /// <summary>
        /// 会员积分规则检查：缓存中没有会员积分规则时从本地库重新加载（会员积分按它计算）
        /// </summary>
        /// <param name="keyCode">调用的功能</param>
        /// <returns></returns>
        public async Task CheckMemberPointRule(ModuleKeyCode keyCode)
        {
            // Reloads the MemberPointRule cache only when it is null or empty. keyCode appears
            // only in the log line.
            if (BusinessDataCache.Cache.MemberPointRules == null || BusinessDataCache.Cache.MemberPointRules.Count == 0)
            {
                LogUtil.Info($"{keyCode}：会员积分规则未加载，重新加载");
                await BusinessDataCache.Cache.UpdateCache<MemberPointRule>();
            }
        }

        /// <summary>
        /// 查询会员信息
        /// </summary>
        /// <param name="value">会员编号、会员卡号、手机号、会员卡条码、会员卡面面号，如果无法明确类型就自动判断</param>
        /// <returns></returns>
        public Task<Tuple<MemberCardNoType, Member>> QueryMemberInfo(string value, bool checkStatus = false)
        {
            // The lookup kind comes from JudgeCardWay using the cached tenant id. The initial Auto
            // value is replaced straight away.
            MemberCardNoType type = MemberCardNoType.Auto;
            type = JudgeCardWay(BusinessDataCache.Cache.Authc.TenantId, value);
            return QueryMemberInfo(type, value, checkStatus);
        }

        /// <summary>
        ///  查询会员信息
        /// </summary>
        /// <param name="type">查询方式</param>
        /// <param name="value">具体值</param>
        /// <returns></returns>
        public async Task<Tuple<MemberCardNoType, Member>> QueryMemberInfo(MemberCardNoType type, string value, bool checkStatus = false)
        {
            Member member = null;
            // Each kind maps to the property name the API searches: SurfaceCode → surfaceNo,
            // Mobile → mobile, CardNo → cardNo, ScanCode → scanCode, memberNo → memberNo, and
            // anything else → auto. The kind is returned with the member so callers know how the
            // value was read.
            switch (type)
            {
                case MemberCardNoType.SurfaceCode:
                    member = await QueryMemberInfo("surfaceNo", value, checkStatus);
                    break;
                case MemberCardNoType.Mobile:
                    member = await QueryMemberInfo("mobile", value, checkStatus);
                    break;
                case MemberCardNoType.CardNo:
                    member = await QueryMemberInfo("cardNo", value, checkStatus);
                    break;
                case MemberCardNoType.ScanCode:
                    member = await QueryMemberInfo("scanCode", value, checkStatus);
                    break;
                case MemberCardNoType.memberNo:
                    member = await QueryMemberInfo("memberNo", value, checkStatus);
                    break;
                default:
                    member = await QueryMemberInfo("auto", value, checkStatus);
                    break;
            }
            return new Tuple<MemberCardNoType, Member>(type, member);
        }

        /// <summary>
        /// 会员弹屏查询
        /// </summary>
        /// <param name="memberMobile"></param>
        /// <returns></returns>
        public Task<Dictionary<string, string>> CheckMemberMessage(string memberMobile)
        {
            return _memberApi.CheckMemberMessage(memberMobile);
        }

        /// <summary>
        /// 保存会员卡判断方式
        /// </summary>
        /// <param name="selectStyle"></param>
        public void SaveMemberJudgeStyle(string selectStyle)
        {
            // Saves the style under operate_remember/member_judge_type on a background task that
            // is not awaited. The method returns at once, and the caller does not see a failure in
            // the save. A null style saves nothing.
            if (selectStyle != null)
            {
                Task.Run(async () =>
                {
                    await BusinessDataCache.Cache.SaveConfig("operate_remember", "member_judge_type", selectStyle);
                });
            }
        }

        /// <summary>
        /// 会员查询输入提示文本
        /// </summary>
        /// <returns></returns>
        public static string ShowWatermarkText(string tag, string text)
        {
            var waterText = string.Empty;
            // The tag 真实卡号 prompts for a card swipe, and 电子卡号 prompts for scanning the member
            // code. Any other tag asks for the given text.
            switch (tag)
            {
                case "真实卡号":
                    waterText = "请刷卡";
                    break;
                case "电子卡号":
                    waterText = "请扫描会员码";
                    break;
                default:
                    waterText = $"请输入{text}";
                    break;
            }
            return waterText;
        }

        /// <summary>
        /// 查询会员礼品信息列表
        /// </summary>
        /// <returns></returns>
        public Task<List<MemberGiftInfo>> QueryMemberGiftInfoList(string memberId = "")
        {
            return _memberApi.QueryMemberGiftInfoList(memberId);
        }

        /// <summary>
        /// 会员积分兑换礼品
        /// </summary>
        /// <param name="memberId">会员ID</param>
        /// <param name="cardPwd">会员卡号密码：是否免密支付，isNoPwd为否以及卡号密码为必填</param>
        /// <param name="gifts">需要兑换的礼品</param>
        /// <returns></returns>
        /// <exception cref="MessageException"></exception>
        public async Task<MemberPointExchange> MemberGiftExchangeProduct(string memberId, string cardPwd, List<GiftExchangeProduct> gifts)
        {
            // A null or empty gift list throws a message exception before any other work.
            ThrowMsgExIF(gifts.IsNullOrEmpty(), "请选择要兑换的商品");

            int isNoPwd = 0;
            // 判断密码是否为空或存在
            if (StringExtend.IsNullOrEmpty(cardPwd))
            {
                //会员卡密码，如果未输入且设置支持免密支付
                var isNoMemberPwd = BusinessDataCache.Cache.GetLineSystemSet("MEMBER", "openMemberNoPassword");
                // With no password and the MEMBER setting openMemberNoPassword at "1", the
                // exchange is sent as password-free: the sum of the gifts' TotalPoint is encrypted
                // with RSAFromPkcs8 and placed in the password field. Without that setting, the
                // empty password goes out with isNoPwd 0.
                if (isNoMemberPwd == "1")
                {
                    isNoPwd = 1;
                    // 这里的免密支付 传的是积分价  实时生成密钥
                    cardPwd = RSAFromPkcs8.encryptData(gifts.Sum(o => o.TotalPoint).ToString(), "RSA_PUBLIC_KEY_PLACEHOLDER", "UTF-8");
                }
            }
            else
            {
                // A typed password is encrypted with DesUtils.EncryptString before it is sent.
                cardPwd = DesUtils.EncryptString(cardPwd);
            }
            return await MemberGiftExchangeProduct(memberId, cardPwd, isNoPwd, gifts);
        }

        /// <summary>
        /// 会员积分兑换礼品
        /// </summary>
        /// <param name="memberId">会员ID</param>
        /// <param name="cardPwd">会员卡号密码：是否免密支付，isNoPwd为否以及卡号密码为必填</param>
        /// <param name="isNoPwd">是否免密支付：免密支付，1是，0否</param>
        /// <param name="productList">需要兑换的礼品</param>
        /// <returns></returns>
        public async Task<MemberPointExchange> MemberGiftExchangeProduct(string memberId, string cardPwd, int isNoPwd, List<GiftExchangeProduct> productList)
        {
            return await _memberApi.MemberGiftExchangeProduct(memberId, cardPwd, isNoPwd, productList);
        }

        /// <summary>
        /// 按会员信息sql查询会员信息
        /// </summary>
        /// <param name="property"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public Task<Member> QueryMemberInfo(string property, string keyword, bool checkStatus = false)
        {
            // Every member lookup ends here. property names the field the API searches, and
            // checkStatus is passed through.
            return _memberApi.QueryMemberInfo(property, keyword, checkStatus);
        }


        /// <summary>
        /// 模糊查询会员信息
        /// </summary>
        /// <param name="property"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public async Task<BasePagerResponseData<Member>> QueryMemberInfoByMobile(string property, string keyword)
        {
            BasePagerResponseData<Member> result = null;
            try
            {
                // Exceptions are logged and swallowed, so callers see null after a failure.
                result = await _memberApi.QueryMemberInfoByMobile(property, keyword);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "手机号模糊查询会员信息发生异常");
            }
            return result;
        }

        /// <summary>
        /// 会员充值记录
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<BasePagerResponseData<MemberCardRechargeRecordInfo>> MemberRechargeRecordList(long memberId, int pageNumber, int pageSize, string tradeNo = "")
        {
            BasePagerResponseData<MemberCardRechargeRecordInfo> result = null;
            try
            {
                // As with the other wrappers that catch, a failure is logged and comes back as
                // null.
                result = await _memberApi.MemberRechargeRecordList(memberId, pageNumber, pageSize, tradeNo);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "获取订单充值记录异常");
            }
            return result;
        }

        /// <summary>
        /// 会员修改密码
        /// </summary>
        /// <param name="member"></param>
        /// <param name="oldPwd"></param>
        /// <param name="newPwd"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, object>?> MemberEditPassword(Member member, string oldPwd, string? newPwd)
        {
            Dictionary<string, object> result = null;
            try
            {
                // A failed password change is logged and comes back as null rather than as an
                // exception.
                result = await _memberApi.MemberEditPassword(member, oldPwd, newPwd);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "会员修改密码发生异常");
            }
            return result;
        }


        /// <summary>
        /// 验证会员密码
        /// </summary>
        public async Task MemberVerificationPassword(string memberId, string password)
        {
            // Unlike the wrappers that catch, exceptions from the password check are not caught
            // here and reach the caller.
            await _memberApi.MemberVerificationPassword(memberId, password);
        }

        /// <summary>
        /// 判断会员卡输入方式
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="voucherNo"></param>
        /// <returns></returns>
        public static MemberCardNoType JudgeCardWay(string tenantId, string voucherNo)
        {
            // Classifies an input by length and prefix. 18 characters starting with 99 is a scan
            // code. 11 characters starting with 13 to 19 is a mobile, so 13912345678 is read as a
            // mobile. Inputs of 18 or 11 characters that fail their prefix test stay surface codes
            // without the setting below being consulted. A null input gives Auto.
            MemberCardNoType resultWay = MemberCardNoType.SurfaceCode;
            if (voucherNo != null)
            {
                if (voucherNo.Length == 18)
                {
                    if (voucherNo.Substring(0, 2) == "99")
                    {
                        resultWay = MemberCardNoType.ScanCode;
                    }
                }
                else if (voucherNo.Length == 11)
                {
                    var headStr = voucherNo.Substring(0, 2);
                    if (headStr == "13" || headStr == "14" || headStr == "15" || headStr == "16" || headStr == "17" || headStr == "18" || headStr == "19")
                    {
                        resultWay = MemberCardNoType.Mobile;
                    }
                }
                else
                {
                    // A 16-character input that starts with the cached tenant id, or with that
                    // id's six characters from index 2, is a card number only when the tenantId
                    // argument's six characters from index 2 equal the input's first six. Failing
                    // that test leaves it a surface code. Other inputs become member numbers when
                    // judge_member_no_enable is on, and surface codes otherwise.
                    if (voucherNo.Length == 16 && (voucherNo.StartsWith(BusinessDataCache.Cache.Authc.TenantId) || voucherNo.StartsWith(BusinessDataCache.Cache.Authc.TenantId.Substring(2, 6))))
                    {
                        if (tenantId.Substring(2, 6) == voucherNo.Substring(0, 6))
                        {
                            resultWay = MemberCardNoType.CardNo;
                        }
                    }
                    else
                    {
                        //非储值卡会员的会员卡号，非租户id 开头或全部是面单绑定的情况下才会作为条件判断
                        if (BusinessDataCache.Cache.GlobalConfigBoolValue("judge_member_no_enable", false))
                        {
                            resultWay = MemberCardNoType.memberNo;
                        }
                        else
                        {
                            resultWay = MemberCardNoType.SurfaceCode;
                        }
                    }

                }
            }
            else
            {
                resultWay = MemberCardNoType.Auto;
            }
            return resultWay;
        }


        /// <summary>
        /// 激活礼品卡
        /// </summary>
        /// <param name="keyword">券校验规则码 cardNo，票面号码faceNo,二维码/条码提货码pickCode</param>
        /// <returns></returns>
        public async Task<Dictionary<string, object>?> ActivateGiftCard(string keyword)
        {
            Dictionary<string, object>? result = null;
            try
            {
                // Activation failures are logged and returned as null.
                result = await _memberApi.ActivateGiftCard(keyword);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "激活礼品卡信息发生异常");
            }
            return result;
        }

        /// <summary>
        /// 查询礼品卡信息
        /// </summary>
        /// <param name="keyword">cardNo 卡内部转号|FaceNo 票面转号|pickCode 提货码</param>
        /// <returns></returns>
        public async Task<GiftCard?> QueryGiftCardInfo(string keyword)
        {
            return await _memberApi.QueryGiftCardInfo(keyword);
        }

        /// <summary>
        /// 礼品卡消费校验
        /// </summary>
        /// <param name="pay"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, string>?> GiftCardConsumeCheck(GiftCardPayEntity pay)
        {
            Dictionary<string, string>? result = null;
            try
            {
                // Failures of the check are logged and returned as null, so null means the check
                // did not complete.
                result = await _memberApi.GiftCardConsumeCheck(pay);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "礼品卡支付校验发生异常");
            }
            return result;
        }

        /// <summary>
        /// 礼品卡支付
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <param name="cardNo"></param>
        /// <param name="isNoPwd"></param>
        /// <param name="passwd"></param>
        /// <param name="totalAmount"></param>
        /// <returns></returns>
        public async Task<GiftCardPayResponse?> GiftCardConsume(string tradeNo, string cardNo, bool isNoPwd, string passwd, int totalAmount)
        {
            GiftCardPayResponse? result = null;
            try
            {
                // Failures are logged and returned as null. The log text is the same as for the
                // consume check above.
                result = await _memberApi.GiftCardConsume(tradeNo, cardNo, isNoPwd, passwd, totalAmount);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "礼品卡支付校验发生异常");
            }
            return result;
        }

        /// <summary>
        /// 礼品卡购买
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public Task<Dictionary<string, object>?> GiftCardSale(GiftCardSaleOrder request, string cardNo)
        {
            return _memberApi.GiftCardSale(request);
        }

        /// <summary>
        /// 修订更新本地礼品卡交易单及明细状态
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <param name="serverId"></param>
        /// <param name="changeAmount"></param>
        /// <returns></returns>
        public async Task<GiftCardSaleOrder> UpdateOrderSaleStatusForGiftCard(string tradeNo, string serverId, decimal changeAmount)
        {
            GiftCardSaleOrder order = null;
            // In one transaction, marks the gift card sale order, all its items and its pay record
            // as finished and paid with the same timestamp. The server id is stored on the order
            // and the change amount on the pay. A missing order returns null, but items and the
            // pay found by trade number are still updated.
            await ExecuteForTran((db) =>
            {
                var now = DateTimeUtil.GetNowFormat();
                order = db.Table<GiftCardSaleOrder>().Where(x => x.TradeNo == tradeNo).FirstOrDefault();
                if (order != null)
                {
                    order.ServerId = serverId;
                    order.OrderStatus = 1;
                    order.PaymentStatus = (int)OrderPaymentStatus.已付款;
                    order.FinishDate = now;
                    db.Update(order);
                }

                var itemList = db.Table<GiftCardSaleOrderItem>().Where(x => x.TradeNo == tradeNo).ToList();
                if (itemList != null && itemList.Count > 0)
                {
                    foreach (var item in itemList)
                    {
                        item.OrderStatus = 1;
                        item.PaymentStatus = (int)OrderPaymentStatus.已付款;
                        item.FinishDate = now;
                        db.Update(item);
                    }
                }
                var orderPay = db.Table<GiftCardSaleOrderPay>().Where(x => x.TradeNo == tradeNo).FirstOrDefault();
                if (orderPay != null)
                {
                    orderPay.ChangeAmount = changeAmount;
                    orderPay.Status = 1;
                    orderPay.FinishDate = now;
                    db.Update(orderPay);
                }
            });
            return order;
        }


        /// <summary>
        /// 会员卡储值卡交易请求
        /// </summary>
        /// <param name="voucherNo"></param>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public async Task<GiftCardPayResponse?> GiftCardTradeQuery(string voucherNo, string tradeNo)
        {
            GiftCardPayResponse? result = null;
            try
            {
                // Failures of the trade query are logged and returned as null.
                result = await _memberApi.GiftCardTradeQuery(voucherNo, tradeNo);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "礼品卡交易查询发生异常");
            }
            return result;
        }

        /// <summary>
        /// 对会员的零钱进行充值
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="changeAmount"></param>
        /// <returns></returns>
        public async Task<MemberSmallChangePayResponse?> MemberChangeAmountSave(string memberId, decimal changeAmount, string tradeNo, string mobile = "")
        {
            var tips = "会员零钱-存入零钱";
            MemberSmallChangePayResponse? result = null;
            try
            {
                // Failures are logged and returned as null. The log wording mentions a query even
                // though this call stores change.
                result = await _memberApi.MemberChangeAmountSave(memberId, changeAmount, tradeNo, mobile);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, tips + "查询发生异常");
            }
            return result;
        }

        /// <summary>
        /// 会员消费零钱
        /// </summary>
        /// <param name="memberId">会员ID</param>
        /// <param name="changeAmount">消费的零钱总额</param>
        /// <returns></returns>
        public async Task<MemberSmallChangePayResponse?> MemberChangeAmountPay(string memberId, decimal changeAmount, string tradeNo, string mobile = "")
        {
            var tips = "会员零钱-消费零钱";
            MemberSmallChangePayResponse? result = null;
            try
            {
                // Failures to spend change are logged and returned as null.
                result = await _memberApi.MemberChangeAmountPay(memberId, changeAmount, tradeNo, mobile);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, tips + "发生异常");
            }
            return result;
        }

        /// <summary>
        /// 会员后台登录
        /// </summary>
        /// <param name="memberNo"></param>
        /// <returns></returns>
        public Task<Tuple<MemberCardNoType, Member>> MemberLogin(string memberNo)
        {
            // Login is a memberNo lookup with checkStatus set to true.
            return QueryMemberInfo(MemberCardNoType.memberNo, memberNo, true);
        }

        /// <summary>
        /// 卡注销操作
        /// </summary>
        /// <param name="member"></param>
        /// <param name="card"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public async Task<CardAccountDestory> CardRefund(Member member, MemberCard card, string password)
        {
            // Either argument being null throws a message exception before anything is written.
            if (member == null || card == null)
            {
                throw MessageException.GetException("会员或会员卡不能为空");
            }
            // The cancel record is inserted locally with Status 0 before the server call. A failed
            // or throwing call leaves it at 0; only a reply with Status 0 fills in the fees and
            // sets it to 1.
            CardAccountDestory entity = BuildCardAccountDestory(member, card);
            await this.Insert<CardAccountDestory>(entity);
            // A non-empty password is DES-encrypted. An empty or null password is sent as an empty
            // string.
            if (!password.IsNullOrEmpty())
            {
                password = DesUtils.EncryptString(password);
            }
            else
            {
                password = string.Empty;
            }

            var result = await new MemberApi().MemberCardRefund(card.CardNo, password);
            // A non-zero Status throws the server's message as a message exception.
            if (result.Status == 0)
            {
                Update(entity, result);
                return entity;
            }
            else
            {
                throw MessageException.GetException(result.Message);
            }
        }

        /// <summary>
        /// Copies the server's deduction fee, refund amount and SubjectId (kept as VoucherNo) onto
        /// the local record, sets Status 1 and saves it.
        /// </summary>
        private void Update(CardAccountDestory entity, MemberCardCancelResponse data)
        {
            entity.DebitMoney = data.DeductitonFee;
            entity.RefundMoney = data.RefundAmount;
            entity.VoucherNo = data.SubjectId;
            entity.Status = 1;
            this.Update<CardAccountDestory>(entity);
        }

        /// <summary>
        /// Fills the cancel record from the current store, worker, shift and terminal in
        /// BusinessConsts, with cash as the pay mode and Status 0. The pay mode name becomes empty
        /// when the cash mode is not cached.
        /// </summary>
        private CardAccountDestory BuildCardAccountDestory(Member member, MemberCard card)
        {
            return new CardAccountDestory
            {
                Id = SnowFlakeUtil.GetId().ToString(),
                TenantId = BusinessConsts.TenantId,
                StoreId = BusinessConsts.StoreId,
                StoreNo = BusinessConsts.StoreNo,
                StoreName = BusinessConsts.StoreName,
                WorkerId = BusinessConsts.Worker.Id,
                WorkerNo = BusinessConsts.Worker.No,
                WorkerName = BusinessConsts.Worker.Name,
                PosNo = BusinessConsts.PosNo,
                ShiftId = BusinessConsts.Shift.Id,
                ShiftNo = BusinessConsts.Shift.No,
                ShiftName = BusinessConsts.Shift.Name,
                MemberId = member.Id,
                MemberName = member.Name,
                Mobile = member.Mobile,
                CardNo = card.CardNo,
                PayNo = BusinessConsts.PAYMODE_CODE_CASH,
                PayName = BusinessDataCache.Cache.GetPayMode(BusinessConsts.PAYMODE_CODE_CASH)?.Name ?? string.Empty,
                Status = 0,
                CreateUser = BusinessConsts.Worker.No,
            };
        }

        /// <summary>
        /// 查询会员卡的充值方案
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public async Task<MemberCardRechargeSchemeResponse?> QueryMemberCardRechargeScheme(string cardNo)
        {
            try
            {
                return await new MemberApi().QueryMemberCardRechargeScheme(cardNo);
            }
            catch (Exception ex)
            {
                // Only the exact message 无充值方案|9, meaning the card has no recharge scheme, gives
                // null. Every other failure is rethrown.
                if (ex.Message == "无充值方案|9")
                {
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 查询卡面额充值订单
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public async Task<CardRechargeOrder?> GetCardRechargeOrder(string tradeNo)
        {
            return await this.Get<CardRechargeOrder>(o => o.TradeNo == tradeNo);
        }

        /// <summary>
        /// 会员卡面额充值订单
        /// </summary>
        /// <param name="order"></param>
        /// <param name="orderPay"></param>
        /// <returns></returns>
        public Task SaveRechargeOrder(CardRechargeOrder order, CardRechargeOrderPay orderPay)
        {
            // The order and its pay are inserted in a single ExecuteForTran call, so both are
            // written together.
            return ExecuteForTran(db =>
            {
                db.Insert(order);
                db.Insert(orderPay);
            });
        }

        /// <summary>
        /// 修订卡订单的支付状态
        /// </summary>
        /// <param name="scanPayResult"></param>
        /// <returns></returns>
        /// <exception cref="MessageException"></exception>
        public async Task<CardRechargeOrder?> UpdateRechargeStatus(ScanPayResult scanPayResult)
        {
            // The pay mode is checked before the transaction starts. An unknown PayType throws a
            // message exception and nothing is touched.
            PayMode mode = BusinessDataCache.Cache.GetPayMode(scanPayResult.PayType);
            ThrowMsgExIF(mode == null, "不支持的支付方式");
            CardRechargeOrder? order = null;
            await ExecuteForTran(db =>
            {
                order = db.Table<CardRechargeOrder>().Where(o => o.TradeNo == scanPayResult.TradeNo).FirstOrDefault();
                ThrowMsgExIF(order == null, $"充值订单不存在[" + scanPayResult.TradeNo + "]");
                // PayStatus becomes Success or Error according to IsSucc, and the pay record's
                // Status stores that same enum as an int.
                order!.PayStatus = scanPayResult.IsSucc ? OrderPaymentStatus.Success : OrderPaymentStatus.Error;//未支付||
                db.Update(order);
                var orderPay = db.Table<CardRechargeOrderPay>().Where(o => o.TradeNo == order.TradeNo).FirstOrDefault();
                ThrowMsgExIF(orderPay == null, "充值订单支付记录不存在[" + scanPayResult.TradeNo + "]");
                orderPay!.PlatformDiscount = scanPayResult.PlatformDiscount;
                orderPay.PlatformPaid = scanPayResult.PlatformPaid;
                orderPay.PayNo = scanPayResult.PayNo;
                orderPay.ChannelNo = scanPayResult.ChannelNo;
                orderPay.PayChannel = scanPayResult.PayChannel;
                orderPay.VoucherNo = scanPayResult.VoucherNo;
                orderPay.Status = (int)order.PayStatus;
                orderPay.StatusDesc = scanPayResult.StatusDesc;
                orderPay.Subscribe = scanPayResult.Subscribe;
                orderPay.AccountName = scanPayResult.AccountName;
                orderPay.BankType = scanPayResult.BankType;
                orderPay.PayTime = scanPayResult.PayTime.ToDateTimeString();
                db.Update(orderPay);
            });
            return order;
        }

        /// <summary>
        /// 修订卡订单的充值状态
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public async Task<CardRechargeOrder> UpdateRechargeStatus(MemberCardRechargeResponse response)
        {
            // All amounts and points in the response are converted with DecimalUtils.Fen2Yuan
            // before the transaction, points included.
            var preAmountYuan = DecimalUtils.Fen2Yuan(response.PreAmount);
            var rechargeAmountYuan = DecimalUtils.Fen2Yuan(response.RechargeAmount);
            var giftAmountYuan = DecimalUtils.Fen2Yuan(response.GiftAmount);
            var prePointYuan = DecimalUtils.Fen2Yuan(response.PrePoint);
            var giftPointYuan = DecimalUtils.Fen2Yuan(response.GiftPoint);
            var aftAmountYuan = DecimalUtils.Fen2Yuan(response.AftAmount);
            var aftPointYuan = DecimalUtils.Fen2Yuan(response.AftPoint);
            CardRechargeOrder? order = null;
            CardRechargeOrderPay? orderPay = null;
            await ExecuteForTran(db =>
            {
                order = db.Table<CardRechargeOrder>().Where(o => o.TradeNo == response.TradeNo).FirstOrDefault();
                ThrowMsgExIF(order == null, "充值订单找不到[TradeNo:" + response.TradeNo + "]");
                order!.VoucherNo = response.VoucherNo;
                order.PreAmount = preAmountYuan;
                order.ChargeAmount = rechargeAmountYuan;
                order.ActualAmount = rechargeAmountYuan;
                // TotalChargeAmount is the recharge amount plus the gift amount. ActualAmount and
                // ChargeAmount both take the recharge amount.
                order.TotalChargeAmount = rechargeAmountYuan + giftAmountYuan;
                order.GiftAmount = giftAmountYuan;
                order.AftAmount = aftAmountYuan;
                order.PrePoint = prePointYuan;
                order.GiftPoint = giftPointYuan;
                order.AftPoint = aftPointYuan;
                order.CouponDetail = response.GiftCoupon;
                order.GiftDetail = null;
                order.RechargeStatus = RechargeStatusEnum.Success;
                order.FinishDate = DateTime.Now.ToDateTimeString();
                order.RequestMessage = null;
                db.Update(order);
                orderPay = db.Table<CardRechargeOrderPay>().Where(o => o.TradeNo == response.TradeNo).FirstOrDefault();
                ThrowMsgExIF(orderPay == null, "充值订单支付记录找不到[TradeNo:" + response.TradeNo + "]");
                orderPay!.FinishDate = DateTime.Now.ToDateTimeString();
                db.Update(orderPay);

                // PayTypeNo and PayTypeName are assigned after db.Update. They reach the caller on
                // the returned order but are not part of that update.
                order.PayTypeNo = orderPay.No;
                order.PayTypeName = orderPay.Name;
            });
            return order;
        }

        /// <summary>
        /// 会员充值单查询
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="tradeNo"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<(List<MemberRechargeOrderVModel> data, int totalCount)> QueryRechargeOrder(
            string keyword, string tradeNo, int pageIndex, int pageSize)
        {
            // The filter always keeps rows with payStatus 1 and rechargeStatus 1. tradeNo is
            // matched against voucherNo, and keyword against card number, face number, mobile or
            // member name, each as a %value% LIKE pattern bound through ? parameters.
            var where = new List<string>();
            var args = new List<object>();
            where.Add("o.payStatus = 1");
            where.Add("o.rechargeStatus = 1");

            if (!tradeNo.IsNullOrEmpty())
            {
                where.Add("o.voucherNo like ?");
                args.Add($"%{tradeNo}%");
            }
            if (!keyword.IsNullOrEmpty())
            {
                where.Add("(o.cardNo like ? OR o.cardFaceNo like ? OR o.mobile like ? OR o.memberName like ?)");
                var likeKeyword = $"%{keyword}%";
                args.Add(likeKeyword);
                args.Add(likeKeyword);
                args.Add(likeKeyword);
                args.Add(likeKeyword);
            }
            var strWhere = where.JoinString(" AND ");

            #region 查询语句
            var sql = $@"SELECT o.tradeNo,o.voucherNo,o.aftAmount,o.chargeAmount
                            , o.finishDate,o.storeNo, o.memberName, o.cardNo, o.cardFaceNo
                            , o.mobile, o.totalChargeAmount, o.actualAmount
                            ,o.giftAmount, p.name as payTypeName, o.workerName, o.salesName, o.description 
                            FROM pos_card_recharge_order o 
                            INNER JOIN pos_card_recharge_order_pay p on o.id = p.orderId 
                            WHERE {strWhere}
                        ORDER BY o.finishDate desc, p.orderNo";
            // The page query and the count query share strWhere and the same argument array, so
            // the count follows the same filter as the page.
            var list = await Query<MemberRechargeOrderVModel>(sql, pageIndex, pageSize, args.ToArray());
            var countSql = $@"SELECT COUNT(*)
                            FROM pos_card_recharge_order o 
                            INNER JOIN pos_card_recharge_order_pay p on o.id = p.orderId 
                            WHERE {strWhere}";

            var count = await ExecuteScalar<int>(countSql, args.ToArray());
            #endregion
            return (list, count);
        }

        /// <summary>
        /// 礼品销售订单保存
        /// </summary>
        /// <param name="giftCard"></param>
        /// <param name="payMode"></param>
        /// <param name="payAmount"></param>
        /// <returns></returns>
        public async Task<GiftCardSaleOrder> SaveGiftCardSaleOrder(GiftCard giftCard, PayMode payMode, decimal payAmount)
        {
            // Builds one sale order, one item and one pay for a single gift card, all unpaid and
            // stamped with the current store, worker and shift. They are inserted in one
            // transaction, and the order is returned with Items and Pays attached. The trade
            // number comes from OrderBusiness.Instance.GenerateSaleGiftCardNo.
            var now = DateTime.Now.ToDateTimeString();
            var rechargeOrder = new GiftCardSaleOrder()
            {
                Id = SnowFlakeUtil.GetIdStr(),
                TenantId = BusinessConsts.TenantId,
                TradeNo = await OrderBusiness.Instance.GenerateSaleGiftCardNo(),
                GroupId = BusinessConsts.Store.GroupId,
                GroupNo = BusinessConsts.Store.GroupNo,
                Quantity = 1,
                FaceAmount = giftCard.FaceAmount,
                AdviceAmount = giftCard.Price,
                PaidAmount = payAmount,
                OrderStatus = 0,
                PaymentStatus = (int)OrderPaymentStatus.未付款,
                WorkerNo = BusinessConsts.Worker.No,
                ShopId = BusinessConsts.StoreId,
                ShopNo = BusinessConsts.StoreNo,
                ShopName = BusinessConsts.StoreName,
                PosNo = BusinessConsts.PosNo,
                SourceSign = BusinessConsts.CurrentTerminalType,
                ShiftId = BusinessConsts.ShiftId,
                ShiftNo = BusinessConsts.ShiftNo,
                ShiftName = BusinessConsts.ShiftName,
                CreateUser = BusinessConsts.WorkerNo,
                ModifyUser = BusinessConsts.WorkerNo,
                CreateDate = now,
                ModifyDate = now,

            };
            // ClientId repeats the order Id. The item and the pay follow the same pattern with
            // ClientItemId and ClientId.
            rechargeOrder.ClientId = rechargeOrder.Id;

            var items = new List<GiftCardSaleOrderItem>()
            {
                new GiftCardSaleOrderItem()
                {
                    Id = SnowFlakeUtil.GetIdStr(),
                    TenantId = BusinessConsts.TenantId,
                    OrderId = rechargeOrder.Id,
                    ClientOrderId = rechargeOrder.Id,
                    TradeNo = rechargeOrder.TradeNo,
                    GroupId = BusinessConsts.Store.GroupId,
                    GroupNo = BusinessConsts.Store.GroupNo,
                    PlanId = giftCard.PlanId,
                    PlanNo = giftCard.PlanNo,
                    CardId = giftCard.CardId,
                    CardNo = giftCard.CardNo,
                    CardFaceNo = giftCard.FaceNo,
                    FaceAmount = giftCard.FaceAmount,
                    AdvicePrice = giftCard.Price,
                    Price = payAmount,
                    OrderStatus = 0,
                    PaymentStatus = (int)OrderPaymentStatus.未付款,
                    WorkerNo = BusinessConsts.WorkerNo,
                    ShopId = BusinessConsts.StoreId,
                    ShopNo = BusinessConsts.StoreNo,
                    ShopName = BusinessConsts.StoreName,
                    PosNo = BusinessConsts.PosNo,
                    SourceSign = BusinessConsts.CurrentTerminalType,
                    ShiftId=BusinessConsts.ShiftId,
                    ShiftNo= BusinessConsts.ShiftNo,
                    ShiftName= BusinessConsts.ShiftName,
                    CreateUser = BusinessConsts.WorkerNo,
                    ModifyUser = BusinessConsts.WorkerNo,
                    CreateDate = now,
                    ModifyDate = now,
                }
            };
            items[0].ClientItemId = items[0].Id;
            rechargeOrder.Items = items;

            var pays = new List<GiftCardSaleOrderPay>()
            {
                new GiftCardSaleOrderPay()
                {
                    Id = SnowFlakeUtil.GetIdStr(),
                    TenantId= BusinessConsts.TenantId,
                    OrderId= rechargeOrder.Id,
                    ClientOrderId= rechargeOrder.Id,
                    TradeNo = rechargeOrder.TradeNo,
                    StoreId = BusinessConsts.StoreId,
                    StoreNo = BusinessConsts.StoreNo,
                    StoreName = BusinessConsts.StoreName,
                    OrderNo = 1,
                    No = payMode.No,
                    Name = payMode.Name,
                    Amount = payAmount,
                    InputAmount = payAmount,
                    FaceAmount=giftCard.FaceAmount,
                    PaidAmount = payAmount,
                    PayTime = DateTime.Now.ToDateTimeString(),
                    CardNo = giftCard.CardNo,
                    CardFaceNo = giftCard.FaceNo,
                    ShiftId = BusinessConsts.ShiftId,
                    ShiftNo = BusinessConsts.ShiftNo,
                    ShiftName = BusinessConsts.ShiftName,
                    CreateUser = BusinessConsts.WorkerNo,
                    ModifyUser = BusinessConsts.WorkerNo,
                    CreateDate = now,
                    ModifyDate = now,
                }
            };
            pays[0].ClientId = pays[0].Id;
            // Pay modes listed in BusinessConsts.NEED_PAY_MODE_NOS start with pay Status 0 and
            // wait for a payment result. Any other mode is recorded as paid (Status 1) at once.
            if (BusinessConsts.NEED_PAY_MODE_NOS.Contains(payMode.No))
            {
                pays[0].Status = 0;
            }
            else
            {
                pays[0].Status = 1;
            }
            pays[0].PointFlag = payMode.PointFlag;
            pays[0].IncomeFlag = payMode.IncomeFlag;
            rechargeOrder.Pays = pays;

            await ExecuteForTran(db =>
            {
                db.Insert(rechargeOrder);
                foreach (var pay in pays)
                {
                    db.Insert(pay);
                }
                foreach (var item in items)
                {
                    db.Insert(item);
                }
            });
            return rechargeOrder;
        }

        /// <summary>
        /// 修订礼品卡的订单及订单支付状态
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <param name="payStatus"></param>
        /// <param name="scanPayResult"></param>
        /// <returns></returns>
        public async Task<GiftCardSaleOrder> UpdateGiftCardSalePayStatus(string tradeNo, OrderPaymentStatus payStatus, ScanPayResult scanPayResult)
        {
            // Sets payStatus on the order, on every item and on the pay record. It also overwrites
            // the pay's mode and amounts from the scan result, with Amount and PaidAmount both
            // taken from scanPayResult.PaidAmount. An unknown pay type throws before the
            // transaction.
            PayMode mode = BusinessDataCache.Cache.GetPayMode(scanPayResult.PayType);
            ThrowMsgExIF(mode == null, "不支持的支付方式");
            var now = DateTime.Now.ToDateTimeString();
            GiftCardSaleOrder? order = null;
            await ExecuteForTran(db =>
            {
                order = db.Table<GiftCardSaleOrder>().Where(o => o.TradeNo == tradeNo).FirstOrDefault();
                ThrowMsgExIF(order == null, "购买订单找不到");
                order!.PaymentStatus = (int)payStatus;
                db.Update(order);

                var itemList = db.Table<GiftCardSaleOrderItem>().Where(o => o.TradeNo == tradeNo).ToList();
                if (itemList != null && itemList.Count > 0)
                {
                    foreach (var item in itemList)
                    {
                        item.PaymentStatus = (int)payStatus;
                        db.Update(item);
                    }
                }
                var orderPay = db.Table<GiftCardSaleOrderPay>().Where(o => o.TradeNo == tradeNo).FirstOrDefault();
                ThrowMsgExIF(orderPay == null, "购买订单支付找不到");
                orderPay!.No = mode.No;
                orderPay.Name = mode.Name;
                orderPay.Amount = scanPayResult.PaidAmount;
                orderPay.PaidAmount = scanPayResult.PaidAmount;
                orderPay.PlatformDiscount = scanPayResult.PlatformDiscount;
                orderPay.PlatformPaid = scanPayResult.PlatformPaid;
                orderPay.PayNo = scanPayResult.PayNo;
                orderPay.ChannelNo = scanPayResult.ChannelNo;
                orderPay.PayChannel = scanPayResult.PayChannel;
                orderPay.VoucherNo = scanPayResult.VoucherNo;
                orderPay.Status = (int)payStatus;
                orderPay.StatusDesc = scanPayResult.StatusDesc;
                if(scanPayResult.Subscribe != null)
                {
                    // Subscribe is stored as an int. A null value leaves the field as it was, and
                    // text that is not a number throws from int.Parse.
                    orderPay.Subscribe = int.Parse(scanPayResult.Subscribe);
                }
                orderPay.AccountName=scanPayResult.AccountName;
                orderPay.BankType = scanPayResult.BankType;
                orderPay.PayTime = now;
                orderPay.IncomeFlag = mode.IncomeFlag;
                orderPay.PointFlag = mode.PointFlag;
                db.Update(orderPay);
            });
            return order;
        }

        /// <summary>
        /// 修订卡订单的充值状态
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public async Task<MemberTimesRechargeOrder?> UpdateRechargeStatusForTimes(MemberRechargeTimesResponse response)
        {
            // Marks the times recharge as successful, with the server voucher and quantities.
            // TotalQuantity is gift plus recharge, so 3 + 10 gives 13. PayTypeNo and PayTypeName
            // are set after the update, so they travel only on the returned order.
            MemberTimesRechargeOrder? order = null;
            await ExecuteForTran(db =>
            {
                var now = DateTime.Now.ToDateTimeString();
                order = db.Table<MemberTimesRechargeOrder>().Where(o => o.TradeNo == response.TradeNo).FirstOrDefault();
                ThrowMsgExIF(order == null, "找不到充值订单");
                order!.VoucherNo = response.VoucherNo;
                order.RechargeStatus = RechargeStatusEnum.Success;
                order.FinishDate = now;
                order.RequestMessage = null;
                order.GiftQuantity = response.GiftQuantity;
                order.RechargeQuantity = response.RechargeQuantity;
                order.TotalQuantity = response.GiftQuantity + response.RechargeQuantity;
                db.Update(order);
                var orderPay = db.Table<MemberTimesRechargeOrderPay>().Where(o => o.TradeNo == response.TradeNo).FirstOrDefault();
                ThrowMsgExIF(orderPay == null, "找不到充值订单支付记录");
                orderPay!.FinishDate = now;
                db.Update(orderPay);
                order.PayTypeNo = orderPay.No;
                order.PayTypeName = orderPay.Name;
            });
            return order;
        }

        /// <summary>
        /// 修订卡订单的支付状态
        /// </summary>
        /// <param name="scanPayResult"></param>
        /// <returns></returns>
        /// <exception cref="MessageException"></exception>
        public async Task UpdateRechargeStatusForTimes(ScanPayResult scanPayResult)
        {
            // Finds both rows with db.Find on the trade number. Sets the order's PayStatus to
            // Success and the pay record's Status to 1, copies the mode and the scan amounts, and
            // sets the over and change amounts to zero.
            PayMode mode = BusinessDataCache.Cache.GetPayMode(scanPayResult.PayType);
            ThrowMsgExIF(mode == null, "不支持的支付方式");
            var now = DateTime.Now.ToDateTimeString();
            await ExecuteForTran(db =>
            {
                var order = db.Find<MemberTimesRechargeOrder>(o => o.TradeNo == scanPayResult.TradeNo);
                ThrowMsgExIF(order == null, "充值订单找不到");
                order!.PayStatus = OrderPaymentStatus.Success;
                db.Update(order);
                var portrait = db.Find<MemberTimesRechargeOrderPay>(o => o.TradeNo == scanPayResult.TradeNo);
                ThrowMsgExIF(portrait == null, "充值订单支付记录找不到");
                portrait!.No = mode.No;
                portrait.Name = mode.Name;
                portrait.Amount = scanPayResult.PaidAmount;
                portrait.InputAmount = scanPayResult.PaidAmount;
                portrait.PaidAmount = scanPayResult.PaidAmount;
                portrait.OverAmount = 0.00m;
                portrait.ChangeAmount = 0.00m;
                portrait.PlatformDiscount = scanPayResult.PlatformDiscount;
                portrait.PlatformPaid = scanPayResult.PlatformPaid;
                portrait.PayNo = scanPayResult.PayNo;
                portrait.ChannelNo = scanPayResult.ChannelNo;
                portrait.PayChannel = scanPayResult.PayChannel;
                portrait.VoucherNo = scanPayResult.VoucherNo;
                portrait.Status = 1;
                portrait.StatusDesc = scanPayResult.StatusDesc;
                portrait.Subscribe = scanPayResult.Subscribe;
                portrait.AccountName = scanPayResult.AccountName;
                portrait.BankType = scanPayResult.BankType;
                portrait.PayTime = now;
                portrait.IncomeFlag = mode.IncomeFlag;
                portrait.PointFlag = mode.PointFlag;
                db.Update(portrait);
            });
        }

        /// <summary>
        /// 开路次订单
        /// </summary>
        /// <param name="request"></param>
        /// <param name="member"></param>
        /// <param name="project"></param>
        /// <param name="scheme"></param>
        /// <param name="payMode"></param>
        /// <returns></returns>
        public async Task<bool> SaveRechargeOrderForTimes(MemberRechargeTimesRequest request, Member member, TimesCountProject project, TimesCountScheme scheme, PayMode payMode)
        {
            // Builds the order and its single pay, inserts both in one transaction, and returns
            // true when the order was created with PayStatus Success, which is when the pay type
            // needs no separate payment step.
            var order = GetRechargeOrderForTimes(request, member, project, scheme);
            var orderPay = GetRechargeOrderPayForTimes(request, order, payMode);
            await ExecuteForTran(new Action<SQLiteConnection>(db =>
            {
                db.Insert(order);
                db.Insert(orderPay);
            }));
            return order.PayStatus == OrderPaymentStatus.Success;
        }

        private MemberTimesRechargeOrder GetRechargeOrderForTimes(MemberRechargeTimesRequest request, Member member, TimesCountProject project, TimesCountScheme scheme)
        {
            // Pay types listed in NEED_PAY_MODE_NOS start as PaymentBlocked; all others are marked
            // Success on creation. RechargeStatus starts as Unknown, and the full request is kept
            // as JSON in RequestMessage.
            bool isSuccess = !BusinessConsts.NEED_PAY_MODE_NOS.Contains(request.PayTypeNo);
            var order = new MemberTimesRechargeOrder()
            {
                Id = SnowFlakeUtil.GetIdStr(),
                TenantId = BusinessConsts.TenantId,
                TradeNo = request.TradeNo,
                MemberId = member.Id,
                MemberName = member.Name,
                Mobile = member.Mobile,
            };
            if (project != null)
            {
                order.ProjectId = project.Id;
                order.ProjectName = project.Name;
                order.ProjectNo = project.No;
                order.ProjectPrice = project.Price;
                order.ProjectType = project.Type;
            }
            if (scheme != null)
            {
                order.SchemeId = scheme.Id;
                order.SchemeNo = scheme.No;
                order.SchemeName = scheme.Name;
                order.RechargeQuantity = scheme.TotalCount;
                order.ReceivableAmount = scheme.Amount;
                order.ActualAmount = scheme.Amount;
                order.StartUserFlag = scheme.StartUserFlag;
                order.ValiditeDays = scheme.ValiditeDays;
            }
            order.Description = request.Description;
            order.PayStatus = isSuccess ? OrderPaymentStatus.Success : OrderPaymentStatus.PaymentBlocked;
            order.RechargeStatus = RechargeStatusEnum.Unknown;
            order.RequestMessage = JsonConvert.SerializeObject(request);
            order.SalesCode = request.SalesCode;
            order.SalesName = request.SalesName;
            order.WorkerNo = BusinessConsts.WorkerNo;
            order.WorkerName = BusinessConsts.WorkerName;
            order.StoreId = BusinessConsts.StoreId;
            order.StoreNo = BusinessConsts.StoreNo;
            order.StoreName = BusinessConsts.StoreName;
            order.PosNo = BusinessConsts.PosNo;
            order.ShiftId = BusinessConsts.ShiftId;
            order.ShiftNo = BusinessConsts.ShiftNo;
            order.ShiftName = BusinessConsts.ShiftName;
            order.CreateUser = BusinessConsts.WorkerNo;
            // The final amounts come from request.ActualAmount through DecimalUtils.Fen2Yuan. They
            // replace the scheme.Amount set above whenever a scheme was given.
            order.ActualAmount = order.ReceivableAmount = DecimalUtils.Fen2Yuan(request.ActualAmount);
            return order;
        }

        private MemberTimesRechargeOrderPay GetRechargeOrderPayForTimes(MemberRechargeTimesRequest request, MemberTimesRechargeOrder rechargeOrder, PayMode payMode)
        {
            bool isSuccess = !BusinessConsts.NEED_PAY_MODE_NOS.Contains(request.PayTypeNo);
            // The pay's Amount, InputAmount and PaidAmount all equal the order's ActualAmount. Its
            // Status is 1 when no payment step is needed and 0 otherwise.
            var payment = new MemberTimesRechargeOrderPay()
            {
                Id = SnowFlakeUtil.GetIdStr(),
                TenantId = rechargeOrder.TenantId,
                TradeNo = rechargeOrder.TradeNo,
                OrderId = rechargeOrder.Id,
                OrderNo = 1,
                No = request.PayTypeNo,
                Name = request.PayTypeName,
                Amount = rechargeOrder.ActualAmount,
            };
            payment.InputAmount = payment.Amount;
            payment.PaidAmount = payment.Amount;
            payment.OverAmount = 0;
            payment.ChangeAmount = 0;
            payment.Status = isSuccess ? 1 : 0;
            payment.StatusDesc = string.Empty;
            payment.PointFlag = payMode.PointFlag;
            payment.IncomeFlag = payMode.IncomeFlag;
            payment.ShiftId = BusinessConsts.ShiftId;
            payment.ShiftNo = BusinessConsts.ShiftNo;
            payment.ShiftName = BusinessConsts.ShiftName;
            payment.CreateUser = BusinessConsts.WorkerNo;
            return payment;
        }
    }
}
