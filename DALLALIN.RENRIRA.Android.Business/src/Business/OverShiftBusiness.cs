/*
 * Builds and saves the handover record for the worker's open shift on this POS. LoadShiftInfo
 * finds the open shift and resets the shared fields. It then runs a chain of per-source sums over
 * the local tables for that shift id: POS and takeout sales, card refunds, small change,
 * recharges, gift card sales, products, categories, sale styles and discounts. Each sum adds into
 * the shared _amount, _shiftPayList and _cashDetail. GetShiftOverData returns that loaded state,
 * while OverShift reloads it, checks that the POS payment count has not moved, has BuildTicket
 * stamp ids and shift fields onto a ticket, and writes the ticket, its rows and the closed shift
 * in one transaction callback. BuilderShiftLog opens a shift when none is open.
 */
namespace DALLALIN.RENRIRA.Android.Business
{
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using DALLALIN.RENRIRA.Android.Common;
    using DALLALIN.RENRIRA.Android.Model;
    using DALLALIN.RENRIRA.Android.Model.DataModels;
    using DALLALIN.RENRIRA.Android.Model.VModels;
    using DALLALIN.RENRIRA.Android.Business.Utils;

    /// <summary>
    /// Instance fields hold the outcome of the last LoadShiftInfo, and the public properties return
    /// those same list references, so changes BuildTicket makes to list items are visible through
    /// them.
    /// </summary>
    public class OverShiftBusiness : BaseBusiness
    {
        /// <summary>
        /// The worker's open shift found by the last load, or null when none matched; BuildTicket
        /// closes it in memory and OverShift saves it.
        /// </summary>
        private ShiftLog _shift;

        /// <summary>
        /// POS pay rows grouped by pay number and order status, so one pay mode can appear twice;
        /// reset to null at the start of every load.
        /// </summary>
        private List<ShiftOverTicketPay> _orderPayList;
        /// <summary>
        /// The POS rows merged to one row per pay number, with quantity and amount summed over both
        /// order statuses.
        /// </summary>
        public List<ShiftOverTicketPay> OrderPayList_item;
        /// <summary>
        /// Per-source pay lists are replaced only when their sum query runs; a failing query leaves
        /// the list from the previous load in place.
        /// </summary>
        private List<ShiftOverTicketPay> _takeoutPayList;
        private List<ShiftOverTicketPay> _cardPayList;
        private List<ShiftOverTicketPay> _plusPayList;
        private List<ShiftOverTicketPay> _giftCardSaleList;
        /// <summary>
        /// Single aggregated row of card refunds, kept with a negated amount when any exist.
        /// </summary>
        private ShiftOverTicketPay _destory;
        private List<ShiftOverTicketPay> _timeRechargeList;
        /// <summary>
        /// Report rows keyed by the dictionary names chosen in the matching Query methods.
        /// </summary>
        private List<Dictionary<string, object>> _saleProductList;
        private List<Dictionary<string, object>> _productCategoryList;
        private List<Dictionary<string, object>> _saleStyleList;
        private List<Dictionary<string, object>> _orderDiscountList;
        private List<ShiftOverTicketPay> _smallChangeAmountList;
        private ShiftOverTicketCash _cashDetail = new ShiftOverTicketCash(); //汇总统计的现金明细
        /// <summary>
        /// Section switches taken from the global option parameter, or from defaults when it cannot
        /// be read; BuildTicket copies them onto the ticket.
        /// </summary>
        private ShiftOverTicket _shiftOverValues;
        /// <summary>
        /// Adds the pay-mode totals of POS, takeout, card, plus, time-recharge and gift-card sales
        /// and subtracts card refunds; small change is left out.
        /// </summary>
        private decimal _amount; //交班汇总金额
        /// <summary>
        /// Set only in the constructor, so a later change of the setting is not seen by an existing
        /// instance.
        /// </summary>
        private bool _shiftBlindFlag = false;

        /// <summary>
        /// Number of POS pay rows counted at load time; OverShift recounts and refuses the handover
        /// when the numbers differ.
        /// </summary>
        private decimal _saleCount;
        public ShiftLog Shift { get { return _shift; } }
        public List<ShiftOverTicketPay> ShiftPayList { get { return _shiftPayList; } }
        public List<ShiftOverTicketPay> OrderPayList { get { return _orderPayList; } }
        public List<ShiftOverTicketPay> TakeoutPayList { get { return _takeoutPayList; } }
        public List<ShiftOverTicketPay> CardPayList { get { return _cardPayList; } }
        public List<ShiftOverTicketPay> PlusPayList { get { return _plusPayList; } }
        public List<ShiftOverTicketPay> GiftCardSaleList { get { return _giftCardSaleList; } }
        public ShiftOverTicketPay Destory { get { return _destory; } }
        public List<ShiftOverTicketPay> TimeRechargeList { get { return _timeRechargeList; } }
        public List<Dictionary<string, object>> SaleProductList { get { return _saleProductList; } }
        public List<Dictionary<string, object>> ProductCategoryList { get { return _productCategoryList; } }
        public List<Dictionary<string, object>> SaleStyleList { get { return _saleStyleList; } }
        public List<Dictionary<string, object>> OrderDiscountList { get { return _orderDiscountList; } }
        public List<ShiftOverTicketPay> SmallChangeAmountList { get { return _smallChangeAmountList; } }
        /// <summary>
        /// Starts as the concatenation of every source's rows and is replaced at the end of a load
        /// by clones merged per pay number.
        /// </summary>
        private List<ShiftOverTicketPay> _shiftPayList = new List<ShiftOverTicketPay>();

        public ShiftOverTicketCash CashDetail { get { return _cashDetail; } }
        public ShiftOverTicket ShiftOverValues { get { return _shiftOverValues; } }
        public bool ShiftBlindFlag { get { return _shiftBlindFlag; } }
        /// <summary>
        /// Public fields rebuilt on each load: per POS pay mode, PayList gets the positive rows and
        /// ReturnPayList the negative ones.
        /// </summary>
        public List<ShiftOverTicketPay> PayList = new List<ShiftOverTicketPay>();
        public List<ShiftOverTicketPay> ReturnPayList = new List<ShiftOverTicketPay>();
        /// <summary>
        /// Blind handover is enabled only when the line sales setting "allow_shift_blind" is
        /// exactly "1".
        /// </summary>
        public OverShiftBusiness()
        {
            _shiftBlindFlag = BusinessDataCache.Cache.GetLineSalesSetting("allow_shift_blind") == "1";
        }

