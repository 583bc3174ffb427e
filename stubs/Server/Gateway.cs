// Stand-in for the scan-to-pay gateway that VelviNixApi calls (/Trade/BarcodePay, QueryOrder, Refund, QueryRefundOrder).
// Request: the param fields (JSON object or form-encoded) plus sign over "k=v&..." of the non-empty fields sorted by name,
// either SHA256withRSA (Base64) with the merchant's rsa_privatekey (PKCS#8, Base64) as RequestSender signs,
// or MD5 hex of that string + "&key=" + aes_secret.
// Reply: {resp_code, resp_msg, result_code, result_msg, order_no, ..., sign} signed the MD5 way with aes_secret.
// Payment codes are the seed's payer wallets (payPayers); pay_way 1 = WeChat, 2 = Alipay, 3 = UnionPay.
// A payer with confirmSeconds must type the wallet password: the trade stays USERPAYING (nothing charged) until a QueryOrder
// at least confirmSeconds after the scan, which charges the wallet then (PYSUCCESS, or PYFAILED when the balance is short).
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RENRIRA.Server;

public class Gateway(Backend backend)
{
    public static string SignString(JObject o) => string.Join("&", o.Properties().Where(p => p.Name != "sign" && !string.IsNullOrEmpty(J.Str(p.Value)))
        .OrderBy(p => p.Name, StringComparer.Ordinal).Select(p => p.Name + "=" + J.Str(p.Value)));
    public static string Md5Sign(JObject o, string aes) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(SignString(o) + "&key=" + aes))).ToLowerInvariant();

    static bool Verify(JObject req, JObject merchant)
    {
        var sign = req.S("sign") ?? "";
        if (string.Equals(sign, Md5Sign(req, merchant.S("aes_secret")), StringComparison.OrdinalIgnoreCase)) return true;
        try
        {
            using var rsa = RSA.Create();
            rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(merchant.S("rsa_privatekey")), out _);
            return rsa.VerifyData(Encoding.UTF8.GetBytes(SignString(req)), Convert.FromBase64String(sign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
        catch (Exception e) when (e is FormatException or CryptographicException or ArgumentException) { return false; }
    }

    static JObject Parse(string body)
    {
        if (body.TrimStart().StartsWith('{')) return JObject.Parse(body);
        var o = new JObject();
        foreach (var kv in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var i = kv.IndexOf('=');
            o[Uri.UnescapeDataString(i < 0 ? kv : kv[..i])] = i < 0 ? "" : Uri.UnescapeDataString(kv[(i + 1)..].Replace('+', ' '));
        }
        return o;
    }

    static int PayWay(string code) => code[..2] switch { "62" => 3, var p when p.CompareTo("25") >= 0 && p.CompareTo("30") <= 0 => 2, var p when p[0] == '1' => 1, _ => 0 };

    public JObject Handle(string op, string body)
    {
        JObject req;
        try { req = Parse(body); } catch (Exception) { return new JObject { ["resp_code"] = "-1", ["resp_msg"] = "请求格式错误" }; }
        lock (backend.Gate)
        {
            var merchant = backend.Col("paySettings").Rows().Select(p => JObject.Parse(p.S("pbody") ?? "{}")).FirstOrDefault(b => b.Is("merchant_code", req.S("merchant_code")));
            if (merchant == null) return new JObject { ["resp_code"] = "-1", ["resp_msg"] = "商户不存在" };
            if (!Verify(req, merchant)) return new JObject { ["resp_code"] = "-1", ["resp_msg"] = "签名错误" };
            var reply = op switch
            {
                "BarcodePay" => Pay(req),
                "QueryOrder" => Order(req.S("out_trade_no")) is { } o ? Result(Confirm(o), "merchant_code", "out_trade_no", "order_no", "pay_time", "status", "amount", "pay_way") : Refuse("订单不存在"),
                "Refund" => Refund(req),
                "QueryRefundOrder" => backend.Col("payRefunds").Rows().FirstOrDefault(x => x.Is("out_refund_no", req.S("out_refund_no"))) is { } rf
                    ? Result(rf, "status", "order_no", "out_trade_no", "refund_no", "out_refund_no", "refund_amount", "total_amount", "refund_time") : Refuse("退款单不存在"),
                _ => new JObject { ["resp_code"] = "-1", ["resp_msg"] = $"不支持的接口{op}" }
            };
            reply["resp_code"] ??= "0";
            reply["resp_msg"] ??= "success";
            reply["sign"] = Md5Sign(reply, merchant.S("aes_secret"));
            return reply;
        }
    }

    static JObject Refuse(string msg, JObject o = null) { o ??= new JObject(); o["result_code"] = "-1"; o["result_msg"] = msg; return o; }
    static JObject Result(JObject rec, params string[] keys)
    {
        var o = new JObject { ["result_code"] = "0", ["result_msg"] = "成功" };
        foreach (var k in keys) o[k] = rec[k];
        return o;
    }

    JObject Order(string no) => backend.Col("payments").Rows().FirstOrDefault(p => p.Is("out_trade_no", no) || p.Is("order_no", no));

    JObject Pay(JObject req)
    {
        string code = req.S("auth_code") ?? "", no = req.S("out_trade_no");
        var amount = (int)req.M("amount");
        if (string.IsNullOrEmpty(no) || amount <= 0) return Refuse("订单号或金额无效");
        if (Order(no) is { } done) return Result(done, "out_trade_no", "order_no", "status");
        if (code.Length < 16 || code.Length > 24 || !code.All(char.IsDigit) || PayWay(code) == 0) return Refuse("付款码格式错误");
        var payer = backend.Col("payPayers").Rows().FirstOrDefault(p => p.Is("authCode", code));
        if (payer == null) return Refuse("付款码无效或已过期,请刷新后重试", new JObject { ["out_trade_no"] = no, ["status"] = "PYFAILED" });
        var ok = payer.M("balance") >= amount;
        var waiting = ok && payer.M("confirmSeconds") > 0;
        var rec = new JObject
        {
            ["order_no"] = "G" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + Random.Shared.Next(100, 999), ["out_trade_no"] = no, ["merchant_code"] = req["merchant_code"], ["amount"] = amount,
            ["auth_code"] = code, ["pay_way"] = PayWay(code), ["pay_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["status"] = waiting ? "USERPAYING" : ok ? "PYSUCCESS" : "PYFAILED", ["refunded"] = 0,
            ["confirm_at"] = waiting ? DateTime.Now.AddSeconds((double)payer.M("confirmSeconds")).Ticks : 0
        };
        backend.Col("payments").Add(rec);
        if (!ok) return Refuse("余额不足", Result(rec, "out_trade_no", "order_no", "status"));
        if (waiting) { var r = Result(rec, "out_trade_no", "order_no", "status"); r["result_msg"] = "用户支付中,需要输入密码"; return r; }
        payer["balance"] = payer.M("balance") - amount;
        return Result(rec, "out_trade_no", "order_no", "status");
    }

    /// <summary>A trade waiting for the payer's password is settled once the payer has had confirmSeconds to type it.</summary>
    JObject Confirm(JObject o)
    {
        if (o.S("status") != "USERPAYING" || DateTime.Now.Ticks < (long)o.M("confirm_at")) return o;
        var payer = backend.Col("payPayers").Rows().First(p => p.Is("authCode", o.S("auth_code")));
        var ok = payer.M("balance") >= o.M("amount");
        if (ok) payer["balance"] = payer.M("balance") - o.M("amount");
        o["status"] = ok ? "PYSUCCESS" : "PYFAILED";
        o["pay_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        return o;
    }

    JObject Refund(JObject req)
    {
        var o = Order(req.S("out_trade_no"));
        if (o == null) return Refuse("原订单不存在");
        var old = backend.Col("payRefunds").Rows().FirstOrDefault(x => x.Is("out_refund_no", req.S("out_refund_no")));
        if (old != null) return Result(old, "out_refund_no", "out_trade_no", "refund_no", "total_amount", "order_balance");
        var amount = (int)req.M("refund_amount");
        int paid = (int)o.M("amount"), refunded = (int)o.M("refunded");
        if (o.S("status") is not ("PYSUCCESS" or "REFUNDED")) return Refuse("订单未支付成功,不能退款");
        if (amount <= 0 || refunded + amount > paid) return Refuse("退款金额超过可退金额");
        o["refunded"] = refunded + amount;
        if (refunded + amount == paid) o["status"] = "REFUNDED";
        var payer = backend.Col("payPayers").Rows().FirstOrDefault(p => p.Is("authCode", o.S("auth_code")));
        if (payer != null) payer["balance"] = payer.M("balance") + amount;
        var rf = new JObject
        {
            ["refund_no"] = "RF" + DateTime.Now.ToString("yyyyMMddHHmmssfff"), ["out_refund_no"] = req["out_refund_no"], ["out_trade_no"] = o["out_trade_no"], ["order_no"] = o["order_no"],
            ["refund_amount"] = amount, ["total_amount"] = paid, ["order_balance"] = paid - refunded - amount, ["refund_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["status"] = "RefundSuccess"
        };
        backend.Col("payRefunds").Add(rf);
        return Result(rf, "out_refund_no", "out_trade_no", "order_no", "refund_no", "total_amount", "order_balance");
    }
}
