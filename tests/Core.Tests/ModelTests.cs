using System;
using System.Collections.Generic;
using System.Linq;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using Newtonsoft.Json;

namespace Core.Tests;

public class ModelTests
{
    [Fact]
    public void ApiReply_Envelope_And_PagerList_AsBaseApiReadsThem()
    {
        var ok = "{\"code\":0,\"msg\":\"\",\"data\":{\"totalCount\":2,\"list\":[{\"no\":\"01\",\"name\":\"现金\"},{\"no\":\"04\",\"name\":\"支付宝\"}]}}";
        Assert.Equal(0, JsonConvert.DeserializeObject<BaseResponse>(ok).Code);
        var page = JsonConvert.DeserializeObject<ApiResponse<BasePagerResponseData<PayMode>>>(ok).Data;
        Assert.Equal(2, page.totalCount);
        Assert.Equal(new[] { "01", "04" }, page.ListData.Select(x => x.No));

        var fail = JsonConvert.DeserializeObject<BaseResponse>("{\"code\":500,\"msg\":\"签名错误\"}");
        Assert.Equal(500, fail.Code);
        Assert.Equal("签名错误", fail.Msg);
    }

    [Fact]
    public void RequestEnvelope_SendsTimestampInTheSignedFormat()
    {
        var json = JsonConvert.SerializeObject(new RequestModel
        {
            app_key = "k", data = "{}", format = "json", name = "ruok", sign = "S", version = "1.0",
            timestamp = new DateTime(2026, 12, 13, 9, 5, 6)
        });
        Assert.Contains("\"timestamp\":\"2026-12-13 09:05:06\"", json);
        Assert.Contains("\"app_key\":\"k\"", json);
    }

    [Fact]
    public void Order_WithItemsAndPays_KeepsStoredStatusNumberUnderAliasNames()
    {
        var order = new OrderObject
        {
            TradeNo = "T0002",
            OrderStatus = OrderStatus.FINISHED,
            Items = new List<OrderItem> { new OrderItem { ProductName = "牛奶", Quantity = 2m, Price = 3.5m } },
            Pays = new List<OrderPay> { new OrderPay { PayNo = "P1", PaidAmount = 7m } }
        };

        var json = JsonUtils.Serialize(order);
        Assert.Contains("\"orderStatus\":4", json);
        var back = JsonUtils.Deserialize<OrderObject>(json);
        Assert.Equal(OrderStatus.已完成, back.OrderStatus);
        Assert.Equal(2m, back.Items.Single().Quantity);
        Assert.Equal(7m, back.Pays.Single().PaidAmount);
    }

    [Theory]
    [InlineData(typeof(ModuleKeyCode))]
    [InlineData(typeof(PrintTicketEnum))]
    [InlineData(typeof(PrintTicketType))]
    [InlineData(typeof(PayParameterSignEnum))]
    [InlineData(typeof(LogAction))]
    public void EnumsStoredOrMatchedByName_GiveBackTheNameTheDataCarries(Type enumType)
    {
        foreach (var name in Enum.GetNames(enumType))
        {
            Assert.True(Enum.TryParse(enumType, name, out var value));
            Assert.Equal(name, value.ToString());
        }
    }
}