        /// <summary>
        /// Reloads the figures rather than using ones shown earlier, so the saved ticket reflects
        /// the database at the moment of handover. Load errors, including a failed summary, are
        /// rethrown here. With no open shift, _shift stays null.
        /// </summary>
        public async Task<ShiftOverTicket> OverShift(string memo, decimal amount)
        {
            // Loads with forceError, so a failed query or any sum that reported a message aborts
            // the handover instead of saving partial totals.
            await LoadShiftInfo(true);
            // _shift stays null when no status-0 shift exists for this store, worker and POS;
            // BuildTicket dereferences it, so the handover stops here.
            if (_shift == null)
            {
                throw new Exception("没有班次，无法交班");
            }

            // Counts the pay rows of the same POS orders that PosSalesSum summed. Grouping by pay
            // number alone only changes how rows are split, not their total. Example: three rows
            // of mode A and two of mode B sum to 5 whether or not order status is also grouped.
            string pSale = "select count(1) as quantity from pos_order_pay p left join pos_order r on p.orderId = r.id\r\n                                        where r.orderStatus in (2, 4) and r.shiftId = ? and r.orderSource != {0} group by p.no";
            var quantity = await Query<ShiftOverTicketPay>(string.Format(pSale, 20), _shift.Id);
            // A different total means a POS order was paid or refunded after the load above, so
            // the loaded figures are stale.
            if (quantity.Sum(x => x.Quantity) != _saleCount)
            {
                throw new Exception("当前交班数据待更新，确认查询最新交班数据！");
            }
            (ShiftOverTicket ticket, List<ShiftOverTicketPay> allShiftPay) = await BuildTicket(memo, amount);
            // The ticket, the collected pay rows, the cash breakdown and the shift marked closed
            // by BuildTicket are all written inside the one callback given to ExecuteForTran.
            await ExecuteForTran((db) =>
            {
                // The ticket Id is a fresh snowflake id from BuildTicket, so each run writes a new
                // ticket row.
                db.InsertOrReplace(ticket);
                // BuildTicket collects only the POS, small-change and gift-card rows into
                // allShiftPay; the takeout, card, plus and time-recharge rows travel on the ticket
                // object alone.
                if (allShiftPay != null && allShiftPay.Count > 0)
                    db.InsertAll(allShiftPay, true);
                db.InsertOrReplace(_cashDetail);
                db.Update(_shift);
            });
            // The logged amount is ShiftAmount, the computed total, not the amount the cashier
            // entered.
            var log = string.Format("门店:{0},[{1}]执行了[交班]操作,交班金额为[{2}]", BusinessConsts.Store.Name, BusinessConsts.Worker.Name, ticket.ShiftAmount);
            LogBusiness.Instance.Write(LogAction.OPERATE, ModuleKeyCode.SHIFT_CENTER, log, amount: ticket.ShiftAmount);
            // Records an out time for the current worker number, or BusinessConsts.NOLOGIN when no
            // worker is set, with LoginTime left null.
            var systemParam = new SystemLoginParam()
            {
                WorkerNo = BusinessConsts.Worker == null ? BusinessConsts.NOLOGIN : BusinessConsts.Worker.No,
                LoginTime = null,
                OutTime = DateTimeUtil.GetNowFormat()
            };
            // Saved as JSON under business/system_param after the transaction callback has run,
            // outside it.
            await BusinessDataCache.Cache.SaveConfig("business", "system_param", JsonUtils.Serialize(systemParam));
            return ticket;
        }
        /// <summary>
        /// Turns the state of the last load into an unsaved ticket plus the pay rows to insert. It
        /// needs a load that found a shift, because it dereferences _shift and _shiftOverValues.
        /// Each call gives new ids to the ticket and to the POS, small-change and gift-card rows,
        /// and closes _shift in memory. Only OverShift persists the result.
        /// </summary>
        public async Task<(ShiftOverTicket, List<ShiftOverTicketPay>)> BuildTicket(string memo, decimal amount)
        {
            string now = DateTimeUtil.GetNowFormat();
            // Business date of the handover, day only, stored beside the full timestamp in now.
            string data = DateTimeUtil.GetNowFormat("yyyy-MM-dd");
            ShiftOverTicket ticket = new ShiftOverTicket();
            ticket.Id = SnowFlakeUtil.GetId().ToString();
            ticket.TenantId = BusinessDataCache.Cache.Authc.TenantId;
            // The ticket number comes from OrderBusiness's generator and is separate from the
            // shift number copied below.
            string shiftNo = await OrderBusiness.Instance.GenerateShiftNo();
            ticket.No = shiftNo;
            ticket.StoreId = _shift.StoreId;
            ticket.StoreNo = _shift.StoreNo;
            ticket.StoreName = BusinessConsts.Store.Name;
            ticket.WorkId = _shift.WorkerId;
            ticket.WorkNo = _shift.WorkerNo;
            ticket.WorkName = _shift.WorkerName;
            ticket.ShiftId = _shift.Id;
            ticket.ShiftNo = _shift.No;
            ticket.ShiftName = _shift.Name;
            ticket.DatetimeBegin = _shift.StartTime;
            ticket.FirstDealTime = _shift.FirstDealTime;
            ticket.EndDealTime = _shift.EndDealTime;
            ticket.DatetimeShift = now;
            ticket.DateShift = data;
            ticket.AcceptWorkerNo = BusinessConsts.Worker.No;
            ticket.PosNo = _shift.PosNo;
            ticket.Memo = memo;
            // ShiftAmount is the pay-mode total accumulated in _amount during the load,
            // independent of the amount argument.
            ticket.ShiftAmount = _amount;
            ticket.Imprest = _shift.Imprest;
            ticket.ShiftBlindFlag = _shiftBlindFlag ? 1 : 0;
            // The entered amount counts only in blind mode. Example: amount 100.456 rounds to
            // 100.46; with TotalCash 98.40, DiffMoney is 100.46 - 98.40 = 2.06. Outside blind mode
            // both HandsMoney and DiffMoney are zero and the entered amount is ignored.
            decimal _amount1 = DecimalUtils.ToRound(amount, 2);
            ticket.HandsMoney = _shiftBlindFlag ? _amount1 : decimal.Zero;
            decimal diffMoney = ticket.HandsMoney - DecimalUtils.ToRound(_cashDetail.TotalCash, 2);
            ticket.DiffMoney = _shiftBlindFlag ? DecimalUtils.ToRound(diffMoney, 2) : decimal.Zero;
            ticket.DeviceIp = AndroidHelper.GetIPAddress();
            ticket.DeviceMac = AndroidHelper.GetMacAddress();
            ticket.DeviceName = AndroidHelper.GetDeviceName();
            ticket.UploadStatus = (int)UploadStatusEnum.WAIT;
            ticket.CreateUser = BusinessConsts.Worker.No;
            ticket.CreateDate = now;
            // Records on the ticket which report sections were switched on when the handover
            // happened.
            ticket.SaleProductPayEnable = _shiftOverValues.SaleProductPayEnable;
            ticket.ProductCategoryPayEnable = _shiftOverValues.ProductCategoryPayEnable;
            ticket.SaleStylePayEnable = _shiftOverValues.SaleStylePayEnable;
            ticket.LinePayEnable = _shiftOverValues.LinePayEnable;
            ticket.CardPayEnable = _shiftOverValues.CardPayEnable;
            ticket.SmallChangeAmountEnable = _shiftOverValues.SmallChangeAmountEnable;
            ticket.OrderDiscountPayEnable = _shiftOverValues.OrderDiscountPayEnable;
            // Rows are stamped in place, so the lists behind OrderPayList, SmallChangeAmountList
            // and GiftCardSaleList show the new ids afterwards.
            List<ShiftOverTicketPay> allShiftPay = new List<ShiftOverTicketPay>();
            if (_orderPayList != null && _orderPayList.Count > 0)
            {
                foreach (var item in _orderPayList)
                {
                    // POS rows keep PosSalesSum's split by pay number and order status, so a pay
                    // mode used in both statuses becomes two stored rows.
                    item.BusinessType = (int)BusinessType.POS;
                    // Every row gets its own snowflake id and is linked to the ticket through
                    // TicketId.
                    item.Id = SnowFlakeUtil.GetId().ToString();
                    item.TenantId = BusinessConsts.Store.TenantId;
                    item.TicketId = ticket.Id;
                    item.ShiftId = ticket.ShiftId;
                    item.ShiftNo = ticket.ShiftNo;
                    item.ShiftName = ticket.ShiftName;
                    item.StoreId = ticket.StoreId;
                    item.StoreNo = ticket.StoreNo;
                    item.StoreName = ticket.StoreName;
                    item.CreateDate = now;
                    item.CreateUser = BusinessConsts.Worker.No;
                }
                allShiftPay.AddRange(_orderPayList);
            }
            // Small-change rows are stored under their own business type, although the load never
            // added them to _amount or _shiftPayList.
            if (_smallChangeAmountList != null && _smallChangeAmountList.Count > 0)
            {
                foreach (var item in _smallChangeAmountList)
                {
                    item.BusinessType = (int)BusinessType.PLUS_MEMBER_SMALL_CHANGE;
                    item.Id = SnowFlakeUtil.GetId().ToString();
                    item.TenantId = BusinessConsts.Store.TenantId;
                    item.TicketId = ticket.Id;
                    item.ShiftId = ticket.ShiftId;
                    item.ShiftNo = ticket.ShiftNo;
                    item.ShiftName = ticket.ShiftName;
                    item.StoreId = ticket.StoreId;
                    item.StoreNo = ticket.StoreNo;
                    item.StoreName = ticket.StoreName;
                    item.CreateDate = now;
                    item.CreateUser = BusinessConsts.Worker.No;
                }
                allShiftPay.AddRange(_smallChangeAmountList);
            }

            // Gift-card sale rows are stored under GIFT_CARD_SALE; their amounts are already part
            // of _amount.
            if (_giftCardSaleList != null && _giftCardSaleList.Count > 0)
            {
                foreach (var item in _giftCardSaleList)
                {
                    item.BusinessType = (int)BusinessType.GIFT_CARD_SALE;
                    item.Id = SnowFlakeUtil.GetId().ToString();
                    item.TenantId = BusinessConsts.Store.TenantId;
                    item.TicketId = ticket.Id;
                    item.ShiftId = ticket.ShiftId;
                    item.ShiftNo = ticket.ShiftNo;
                    item.ShiftName = ticket.ShiftName;
                    item.StoreId = ticket.StoreId;
                    item.StoreNo = ticket.StoreNo;
                    item.StoreName = ticket.StoreName;
                    item.CreateDate = now;
                    item.CreateUser = BusinessConsts.Worker.No;
                }
                allShiftPay.AddRange(_giftCardSaleList);
            }


            // The cash breakdown keeps the Id it got when LoadShiftInfo created it and is linked
            // to this ticket here.
            _cashDetail.TenantId = BusinessConsts.Store.TenantId;
            _cashDetail.TicketId = ticket.Id;
            _cashDetail.ShiftId = ticket.ShiftId;
            _cashDetail.ShiftNo = ticket.ShiftNo;
            _cashDetail.ShiftName = ticket.ShiftName;
            _cashDetail.StoreId = ticket.StoreId;
            _cashDetail.StoreNo = ticket.StoreNo;
            _cashDetail.StoreName = ticket.StoreName;
            _cashDetail.CreateDate = now;
            _cashDetail.CreateUser = BusinessConsts.Worker.No;
            ticket.TicketCash = _cashDetail;
            // Pays is the list merged per pay number during the load, while POSPays holds the
            // unmerged POS rows stamped above.
            ticket.Pays = _shiftPayList;
            ticket.POSPays = _orderPayList;
            ticket.TakeoutPays = _takeoutPayList;
            ticket.CardPays = _cardPayList;
            ticket.PlusPays = _plusPayList;
            ticket.TimeRechargePays = _timeRechargeList;
            ticket.GiftCardPays = _giftCardSaleList;
            ticket.SaleProductPays = _saleProductList;
            ticket.ProductCategoryPays = _productCategoryList;
            ticket.SaleStylePays = _saleStyleList;
            ticket.OrderDiscountPays = _orderDiscountList;
            ticket.SmallChangeAmounts = _smallChangeAmountList;
            // The shift is closed only in memory here; OverShift's transaction saves it with
            // db.Update.
            _shift.ShiftTime = now;
            _shift.AcceptWorkerNo = BusinessConsts.Worker.No;
            _shift.Status = 1;
            // SalePays and RefundPays are the positive and negative POS splits built during the
            // load.
            ticket.SalePays = PayList;
            ticket.RefundPays = ReturnPayList;
            return (ticket, allShiftPay);
        }

