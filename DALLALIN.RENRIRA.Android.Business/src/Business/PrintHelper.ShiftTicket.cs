/*
 * Turns one shift-handover record into the list of named print variables that a print template
 * fills in when the receipt is printed. The method builds one simple variable of header fields,
 * then a tabular variable for each reconciliation section, and ends with a cash breakdown. Each
 * table is a list of placeholder-to-text dictionaries serialized to JSON, usually closed by a
 * totals row. Sections after the payment table are added only when their enable flag on the record
 * is true. The printer object is read for its page width.
 */
using NLog;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer;
using DALLALIN.RENRIRA.Android.Business.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Business
{
    public static partial class PrintHelper
    {

        /// <summary>
        /// Returns the variables in a fixed order: the header source, the payment table, then the
        /// optional online/offline, small-change, recharge, product, category, sale-style and
        /// discount tables, and finally the cash table. shiftOrder must be non-null because its
        /// fields are read without checks. The store code and name come from static
        /// BusinessConsts.Store rather than from the record.
        /// </summary>
        private static List<VariableValue> BuilderShiftTicketVariable(ShiftOverTicket shiftOrder, string title, PrinterObject printerObject)
        {
            // Accumulates every variable produced below. The same variableValue local is
            // reassigned for each section, so each Add must come before the next reassignment or
            // that section is lost.
            List<VariableValue> value = new List<VariableValue>();
            // Header variable of DataType.Simple: its Value is a single JSON object of
            // placeholders rather than a list of rows.
            VariableValue variableValue = new VariableValue();
            variableValue.Key = "默认数据源";
            variableValue.DataType = DataType.Simple;
            Dictionary<string, string> hashtable = new Dictionary<string, string>();
            hashtable.Add("@单据类型@", title);
            hashtable.Add("@门店@", $"{BusinessConsts.Store.Code}-{BusinessConsts.Store.Name}");
            hashtable.Add("@上机时间@", shiftOrder.DatetimeBegin);
            hashtable.Add("@交班时间@", shiftOrder.DatetimeShift);
            // The handover date printed is today's date on the device, taken from DateTime.Now,
            // not a date taken from the record's DatetimeShift.
            hashtable.Add("@交班日期@", DateTime.Now.Date.ToString("yyyy-MM-dd"));
            hashtable.Add("@pos编号@", shiftOrder.PosNo);
            // Written with bool.ToString, so the template receives the text "True" or "False". The
            // same form is used for every flag placeholder in this method.
            hashtable.Add("@重打标识@", ((bool)shiftOrder.RePrint).ToString());
            hashtable.Add("@收银员@", $"{shiftOrder.WorkNo}-{shiftOrder.WorkName}");
            hashtable.Add("@备注@", shiftOrder.Memo ?? string.Empty);
            hashtable.Add("@打印时间@", DateTimeUtil.GetNowFormat());
            // True only when ShiftBlindFlag is exactly 1; any other value, including 2 or a
            // negative number, prints as "False".
            hashtable.Add("@盲交标识@", (shiftOrder.ShiftBlindFlag == 1).ToString());

            // Suffix on the difference amount: a positive DiffMoney gets the first label, a
            // negative one the second, and exactly zero gets no suffix. For example, DiffMoney of
            // -3.5 produces the rounded value followed by the second label.
            string pannelty = string.Empty;
            if (shiftOrder.DiffMoney > 0)
            {
                pannelty = "(长款)";
            }
            else if (shiftOrder.DiffMoney < 0)
            {
                pannelty = "(短款)";
            }
            hashtable.Add("@差异金额@", $"{DecimalUtils.ToRound(shiftOrder.DiffMoney, 2)}{pannelty}");
            hashtable.Add("@手工缴款金额@", DecimalUtils.ToRound(shiftOrder.HandsMoney, 2).ToString());
            // Falls back to the literal "0.00" when there is no TicketCash breakdown, so the
            // placeholder is always present in the header.
            var shouldMoney = "0.00";
            if (shiftOrder.TicketCash != null)
            {
                shouldMoney = DecimalUtils.ToRound(shiftOrder.TicketCash.TotalCash, 2).ToString();
            }
            hashtable.Add("@应上交现金@", shouldMoney);
            // The seven section flags are copied into the header so the template can read them.
            // The same flags decide below whether each section variable is built at all.
            hashtable.Add("@是否打印商品对账@", shiftOrder.SaleProductPayEnable.ToString());
            hashtable.Add("@是否打印类别-大类对账@", shiftOrder.ProductCategoryPayEnable.ToString());
            hashtable.Add("@是否打印商品销售方式对账@", shiftOrder.SaleStylePayEnable.ToString());
            hashtable.Add("@是否打印线上-线下对账@", shiftOrder.LinePayEnable.ToString());
            hashtable.Add("@是否打印会员零钱存入对账@", shiftOrder.SmallChangeAmountEnable.ToString());
            hashtable.Add("@是否打印充值收款对账@", shiftOrder.CardPayEnable.ToString());
            hashtable.Add("@是否打印优惠汇总@", shiftOrder.OrderDiscountPayEnable.ToString());

            // The whole header dictionary becomes one JSON string stored as the variable's Value.
            variableValue.Value = JsonUtils.Serialize(hashtable);
            value.Add(variableValue);

            // Payment table. This variable is always added, even when Pays is null or empty. In
            // that case it holds only the totals row.
            variableValue = new VariableValue();
            variableValue.Key = "收款对账";
            variableValue.DataType = DataType.List;
            List<Dictionary<string, string>> hashTableList = new List<Dictionary<string, string>>();
            // totalAmounts sums raw unrounded payment amounts and is rounded only once when the
            // totals row is built. xjAmounts holds the small-change deposit that is folded into
            // the cash row.
            decimal totalAmounts = 0;
            decimal xjAmounts = 0;
            if ((shiftOrder.Pays != null) && (shiftOrder.Pays.Count > 0))
            {
                // On a reprint xjAmounts stays 0, so neither the cash row nor the total includes
                // the deposit. Otherwise only the first small-change entry's Amount is taken; any
                // later entries are ignored here.
                if (!shiftOrder.RePrint)
                {
                    var xj = shiftOrder.SmallChangeAmounts?.FirstOrDefault();
                    if (xj != null)
                        xjAmounts = xj.Amount;
                }

                foreach (ShiftOverTicketPay pay in shiftOrder.Pays)
                {
                    Dictionary<string, string> hasTable = new Dictionary<string, string>();
                    hasTable.Add("@收款方式@", pay.PayModeName);
                    hasTable.Add("@笔数@", pay.Quantity.ToString());
                    // Only the cash pay mode gets the deposit added. This needs a non-empty
                    // SmallChangeAmounts list and SmallChangeAmountEnable to be true; every other
                    // pay mode shows its own amount. Example: cash Amount 100 and first deposit 20
                    // give a cash row of 120.
                    if (pay.PayModeNo == BusinessConsts.PAYMODE_CODE_CASH && shiftOrder.SmallChangeAmounts != null && shiftOrder.SmallChangeAmounts.Any() && shiftOrder.SmallChangeAmountEnable)
                    {
                        hasTable.Add("@收款金额@", (DecimalUtils.ToRound(pay.Amount + xjAmounts, 2)).ToString());
                    }
                    else
                    {
                        hasTable.Add("@收款金额@", (DecimalUtils.ToRound(pay.Amount, 2)).ToString());
                    }
                    //@收款方式@    @笔数@    @收款金额@
                    hashTableList.Add(hasTable);
                    // Adds the pay amount without the deposit. The deposit is added once to the
                    // total below rather than per row, so it is not counted twice.
                    totalAmounts += pay.Amount;
                }
            }

            // The totals row uses the same three placeholders as the detail rows, with an empty
            // count. Its amount is totalAmounts plus xjAmounts; this adds the deposit whenever
            // xjAmounts was set, whatever the value of SmallChangeAmountEnable. Example: pays of
            // 100 cash and 50 card with a deposit of 20 total 170.
            var hasTableTotal = new Dictionary<string, string>();
            hasTableTotal.Add("@收款方式@", "合计：");
            hasTableTotal.Add("@笔数@", "");
            hasTableTotal.Add("@收款金额@", (DecimalUtils.ToRound(totalAmounts + xjAmounts, 2)).ToString());

            hashTableList.Add(hasTableTotal);
            variableValue.Value = JsonUtils.Serialize(hashTableList);
            value.Add(variableValue);



            // The online and offline tables are built together and only when LinePayEnable is
            // true. Each of their rows repeats that flag as text.
            if (shiftOrder.LinePayEnable)
            {
                variableValue = new VariableValue();
                variableValue.Key = "线上对账";
                variableValue.DataType = DataType.List;


                List<Dictionary<string, string>> hashTableListXs = new List<Dictionary<string, string>>();
                decimal totalAmountsXs = 0;
                // With no TakeoutPays the table is serialized as an empty list, and no totals row
                // is appended.
                if ((shiftOrder.TakeoutPays != null) && (shiftOrder.TakeoutPays.Count > 0))
                {
                    foreach (ShiftOverTicketPay pay in shiftOrder.TakeoutPays)
                    {
                        Dictionary<string, string> hasTable = new Dictionary<string, string>();
                        hasTable.Add("@线上收入来源@", pay.PayModeName);
                        hasTable.Add("@单数@", pay.Quantity.ToString());
                        hasTable.Add("@金额@", (DecimalUtils.ToRound(pay.Amount, 2)).ToString());
                        hasTable.Add("@是否打印线上-线下对账@", shiftOrder.LinePayEnable.ToString());
                        //@线上收入来源@   @单数@     @金额@

                        hashTableListXs.Add(hasTable);
                        // The online total sums raw amounts and rounds once in the totals row.
                        totalAmountsXs += pay.Amount;
                    }
                    var hasTable1 = new Dictionary<string, string>();
                    hasTable1.Add("@线上收入来源@", "线上合计：");
                    hasTable1.Add("@单数@", "");
                    hasTable1.Add("@金额@",  (DecimalUtils.ToRound(totalAmountsXs, 2)).ToString());
                    hasTable1.Add("@是否打印线上-线下对账@", shiftOrder.LinePayEnable.ToString());
                    hashTableListXs.Add(hasTable1);

                }


                variableValue.Value = JsonUtils.Serialize(hashTableListXs);

                value.Add(variableValue);
                

                //线下POS和打印对账数据
                variableValue = new VariableValue();
                // Offline POS table. Each pay mode gets a summary row, followed, where a match
                // exists, by a sale sub-row and a refund sub-row for that mode, and the table ends
                // with a POS totals row.
                variableValue.Key = "线下对账";
                variableValue.DataType = DataType.List;

                List<Dictionary<string, string>> hashTableListXx = new List<Dictionary<string, string>>();
                decimal totalAmountsPos = 0;
                int posLineLength = printerObject.PageWidth;
                if ((shiftOrder.POSPays != null) && (shiftOrder.POSPays.Count > 0))
                {
                    // POSPays entries are grouped by PayModeNo, so several entries for one mode
                    // collapse into one row. Example: two mode entries with quantities 2 and 3 and
                    // amounts 10 and 15 give one row with 5 and 25.
                    foreach (var items in shiftOrder.POSPays.GroupBy(x => x.PayModeNo).ToList())
                    {
                        // The display name is taken from the group's first entry. Entries in the
                        // same group with a different PayModeName do not show their name.
                        ShiftOverTicketPay pay = items.ToList().FirstOrDefault();

                        var hasTable = new Dictionary<string, string>() { { "@POS收入来源@", pay.PayModeName } };
                        hasTable.Add("@单数@", items.Sum(x => x.Quantity).ToString());
                        hasTable.Add("@金额@", OrderUtils.ToRound(items.Sum(x => x.Amount), 2).ToString());
                        hasTable.Add("@是否打印线上-线下对账@", shiftOrder.LinePayEnable.ToString());

                        hashTableListXx.Add(hasTable);

                        // Only the first SalePays entry with the same PayModeNo is shown. Its
                        // amount is written as-is, without the two-place rounding used elsewhere.
                        // When SalePays is null or has no match, no sale sub-row is added.
                        var itemSaleXxStyle = shiftOrder.SalePays?.FirstOrDefault(c => c.PayModeNo == pay.PayModeNo);
                        if (itemSaleXxStyle != null)
                        {
                            // The sub-row label goes through the PadBSide extension with a width
                            // of 16 and a space character before it fills the source column.
                            var hasTable1 = new Dictionary<string, string>() { { "@POS收入来源@", "销售".PadBSide(16, ' ') } };
                            hasTable1.Add("@单数@", itemSaleXxStyle.Quantity.ToString());
                            hasTable1.Add("@金额@", itemSaleXxStyle.Amount.ToString());
                            hasTable1.Add("@是否打印线上-线下对账@", shiftOrder.LinePayEnable.ToString());

                            hashTableListXx.Add(hasTable1);
                        }

                        // Refund sub-row, chosen and written the same way as the sale sub-row: the
                        // first RefundPays entry with this PayModeNo, or none.
                        var itemRefundPayStyle = shiftOrder.RefundPays?.FirstOrDefault(c => c.PayModeNo == pay.PayModeNo);
                        if (itemRefundPayStyle != null)
                        {
                            var hasTable1 = new Dictionary<string, string>() { { "@POS收入来源@", "退货".PadBSide(16, ' ') } };
                            hasTable1.Add("@单数@", itemRefundPayStyle.Quantity.ToString());
                            hasTable1.Add("@金额@", itemRefundPayStyle.Amount.ToString());
                            hasTable1.Add("@是否打印线上-线下对账@", shiftOrder.LinePayEnable.ToString());
                            hashTableListXx.Add(hasTable1);
                        }

                        // The POS total sums each group's rounded sum rather than the raw amounts,
                        // so it matches the printed group rows. The sale and refund sub-rows are
                        // not added to it.
                        totalAmountsPos += OrderUtils.ToRound(items.Sum(x => x.Amount), 2);
                    }

                    var hasTablePosTotal = new Dictionary<string, string>();
                    hasTablePosTotal.Add("@POS收入来源@", "POS合计：");
                    hasTablePosTotal.Add("@单数@", "");
                    hasTablePosTotal.Add("@金额@", (DecimalUtils.ToRound(totalAmountsPos, 2)).ToString());
                    hasTablePosTotal.Add("@是否打印线上-线下对账@", shiftOrder.LinePayEnable.ToString());
                    hashTableListXx.Add(hasTablePosTotal);
                }
                // Added even when POSPays is empty, in which case the JSON is an empty list.
                variableValue.Value = JsonUtils.Serialize(hashTableListXx);
                value.Add(variableValue);
            }


            // Small-change deposit table, built only when SmallChangeAmountEnable is true. Every
            // row uses the same fixed source label, and only quantity and amount vary between
            // entries.
            if (shiftOrder.SmallChangeAmountEnable)
            {
                variableValue = new VariableValue();
                variableValue.Key = "会员零钱存入对账";
                variableValue.DataType = DataType.List;

                List<Dictionary<string, string>> hashTableListHykc = new List<Dictionary<string, string>>();
                if ((shiftOrder.SmallChangeAmounts != null) && (shiftOrder.SmallChangeAmounts.Count > 0))
                {
                    decimal total = 0;
                    foreach (var item in shiftOrder.SmallChangeAmounts)
                    {
                        Dictionary<string, string> hasTable = new Dictionary<string, string>();
                        hasTable.Add("@会员零钱存入@", "存入人民币");
                        hasTable.Add("@单数@", item.Quantity.ToString());
                        hasTable.Add("@金额@", (DecimalUtils.ToRound(item.Amount, 2)).ToString());
                        hasTable.Add("@是否打印会员零钱存入对账@", shiftOrder.SmallChangeAmountEnable.ToString());
                        //@会员零钱存入  @单数     @金额

                        hashTableListHykc.Add(hasTable);

                        // Unlike the payment table, this total covers every deposit entry, not
                        // just the first one.
                        total += item.Amount;
                    }
                    var hasTable1 = new Dictionary<string, string>();
                    hasTable1.Add("@会员零钱存入@", "会员零钱存入合计：");
                    hasTable1.Add("@单数@", "");
                    hasTable1.Add("@金额@", (DecimalUtils.ToRound(total, 2)).ToString());
                    hasTable1.Add("@是否打印会员零钱存入对账@", shiftOrder.SmallChangeAmountEnable.ToString());
                    hashTableListHykc.Add(hasTable1);
                }
                variableValue.Value = JsonUtils.Serialize(hashTableListHykc);
                value.Add(variableValue);
            }

            // Under CardPayEnable four tables are emitted together: card recharge, plus membership
            // purchase, times-based recharge and gift-card purchase. Each is added even when its
            // source list is empty, and every row carries the CardPayEnable flag as text.
            if (shiftOrder.CardPayEnable)
            {
                variableValue = new VariableValue();
                variableValue.Key = "充值收款对账";
                variableValue.DataType = DataType.List;

                List<Dictionary<string, string>> hashTableListCard = new List<Dictionary<string, string>>();
                if ((shiftOrder.CardPays != null) && (shiftOrder.CardPays.Count > 0))
                {
                    // Running sum of raw amounts, rounded once for the totals row.
                    decimal tatol = 0;
                    foreach (ShiftOverTicketPay pay in shiftOrder.CardPays)
                    {
                        Dictionary<string, string> hasTable = new Dictionary<string, string>();
                        hasTable.Add("@会员余额充值@", pay.PayModeName);
                        hasTable.Add("@单数@", pay.Quantity.ToString());
                        hasTable.Add("@金额@", (DecimalUtils.ToRound(pay.Amount, 2)).ToString());
                        hasTable.Add("@是否打印充值收款对账@", shiftOrder.CardPayEnable.ToString());
                        //@会员余额充值@   @单数@     @金额

                        hashTableListCard.Add(hasTable);

                        tatol += pay.Amount;
                    }
                    var hasTable1 = new Dictionary<string, string>();
                    hasTable1.Add("@会员余额充值@", "POS合计：");
                    hasTable1.Add("@单数@", "");
                    hasTable1.Add("@金额@", (DecimalUtils.ToRound(tatol, 2)).ToString());
                    hasTable1.Add("@是否打印充值收款对账@", shiftOrder.CardPayEnable.ToString());

                    hashTableListCard.Add(hasTable1);
                }
                variableValue.Value = JsonUtils.Serialize(hashTableListCard);
                value.Add(variableValue);

                //plus会员充值
                variableValue = new VariableValue();
                variableValue.Key = "购买plus会员收款对账";
                variableValue.DataType = DataType.List;
                List<Dictionary<string, string>> listPlus = new List<Dictionary<string, string>>();
                // Amounts in this and the next two tables go through the GetDecimal extension
                // before rounding and summing, whereas the card recharge table above uses
                // pay.Amount directly.
                if ((shiftOrder.PlusPays != null) && (shiftOrder.PlusPays.Count > 0))
                {
                    decimal tatol = 0;
                    foreach (ShiftOverTicketPay pay in shiftOrder.PlusPays)
                    {
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        dict.Add("@购买plus会员@", pay.PayModeName.ToString());
                        dict.Add("@单数@", pay.Quantity.ToString());
                        dict.Add("@金额@", (DecimalUtils.ToRound(pay.Amount.GetDecimal(), 2)).ToString());
                        dict.Add("@是否打印充值收款对账@", shiftOrder.CardPayEnable.ToString());

                        listPlus.Add(dict);

                        tatol += pay.Amount.GetDecimal();
                    }
                    var dict2 = new Dictionary<string, string>();
                    // The totals row in this table is keyed by a placeholder spelled with
                    // upper-case letters, while the detail rows use the lower-case spelling, so
                    // the two rows do not share a key.
                    dict2.Add("@购买PLUS会员@", "POS合计：");
                    dict2.Add("@单数@", "");
                    dict2.Add("@金额@", (DecimalUtils.ToRound(tatol, 2)).ToString());
                    dict2.Add("@是否打印充值收款对账@", shiftOrder.CardPayEnable.ToString());
                    listPlus.Add(dict2);
                }
                variableValue.Value = JsonUtils.Serialize(listPlus);
                value.Add(variableValue);


                //计次充值
                variableValue = new VariableValue();
                // Times-based recharge table, built the same way as the plus membership table,
                // from TimeRechargePays.
                variableValue.Key = "计次充值收款对账";
                variableValue.DataType = DataType.List;
                List<Dictionary<string, string>> listJc = new List<Dictionary<string, string>>();
                if ((shiftOrder.TimeRechargePays != null) && (shiftOrder.TimeRechargePays.Count > 0))
                {
                    decimal tatol = 0;
                    foreach (ShiftOverTicketPay pay in shiftOrder.TimeRechargePays)
                    {
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        dict.Add("@计次充值@", pay.PayModeName.ToString());
                        dict.Add("@单数@", pay.Quantity.ToString());
                        dict.Add("@金额@", (DecimalUtils.ToRound(pay.Amount.GetDecimal(), 2)).ToString());
                        dict.Add("@是否打印充值收款对账@", shiftOrder.CardPayEnable.ToString());

                        listJc.Add(dict);

                        tatol += pay.Amount.GetDecimal();
                    }
                    var dict2 = new Dictionary<string, string>();
                    dict2.Add("@计次充值@", "POS合计：");
                    dict2.Add("@单数@", "");
                    dict2.Add("@金额@", (DecimalUtils.ToRound(tatol, 2)).ToString());
                    dict2.Add("@是否打印充值收款对账@", shiftOrder.CardPayEnable.ToString());
                    listJc.Add(dict2);
                }
                variableValue.Value = JsonUtils.Serialize(listJc);
                value.Add(variableValue);


                //礼品卡充值
                variableValue = new VariableValue();
                // Gift-card purchase table from GiftCardPays, the last table governed by
                // CardPayEnable.
                variableValue.Key = "购买礼品卡收款对账";
                variableValue.DataType = DataType.List;
                List<Dictionary<string, string>> listLpk = new List<Dictionary<string, string>>();
                if ((shiftOrder.GiftCardPays != null) && (shiftOrder.GiftCardPays.Count > 0))
                {
                    decimal tatol = 0;
                    foreach (ShiftOverTicketPay pay in shiftOrder.GiftCardPays)
                    {
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        dict.Add("@购买礼品卡@", pay.PayModeName.ToString());
                        dict.Add("@单数@", pay.Quantity.ToString());
                        dict.Add("@金额@", (DecimalUtils.ToRound(pay.Amount.GetDecimal(), 2)).ToString());
                        dict.Add("@是否打印充值收款对账@", shiftOrder.CardPayEnable.ToString());
                        listLpk.Add(dict);

                        tatol += pay.Amount.GetDecimal();
                    }

                    var dict2 = new Dictionary<string, string>();
                    dict2.Add("@购买礼品卡@", "POS合计：");
                    dict2.Add("@单数@", "");
                    dict2.Add("@金额@", (DecimalUtils.ToRound(tatol, 2)).ToString());
                    dict2.Add("@是否打印充值收款对账@", shiftOrder.CardPayEnable.ToString());
                    listLpk.Add(dict2);
                }
                variableValue.Value = JsonUtils.Serialize(listLpk);
                value.Add(variableValue);

            }

            // Product table. Each entry of SaleProductPays is read as a string-keyed dictionary.
            // Any entry of another type makes the foreach cast throw InvalidCastException, and a
            // missing key makes the indexer throw KeyNotFoundException.
            if (shiftOrder.SaleProductPayEnable)
            {
                variableValue = new VariableValue();
                variableValue.Key = "商品对账";
                variableValue.DataType = DataType.List;
                List<Dictionary<string, string>> sl = new List<Dictionary<string, string>>();
                decimal totalQty = 0;
                decimal totalAmount = 0;
                if ((shiftOrder.SaleProductPays != null) && (shiftOrder.SaleProductPays.Count > 0))
                {
                    foreach (Dictionary<string, object> item in shiftOrder.SaleProductPays)
                    {
                        var dict = new Dictionary<string, string>();
                        dict.Add("@品名@", item["displayName"].ToString());
                        // Price and quantity are rounded to whole numbers, and only the receivable
                        // amount keeps two decimal places.
                        dict.Add("@售价@", DecimalUtils.ToRound(StringExtend.GetDecimal(item["price"]), 0).ToString());
                        dict.Add("@数量@", DecimalUtils.ToRound(StringExtend.GetDecimal(item["quantity"]), 0).ToString());
                        dict.Add("@金额@", DecimalUtils.ToRound(StringExtend.GetDecimal(item["totalReceivableAmount"]), 2).ToString());
                        dict.Add("@是否打印商品对账@", shiftOrder.SaleProductPayEnable.ToString());

                        sl.Add(dict);
                        // The totals are built from the unrounded values. Quantities 1.4 and 1.4
                        // therefore show as two rows of rounded quantity but total 2.8, which is
                        // then rounded for the totals row.
                        totalQty += StringExtend.GetDecimal(item["quantity"]);
                        totalAmount += StringExtend.GetDecimal(item["totalReceivableAmount"]);
                    }
                    var dict2 = new Dictionary<string, string>();
                    dict2.Add("@品名@", "合计：");
                    dict2.Add("@售价@", "");
                    dict2.Add("@数量@", DecimalUtils.ToRound(totalQty, 0).ToString());
                    dict2.Add("@金额@", DecimalUtils.ToRound(totalAmount, 2).ToString());
                    dict2.Add("@是否打印商品对账@", shiftOrder.SaleProductPayEnable.ToString());
                    sl.Add(dict2);
                }
                variableValue.Value = JsonUtils.Serialize(sl);
                value.Add(variableValue);
            }

            // Category table from ProductCategoryPays, which reads the name, quantity and amount
            // keys. Its totals row includes a rounded total quantity.
            if (shiftOrder.ProductCategoryPayEnable)
            {
                variableValue = new VariableValue();
                variableValue.Key = "类别-大类对账";
                variableValue.DataType = DataType.List;
                List<Dictionary<string, string>> sl = new List<Dictionary<string, string>>();
                decimal totalQty = 0;
                decimal totalAmount = 0;
                if ((shiftOrder.ProductCategoryPays != null) && (shiftOrder.ProductCategoryPays.Count > 0))
                {
                    foreach (Dictionary<string, object> item in shiftOrder.ProductCategoryPays)
                    {
                        var dict = new Dictionary<string, string>();
                        dict.Add("@类别名称@", item["name"].ToString());
                        dict.Add("@数量@", DecimalUtils.ToRound(StringExtend.GetDecimal(item["quantity"]), 0).ToString());
                        dict.Add("@金额@", DecimalUtils.ToRound(StringExtend.GetDecimal(item["amount"]), 2).ToString());
                        dict.Add("@是否打印类别-大类对账@", shiftOrder.ProductCategoryPayEnable.ToString());
                        sl.Add(dict);

                        totalQty += StringExtend.GetDecimal(item["quantity"]);
                        totalAmount += StringExtend.GetDecimal(item["amount"]);
                    }
                    var dict2 = new Dictionary<string, string>();
                    dict2.Add("@类别名称@", "合计：");
                    dict2.Add("@数量@", DecimalUtils.ToRound(totalQty, 0).ToString());
                    dict2.Add("@金额@", DecimalUtils.ToRound(totalAmount, 2).ToString());
                    dict2.Add("@是否打印类别-大类对账@", shiftOrder.ProductCategoryPayEnable.ToString());
                    sl.Add(dict2);
                }
                variableValue.Value = JsonUtils.Serialize(sl);
                value.Add(variableValue);
            }

            // Sale-style table. Unlike the product table, the count column is the raw quantity
            // object's text with no rounding, and the totals row leaves the count empty.
            if (shiftOrder.SaleStylePayEnable)
            {
                variableValue = new VariableValue();
                variableValue.Key = "商品销售方式对账";
                variableValue.DataType = DataType.List;
                List<Dictionary<string, string>> sl = new List<Dictionary<string, string>>();
                decimal totalQty = 0;
                decimal totalAmount = 0;
                if ((shiftOrder.SaleStylePays != null) && (shiftOrder.SaleStylePays.Count > 0))
                {
                    foreach (Dictionary<string, object> item in shiftOrder.SaleStylePays)
                    {
                        var dict = new Dictionary<string, string>();
                        dict.Add("@销售方式@", item["saleType"].ToString());
                        dict.Add("@单数@", item["quantity"].ToString());
                        // The amount is converted with ToString before parsing, while the running
                        // total below passes the raw object. Both go through
                        // StringExtend.GetDecimal.
                        dict.Add("@金额@", DecimalUtils.ToRound(StringExtend.GetDecimal(item["amount"].ToString()), 2).ToString());
                        dict.Add("@是否打印商品销售方式对账@", shiftOrder.SaleStylePayEnable.ToString());
                        sl.Add(dict);

                        // totalQty is accumulated here, but the totals row for this table writes
                        // an empty count, so the value does not appear on the ticket.
                        totalQty += StringExtend.GetDecimal(item["quantity"]);
                        totalAmount += StringExtend.GetDecimal(item["amount"]);
                    }
                    var dict2 = new Dictionary<string, string>();
                    dict2.Add("@销售方式@", "合计：");
                    dict2.Add("@单数@", "");
                    dict2.Add("@金额@", DecimalUtils.ToRound(totalAmount, 2).ToString());
                    dict2.Add("@是否打印商品销售方式对账@", shiftOrder.SaleStylePayEnable.ToString());
                    sl.Add(dict2);
                }
                variableValue.Value = JsonUtils.Serialize(sl);
                value.Add(variableValue);
            }

            // Discount summary from OrderDiscountPays. Each entry's type becomes a PromotionType
            // whose enum name is printed as the discount label.
            if (shiftOrder.OrderDiscountPayEnable)
            {
                variableValue = new VariableValue();
                variableValue.Key = "优惠汇总";
                variableValue.DataType = DataType.List;
                List<Dictionary<string, string>> sl = new List<Dictionary<string, string>>();
                decimal totalQty = 0;
                decimal totalAmount = 0;
                if ((shiftOrder.OrderDiscountPays != null) && (shiftOrder.OrderDiscountPays.Count > 0))
                {
                    foreach (Dictionary<string, object> item in shiftOrder.OrderDiscountPays)
                    {
                        // Enum.Parse accepts a defined member name or a numeric string. Any other
                        // text throws ArgumentException, and that stops the whole variable build.
                        // A numeric value outside the defined members parses but prints as the
                        // number.
                        PromotionType type = (PromotionType)Enum.Parse(typeof(PromotionType), item["type"].ToString());

                        var dict = new Dictionary<string, string>();
                        dict.Add("@优惠方式@", type.ToString());
                        dict.Add("@单数@", DecimalUtils.ToRound(StringExtend.GetDecimal(item["quantity"]), 0).ToString());
                        dict.Add("@金额@", DecimalUtils.ToRound(StringExtend.GetDecimal(item["amount"]), 2).ToString());
                        dict.Add("@是否打印优惠汇总@", shiftOrder.OrderDiscountPayEnable.ToString());
                        sl.Add(dict);

                        totalQty += StringExtend.GetDecimal(item["quantity"]);
                        totalAmount += StringExtend.GetDecimal(item["amount"]);
                    }
                    var dict2 = new Dictionary<string, string>();
                    dict2.Add("@优惠方式@", "合计：");
                    dict2.Add("@单数@", DecimalUtils.ToRound(totalQty, 0).ToString());
                    dict2.Add("@金额@", DecimalUtils.ToRound(totalAmount, 2).ToString());
                    dict2.Add("@是否打印优惠汇总@", shiftOrder.OrderDiscountPayEnable.ToString());
                    sl.Add(dict2);
                }
                variableValue.Value = JsonUtils.Serialize(sl);
                value.Add(variableValue);
            }

            // Cash breakdown table, always added last. When TicketCash is null it is serialized as
            // an empty list; otherwise it always has the same eleven rows in a fixed order, each
            // rounded to two places.
            variableValue = new VariableValue();
            variableValue.Key = "现金明细";
            variableValue.DataType = DataType.List;
            // hashTableList is reused from the payment table. It is replaced with a new list here,
            // so the already serialized payment rows are not changed.
            hashTableList = new List<Dictionary<string, string>>();
            var cash = shiftOrder.TicketCash;
            if (cash != null)
            {
                Dictionary<string, string> hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "消费现金收入");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.ConsumeCash, 2)).ToString());
                hashTableList.Add(hasTable);

                hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "会员零钱存入");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.SmallChangeAmount, 2)).ToString());
                hashTableList.Add(hasTable);

                hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "储值卡现金充值");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.CardRechargeCash, 2)).ToString());
                hashTableList.Add(hasTable);

                hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "购买plus会员现金");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.PlusCashRecharge, 2)).ToString());
                hashTableList.Add(hasTable);

                hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "计次项目现金充值");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.TimesCashRecharge, 2)).ToString());
                hashTableList.Add(hasTable);

                hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "购买礼品卡现金");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.GiftCardSaleCash, 2)).ToString());
                hashTableList.Add(hasTable);

                hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "杂项现金收入");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.NoTransCashIn, 2)).ToString());
                hashTableList.Add(hasTable);

                // Refund and outflow rows are printed from their own fields as they are, and this
                // table adds no net total row. The header's cash total comes from
                // TicketCash.TotalCash instead.
                hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "消费现金退款");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.ConsumeCashRefund, 2)).ToString());
                hashTableList.Add(hasTable);

                hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "储值卡现金退款");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.CardCashRefund, 2)).ToString());
                hashTableList.Add(hasTable);

                hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "杂项现金支出");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.NoTransCashOut, 2)).ToString());
                hashTableList.Add(hasTable);

                hasTable = new Dictionary<string, string>();
                hasTable.Add("@名称@", "备用金");
                hasTable.Add("@金额@", (DecimalUtils.ToRound(cash.Imprest, 2)).ToString());
                hashTableList.Add(hasTable);
            }
            variableValue.Value = JsonUtils.Serialize(hashTableList);
            value.Add(variableValue);
            // Callers receive the JSON strings already serialized, so later changes to the source
            // record do not affect the returned variables.
            return value;
        }
    }
}
