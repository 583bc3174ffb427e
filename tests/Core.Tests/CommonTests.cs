/*
 * Unit checks for shared helpers, each test building its own input and comparing the helper's
 * result with a fixed value, with no state shared between tests. The helpers are text encrypted by
 * one helper and decrypted by another under a store key, password and text hashing, decimal
 * rounding and yuan-to-fen conversion, reading a frame from a scale stream, week bounds, order
 * JSON and deep copy, and the payment callback's signature check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using VelviNix;

namespace Core.Tests;

public class CommonTests
{
    [Fact]
    public void StoreConfig_DesRoundTrip_WithSaltAndStoreIdKey()
    {
        var json = "{\"expireDate\":\"2030-01-01\",\"门店\":\"测试\"}";
        // The key is a fixed prefix followed by the store id, so the same cipher under another
        // store id must not decrypt back to the JSON, as the last assertion checks.
        var key = "salt-01" + "1001";
        var cipher = DesUtils.EncryptString(json, key);

        // The cipher text comes back as upper-case hex digits only.
        Assert.Matches("^[0-9A-F]+$", cipher);
        Assert.Equal(json, SecurityUtil.DesDecrypt(key, cipher));
        Assert.NotEqual(json, SecurityUtil.DesDecrypt("salt-01" + "1002", cipher));
    }

    [Fact]
    public void Md5_And_BCrypt_AsLoginAndSignatureUseThem()
    {
        // The hash is compared as 32 upper-case hex digits, so a lower-case result would fail.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", SecurityUtil.ToMD5("abc"));

        var hash = SecurityUtil.BCryptEncrypt("123456");
        Assert.True(SecurityUtil.VerifyBCryptEncrypt("123456", hash));
        Assert.False(SecurityUtil.VerifyBCryptEncrypt("654321", hash));
        // A string that is not a BCrypt hash gives false rather than an exception.
        Assert.False(SecurityUtil.VerifyBCryptEncrypt("123456", "not-a-bcrypt-hash"));
    }

    [Fact]
    public void Rounding_IsHalfAwayFromZero_AndFenConversion()
    {
        // Half away from zero: 2.345 goes up to 2.35 and -2.345 down to -2.35, where banker's
        // rounding would give 2.34 for the first.
        Assert.Equal(2.35m, DecimalUtils.ToRound(2.345m, 2));
        Assert.Equal(-2.35m, (-2.345m).ToRound(2));
        // Decimal equality ignores scale, so this passes whether or not the result carries the
        // trailing zero.
        Assert.Equal(10.10m, 10.1m.ToRound(2));
        // 12.34 yuan times 100 gives 1234 fen as an int.
        Assert.Equal(1234, DecimalUtils.Yuan2FenToInt(12.34m));
    }

    [Fact]
    public void YTScale_ReadStartedMidFrame_FindsTheNextFrame()
    {
        byte[] frame = [0x55, 0xAA, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08];
        // The stream opens with the last three bytes of a cut-off frame and then holds two whole
        // frames; the reader has to skip the three and return the first whole 10-byte frame.
        var stream = new System.IO.MemoryStream([0x06, 0x07, 0x08, .. frame, .. frame]);

        Assert.Equal(frame, SteelyardReadUtil.YTReader(stream));
    }

    [Fact]
    public void ThisWeek_RunsMondayToSunday_AlsoOnASunday()
    {
        // A Sunday ends its week: the week starts on the Monday six days before and ends on that
        // Sunday, and from that Monday the end is the same Sunday.
        var sunday = new DateTime(2026, 12, 13);
        Assert.Equal(new DateTime(2026, 12, 7), DateTimeUtil.GetTimeStartByType(DateTimeUtil.DataTimeType.Week, sunday));
        Assert.Equal(sunday, DateTimeUtil.GetTimeEndByType(DateTimeUtil.DataTimeType.Week, sunday));
        Assert.Equal(new DateTime(2026, 12, 13), DateTimeUtil.GetTimeEndByType(DateTimeUtil.DataTimeType.Week, new DateTime(2026, 12, 7)));
    }

    [Fact]
    public void Order_JsonRoundTrip_And_DeepClone()
    {
        var order = new OrderObject
        {
            TradeNo = "T0001",
            TotalQuantity = 1.5m,
            OrderStatus = DALLALIN.RENRIRA.Android.Model.OrderStatus.已完成,
            Items = new List<OrderItem> { new OrderItem { ProductName = "苹果", Quantity = 1.5m, Price = 9.9m } }
        };

        // the status is stored as its number, and read back under its alias name
        Assert.Contains("\"orderStatus\":4", JsonUtils.Serialize(order));
        // Deserializing the extension method's output has to restore the status, trade number,
        // quantity and the single item.
        var back = JsonUtils.Deserialize<OrderObject>(order.Serialize());
        Assert.Equal(DALLALIN.RENRIRA.Android.Model.OrderStatus.已完成, back.OrderStatus);
        Assert.Equal("T0001", back.TradeNo);
        Assert.Equal(1.5m, back.TotalQuantity);
        Assert.Equal("苹果", back.Items.Single().ProductName);

        // The clone's item is changed and a line is added; the original keeping one item at 1.5
        // shows that the list and its items are copied, not shared.
        var clone = order.DeepCloneByEmit();
        clone.Items[0].Quantity = 3m;
        clone.Items.Add(new OrderItem());
        Assert.Equal(1.5m, order.Items.Single().Quantity);
    }

    [Fact]
    public void PaymentCallback_SignCheck_RejectsTamperedFields()
    {
        var callback = new CallBackParam
        {
            merchant_code = "M001",
            order_no = "P1",
            out_trade_no = "T0001",
            pay_time = "2026-01-01 10:00:00",
            status = OrderStaus.PaySuccess,
            amount = 990,
            pay_way = (int)PayWay.WX,
        };
        // The sorted dictionary holds the callback's fields under their names, in sorted key
        // order, each value as the string its field holds.
        var signed = new SortedDictionary<string, string>
        {
            ["amount"] = "990", ["merchant_code"] = "M001", ["order_no"] = "P1", ["out_trade_no"] = "T0001",
            ["pay_time"] = "2026-01-01 10:00:00", ["pay_way"] = "1", ["status"] = "1",
        };
        callback.sign = Signer.Sign(signed, "aes-key");

        // An untouched callback passes the check without throwing; changing the amount afterwards
        // makes the same check throw.
        callback.CheckSign("aes-key");
        callback.amount = 1;
        Assert.Throws<VelviNixException>(() => callback.CheckSign("aes-key"));
    }
}
