/*
 * Lists online orders from two sources, 微店 and 拼团, page by page, and runs the handling steps for
 * the selected row. orderSource decides which status choices are offered and which TakeoutApi list
 * call QueryOrders makes. Both paths page with pageIndex and pageSize, fill pageCount, and leave
 * the first row in currentSelected. The action methods take an order from the list and call the
 * remote API or open a dialog. Where needed they turn the order into a local OrderObject through
 * TakeoutOrderBusiness, then reload with QueryOrders(-1) to stay on the same page. A
 * "waimai_reload_data" listener, added in OnInitializedAsync and removed in Dispose, can switch
 * the status filter and reload when a message concerns the source on screen.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Components;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using BootstrapBlazor.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using System.Text;
using Microsoft.JSInterop;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Takeout
{
    public partial class TakeoutOrders : BaseComponent, IDisposable
    {
        /// <summary>
        /// Number of pages reported by the last list query, found by dividing the server's total
        /// count by pageSize and rounding up.
        /// </summary>
        private int pageCount = 1;
        /// <summary>
        /// One-based page sent to the server. The list queries overwrite it only when given a
        /// positive page, so callers pass -1 to reload the page already shown.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// Rows per page. It is sent with every list call and is the divisor for pageCount.
        /// </summary>
        private int pageSize = 30;
        /// <summary>
        /// Set true just before a list query starts; the last delegate passed to Invoke in each
        /// query clears it again.
        /// </summary>
        private bool isLoading = true;
        /// <summary>
        /// Rows of the 拼团 list, replaced as a whole by QueryGroupOrder.
        /// </summary>
        private List<GroupbyOrder> groupbyOrders = new List<GroupbyOrder>();

        /// <summary>
        /// Rows of the 微店 list. TransWeiDianShow fills their display fields before they are stored
        /// here.
        /// </summary>
        private List<TakeoutOrder> takeoutOrders = new List<TakeoutOrder>();

        /// <summary>
        /// The default range is the current day, starting at midnight. Both ends are sent as text
        /// through ToDateTimeString.
        /// </summary>
        private DateTime beginTime = DateTime.Now.Date;
        /// <summary>
        /// Adding one day to today's midnight and subtracting one second gives 23:59:59 today, so
        /// the range covers the whole day.
        /// </summary>
        private DateTime endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        /// <summary>
        /// Search text passed only to the 微店 list calls; the 拼团 queries send an empty string in its
        /// place.
        /// </summary>
        private string keyword;

        /// <summary>
        /// Status choices for the current source, rebuilt by OnOrderSourceChanged. Each Value is an
        /// enum member name that the queries later parse back into its number.
        /// </summary>
        private List<SelectedItem> orderStuatusList = new List<SelectedItem>();
        /// <summary>
        /// Starts at 0, which is 微店 in TicketSourceEnum, so the page opens on that list.
        /// </summary>
        private TicketSourceEnum orderSource = 0;
        /// <summary>
        /// Holds a TakeoutTypeEnum or GroupbyTypeEnum member name, depending on orderSource. The
        /// queries compare it as a string, and Enum.Parse turns it into the numeric status.
        /// </summary>
        private string orderStatus = string.Empty;

        /// <summary>
        /// Row the action buttons work on: a TakeoutOrder, a GroupbyOrder, or null. It is null when
        /// the list is empty and while a query is running.
        /// </summary>
        private BaseEntity currentSelected;
        /// <summary>
        /// Header text for the amount column. QueryTakeoutOrder resets it on every load and
        /// switches it to the refund wording only in its last branch.
        /// </summary>
        private string takeoutOrderPaiAmountText = "实付金额";

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // The date pickers are set up through JavaScript only after the first render, once the
            // page markup exists. "beginTime" and "endTime" are each passed with the mode
            // "datetime".
            if (firstRender)
            {
                await JSRuntime.InvokeVoidAsync("renderDateTime", new object[] { "beginTime", "datetime" });
                await JSRuntime.InvokeVoidAsync("renderDateTime", new object[] { "endTime", "datetime" });
            }
        }

        public void Dispose()
        {
            // Removes the same handler OnInitializedAsync registered, so pushed messages stop
            // reloading this page once it is disposed.
            MsgEvent.RemoveListener("waimai_reload_data", MsgEventReloadNotify);
        }

        protected override async Task OnInitializedAsync()
        {
            // Called with isInit at its default of true, so it only sets the 微店 status list and
            // the 待处理 default without querying. The one query follows below.
            await OnOrderSourceChanged();
            await base.OnInitializedAsync();
            //加载数据
            await QueryOrders();

            // The handler is removed before it is added. As far as RemoveListener drops an earlier
            // registration, running initialization again still leaves this page with one handler
            // for the key.
            MsgEvent.RemoveListener("waimai_reload_data", MsgEventReloadNotify);
            MsgEvent.Receive("waimai_reload_data", MsgEventReloadNotify);
        }

        /// <summary>
        /// The payload type is not fixed here, so OrderStatus and OrderType are read by reflection.
        /// If the payload lacks either property, GetProperty returns null and the call throws.
        /// </summary>
        protected async Task MsgEventReloadNotify(object sender, MsgEventArgs args)
        {
            // A null payload is only logged; the list and the filter stay as they were.
            if (args.Data == null)
            {
                LogUtil.Error($">>>>>>>>>>>>>>>>>>>>> 外卖刷新订单消息异常，消息data为空");
                return;
            }
            Type type = args.Data.GetType();
            // The pushed status replaces the user's status filter only when the message is for the
            // source shown (below), so the list switches to the status named in the message.
            string pushedStatus = type.GetProperty("OrderStatus").GetValue(args.Data, null).ToString();
            // OrderType is compared as text. Only the 拼团 name of WaimaiEnum selects the 拼团 source;
            // every other value counts as 微店.
            string orderType = type.GetProperty("OrderType").GetValue(args.Data, null).ToString();

            TicketSourceEnum sourceEnum = TicketSourceEnum.微店;
            if (orderType == WaimaiEnum.拼团.ToString())
            {
                sourceEnum = TicketSourceEnum.拼团;
            }

            // Messages for the other source are ignored and leave the status filter as it is.
            if (sourceEnum == orderSource)
            {
                orderStatus = pushedStatus;
                // InvokeAsync runs the reload on the component's synchronization context, which
                // Blazor needs when rendering is triggered from outside the component's own event
                // handlers.
                await InvokeAsync(async () =>
                {
                    await QueryOrders();
                });
            }
        }

        /// <summary>
        /// 订单来源改变事件
        /// </summary>
        /// <param name="isInit"></param>
        /// <returns></returns>
        private async Task OnOrderSourceChanged(bool isInit = true)
        {
            // Changing source resets the status filter to 待处理 of the matching enum. This keeps a
            // status name chosen for one source from reaching the other source's queries, where
            // Enum.Parse expects its own enum's names.
            if (orderSource == TicketSourceEnum.微店)
            {
                orderStatus = TakeoutTypeEnum.待处理.ToString();
                // Text and Value both hold the member name. For example, 待自提 is parsed back to 11
                // when QueryTakeoutOrder calls TakeoutOrderList.
                orderStuatusList = new List<SelectedItem>()
                {
                    new SelectedItem() { Text = TakeoutTypeEnum.待处理.ToString(), Value = TakeoutTypeEnum.待处理.ToString() },
                    new SelectedItem() { Text = TakeoutTypeEnum.待自提.ToString(), Value = TakeoutTypeEnum.待自提.ToString() },
                    new SelectedItem() { Text = TakeoutTypeEnum.已发货.ToString(), Value = TakeoutTypeEnum.已发货.ToString() },
                    new SelectedItem() { Text =  TakeoutTypeEnum.已取消.ToString(), Value = TakeoutTypeEnum.已取消.ToString() },
                    new SelectedItem() { Text = TakeoutTypeEnum.已完成.ToString(),Value = TakeoutTypeEnum.已完成.ToString() },
                    new SelectedItem() { Text = TakeoutTypeEnum.退单申请.ToString(), Value = TakeoutTypeEnum.退单申请.ToString() },
                };
            }
            else if (orderSource == TicketSourceEnum.拼团)
            {
                orderStatus = GroupbyTypeEnum.待处理.ToString();
                // Only three 拼团 statuses are offered; GroupbyTypeEnum.None can never be chosen.
                orderStuatusList = new List<SelectedItem>()
                {
                    new SelectedItem() { Text = GroupbyTypeEnum.待处理.ToString(), Value = GroupbyTypeEnum.待处理.ToString() },
                    new SelectedItem() { Text = GroupbyTypeEnum.已发货.ToString(), Value = GroupbyTypeEnum.已发货.ToString() },
                    new SelectedItem() { Text = GroupbyTypeEnum.已收货.ToString(), Value = GroupbyTypeEnum.已收货.ToString() }
                };
            }

            // With false the new list loads at once. OnInitializedAsync relies on the default true
            // to skip this, because it runs QueryOrders itself afterwards.
            if (!isInit)
            {
                await QueryOrders();
            }

            StateHasChanged();

            // Runs the page script's initTable after the render request. QueryTakeoutOrder runs it
            // again after every 微店 load.
            await JSRuntime.InvokeVoidAsync("initTable");
        }

        /// <summary>
        /// 加载订单
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private async Task QueryOrders(int page = 1)
        {
            // page defaults to 1, so a plain call goes back to the first page, while -1 keeps
            // pageIndex. For example, a reload from page 3 with -1 asks for page 3 again.
            if (orderSource == TicketSourceEnum.微店)
            {
                await QueryTakeoutOrder(page);

                // Assigned after the await, so it replaces the null the query set while loading;
                // an empty list leaves it null.
                currentSelected = takeoutOrders.FirstOrDefault();
            }
            else if (orderSource == TicketSourceEnum.拼团)
            {
                await QueryGroupOrder(page);

                currentSelected = groupbyOrders.FirstOrDefault();
            }

            // Requests a render so the new rows and selection show even when the call did not come
            // from a UI event.
            StateHasChanged();
        }

        /// <summary>
        /// 分页改变事件
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private async Task OnPageLinkClick(int page)
        {
            // Pager numbers are positive, so this always replaces pageIndex and loads that page.
            await QueryOrders(page);
        }

        /// <summary>
        /// Called by the 拼团 table. It only stores the row and does not query.
        /// </summary>
        private Task OnItemSelected(GroupbyOrder order)
        {
            currentSelected = order;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called by the 微店 table. It only stores the row and does not query.
        /// </summary>
        private Task OnItemSelected(TakeoutOrder order)
        {
            currentSelected = order;
            return Task.CompletedTask;
        }

        private Task QueryGroupOrder(int page)
        {
            // Zero or negative values leave pageIndex as it is, which is how QueryOrders(-1)
            // reloads the current page.
            if (page > 0)
            {
                pageIndex = page;
            }

            isLoading = true;
            // The first delegate does the loading, the second argument is null, and the last
            // delegate clears isLoading.
            return Invoke(async () =>
            {
                //设置选中
                currentSelected = null;

                BasePagerResponseData<GroupbyOrder> response;
                // Pending 拼团 orders come from UnDealGroupByOrderList with no date range, so
                // beginTime and endTime only filter the other statuses.
                if (orderStatus == GroupbyTypeEnum.待处理.ToString())
                {
                    response = await new TakeoutApi().UnDealGroupByOrderList(string.Empty, pageIndex, pageSize);
                }
                else
                {
                    // The status name is parsed to its number and sent as an int with the date
                    // range: 已发货 becomes 2 and 已收货 becomes 3.
                    response = await new TakeoutApi().GroupByOrderList(null, null, string.Empty, (int)Enum.Parse(typeof(GroupbyTypeEnum), orderStatus), beginTime.ToDateTimeString(), endTime.ToDateTimeString(), pageIndex, pageSize);
                }

                groupbyOrders = response.ListData;

                // Multiplying by 1M makes the division decimal, so any remainder rounds the page
                // count up. With 61 orders and pageSize 30 the result is 2.033, which gives 3
                // pages; 0 orders gives 0 pages.
                pageCount = (int)Math.Ceiling(response.totalCount * 1M / (decimal)pageSize);
            }, null, () =>
            {
                isLoading = false;
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// 加载微店订单列表
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private Task QueryTakeoutOrder(int page)
        {
            if (page > 0)
            {
                pageIndex = page;
            }

            isLoading = true;
            // A render is requested before the remote call so the loading state can show while
            // waiting. The 拼团 path does not do this.
            StateHasChanged();

            return this.Invoke<QueryData<TakeoutOrder>>(async () =>
            {
                //设置选中
                currentSelected = null;
                // The column label goes back to "实付金额" on every load; only the final else branch
                // changes it.
                takeoutOrderPaiAmountText = "实付金额";
                BasePagerResponseData<TakeoutOrder> response;
                // Each status uses its own endpoint. 待处理 uses the undealt list, 待自提 the general
                // list with status 11, and 退单申请 the return list. The rest use the general list
                // with their parsed number: 已发货 4, 已取消 -1, 已完成 5.
                if (orderStatus == TakeoutTypeEnum.待处理.ToString())
                {
                    response = await new TakeoutApi().UnDealTakeoutOrderList(keyword, pageIndex, pageSize, beginTime.ToDateTimeString(), endTime.ToDateTimeString());
                }
                else if (orderStatus == TakeoutTypeEnum.待自提.ToString())
                {
                    response = await new TakeoutApi().TakeoutOrderList(null, null, keyword, (int)Enum.Parse(typeof(TakeoutTypeEnum), orderStatus), beginTime.ToDateTimeString(), endTime.ToDateTimeString(), pageIndex, pageSize);
                }
                else if (orderStatus == TakeoutTypeEnum.退单申请.ToString())
                {
                    response = await new TakeoutApi().ReturnTakeoutOrderList(keyword, beginTime.ToDateTimeString(), endTime.ToDateTimeString(), pageIndex, pageSize);
                }
                else
                {
                    // For 已发货, 已取消 and 已完成 the amount column is labelled "退款金额".
                    takeoutOrderPaiAmountText = "退款金额";
                    response = await new TakeoutApi().TakeoutOrderList(null, null, keyword, (int)Enum.Parse(typeof(TakeoutTypeEnum), orderStatus), beginTime.ToDateTimeString(), endTime.ToDateTimeString(), pageIndex, pageSize);
                }

                // Display fields are filled in place before the rows are stored and returned, so
                // the table gets converted times and source names.
                TransWeiDianShow(response.ListData);

                // Rounded up the same way as the 拼团 page count.
                pageCount = (int)Math.Ceiling(response.totalCount * 1M / (decimal)pageSize);

                takeoutOrders = response.ListData;
                // This QueryData goes back to Invoke. QueryOrders reads takeoutOrders instead.
                return new QueryData<TakeoutOrder>()
                {
                    Items = response.ListData,
                    TotalCount = response.totalCount,
                    IsSorted = false,
                    IsFiltered = false,
                    IsSearch = false
                };
            }, null, async () =>
            {
                isLoading = false;
                // initTable runs again after each 微店 load, together with clearing isLoading.
                await JSRuntime.InvokeVoidAsync("initTable");
            });
        }

        /// <summary>
        /// 转换成数据库对应的状态
        /// </summary>
        /// <param name="orders"></param>
        private void TransWeiDianShow(List<TakeoutOrder> orders)
        {
            // Sets display-only fields on each order object in place; these same objects become
            // the rows shown.
            foreach (var item in orders)
            {
                //发货时间处理
                var deliveryTime = item.DeliveryTime;
                if (!string.IsNullOrEmpty(deliveryTime))
                {
                    try
                    {
                        // If formatting throws, the error is logged with the order number and raw
                        // time, and the unformatted string is kept.
                        deliveryTime = DateTimeUtil.GetFormatDateTime(deliveryTime);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error(ex, $"添加微店订单数据  发货时间转换异常 orderNo[{item.OrderNo}] time[{item.DeliveryTime}]");
                    }
                }

                //店内自提订单显示 提货时间
                if (item.PostWay == PostWay.店内自提)
                {
                    // For 店内自提 orders the pickup time replaces the delivery time, including one
                    // already formatted above.
                    deliveryTime = item.ReceiptTime;
                }

                item.DeliveryTimeConvert = deliveryTime;

                //来源处理
                string showOrderSource = "微店订单";
                //"salesOrder": "微店订单",
                //"seckillOrder": "秒杀订单"
                if (item.OrderType == "salesOrder")
                {
                    showOrderSource = "微店订单";
                }
                else if (item.OrderType == "seckillOrder")
                {
                    showOrderSource = "秒杀订单";
                }

                item.OrderSourceConvert = showOrderSource;

                var showCreateTime = item.CreateDate;
                // For orders with a return state and no Pays list, a one-entry list is built from
                // the order-level OrderPayNo, OrderPayName and PaidAmount. An existing Pays list
                // is left untouched.
                if (item.ReturnStatus != TakeoutOrderReturnStatus.无退单)
                {
                    if (item.Pays == null)
                    {
                        List<OrderPay> orderPays = new List<OrderPay>();

                        OrderPay orderPay = new OrderPay();
                        orderPay.No = item.OrderPayNo;
                        orderPay.Name = item.OrderPayName;
                        orderPay.PaidAmount = item.PaidAmount;
                        orderPays.Add(orderPay);

                        item.Pays = orderPays;
                    }

                    showCreateTime = DateTimeUtil.GetFormatDateTime(item.CreateDate);
                }
            }
        }

        /// <summary>
        /// 微店/拼团订单处理
        /// </summary>
        /// <param name="operate"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task OrderHandle(string operate, BaseEntity order)
        {
            try
            {
                // Dispatches on the runtime type of order and on the button text in operate. An
                // operate value that a switch does not list does nothing.
                if (order is TakeoutOrder takeoutOrder)
                {
                    //外卖单
                    if (takeoutOrder.ReturnStatus == TakeoutOrderReturnStatus.无退单)
                    {
                        //非退单情况下
                        switch (operate)
                        {
                            case "接单":
                                await WeidianAcceptOrder(takeoutOrder);
                                break;
                            case "拒单":
                                await WeidianRejectOrder(takeoutOrder);
                                break;
                            case "发货":
                                await WeidianDispatch(takeoutOrder);
                                break;
                            case "提货":
                                await WeidianReceiptBySelf(takeoutOrder);
                                break;
                        }
                    }
                    else
                    {
                        //退单情况下
                        switch (operate)
                        {
                            case "同意":
                                await WeidianAcceptOrderReturn(takeoutOrder);
                                break;
                            // In the return state, "拒绝" opens the same reject dialog as "拒单".
                            case "拒绝":
                                await WeidianRejectOrder(takeoutOrder);
                                break;
                            // "确认" goes through the checked path, which tests the network, the
                            // return status and, for returned goods, the express details.
                            case "确认":
                                await WeidianAcceptOrderReturnApply(takeoutOrder);
                                break;
                        }
                    }
                }
                else
                {
                    //拼团单
                    if (order is GroupbyOrder groupbyOrder)
                    {
                        switch (operate)
                        {
                            case "发货":
                                await GroupbyOrderDispatch(groupbyOrder);
                                break;
                            case "提货":
                                await GroupbyOrderReceiptBySelf(groupbyOrder);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception thrown by any handler above ends up here and is shown as an error
                // message.
                await AlertDialog.ShowErrorMessage($"处理网店订单异常:{ex.Message}");
            }
        }

        /// <summary>
        /// 同意外卖退款
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task WeidianAcceptOrderReturn(TakeoutOrder order)
        {
            // Checks the network, shows a loading dialog, and asks the server to agree to the
            // return through TakeoutOrderReturn with the value 1.
            if (!BusinessConsts.Online)
            {
                await AlertDialog.ShowErrorMessage("网络异常，请检查网络");
                return;
            }

            await AlertDialog.ShowLoading("处理中...");
            await Invoke(async () =>
            {
                //同意退款
                Dictionary<string, object> data = await new TakeoutApi().TakeoutOrderReturn(order.Id, 1);
                // For this call, success is status "0", while the receive call treats "1" as
                // success. A missing key makes the dictionary lookup throw KeyNotFoundException.
                if (data["status"].ToString().Equals("0"))
                {
                    //先同意退单
                    if (data["applyStatus"].ToString().Equals("4"))
                    {
                        // An applyStatus of "4" makes the refund run at once. With check false,
                        // the online test, the return-status test and the express confirmation are
                        // skipped.
                        await WeidianAcceptOrderReturnApply(order, false);
                    }
                    //成功
                    await QueryOrders(-1);
                }
                else
                {
                    // The server text is read from "msg" or, failing that, "message"; when neither
                    // key exists, nothing is shown.
                    if (data.ContainsKey("msg"))
                    {
                        await AlertDialog.ShowErrorMessage(data["msg"].ToStr());
                    }
                    else if (data.ContainsKey("message"))
                    {
                        await AlertDialog.ShowErrorMessage(data["message"].ToStr());
                    }
                }
            }, null, async () =>
            {
                await AlertDialog.ClosingLoading();
            });
        }

        /// <summary>
        /// 同意接单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task WeidianAcceptOrder(TakeoutOrder order)
        {
            // The checks run in order: network, null order, then status 待接单. Any failure shows a
            // message and returns before any remote call.
            if (!BusinessConsts.Online)
            {
                await AlertDialog.ShowErrorMessage("网络异常，请检查网络");
                return;
            }

            if (order == null)
            {
                await AlertDialog.ShowErrorMessage("订单信息异常");
                return;
            }

            if (order.OrderStatus != TakeoutOrderStatus.待接单)
            {
                await AlertDialog.ShowErrorMessage($"[{order.OrderStatus.ToString()}]订单不允许接单");
                return;
            }

            string tips = $"微店订单-接单 tradeNo：{order.TradeNo}";
            await Invoke(async () =>
            {
                // The loading dialog opens inside Invoke and is closed by the last delegate.
                await AlertDialog.ShowLoading("处理中...");
                try
                {
                    Dictionary<string, object> data = await new TakeoutApi().TakeoutOrderReceive(order.Id);
                    // Success for the receive call is status "1".
                    if (data["status"].ToString().Equals("1"))
                    {
                        //接单成功
                        var localOrder = await OrderBusiness.Instance.GetOrderByTradeNo(order.TradeNo);
                        // A local order is created only when none with this TradeNo exists, so
                        // accepting twice does not record it twice. An existing one is only
                        // logged, with no message to the user.
                        if (localOrder.Count == 0)
                        {
                            // The returned "order" JSON is read twice: once as a dictionary for
                            // the four point and amount fields, each defaulting to 0 when absent,
                            // and once as a TakeoutOrder for its new status.
                            var requestOrder = JsonUtils.Deserialize<Dictionary<string, object>>(data["order"].ToString());

                            decimal prePoint = requestOrder.ContainsKey("prePoint") ? requestOrder["prePoint"].ToDecimal() : 0;
                            decimal addPoint = requestOrder.ContainsKey("addPoint") ? requestOrder["addPoint"].ToDecimal() : 0;
                            decimal aftPoint = requestOrder.ContainsKey("aftPoint") ? requestOrder["aftPoint"].ToDecimal() : 0;
                            decimal aftAmount = requestOrder.ContainsKey("aftAmount") ? requestOrder["aftAmount"].ToDecimal() : 0;

                            // The values are copied onto the list's order object before
                            // ConvertToOrder, so the conversion works from the updated object.
                            order.PrePoint = prePoint;
                            order.AddPoint = addPoint;
                            order.AftPoint = aftPoint;
                            order.AftAmount = aftAmount;


                            TakeoutOrder newOrder = JsonUtils.Deserialize<TakeoutOrder>(data["order"].ToString());

                            // Only OrderStatus is taken from newOrder here; newOrder itself is
                            // passed to TakeoutOrderFinished next to the converted object.
                            order.OrderStatus = newOrder.OrderStatus;

                            var result = await TakeoutOrderBusiness.ConvertToOrder(order);
                            if (result.Item1)
                            {
                                OrderObject orderObject = result.Item3;

                                Tuple<bool, string> finishedResult = await new TakeoutOrderBusiness().TakeoutOrderFinished(orderObject, newOrder);
                                if (finishedResult.Item1)
                                {
                                    //提示
                                    await AlertDialog.ShowInfoMessage("接单成功");
                                }
                                else
                                {
                                    LogUtil.Error(tips + " 接单成功  订单入库失败:" + finishedResult.Item2);
                                    await AlertDialog.ShowErrorMessage(finishedResult.Item2);
                                }
                            }
                            else
                            {
                                LogUtil.Error(tips + $" 接单成功  转换本地订单失败:" + result.Item2);
                                await AlertDialog.ShowErrorMessage($"转换本地订单失败:{result.Item2}");
                            }
                        }
                        else
                        {
                            LogUtil.Info($" 订单[{order.TradeNo}]在本地已存在");
                        }

                        // Reloads the current page whether or not a local order was created.
                        await QueryOrders(-1);
                    }
                    else
                    {
                        // When the server refuses, its "message" is both logged and shown.
                        LogUtil.Error($"{tips} 接单失败 {data["message"]}");
                        await AlertDialog.ShowErrorMessage(data["message"].ToStr());
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the remote call or the conversion are caught here and shown
                    // as a message.
                    await AlertDialog.ShowErrorMessage(e.Message);
                }
            }, null, async () =>
            {
                await AlertDialog.ClosingLoading();
            });
        }

        /// <summary>
        /// 外卖订单拒单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task WeidianRejectOrder(TakeoutOrder order)
        {
            // The rejection is done by TakeoutRejectDialog, which receives the order as its
            // "Order" parameter. The list reloads only when the dialog returns Yes.
            var rs = await AlertDialog.ShowDialog<TakeoutRejectDialog, DialogResult>(new Components.DialogCompOption()
            {
                Title = "拒单",
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object>() { { "Order", order } }
            });

            if (rs == DialogResult.Yes)
            {
                await QueryOrders(-1);
            }
        }

        /// <summary>
        /// 外卖订单发货
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public async Task WeidianDispatch(TakeoutOrder order)
        {
            // The dispatch is done by TakeoutDispatchDialog. On Yes the page shows success and
            // reloads the current page; any other result leaves the list as it is.
            DialogResult rs = await AlertDialog.ShowDialog<TakeoutDispatchDialog, DialogResult>(new Components.DialogCompOption()
            {
                Title = "微店订单-发货",
                Size = BootstrapBlazor.Components.Size.ExtraLarge,
                ComponentParamters = new Dictionary<string, object>() { { "Order", order } }
            });

            if (rs == DialogResult.Yes)
            {
                //成功
                await AlertDialog.ShowInfoMessage("发货成功");
                await QueryOrders(-1);
            }
        }

        /// <summary>
        /// 拼团订单发货
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public async Task GroupbyOrderDispatch(GroupbyOrder order)
        {
            // Uses the same dialog as the 微店 dispatch, with the 拼团 order as its "Order" parameter.
            DialogResult rs = await AlertDialog.ShowDialog<TakeoutDispatchDialog, DialogResult>(new Components.DialogCompOption()
            {
                Title = "拼团订单-发货",
                Size = BootstrapBlazor.Components.Size.ExtraLarge,
                ComponentParamters = new Dictionary<string, object>() { { "Order", order } }
            });

            if (rs == DialogResult.Yes)
            {
                //成功
                await Task.Delay(100);
                await AlertDialog.ShowInfoMessage("发货成功");
                // After a confirmed dispatch the 拼团 order is recorded locally through
                // GroupbyAcceptOrder, which also reloads the list.
                await GroupbyAcceptOrder(order);
            }
        }

        /// <summary>
        /// 外卖订单自提
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task WeidianReceiptBySelf(TakeoutOrder order)
        {
            // Pickup is done by TakeoutReceiptBySelfDialog. On Yes the page shows success and
            // reloads the current page.
            DialogResult rs = await AlertDialog.ShowDialog<TakeoutReceiptBySelfDialog, DialogResult>(new Components.DialogCompOption()
            {
                Title = "微店订单-自提",
                Size = BootstrapBlazor.Components.Size.ExtraLarge,
                ComponentParamters = new Dictionary<string, object>() { { "Order", order } }
            });

            if (rs == DialogResult.Yes)
            {
                //成功
                await AlertDialog.ShowInfoMessage("提货成功");
                await QueryOrders(-1);
            }
        }

        /// <summary>
        /// 拼团订单提货
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task GroupbyOrderReceiptBySelf(GroupbyOrder order)
        {
            // Same pickup dialog in Medium size. A confirmed pickup is recorded locally in the
            // same way as a dispatch.
            DialogResult rs = await AlertDialog.ShowDialog<TakeoutReceiptBySelfDialog, DialogResult>(new Components.DialogCompOption()
            {
                Title = "拼团订单-自提",
                Size = BootstrapBlazor.Components.Size.Medium,
                ComponentParamters = new Dictionary<string, object>() { { "Order", order } }
            });

            if (rs == DialogResult.Yes)
            {
                //成功
                await Task.Delay(100);
                await AlertDialog.ShowInfoMessage("提货成功");
                // Records the order locally and reloads the list, as after a 拼团 dispatch.
                await GroupbyAcceptOrder(order);
            }
        }

        /// <summary>
        /// 录入拼团订单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public async Task GroupbyAcceptOrder(GroupbyOrder order)
        {
            // Makes no remote call: it only creates a local order when none with this TradeNo
            // exists.
            string tips = $"拼团订单-接单 tradeNo：{order.TradeNo}";
            if (order == null)
            {
                await AlertDialog.ShowErrorMessage("订单信息异常");
                return;
            }

            await AlertDialog.ShowLoading("处理中...");
            // The last delegate closes the loading dialog and reloads the current page.
            await Invoke(async () =>
            {

                var localOrder = await OrderBusiness.Instance.GetOrderByTradeNo(order.TradeNo);
                // An order already stored under this TradeNo is only logged, so repeated dispatch
                // or pickup does not record it twice.
                if (localOrder.Count == 0)
                {
                    var result = await TakeoutOrderBusiness.ConvertToOrder(order);
                    if (result.Item1)
                    {
                        OrderObject orderObject = result.Item3;

                        // GroupbyOrderFinished receives both the converted local object and the
                        // original 拼团 order.
                        Tuple<bool, string> finishedResult = await new TakeoutOrderBusiness().GroupbyOrderFinished(orderObject, order);
                        if (finishedResult.Item1)
                        {
                            //提示
                            await AlertDialog.ShowInfoMessage("接单成功");
                        }
                        else
                        {
                            LogUtil.Error(tips + " 接单成功  订单入库失败:" + finishedResult.Item2);
                            await AlertDialog.ShowErrorMessage(finishedResult.Item2);
                        }
                    }
                    else
                    {
                        LogUtil.Error(tips + $" 接单成功  转换本地订单失败:" + result.Item2);
                        await AlertDialog.ShowErrorMessage($"转换本地订单失败:{result.Item2}");
                    }
                }
                else
                {
                    LogUtil.Info(tips + $" 订单[{order.TradeNo}]在本地已存在");
                }
            }, null, async () =>
            {
                await AlertDialog.ClosingLoading();
                await QueryOrders(-1);
            });
        }

        /// <summary>
        /// 同意外卖退单申请
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task WeidianAcceptOrderReturnApply(TakeoutOrder order, bool check = true)
        {
            // With check true, the network, the return status and, for returned goods, the express
            // details are checked. WeidianAcceptOrderReturn passes false to skip all of them.
            if (check && !BusinessConsts.Online)
            {
                await AlertDialog.ShowErrorMessage("网络异常，请检查网络");
                return;
            }

            string tips = $"微店订单-同意退款 tradeNo：{order.TradeNo}";
            try
            {
                if (check)
                { 
                    // Only orders in 退单确认 or 退货退款已审核 may be refunded on the checked path.
                    if (order.ReturnStatus != TakeoutOrderReturnStatus.退单确认 && order.ReturnStatus != TakeoutOrderReturnStatus.退货退款已审核)
                    {
                        await AlertDialog.ShowErrorMessage($"[ {order.ReturnStatus.ToString()} ]订单不允许退款");
                        return;
                    }

                    // When goods are sent back, the express name and tracking number are shown for
                    // confirmation, and the refund goes ahead only on "确认".
                    if (order.ReturnStatus == TakeoutOrderReturnStatus.退货退款已审核)
                    {
                        //弹出快递信息
                        StringBuilder sb = new StringBuilder();

                        sb.AppendLine($"快递名称：{order.ExpressName}");
                        sb.AppendLine("");
                        sb.AppendLine($"快递单号：{order.DeliveryNo}");

                        var confirmResult = await AlertDialog.ShowConfirm(sb.ToString(), "确认快递信息",
                                true, true, BootstrapBlazor.Components.Size.Small, "确认", "取消");
                        if (confirmResult != DialogResult.Yes)
                        {
                            return;
                        }
                    }
                }

                // ConfirmRefund reports its own failures as messages without throwing, so the
                // reload below also runs after a refused or failed refund.
                await ConfirmRefund(order, tips);

                await QueryOrders(-1);
            }
            catch (Exception e)
            {
                // Exceptions are logged with the TradeNo and shown as a refund failure.
                LogUtil.Error(e, $"外卖订单[{order.TradeNo}]同意退款失败");
                await AlertDialog.ShowErrorMessage($"同意退款失败:{e.Message}");
            }
        }

        private async Task ConfirmRefund(TakeoutOrder order, string tips)
        {
            // Asks the server to approve the refund. On status "0" the order is turned into a
            // local return document by negating every quantity and amount.
            Dictionary<string, object> data = await new TakeoutApi().TakeoutOrderReturnApply(order.Id);
            if (data["status"].ToString().Equals("0"))
            {
                //先将线上订单转为本地订单
                var orderResult = await TakeoutOrderBusiness.ConvertToOrder(order);
                if (orderResult.Item1)
                {
                    OrderObject orderObject = orderResult.Item3;

                    // Marks the converted order as a 退货 entry with payment already finished.
                    orderObject.CashierAction = CashierAction.退货;
                    orderObject.OrderStatus = OrderStatus.HandOrder;
                    orderObject.PaymentStatus = OrderPaymentStatus.Finished;

                    // TotalQuantity is negated directly, while Amount and ReceivableAmount are
                    // recomputed from item sums.
                    orderObject.TotalQuantity = 0M - orderObject.TotalQuantity;
                    // The sum is taken before the item loop below negates each item. Items of 12
                    // and 8 give -20; moving this after the loop would sum -20 and flip it to +20.
                    orderObject.Amount = 0M - orderObject.Items.Sum(x => x.Amount);
                    orderObject.DiscountAmount = 0M - orderObject.DiscountAmount;

                    orderObject.ReceivableAmount = 0M - orderObject.Items.Sum(x => x.ReceivableAmount);

                    orderObject.PaidAmount = 0M - orderObject.PaidAmount;

                    orderObject.ReceivedAmount = 0M - orderObject.ReceivedAmount;

                    orderObject.AddPoint = 0M - orderObject.AddPoint;

                    // Each payment's amounts are negated and its RefundAmount is set to 0.
                    foreach (OrderPay item in orderObject.Pays)
                    {
                        item.Amount = 0M - item.Amount;
                        item.InputAmount = 0M - item.InputAmount;
                        item.PaidAmount = 0M - item.PaidAmount;
                        item.RefundAmount = 0M;
                    }

                    // Summed after negation, so the result is negative: payments of 15 with
                    // IncomeFlag 1 and 5 with IncomeFlag 0 give -15.
                    orderObject.RealPayAmount = orderObject.Pays.FindAll(x => x.IncomeFlag == 1)
                                                .Sum(x => x.PaidAmount);

                    foreach (OrderItem item in orderObject.Items)
                    {
                        item.CashierAction = CashierAction.退货;

                        item.RefundQuantity = 0M;
                        item.RefundAmount = 0M;

                        // Each item's quantity and amounts become negative, so 3 units at 24
                        // become -3 and -24.
                        item.Quantity = 0M - item.Quantity;
                        item.Amount = 0M - item.Amount;
                        item.ReceivableAmount = 0M - item.ReceivableAmount;
                        item.TotalReceivableAmonut = 0M - item.TotalReceivableAmonut;
                        item.AddPoint = 0M - item.AddPoint;

                        foreach (var itemPay in item.ItemPayList)
                        {
                            // Each payment share on the item is negated in the same way.
                            itemPay.ShareAmount = 0M - itemPay.ShareAmount;
                        }

                        if (item.Flavors != null && item.Flavors.Count > 0)
                        {
                            // Flavor quantity is recomputed from BaseQuantity and the item
                            // quantity, already negated above, and stamped with the current time
                            // and worker.
                            foreach (FlavorItem flavorItem in item.Flavors)
                            {
                                // With BaseQuantity 2 and an item quantity of 3, negated to -3,
                                // the flavor quantity becomes -6.
                                flavorItem.Quantity = flavorItem.BaseQuantity * item.Quantity;

                                flavorItem.CreateDate = DateTimeUtil.GetNowFormat();
                                flavorItem.CreateUser = BusinessConsts.Worker.No;
                            }
                        }

                        //退货没有数量 不退促销活动
                        if (item.Quantity != 0 && item.Promotions != null && item.Promotions.Count > 0)
                        {
                            // Each promotion's Amount and DiscountAmount are negated and stamped
                            // with the current time and worker number, like the flavors.
                            foreach (PromotionItem promotionItem in item.Promotions)
                            {
                                promotionItem.Amount = 0M - promotionItem.Amount;
                                promotionItem.DiscountAmount = 0M - promotionItem.DiscountAmount;

                                promotionItem.CreateDate = DateTimeUtil.GetNowFormat();
                                promotionItem.CreateUser = BusinessConsts.Worker.No;
                            }
                        }
                    }

                    //生成退货单
                    Tuple<bool, string> result = await new TakeoutOrderBusiness().TakeoutOrderFinished(orderObject, order);
                    // Failures on this path are shown with ShowInfoMessage rather than an error
                    // dialog.
                    if (result.Item1)
                    {
                        //提示
                        await AlertDialog.ShowInfoMessage("退货成功");
                    }
                    else
                    {
                        LogUtil.Error(tips + " 退货成功  订单入库失败:" + result.Item2);
                        await AlertDialog.ShowInfoMessage(result.Item2);
                    }

                }
                else
                {
                    LogUtil.Error(tips + $" 退货成功  转换本地订单失败:" + orderResult.Item2);
                    await AlertDialog.ShowInfoMessage($"转换本地订单失败:{orderResult.Item2}");
                }
            }
            else
            {
                // A refusal shows the server's "msg" or, failing that, "message"; with neither
                // key, nothing is shown.
                if (data.ContainsKey("msg"))
                {
                    await AlertDialog.ShowErrorMessage(data["msg"].ToStr());
                }
                else if (data.ContainsKey("message"))
                {
                    await AlertDialog.ShowErrorMessage(data["message"].ToStr());
                }
            }
        }
#nullable disable

        /// <summary>
        /// 补打小票
        /// </summary>
        /// <returns></returns>
        private async Task RePrint()
        {
            //查询本地是否存在订单

            if (currentSelected == null)
            {
                // Reprinting needs a selected row; with none, the user is told to choose an order.
                await AlertDialog.ShowErrorMessage("请选择订单");
                return;
            }

            // 微店 orders can be reprinted only in 已接单, 已发货, 待自提 or 已完成, or with return status 退单完成.
            // 拼团 rows have no status check.
            if (currentSelected is TakeoutOrder takeoutOrder)
            {
                if (takeoutOrder.OrderStatus == TakeoutOrderStatus.已接单 ||
                    takeoutOrder.OrderStatus == TakeoutOrderStatus.已发货 ||
                    takeoutOrder.OrderStatus == TakeoutOrderStatus.待自提 ||
                    takeoutOrder.OrderStatus == TakeoutOrderStatus.已完成 ||
                    takeoutOrder.ReturnStatus == TakeoutOrderReturnStatus.退单完成)
                {
                    await Invoke(async () =>
                    {
                        //查询订单
                        OrderObject order = await OrderBusiness.Instance.BuilderOrderObject(null, takeoutOrder.TradeNo);
                        // The ticket is built from the local order found by TradeNo. The lookup is
                        // null when the order was never recorded on this device.
                        if (order == null)
                        {
                            await AlertDialog.ShowErrorMessage($"订单[ {takeoutOrder.TradeNo} ]在本地不存在");
                            return;
                        }

                        // Sets the RePrint flag on the local object before it is passed to the
                        // printer helper.
                        order.RePrint = true;
                        PrintHelper.PrintTakeoutOrderTicket(PrintTicketEnum.微信订单小票, order, takeoutOrder);

                        await AlertDialog.ShowInfoMessage("开始打印小票");

                    }, null, null);
                }
                else
                {
                    await AlertDialog.ShowInfoMessage($"[{takeoutOrder.OrderStatus.ToString()}]单据不允许补打");
                }
            }
            else if (currentSelected is GroupbyOrder groupbyOrder)
            {
                // 拼团 rows go straight to the local lookup and the printer, without any status
                // test.
                await Invoke(async () =>
                {
                    //查询订单
                    OrderObject order = await OrderBusiness.Instance.BuilderOrderObject(null, groupbyOrder.TradeNo);
                    if (order == null)
                    {
                        await AlertDialog.ShowErrorMessage($"订单[ {groupbyOrder.TradeNo} ]在本地不存在");
                        return;
                    }

                    order.RePrint = true;
                    PrintHelper.PrintGroupbyOrderTicket(PrintTicketEnum.微信订单小票, order, groupbyOrder);

                    await AlertDialog.ShowInfoMessage("开始打印小票");

                }, null, null);
            }
        }

        /// <summary>
        /// 补录外卖订单
        /// </summary>
        /// <returns></returns>
        private async Task OnRepairOrder()
        {
            // Back-filling turns the selected online order into a local sales order when it is
            // missing locally; it needs a selected row.
            if (currentSelected == null)
            {
                await AlertDialog.ShowErrorMessage("请选择订单");
                return;
            }

            if (currentSelected is TakeoutOrder takeoutOrder)
            {
                // Back-fill accepts fewer 微店 statuses than reprint: 待自提 and 退单完成 are not allowed
                // here.
                if (takeoutOrder.OrderStatus == TakeoutOrderStatus.已接单 ||
                   takeoutOrder.OrderStatus == TakeoutOrderStatus.已发货 ||
                   takeoutOrder.OrderStatus == TakeoutOrderStatus.已完成)
                {
                    var localOrder = await OrderBusiness.Instance.GetOrderByTradeNo(takeoutOrder.TradeNo);
                    // An existing local order with this TradeNo blocks the back-fill, so the same
                    // sale is not stored twice.
                    if (localOrder.Count > 0)
                    {
                        await AlertDialog.ShowErrorMessage($"微店订单[{takeoutOrder.TradeNo}] 已存在");
                        return;
                    }

                    var result = await TakeoutOrderBusiness.ConvertToOrder(takeoutOrder);
                    if (result.Item1)
                    {
                        //添加本地订单
                        OrderObject orderObject = result.Item3;
                        // Records the order locally through TakeoutOrderFinished, passing the same
                        // list object twice, as converted order and as source.
                        Tuple<bool, string> finishedResult = await new TakeoutOrderBusiness().TakeoutOrderFinished(orderObject, takeoutOrder);
                        if (finishedResult.Item1)
                        {
                            //提示
                            await AlertDialog.ShowInfoMessage("已成功转为本地销售订单");
                        }
                        else
                        {
                            LogUtil.Error("微店订单补单失败  订单入库异常:" + finishedResult.Item2);
                            await AlertDialog.ShowErrorMessage("补单失败:" + finishedResult.Item2);
                        }
                    }
                    else
                    {
                        LogUtil.Error("微店订单补单失败  转换本地订单异常:" + result.Item2);
                        await AlertDialog.ShowErrorMessage($"转换本地订单失败:{result.Item2}");
                    }
                }
                else
                {
                    await AlertDialog.ShowErrorMessage($"[{takeoutOrder.OrderStatus.ToString()}]单据不允许补单");
                }
            }
            else if (currentSelected is GroupbyOrder groupbyOrder)
            {
                // 拼团 orders can be back-filled only in 待收货, 已收货 or 已完成.
                if (groupbyOrder.GroupOrderStatus == GroupbyOrderStatus.待收货 ||
                    groupbyOrder.GroupOrderStatus == GroupbyOrderStatus.已收货 ||
                    groupbyOrder.GroupOrderStatus == GroupbyOrderStatus.已完成)
                {
                    // An existing local order with this TradeNo blocks the 拼团 back-fill as well.
                    var localOrder = await OrderBusiness.Instance.GetOrderByTradeNo(groupbyOrder.TradeNo);
                    if (localOrder.Count > 0)
                    {
                        await AlertDialog.ShowErrorMessage($"拼团订单[{groupbyOrder.TradeNo}] 已存在");
                        return;
                    }

                    var result = await TakeoutOrderBusiness.ConvertToOrder(groupbyOrder);
                    if (result.Item1)
                    {
                        //添加本地订单
                        OrderObject orderObject = result.Item3;
                        // Records the 拼团 order locally through GroupbyOrderFinished, after the
                        // same conversion as the 微店 path.
                        Tuple<bool, string> finishedResult = await new TakeoutOrderBusiness().GroupbyOrderFinished(orderObject, groupbyOrder);
                        if (finishedResult.Item1)
                        {
                            //提示
                            await AlertDialog.ShowInfoMessage("已成功转为本地销售订单");
                        }
                        else
                        {
                            LogUtil.Error("拼团订单补单失败  订单入库异常:" + finishedResult.Item2);
                            await AlertDialog.ShowErrorMessage("补单失败:" + finishedResult.Item2);
                        }
                    }
                    else
                    {
                        LogUtil.Error("拼团订单补单失败  转换本地订单异常:" + result.Item2);
                        await AlertDialog.ShowErrorMessage($"转换本地订单失败:{result.Item2}");
                    }
                }
                else
                {
                    await AlertDialog.ShowErrorMessage($"[{groupbyOrder.GroupOrderStatus.ToString()}]单据不允许补单");
                }
            }
        }

        /// <summary>
        /// The numbers are sent as the status to GroupByOrderList. 待处理 is never sent, because it
        /// uses the undealt endpoint, and None is not offered.
        /// </summary>
        public enum GroupbyTypeEnum
        {
            None = -1,
            待处理 = 1,
            已发货 = 2,
            已收货 = 3
        }

        /// <summary>
        /// The numbers are sent as the status to TakeoutOrderList. 待处理 and 退单申请 use their own
        /// endpoints, and 待发货, 已退单 and None are not in the offered list.
        /// </summary>
        public enum TakeoutTypeEnum
        {
            None = 0,
            待处理 = 2,
            待发货 = 3,
            已发货 = 4,
            已取消 = -1,
            已完成 = 5,
            已退单 = 6,
            待自提 = 11,
            退单申请 = 12
        }

        /// <summary>
        /// Selects the order source. 0 is the field default, so 微店 is shown first.
        /// </summary>
        public enum TicketSourceEnum
        {
            微店 = 0,
            拼团 = 1
        }
    }
}