        /// <summary>
        /// Loads with forceError, so a failed sum reaches the caller. It returns the shift, null
        /// when none is open, and the pay list merged per pay number; the other figures stay
        /// readable through the properties until the next load.
        /// </summary>
        public async Task<ShiftOverDataVModel> GetShiftOverData()
        {
            await LoadShiftInfo(true);

            return new ShiftOverDataVModel()
            {
                Shift = _shift,
                ShiftPays = _shiftPayList
            }; ;
        }

        /// <summary>
        /// Rebuilds every figure for the worker's open shift on a thread-pool task. With forceError
        /// false, errors are logged and swallowed, and whatever sums succeeded stay in the fields.
        /// With true, a failed query or a sum that reported a message is rethrown through the
        /// returned task.
        /// </summary>
        private Task LoadShiftInfo(bool forceError = false)
        {
            return Task.Run(async () =>
            {
                LogUtil.Info("进入交班数据读取");
                // When the option parameter deserializes to null, the defaults below switch on the
                // line pay, card pay and small-change sections and switch off the other four.
                var shiftoverParameterJson = BusinessDataCache.Cache.GlobalConfigStringValue("shiftover_option_parameter");

                this._shiftOverValues = JsonUtils.Deserialize<ShiftOverTicket>(shiftoverParameterJson);
                if (this._shiftOverValues == null)
                {
                    this._shiftOverValues = new ShiftOverTicket();
                    this._shiftOverValues.SaleProductPayEnable = false;
                    this._shiftOverValues.ProductCategoryPayEnable = false;
                    this._shiftOverValues.SaleStylePayEnable = false;
                    this._shiftOverValues.LinePayEnable = true;
                    this._shiftOverValues.CardPayEnable = true;
                    this._shiftOverValues.OrderDiscountPayEnable = false;
                    this._shiftOverValues.SmallChangeAmountEnable = true;
                }
                // The accumulators are reset before any query because every sum adds into them.
                // Per-source lists such as _takeoutPayList are not reset; they are only replaced
                // when their own sum runs.
                this._cashDetail = new ShiftOverTicketCash();
                _cashDetail.Id = SnowFlakeUtil.GetId().ToString();
                _orderPayList = null;
                _shift = null;
                _amount = 0;
                _shiftPayList = new List<ShiftOverTicketPay>();
                PayList = new List<ShiftOverTicketPay>();
                ReturnPayList = new List<ShiftOverTicketPay>();
                LogUtil.Info("准备读取交班数据");
                try
                {
                    var db = GetDb();
                    // Only a status-0 shift for this store, worker and POS is used; when several
                    // match, the first row returned wins.
                    var result = await db.QueryAsync<ShiftLog>("SELECT * FROM pos_shift_log where status = 0 and storeId = @0 and workerId = @1 and posNo = @2", BusinessDataCache.Cache.Authc.StoreId, BusinessConsts.Worker.Id, BusinessDataCache.Cache.Authc.PosNo);
                    _shift = result != null ? result.FirstOrDefault() : null;
                    if (_shift != null)
                    {
                        var shiftId = _shift.Id;
                        OrderObject lastOrder = null;
                        // The first and last orders of the shift by finishDate, of any status,
                        // give the deal time range; a shift without orders keeps the times it
                        // already had.
                        var firstResult = await db.QueryAsync<OrderObject>("SELECT * FROM pos_order where shiftId = @0 order by finishDate LIMIT 1", shiftId);
                        OrderObject firstOrder = firstResult != null ? firstResult.FirstOrDefault() : null;

                        var lastResult = await db.QueryAsync<OrderObject>("SELECT * FROM pos_order where shiftId = @0 order by finishDate desc LIMIT 1", shiftId);
                        lastOrder = lastResult != null ? lastResult.FirstOrDefault() : null;


                        if (firstOrder != null)
                        {
                            _shift.FirstDealTime = firstOrder.FinishDate;
                        }

                        if (lastOrder != null)
                        {
                            _shift.EndDealTime = lastOrder.FinishDate;
                        }

                        // TotalCash starts from the shift's imprest, and each sum then adds its
                        // cash flow on top.
                        _cashDetail.Imprest = _shift.Imprest;
                        _cashDetail.ConsumeCash += _shift.Imprest;
                        _cashDetail.TotalCash += _shift.Imprest;
                        // Order matters: PosSalesSum assigns ConsumeCash and ConsumeCashRefund
                        // outright while TakeoutSalesSum adds to them, so POS has to run first.
                        // CardAmountDestorySum returns nothing and handles its own errors, so it
                        // is left out of sumResults.
                        var sumResults = new List<Tuple<bool, string>>();
                        sumResults.Add(await PosSalesSum(shiftId));
                        await CardAmountDestorySum(shiftId);
                        sumResults.Add(await TakeoutSalesSum(shiftId));
                        sumResults.Add(await SmallChangeAmountSum(shiftId));
                        sumResults.Add(await CardRechargeSum(shiftId));
                        sumResults.Add(await PlusRechargeSum(shiftId));
                        sumResults.Add(await TimeRechargeSum(shiftId));
                        sumResults.Add(await GiftCardSaleSum(shiftId));
                        sumResults.Add(await SaleProductSum(shiftId));
                        sumResults.Add(await ProductCategorySum(shiftId));
                        sumResults.Add(await SaleStyleSum(shiftId));
                        sumResults.Add(await OrderDiscountSum(shiftId));

                        //重新生成交班明细
                        List<ShiftOverTicketPay> shiftOverTicketPaies = new List<ShiftOverTicketPay>();
                        // Merges all sources by PayModeNo. The first row of each pay number is
                        // deep-cloned so the source lists are untouched, then its Quantity and
                        // Amount are replaced by sums over every row with that number. Example: a
                        // POS row of mode A with quantity 3 and amount 100 and a card-recharge row
                        // of mode A with 1 and 50 merge into one row with 4 and 150. A null
                        // PayModeNo makes Equals throw.
                        foreach (var pay in _shiftPayList)
                        {
                            if (shiftOverTicketPaies.FindIndex(x => x.PayModeNo.Equals(pay.PayModeNo)) < 0)
                            {
                                shiftOverTicketPaies.Add(ObjectCopyUtil.DeepCloneByEmit(pay));
                            }
                        }



                        foreach (var target in shiftOverTicketPaies)
                        {
                            target.Quantity = _shiftPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo)).Sum(g => g.Quantity);
                            target.Amount = _shiftPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo)).Sum(g => g.Amount);
                        }
                        _shiftPayList = shiftOverTicketPaies;

                        List<ShiftOverTicketPay> shiftOverTicketPaiesItem = new List<ShiftOverTicketPay>();
                        // Same merge for the POS rows alone. If PosSalesSum failed before
                        // assigning _orderPayList, the list is still null from the reset and this
                        // loop throws, which the catch below logs and rethrows only under
                        // forceError.
                        foreach (var pay in _orderPayList)
                        {
                            if (shiftOverTicketPaiesItem.FindIndex(x => x.PayModeNo.Equals(pay.PayModeNo)) < 0)
                            {
                                shiftOverTicketPaiesItem.Add(ObjectCopyUtil.DeepCloneByEmit(pay));
                            }
                        }

                        // Each pay number yields a refund row from fresh clones of grouped rows
                        // with negative Amount, a sale row from rows with positive Amount, and a
                        // net total on the merged row. Example: rows of mode A with 100/qty 5 and
                        // -20/qty 1 give PayList 100/5, ReturnPayList -20/1 and OrderPayList_item
                        // 80/6. A refund row is added even with no refunds, filled with zeros.
                        // Rows with Amount exactly zero fall in neither split.
                        foreach (var target in shiftOverTicketPaiesItem)
                        {
                            var target2 = ObjectCopyUtil.DeepCloneByEmit(target);
                            //取一个退款的数据
                            target2.Quantity = _orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo) && x.Amount < decimal.Zero).Sum(g => g.Quantity);
                            target2.Amount = _orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo) && x.Amount < decimal.Zero).Sum(g => g.Amount);
                            ReturnPayList.Add(target2);
                            //取一个销售的数据
                            target2 = ObjectCopyUtil.DeepCloneByEmit(target);
                            target2.Quantity = _orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo) && x.Amount > decimal.Zero).Sum(g => g.Quantity);
                            target2.Amount = _orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo) && x.Amount > decimal.Zero).Sum(g => g.Amount);
                            PayList.Add(target2);


                            target.Quantity = _orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo)).Sum(g => g.Quantity);
                            target.Amount = _orderPayList.FindAll(x => x.PayModeNo.Equals(target.PayModeNo)).Sum(g => g.Amount);
                        }
                        OrderPayList_item = shiftOverTicketPaiesItem;
                        // Every sum returns Item1 true, so only the message tells failure apart.
                        // PosSalesSum and the query wrappers return null on success, the recharge
                        // and gift-card sums an empty message, and each returns its tip followed
                        // by 异常 when it catches an error.
                        var failedSum = sumResults.FirstOrDefault(r => r != null && !string.IsNullOrEmpty(r.Item2));
                        // The thrown exception is caught just below, logged again and rethrown, so
                        // the caller sees the first failing sum's message.
                        if (forceError && failedSum != null)
                        {
                            throw new Exception(failedSum.Item2);
                        }
                    }
                    LogUtil.Info("交班数据读取完毕");
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "统计交班数据异常");
                    // Without forceError the load ends normally, and the fields hold whatever the
                    // sums managed to compute.
                    if (forceError == true)
                    {
                        throw;
                    }

                }
            });

        }

        /// <summary>
        /// Sums status-1 rows of pos_card_account_destory for the shift. There is no GROUP BY, so
        /// the query yields one row, and Quantity 0 means nothing is added. Example: a refund total
        /// of 30.504 is negated and rounded to -30.50, which then lowers CardCashRefund's
        /// counterpart TotalCash and _amount and joins _shiftPayList as its own row. Errors are
        /// only logged and never reach sumResults.
        /// </summary>
        private async Task CardAmountDestorySum(string shiftId)
        {
            try
            {
                string pSale = "select sum(refundMoney) as amount, count(1) as quantity, payNo as PayModeNo, payName as PayModeName from pos_card_account_destory where status = 1 and shiftId = ?";
                var result = await Query<ShiftOverTicketPay>(pSale, shiftId);
                _destory = result.FirstOrDefault();
                if (_destory != null && _destory.Quantity > 0)
                {
                    _destory.Amount = OrderUtils.ToRound(decimal.Zero - _destory.Amount, 2);
                    _cashDetail.CardCashRefund = _destory.Amount;
                    _cashDetail.TotalCash += _destory.Amount;
                    _amount += _destory.Amount;
                    _shiftPayList.Add(_destory);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "交班统计储值卡现金退款异常");
            }
        }

        /// <summary>
        /// Sums POS payments of orders with status 2 or 4 in the shift and orderSource other than
        /// 20, grouped by pay number and order status. The summed row count becomes _saleCount for
        /// OverShift's recount.
        /// </summary>
        private async Task<Tuple<bool, string>> PosSalesSum(string shiftId)
        {
            string tips = "pos销售方式汇总";
            LogUtil.Info(tips + " ");
            Tuple<bool, string> result = null;
            try
            {
                decimal consumeCash = 0;
                decimal consumeCashRefund = 0;
                List<OrderObject> result01 = null;
                string pSale = "select p.[no] as payModeNo, p.name as payModeName, sum(p.paidAmount) as amount, count(1) as quantity \r\n                                        from pos_order_pay p \r\n                                        left join pos_order r on p.orderId = r.id\r\n                               where r.orderStatus in (2, 4) and r.shiftId = ? and r.orderSource != {0} group by p.[no],r.[orderStatus]";
                _orderPayList = await Query<ShiftOverTicketPay>(string.Format(pSale, 20), shiftId);
                _saleCount = _orderPayList.Sum(x => x.Quantity);

                // Restricted to pay number '01', this gives one sum per order status.
                // OrderStatus.已完成 sets consumeCash, OrderStatus.已退单 sets consumeCashRefund, and
                // other statuses are ignored.
                string pSale01 = "select r.[orderStatus], sum(p.paidAmount) as paidAmount \r\n                                        from pos_order_pay p \r\n                                        left join pos_order r on p.orderId = r.id\r\n                                         where r.orderStatus in (2, 4) and r.shiftId = ? and r.orderSource != {0} and p.no = '01' group by r.[orderStatus]";

                result01 = await Query<OrderObject>(string.Format(pSale01, 20), shiftId);
                if (_orderPayList != null && _orderPayList.Count > 0)
                {
                    decimal amount = _orderPayList.Sum(x => x.Amount);
                    _amount += amount;
                    _shiftPayList.AddRange(_orderPayList);
                }

                if (result01 != null && result01.Count > 0)
                {
                    foreach (var item in result01)
                    {
                        if (item.OrderStatus == OrderStatus.已完成)
                        {
                            consumeCash = item.PaidAmount;
                        }
                        else if (item.OrderStatus == OrderStatus.已退单)
                        {
                            consumeCashRefund = item.PaidAmount;
                        }
                    }
                }



                // Assigned rather than added, so this has to be the first sum that touches these
                // two fields in a load. Both figures are added to TotalCash as stored, so the
                // refund figure lowers it only when its amounts are negative.
                _cashDetail.ConsumeCash = consumeCash;
                _cashDetail.ConsumeCashRefund = consumeCashRefund;
                var amount2 = consumeCash + consumeCashRefund;
                _cashDetail.TotalCash += amount2;

            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }
            // Null means success to LoadShiftInfo's failure check.
            return result;
        }

        /// <summary>
        /// Same as PosSalesSum but for orders with orderSource 20. It is grouped by pay number
        /// only, so each pay mode gives one row combining both statuses, and its '01' figures are
        /// added onto the POS ones in the cash breakdown.
        /// </summary>
        private async Task<Tuple<bool, string>> TakeoutSalesSum(string shiftId)
        {
            string tips = "微店销售方式汇总";
            LogUtil.Info(tips + " ");
            Tuple<bool, string> result = null;
            try
            {
                decimal consumeCash = 0;
                decimal consumeCashRefund = 0;
                List<OrderObject> result01 = null;
                string pSale = "select p.[no] as payModeNo, p.name as payModeName, sum(p.paidAmount) as amount, count(1) as quantity \r\n                                        from pos_order_pay p \r\n                                        left join pos_order r on p.orderId = r.id\r\n                                        where r.orderStatus in (2, 4) and r.shiftId = ? and r.orderSource = {0} group by p.[no]";
                _takeoutPayList = await Query<ShiftOverTicketPay>(string.Format(pSale, 20), shiftId);
                string pSale01 = "select r.[orderStatus], sum(p.paidAmount) as paidAmount \r\n                                        from pos_order_pay p \r\n                                        left join pos_order r on p.orderId = r.id\r\n                                        where r.orderStatus in (2, 4) and r.shiftId = ? and r.orderSource = {0}  and p.no = '01'  group by r.[orderStatus]";
                result01 = await Query<OrderObject>(string.Format(pSale01, 20), shiftId);
                if (_takeoutPayList != null && _takeoutPayList.Count > 0)
                {
                    decimal amount = _takeoutPayList.Sum(x => x.Amount);
                    _amount += amount;
                    _shiftPayList.AddRange(_takeoutPayList);
                }

                if (result01 != null && result01.Count > 0)
                {
                    foreach (var item in result01)
                    {
                        if (item.OrderStatus == OrderStatus.已完成)
                        {
                            consumeCash = item.PaidAmount;
                        }
                        else if (item.OrderStatus == OrderStatus.已退单)
                        {
                            consumeCashRefund = item.PaidAmount;
                        }
                    }
                }

                _cashDetail.ConsumeCash += consumeCash;
                _cashDetail.ConsumeCashRefund += consumeCashRefund;
                var amount2 = consumeCash + consumeCashRefund;
                _cashDetail.TotalCash += amount2;
            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }
            return result;
        }

        /// <summary>
        /// Sums positive smallChangeAmount over orders with status 2 or 4 and orderSource 0,
        /// presented as one row with pay number '01'. Without GROUP BY the aggregate yields a row
        /// even when nothing matches, so the Amount &gt; 0 filter is what drops the empty case. The
        /// amount goes only into the cash breakdown, not into _amount or _shiftPayList.
        /// </summary>
        private async Task<Tuple<bool, string>> SmallChangeAmountSum(string shiftId)
        {
            string tips = "会员零钱存入汇总";
            LogUtil.Info(tips + " ");
            Tuple<bool, string> result = null;
            try
            {
                string pCard = "select '01' as payModeNo,";
                pCard += "'人民币' as payModeName, sum(smallChangeAmount) as amount, count(1) as quantity \r\n                                        from pos_order where orderStatus in (2, 4) and shiftId = ? and orderSource = {0} and smallChangeAmount > 0";
                var _smallChangeAmountListAll = await Query<ShiftOverTicketPay>(string.Format(pCard, 0), shiftId);
                _smallChangeAmountList = _smallChangeAmountListAll.Where(o => o.Amount > 0).ToList();
                if (_smallChangeAmountList != null && _smallChangeAmountList.Any())
                {
                    decimal amount = _smallChangeAmountList.FirstOrDefault()?.Amount ?? 0;
                    _cashDetail.SmallChangeAmount = amount;
                    _cashDetail.TotalCash += amount;
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }


            return result;
        }

        /// <summary>
        /// Turns a query failure into a message for LoadShiftInfo; on failure _saleProductList
        /// keeps the value from the previous load.
        /// </summary>
        private async Task<Tuple<bool, string>> SaleProductSum(string shiftId)
        {
            string tips = "商品对账";
            LogUtil.Info(tips + " ");
            Tuple<bool, string> result = null;
            try
            {
                _saleProductList = await QuerySaleProductSum(shiftId);
            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }
            return result;
        }

        /// <summary>
        /// Sums card recharge payments with payStatus 1 or 2 and rechargeStatus '1' per pay number
        /// into _cardPayList, _amount and _shiftPayList. The '01' query has no GROUP BY, so the
        /// loop sees one aggregated row, whose amount becomes CardRechargeCash.
        /// </summary>
        private async Task<Tuple<bool, string>> CardRechargeSum(string shiftId)
        {
            string tips = "充值支付方式汇总";
            Tuple<bool, string> result = null;
            try
            {
                decimal recharegeCashAmount = 0;
                List<CardRechargeOrder> recharegeCashList = null;
                string pCard = "select p.[no] as payModeNo, p.name as payModeName, sum(p.paidAmount) as amount, count(1) as quantity \r\n                                        from pos_card_recharge_order_pay p \r\n                                        left join pos_card_recharge_order r on p.orderId = r.id\r\n                                        where r.payStatus in (1, 2) and r.rechargeStatus = '1' and r.shiftId = ? group by p.[no] ";
                _cardPayList = await Query<ShiftOverTicketPay>(pCard, shiftId);

                string pCard2 = "select r.[payStatus], sum(p.paidAmount) as actualAmount \r\n                                        from pos_card_recharge_order_pay p \r\n                                        left join pos_card_recharge_order r on p.orderId = r.id\r\n                                        where r.payStatus in (1, 2) and r.rechargeStatus = '1' and r.shiftId = ? and p.no = '01'";

                recharegeCashList = await Query<CardRechargeOrder>(pCard2, shiftId);
                if (_cardPayList != null && _cardPayList.Count > 0)
                {
                    decimal amount = _cardPayList.Sum(x => x.Amount);
                    _amount += amount;
                    _shiftPayList.AddRange(_cardPayList);
                }
                if (recharegeCashList != null && recharegeCashList.Count > 0)
                {
                    foreach (var item in recharegeCashList)
                    {
                        recharegeCashAmount += item.ActualAmount;
                    }
                }
                _cashDetail.CardRechargeCash = recharegeCashAmount;
                _cashDetail.TotalCash += recharegeCashAmount;

                // An empty message counts as success in LoadShiftInfo's check.
                result = new Tuple<bool, string>(true, "");
            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }
            return result;
        }

        /// <summary>
        /// Works like CardRechargeSum for plus member recharge orders with paymentStatus 1 or 2 and
        /// orderStatus '1'. Here the '01' query is not aggregated: it returns one row per payment,
        /// and the loop adds them up.
        /// </summary>
        private async Task<Tuple<bool, string>> PlusRechargeSum(string shiftId)
        {
            string tips = "plus会员购买汇总";
            Tuple<bool, string> result = null;
            try
            {

                decimal recharegeCashAmount = 0;
                List<PlusMemberRechargeOrder> recharegeCashList = null;
                string pCard = "select p.[no] as payModeNo, p.name as payModeName, sum(p.paidAmount) as amount, count(1) as quantity \r\n                                        from pos_member_plus_recharge_order_pay p \r\n                                        left join pos_member_plus_recharge_order r on p.orderId = r.id\r\n                                        where r.paymentStatus in (1, 2) and r.orderStatus = '1' and r.shiftId = ? group by p.[no] ";
                _plusPayList = await Query<ShiftOverTicketPay>(pCard, shiftId);

                string pCard2 = "select r.[paymentStatus], p.paidAmount \r\n                                        from pos_member_plus_recharge_order_pay p \r\n                                        left join pos_member_plus_recharge_order r on p.orderId = r.id\r\n                                        where r.paymentStatus in (1, 2) and r.orderStatus = '1' and r.shiftId = ? and p.no = '01'";

                recharegeCashList = await Query<PlusMemberRechargeOrder>(pCard2, shiftId);
                if (_plusPayList != null && _plusPayList.Count > 0)
                {
                    decimal amount = _plusPayList.Sum(x => x.Amount);
                    _amount += amount;
                    _shiftPayList.AddRange(_plusPayList);
                }
                if (recharegeCashList != null && recharegeCashList.Count > 0)
                {
                    foreach (var item in recharegeCashList)
                    {
                        recharegeCashAmount += item.PaidAmount;
                    }
                }
                _cashDetail.PlusCashRecharge = recharegeCashAmount;
                _cashDetail.TotalCash += recharegeCashAmount;


                result = new Tuple<bool, string>(true, "");
            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }
            return result;
        }

        /// <summary>
        /// Works like CardRechargeSum for times recharge orders: rows grouped per pay number feed
        /// _timeRechargeList and _amount, and one aggregated '01' row becomes TimesCashRecharge.
        /// </summary>
        private async Task<Tuple<bool, string>> TimeRechargeSum(string shiftId)
        {
            string tips = "计次充值收款对账";
            Tuple<bool, string> result = null;
            decimal recharegeCashAmount = 0;
            List<MemberTimesRechargeOrder> recharegeCashList = null;
            try
            {
                string pCard = "select p.[no] as payModeNo, p.name as payModeName, sum(p.paidAmount) as amount, count(1) as quantity \r\n                                        from pos_member_times_recharge_order_pay p \r\n                                        left join pos_member_times_recharge_order r on p.orderId = r.id\r\n                                        where r.payStatus in (1, 2) and r.rechargeStatus = '1' and r.shiftId = ? group by p.[no] ";
                _timeRechargeList = await Query<ShiftOverTicketPay>(pCard, shiftId);
                string cashSql = "select r.[payStatus], sum(p.paidAmount) as actualAmount \r\n                                        from pos_member_times_recharge_order_pay p \r\n                                        left join pos_member_times_recharge_order r on p.orderId = r.id\r\n                                        where r.payStatus in (1, 2) and r.rechargeStatus = '1' and r.shiftId = ? and p.no = '01'";
                recharegeCashList = await Query<MemberTimesRechargeOrder>(cashSql, shiftId);
                if (_timeRechargeList != null && _timeRechargeList.Count > 0)
                {
                    decimal amount = _timeRechargeList.Sum(x => x.Amount);
                    _amount += amount;
                    _shiftPayList.AddRange(_timeRechargeList);
                }
                if (recharegeCashList != null && recharegeCashList.Count > 0)
                {
                    foreach (var item in recharegeCashList)
                    {
                        recharegeCashAmount += item.ActualAmount;
                    }
                }
                _cashDetail.TimesCashRecharge = recharegeCashAmount;
                _cashDetail.TotalCash += recharegeCashAmount;

                result = new Tuple<bool, string>(true, "");
            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }
            return result;
        }

        /// <summary>
        /// Works like PlusRechargeSum for gift card sale orders: one '01' row per payment is summed
        /// into GiftCardSaleCash. BuildTicket later stores these rows as GIFT_CARD_SALE.
        /// </summary>
        private async Task<Tuple<bool, string>> GiftCardSaleSum(string shiftId)
        {
            string tips = "礼品卡购买汇总";
            Tuple<bool, string> result = null;
            try
            {
                decimal saleCashAmount = 0;
                List<GiftCardSaleOrder> saleCashList = null;
                string pCard = "select p.[no] as payModeNo, p.name as payModeName, sum(p.paidAmount) as amount, count(1) as quantity \r\n                                        from pos_gift_card_sale_order_pay p \r\n                                        left join pos_gift_card_sale_order r on p.orderId = r.id\r\n                                        where r.paymentStatus in (1, 2) and r.orderStatus = '1' and r.shiftId = ? group by p.[no] ";
                _giftCardSaleList = await Query<ShiftOverTicketPay>(pCard, shiftId);

                string pCard2 = "select r.[paymentStatus], p.paidAmount \r\n                                        from pos_gift_card_sale_order_pay p \r\n                                        left join pos_gift_card_sale_order r on p.orderId = r.id\r\n                                        where r.paymentStatus in (1, 2) and r.orderStatus = '1' and r.shiftId = ? and p.no = '01'";

                saleCashList = await Query<GiftCardSaleOrder>(pCard2, shiftId);
                if (_giftCardSaleList != null && _giftCardSaleList.Count > 0)
                {
                    decimal amount = _giftCardSaleList.Sum(x => x.Amount);
                    _amount += amount;
                    _shiftPayList.AddRange(_giftCardSaleList);
                }
                if (saleCashList != null && saleCashList.Count > 0)
                {
                    foreach (var item in saleCashList)
                    {
                        saleCashAmount += item.PaidAmount;
                    }
                }
                _cashDetail.GiftCardSaleCash = saleCashAmount;
                _cashDetail.TotalCash += saleCashAmount;


                result = new Tuple<bool, string>(true, "");
            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }
            return result;
        }

        /// <summary>
        /// Totals quantity and receivable amount per product and spec over the shift's order items.
        /// Items whose parent item has productType 2 or 8 are excluded, while those parents stay
        /// counted. shiftId is passed three times to fill the three placeholders. Columns map by
        /// position into the dictionary keys; id and price come from whichever row SQLite picks
        /// within each group.
        /// </summary>
        private async Task<List<Dictionary<string, object>>> QuerySaleProductSum(string shiftId)
        {
            string pCard = "SELECT oi.productId,r.id,oi.productType, oi.displayName, oi.salePrice as price, SUM(oi.quantity) AS quantity, SUM(oi.totalReceivableAmount) AS totalReceivableAmount\r\n                                      from pos_order_item oi left join pos_order r on oi.orderId = r.id where shiftId = ? AND oi.id not in (\r\n                                      select oi2.id from pos_order_item oi1 \r\n                                      inner join pos_order_item oi2 on oi1.id = oi2.parentId\r\n                                      left join pos_order r1 on oi1.orderId = r1.id\r\n                                      where oi1.productType in (2,8) and  r1.shiftId = ? and r1.shiftId = ?\r\n                                      )  group by oi.productId, oi.specId";
            return (await Query<(string, string, string, string, decimal, decimal, decimal)>(pCard, shiftId, shiftId, shiftId)).Select((t => new Dictionary<string, object>()
            {
                ["productId"] = t.Item1,
                ["id"] = t.Item2,
                ["productType"] = t.Item3,
                ["displayName"] = t.Item4,
                ["price"] = (object)t.Item5,
                ["quantity"] = (object)t.Item6,
                ["totalReceivableAmount"] = (object)t.Item7
            })).ToList();
        }

        /// <summary>
        /// Turns a query failure into a message; on failure _productCategoryList keeps the previous
        /// load's value.
        /// </summary>
        private async Task<Tuple<bool, string>> ProductCategorySum(string shiftId)
        {
            string tips = "类别—大类对账";
            LogUtil.Info(tips + " ");
            Tuple<bool, string> result = null;
            try
            {
                _productCategoryList = await QueryProductCategorySum(shiftId);
            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }
            return result;
        }
        /// <summary>
        /// Sums item quantity and receivable amount per category, then rolls them up to the first
        /// id in each comma-separated path. Example: rows with path '10,11' (quantity 2, amount 20)
        /// and '10,12' (quantity 1, amount 5) become one entry keyed '10' with quantity 3 and
        /// amount 25, named after the cached category whose Id is '10'.
        /// </summary>
        private async Task<List<Dictionary<string, object>>> QueryProductCategorySum(string shiftId)
        {
            string categoryPaySQL = "SELECT pc.name, oi.categoryid, pc.path, sum(oi.quantity) as quantity, sum(oi.totalReceivableAmount) as amount from pos_order_item oi left join pos_product_category pc on oi.categoryId = pc.Id \r\n                                          left join pos_order o on o.id = oi.orderId where o.shiftId = ? group by pc.id";
            var first = (await Query<(string, string, string, decimal, decimal)>(categoryPaySQL, shiftId))
                .Select(t => new Dictionary<string, object>()
                {
                    ["name"] = t.Item1,
                    ["categoryid"] = t.Item2,
                    ["path"] = t.Item3,
                    ["quantity"] = t.Item4,
                    ["amount"] = t.Item5
                }).ToList();

            // Keyed by top-level id. The first row seen for a key is stored as is, so its
            // categoryid and path stay those of that child.
            Dictionary<string, Dictionary<string, object>> newFirstTemp = new Dictionary<string, Dictionary<string, object>>();
            List<Dictionary<string, object>> newFirst = new List<Dictionary<string, object>>();
            var categoryList = BusinessDataCache.Cache.Catgories;
            // With no category cache nothing is copied, and an empty list is returned even when
            // the query found rows.
            if (first != null && categoryList != null)
            {
                foreach (var item in first)
                {
                    // Rows without a path fall back to a shared key and are summed into one entry.
                    var key = (item["path"] ?? "").ToString().Split(',')[0];
                    if (newFirstTemp.ContainsKey(key))
                    {
                        var temp = newFirstTemp[key];
                        foreach (var c in categoryList)
                        {
                            if (c.Id == key)
                            {
                                temp["name"] = c.Name;

                            }
                        }
                        // Values are boxed in the dictionary, so they are read back through
                        // ToString and GetDecimal before adding.
                        var quantity = temp["quantity"].ToString().GetDecimal();
                        quantity += item["quantity"].ToString().GetDecimal();
                        temp["quantity"] = quantity;
                        var amount = temp["amount"].ToString().GetDecimal();
                        amount += item["amount"].ToString().GetDecimal();
                        temp["amount"] = amount;
                    }
                    else
                    {
                        foreach (var c in categoryList)
                        {
                            if (c.Id == key)
                            {
                                item["name"] = c.Name;
                            }
                        }
                        newFirstTemp.Add(key, item);
                    }
                }
            }


            if (newFirstTemp != null)
            {
                foreach (var item in newFirstTemp)
                {

                    newFirst.Add(item.Value);
                }
            }

            return newFirst;
        }

        /// <summary>
        /// Turns a query failure into a message; on failure _saleStyleList keeps the previous
        /// load's value.
        /// </summary>
        private async Task<Tuple<bool, string>> SaleStyleSum(string shiftId)
        {
            string tips = "商品销售方式对账";
            LogUtil.Info(tips + " ");
            Tuple<bool, string> result = null;
            try
            {
                _saleStyleList = await QuerySaleStyleSum(shiftId);
            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");

            }
            return result;
        }
        /// <summary>
        /// Builds up to three rows: sale from items with giftQuantity 0 on status-4 orders using
        /// receivable amounts; gift from items with giftQuantity above 0 on status-4 orders using
        /// totalAmount; and return from status-2 orders using the order's receivable amount. Sale
        /// and gift count distinct orders, so an order holding both kinds of item counts in each.
        /// </summary>
        private async Task<List<Dictionary<string, object>>> QuerySaleStyleSum(string shiftId)
        {
            string saleSQL = "SELECT count(distinct o.Id) as quantity, sum(oi.totalReceivableAmount) as amount from pos_order o left join pos_order_item oi on o.id = oi.orderId where oi.giftQuantity = 0 and o.orderStatus = 4 and shiftId = ?";
            string promotionSQL = "SELECT count(distinct o.Id) as quantity, sum(oi.totalAmount) as amount from pos_order o left join pos_order_item oi on o.id = oi.orderId where oi.giftQuantity > 0 and o.orderStatus = 4 and shiftId = ?";
            string refundSQL = "SELECT count(o.Id) as quantity, sum(o.receivableAmount) as amount from pos_order o where o.orderStatus = 2 and shiftId = ?";
            var _sale = await Query<(int, decimal)>(saleSQL, shiftId);
            (int, decimal)? sale = _sale == null ? null : _sale.FirstOrDefault();
            _sale = await Query<(int, decimal)>(promotionSQL, shiftId);
            (int, decimal)? promotion = _sale == null ? null : _sale.FirstOrDefault();
            _sale = await Query<(int, decimal)>(refundSQL, shiftId);
            (int, decimal)? refund = _sale == null ? null : _sale.FirstOrDefault();
            var list = new List<Dictionary<string, object>>();
            Dictionary<string, object> item0 = new Dictionary<string, object>();
            Dictionary<string, object> item1 = new Dictionary<string, object>();
            Dictionary<string, object> item2 = new Dictionary<string, object>();
            // A kind is listed only when its order count is positive, so the list can be empty.
            if (sale != null && sale.Value.Item1 > 0)
            {
                item0["saleType"] = "商品销售";
                item0["quantity"] = sale.Value.Item1;
                item0["amount"] = sale.Value.Item2;
                list.Add(item0);
            }
            if (promotion != null && promotion.Value.Item1 > 0)
            {
                item1["saleType"] = "商品赠送";
                item1["quantity"] = promotion.Value.Item1;
                item1["amount"] = promotion.Value.Item2;
                list.Add(item1);
            }
            if (refund != null && refund.Value.Item1 > 0)
            {
                item2["saleType"] = "商品退货";
                item2["quantity"] = refund.Value.Item1;
                item2["amount"] = refund.Value.Item2;
                list.Add(item2);
            }
            return list;

        }

        /// <summary>
        /// Turns a query failure into a message; on failure _orderDiscountList keeps the previous
        /// load's value.
        /// </summary>
        private async Task<Tuple<bool, string>> OrderDiscountSum(string shiftId)
        {
            string tips = "优惠汇总";
            LogUtil.Info(tips + " ");
            Tuple<bool, string> result = null;
            try
            {
                _orderDiscountList = await QueryOrderDiscountSum(shiftId);
            }
            catch (Exception e)
            {
                LogUtil.Error(e, tips + "时发生异常");
                result = new Tuple<bool, string>(true, tips + "异常");
            }
            return result;
        }
        /// <summary>
        /// For each promotion type, counts distinct orders and sums discountAmount over the shift's
        /// item promotions, mapped by position into type, quantity and amount.
        /// </summary>
        private async Task<List<Dictionary<string, object>>> QueryOrderDiscountSum(string shiftId)
        {
            string promotionSQL = "SELECT ip.promotionType as type, count(distinct o.Id) as quantity, sum(ip.discountAmount) as amount from pos_order_item_promotion ip \r\n                                          left join pos_order o on o.id = ip.orderId where o.shiftId = ? group by ip.promotionType;";
            return (await Query<(string, int, string)>(promotionSQL, shiftId))
                .Select(t => new Dictionary<string, object>()
                {
                    ["type"] = t.Item1,
                    ["quantity"] = t.Item2,
                    ["amount"] = t.Item3
                }).ToList();


        }

        /// <summary>
        /// Makes BusinessConsts.Shift point to an open shift for this store, worker and POS. An
        /// existing one with SHIFT_STATUS_0 is reused; otherwise a default-named shift with zero
        /// imprest and a batch number is inserted. This method only ever sets IsNewShift to true,
        /// and only when it inserts.
        /// </summary>
        public async Task BuilderShiftLog()
        {
            var auth = BusinessDataCache.Cache.Authc;
            var worker = BusinessConsts.Worker;
            var shift = await Get<ShiftLog>(x => x.Status == BusinessConsts.SHIFT_STATUS_0 &&
                                                    x.StoreId == auth.StoreId && x.WorkerId == worker.Id && x.PosNo == auth.PosNo);
            if (shift == null)
            {
                shift = new ShiftLog();
                shift.Id = SnowFlakeUtil.GetId().ToString();
                shift.TenantId = auth.TenantId;
                shift.Status = BusinessConsts.SHIFT_STATUS_0;
                shift.StoreId = auth.StoreId;
                shift.StoreNo = auth.StoreNo;
                shift.WorkerId = worker.Id;
                shift.WorkerNo = worker.No;
                shift.WorkerName = worker.Name;
                shift.PlanId = string.Empty;
                // The shift number comes from the business/batch_no serial, unlike the ticket
                // number, which comes from GenerateShiftNo.
                shift.No = await GenerateBatchNo();
                shift.Name = "默认班次";
                shift.StartTime = DateTimeUtil.GetNowFormat();
                shift.PosNo = auth.PosNo;
                shift.Imprest = 0.00m;
                shift.CreateDate = DateTimeUtil.GetNowFormat();
                shift.CreateUser = worker.No;
                await Insert(shift);
                //重新生成了一个班次
                BusinessConsts.IsNewShift = true;
            }
            BusinessConsts.Shift = shift;
        }

        /// <summary>
        /// Takes the BASE serial number kept under business/batch_no and returns it as a string.
        /// </summary>
        private async Task<string> GenerateBatchNo()
        {
            string batch_no = await OrderBusiness.Instance.GenerateSerialNumber((int)SerialNumberType.BASE, "business", "batch_no");
            return string.Format("{0}", batch_no);
        }

    }

}
