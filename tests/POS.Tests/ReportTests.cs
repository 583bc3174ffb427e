using Bunit;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace POS.Tests;

/// <summary>H reports, L1/L2 shift over and F deposits, over sales saved as the checkout saves them (OrderBusiness.OrderObjectFinished).</summary>
[Collection("pos")]
public class ReportTests(PosApp app)
{
    /// <summary>A cash sale of the given products, paid in full, finished through OrderBusiness.</summary>
    static Task<OrderObject> CashSale(params (string name, decimal qty)[] lines) => CashSale(0, lines);

    /// <summary>The same, with part of the first line deposited at checkout (F3).</summary>
    static async Task<OrderObject> CashSale(decimal deposit, params (string name, decimal qty)[] lines)
    {
        var ob = OrderBusiness.Instance;
        var order = ob.NewOrderObject();
        foreach (var (name, qty) in lines)
        {
            var item = ob.NewOrderItem(order, ProductBusiness.Instance.GetPosCanSaleProduct().First(p => p.Name == name), OrderItemJoinType.PLU);
            item.Quantity = qty;
            item.DepositQuantity = order.Items.Count == 0 ? deposit : 0;
            order.Items.Add(item);
            OrderBusiness.Calculate(item);
        }
        OrderBusiness.Calculate(order);
        var pay = ob.OrderPaySetValue(new OrderPay { No = "01", Amount = order.ReceivableAmount, PaidAmount = order.ReceivableAmount }, order).Item3;
        order.Pays.Add(pay);
        order.PaidAmount = order.ReceivedAmount = pay.PaidAmount;
        var r = await ob.OrderObjectFinished(order);
        Assert.True(r.Item1, r.Item2);
        return order;
    }

    [Fact]
    public async Task Sale_reports_and_the_store_summary_agree_with_the_sales()
    {
        await app.FirstRun;
        var sale = await CashSale(("可乐330ml", 2), ("薯片70g", 1));
        var today = new ReportSaleSummaryStoreParam { begin = DateTime.Today, end = DateTime.Today.AddDays(1).AddSeconds(-1) };
        var store = (await ReportBusiness.Instance.QueryReportSaleSummaryStore(1, 30, today)).Single();
        var items = await OrderBusiness.Instance.Query<OrderItem>("select * from pos_order_item");
        Assert.Equal(items.Sum(i => i.TotalReceivableAmonut), store.totalReceivableAmount);
        Assert.Equal(store.quantity + store.giftQuantity + store.returnQuantity, store.subQuantity);
        var brands = await ReportBusiness.Instance.QueryReportSaleSummaryBrand(1, 30, new ReportSaleSummaryBrandParam { begin = today.begin, end = today.end });
        Assert.Equal(store.totalReceivableAmount, brands.Item3.totalReceivableAmount);

        using var s = app.Open();
        s.Until(() => s.Nav.Uri.EndsWith("/index"));
        s.Nav.NavigateTo("report-salelist");
        s.Until(() => s.Main.Markup.Contains(sale.TradeNo));
        s.Nav.NavigateTo("report-salesum-index/5");
        s.Until(() => s.Main.Markup.Contains("示例一店") && s.Main.Markup.Contains($"<td>{store.subAmount}</td>"));
        s.Nav.NavigateTo("report-productsale");
        s.Until(() => s.Main.Markup.Contains(sale.TradeNo) && s.Main.Markup.Contains("可乐330ml"));
        s.Nav.NavigateTo("report-payflow-index/1");
        s.Until(() => s.Main.Markup.Contains(sale.TradeNo) && s.Main.Markup.Contains("销售"));
        s.Nav.NavigateTo("index");
    }

}
