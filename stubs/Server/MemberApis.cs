// Stand-in backend: members, cards, balances, points, gift cards, times cards and their trades.
// Balances are kept in yuan on the card (and mirrored on the member); replies carry fen where the app's DTOs do.
using Newtonsoft.Json.Linq;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Server;

public partial class Backend
{
    static int Fen(decimal yuan) => (int)Math.Round(yuan * 100);
    static string Decode(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
    IEnumerable<JObject> Members(Req r) => Col("members").Rows().Where(m => m.Is("tenantId", r.TenantId));
    static IEnumerable<JObject> Cards(JObject m) => m["cardList"].Rows();

    JObject FindMember(Req r, string property, string keyword)
    {
        if (string.IsNullOrWhiteSpace(keyword)) throw Fail("请输入会员查询条件");
        bool Card(JObject m, string f) => Cards(m).Any(c => c.Is(f, keyword));
        return Members(r).FirstOrDefault(m => property switch
        {
            "mobile" => m.Is("mobile", keyword), "memberNo" => m.Is("no", keyword), "cardNo" => Card(m, "cardNo"), "surfaceNo" => Card(m, "cardFaceNo") || Card(m, "cardNo"),
            _ => m.Is("mobile", keyword) || m.Is("no", keyword) || m.Is("id", keyword) || Card(m, "cardNo") || Card(m, "cardFaceNo")
        });
    }

    JObject MemberById(Req r, string id) => Members(r).FirstOrDefault(m => m.Is("id", id)) ?? throw Fail("会员不存在");

    /// <summary>The card by number or face number (or the member's first stored-value card), checked usable.</summary>
    (JObject m, JObject c) CardOf(Req r, string cardNo, string memberId = null)
    {
        foreach (var m in Members(r))
        foreach (var c in Cards(m))
            if (c.Is("cardNo", cardNo) || c.Is("cardFaceNo", cardNo) || string.IsNullOrEmpty(cardNo) && m.Is("id", memberId))
            {
                var st = c.S("status");
                if (st == "4") throw Fail("会员卡已冻结");
                if (st == "3" || st == "5") throw Fail("会员卡已挂失或注销");
                return (m, c);
            }
        throw Fail($"会员卡[{cardNo}]不存在");
    }

    /// <summary>The app sends passwords URL-encoded and DES-encrypted (DesUtils.EncryptString); plain text is taken too.</summary>
    public static bool PwdOk(string stored, string given)
    {
        given = Decode(given) ?? "";
        if (given == (stored ?? "")) return true;
        try { return DesUtils.DecryptString(given) == (stored ?? ""); }
        catch (Exception e) when (e is FormatException or System.Security.Cryptography.CryptographicException) { return false; }
    }

    /// <summary>Free of password when the card allows it up to its no-password amount (the app then sends an RSA token instead).</summary>
    static void CheckPwd(JObject c, JObject m, string pwd, bool noPwd, decimal amount, string msg = "会员卡密码错误")
    {
        if (noPwd && c.S("isNoPwd") == "1" && (c.M("npAmount") == 0 || amount <= c.M("npAmount"))) return;
        if (!PwdOk(c.S("CardPwd") ?? m.S("password"), pwd)) throw Fail(msg);
    }

    static void AddBalance(JObject m, JObject c, decimal delta, decimal gift = 0)
    {
        if (c.M("totalAmount") + delta < 0) throw Fail("会员卡余额不足");
        c["totalAmount"] = c.M("totalAmount") + delta;
        c["giftAmount"] = Math.Min(c.M("giftAmount") + gift, c.M("totalAmount"));
        c["globalAmount"] = c.M("totalAmount") - c.M("giftAmount"); // the balance without gifts (MemberRechargeReversePage, CardRefundDialog)
        m["totalAmount"] = Cards(m).Sum(x => x.M("totalAmount"));
    }

    static void AddPoint(JObject m, decimal delta)
    {
        if (m.M("totalPoint") + delta < 0) throw Fail("会员积分不足");
        m["totalPoint"] = m.M("totalPoint") + delta;
    }

    JObject Trade(string kind, string tradeNo) => Col("trades").Rows().FirstOrDefault(t => t.Is("kind", kind) && t.Is("tradeNo", tradeNo));
    JObject TradeBy(string kind, string tradeNo, string voucherNo) =>
        Col("trades").Rows().FirstOrDefault(t => t.Is("kind", kind) && (t.Is("voucherNo", voucherNo) || t.Is("tradeNo", tradeNo))) ?? throw Fail("交易流水不存在");

    JObject NewTrade(Req r, string kind, JObject m, JObject c, JObject fields)
    {
        var t = new JObject
        {
            ["kind"] = kind, ["status"] = 1, ["voucherNo"] = NewNo("V"), ["tradeNo"] = r.S("tradeNo"), ["memberId"] = m?["id"], ["mobile"] = m?["mobile"],
            ["name"] = m?["name"], ["cardNo"] = c?["cardNo"], ["cardFaceNo"] = c?["cardFaceNo"], ["consumeDate"] = Now(), ["storeId"] = r.StoreId, ["posNo"] = r.Term["posNo"]
        };
        t.Merge(fields);
        Col("trades").Add(t);
        return t;
    }

    JObject Refund(Req r, JObject t, JObject fields)
    {
        if (t.S("refunded") == "1") throw Fail("该交易已退款");
        t["refunded"] = 1;
        fields["refundVoucherNo"] = NewNo("R"); fields["refundTradeNo"] = r.S("refundTradeNo") ?? r.S("refundPayNo");
        var o = (JObject)t.DeepClone(); o.Merge(fields);
        Col("trades").Add(new JObject { ["kind"] = "refund", ["tradeNo"] = fields["refundTradeNo"], ["voucherNo"] = fields["refundVoucherNo"], ["of"] = t["voucherNo"], ["consumeDate"] = Now() });
        return o;
    }

    JObject Recharge(Req r, string kind, bool gift)
    {
        if (r.S("tradeNo") is { } no && Trade(kind, no) is { } done) return done;
        var (m, c) = CardOf(r, r.S("cardNo"));
        if (c.S("isStoredValue") == "0") throw Fail("该卡不是储值卡");
        decimal amount = r.M("rechargeAmount") / 100, giftAmount = r.M("giftAmount") / 100, pre = c.M("totalAmount"), prePoint = m.M("totalPoint");
        if (amount <= 0) throw Fail("充值金额必须大于0");
        AddBalance(m, c, amount + giftAmount, giftAmount);
        if (gift) AddPoint(m, r.M("giftPoint") / 100); // points travel in hundredths, as amounts in fen
        return NewTrade(r, kind, m, c, new JObject
        {
            ["preAmount"] = Fen(pre), ["rechargeAmount"] = Fen(amount), ["giftAmount"] = Fen(giftAmount), ["aftAmount"] = Fen(c.M("totalAmount")), ["actualAmount"] = r.M("actualAmount"),
            ["prePoint"] = (int)(prePoint * 100), ["giftPoint"] = (int)r.M("giftPoint"), ["aftPoint"] = (int)(m.M("totalPoint") * 100), ["rechargeDate"] = Now(),
            ["payTypeNo"] = r.S("payTypeNo"), ["payTypeName"] = r.S("payTypeName"), ["schemeId"] = r.S("schemeId"), ["rechargeType"] = 1
        });
    }

    /// <summary>A card payment of totalAmount (fen) that credits the points the sale earns, pointValue (hundredths: the app sends
    /// points x 100 and reads Fen2Yuan back); with totalAmount 0 it only credits them (OrderBusiness.CalculatePoint), without a password.</summary>
    JObject Pay(Req r, bool check)
    {
        var (m, c) = CardOf(r, r.S("cardNo") ?? r.S("mobile"), r.S("memberId"));
        decimal amount = r.M("totalAmount") / 100, point = r.M("pointValue") / 100;
        if (r.S("tradeNo") is { } no && Trade("pay", no) is { } done) return done;
        if (amount > 0) CheckPwd(c, m, r.S("passwd"), r.S("isNoPwd") == "1", amount);
        if (c.M("totalAmount") < amount) throw Fail("会员卡余额不足");
        var fields = new JObject
        {
            ["totalAmount"] = Fen(amount), ["pointValue"] = Fen(point), ["preAmount"] = Fen(c.M("totalAmount")), ["aftAmount"] = Fen(c.M("totalAmount") - amount),
            ["prePoint"] = Fen(m.M("totalPoint")), ["aftPoint"] = Fen(m.M("totalPoint") + point)
        };
        if (check) { fields["status"] = 0; fields["memberId"] = m["id"]; fields["cardNo"] = c["cardNo"]; fields["cardFaceNo"] = c["cardFaceNo"]; fields["name"] = m["name"]; fields["mobile"] = m["mobile"]; return fields; }
        AddBalance(m, c, -amount);
        AddPoint(m, point);
        m["consumeAmount"] = m.M("consumeAmount") + amount;
        return NewTrade(r, "pay", m, c, fields);
    }

    JObject PointPay(Req r, bool check)
    {
        var (m, c) = CardOf(r, r.S("cardNo") ?? r.S("mobile"), r.S("memberId"));
        if (r.S("tradeNo") is { } no && Trade("point", no) is { } done) return done;
        CheckPwd(c, m, r.S("passwd"), r.S("isNoPwd") == "1", r.M("totalAmount") / 100);
        // points travel in hundredths, as amounts travel in fen (the client sends CardChangePoint * 100 and reads Fen2Yuan back)
        decimal point = r.M("pointValue") / 100, pre = m.M("totalPoint");
        if (pre < point) throw Fail("会员积分不足");
        var fields = new JObject { ["totalAmount"] = (int)r.M("totalAmount"), ["prePoint"] = (int)(pre * 100), ["pointValue"] = (int)(point * 100), ["aftPoint"] = (int)((pre - point) * 100) };
        if (check) { fields["status"] = 0; return fields; }
        AddPoint(m, -point);
        return NewTrade(r, "point", m, c, fields);
    }

    JObject GiftCard(Req r, string keyword) =>
        Col("giftCards").Rows().FirstOrDefault(g => g.Is("cardNo", keyword) || g.Is("faceNo", keyword)) ?? throw Fail($"礼品卡[{keyword}]不存在");

    JObject GiftPay(Req r, bool check)
    {
        var g = GiftCard(r, r.S("cardNo"));
        if (g.S("activeFlag") != "1") throw Fail("礼品卡未激活");
        if (r.S("tradeNo") is { } no && !check && Trade("giftcard", no) is { } done) return done;
        decimal amount = r.M("totalAmount") / 100, pre = g.M("amount");
        if (!(r.S("isNoPwd") == "1" && g.S("isNoPwd") == "1") && !PwdOk(g.S("password"), r.S("passwd"))) throw Fail("礼品卡密码错误");
        if (pre < amount) throw Fail("礼品卡余额不足");
        if (check) return new JObject { ["status"] = "1", ["msg"] = "", ["cardNo"] = g["cardNo"], ["amount"] = Fen(pre).ToString() };
        g["amount"] = pre - amount;
        g["useCount"] = (int)g.M("useCount") + 1;
        return NewTrade(r, "giftcard", null, null, new JObject { ["cardNo"] = g["cardNo"], ["cardFaceNo"] = g["faceNo"], ["preAmount"] = Fen(pre), ["totalAmount"] = Fen(amount), ["aftAmount"] = Fen(pre - amount) });
    }

    JObject ChangeAmount(Req r, decimal sign)
    {
        var m = MemberById(r, r.S("memberId"));
        decimal amount = r.M("changeAmount"), pre = m.M("smallChangeAmount");
        if (pre + sign * amount < 0) throw Fail("会员零钱余额不足");
        m["smallChangeAmount"] = pre + sign * amount;
        return NewTrade(r, sign > 0 ? "changeSave" : "changePay", m, null, new JObject { ["status"] = 1, ["preAmount"] = pre, ["changeAmount"] = amount, ["aftAmount"] = m["smallChangeAmount"] });
    }

    JObject NewCard(Req r, JObject m, JObject type, string cardNo, string pwd)
    {
        cardNo = string.IsNullOrEmpty(cardNo) ? "C" + NewId() : cardNo;
        if (Members(r).SelectMany(Cards).Any(c => c.Is("cardNo", cardNo))) throw Fail($"卡号[{cardNo}]已存在");
        return new JObject
        {
            ["id"] = NewId(), ["tenantId"] = r.TenantId, ["memberId"] = m["id"], ["cardTypeId"] = type["id"], ["cardTypeNo"] = type["no"], ["cardTypeName"] = type["name"],
            ["cardNo"] = cardNo, ["cardFaceNo"] = cardNo, ["isStoredValue"] = type["isStoredValue"], ["isConsumePoint"] = type["isConsumePoint"], ["totalAmount"] = 0,
            ["globalAmount"] = 0, ["status"] = 1, ["mobile"] = m["mobile"], ["CardPwd"] = Plain(pwd), ["shopId"] = r.StoreId, ["shopNo"] = r.StoreNo
        };
    }

    /// <summary>A password as stored: the app's DES form decrypted, else as given.</summary>
    static string Plain(string pwd)
    {
        try { return string.IsNullOrEmpty(pwd) ? "" : DesUtils.DecryptString(Decode(pwd)); }
        catch (Exception e) when (e is FormatException or System.Security.Cryptography.CryptographicException) { return pwd; }
    }

    JObject ListRow(JObject m)
    {
        var c = Cards(m).FirstOrDefault() ?? new JObject();
        return new JObject
        {
            ["id"] = m["id"], ["memberId"] = m["id"], ["tenantId"] = m["tenantId"], ["memberName"] = m["name"], ["memberNo"] = m["no"], ["mobile"] = m["mobile"],
            ["cardNo"] = c["cardNo"], ["cardFaceNo"] = c["cardFaceNo"], ["cardTypeNo"] = c["cardTypeNo"], ["cardTypeName"] = c["cardTypeName"], ["totalAmount"] = m.M("totalAmount"),
            ["totalPoint"] = m.S("totalPoint"), ["levelName"] = m["memberLevelName"], ["openStoreNo"] = m["shopNo"], ["openStoreName"] = Col("stores").Rows().FirstOrDefault(s => s.Is("id", m.S("shopId")))?["name"], ["smallChangeAmount"] = m.M("smallChangeAmount"), ["status"] = c.S("status")
        };
    }

    void RegisterMember()
    {
        api["member.query"] = r =>
        {
            var m = FindMember(r, r.S("property"), r.S("keyword")) ?? throw Fail("不存在此会员"); // the text MemberBusiness.GetMember takes for "no such member"
            if (r.S("checkStatus") == "1" && m.S("status") != "1") throw Fail("会员状态异常");
            return Out(m);
        };
        api["member.list"] = r => Page(r, Members(r).Where(m =>
            (string.IsNullOrEmpty(r.S("keyword")) || (m.S("name") + m.S("mobile") + m.S("no") + string.Concat(Cards(m).Select(c => c.S("cardNo") + c.S("cardFaceNo")))).Contains(r.S("keyword")))
            && (string.IsNullOrEmpty(r.S("levelId")) || m.Is("memberLevelId", r.S("levelId")))).Select(ListRow).Where(x => r.S("status") is null or "-1" || x.Is("status", r.S("status"))));
        api["member.list.extend"] = r => Page(r, Members(r).Where(m => FindMember(r, r.S("property"), r.S("keyword")) == m || m.S("mobile")?.EndsWith(r.S("keyword") ?? "\0") == true));
        api["member.verification.code.send"] = r =>
        {
            if (!Members(r).Any(m => m.Is("mobile", r.S("mobile")))) return new JObject { ["status"] = "0", ["msg"] = "该手机号未注册会员" };
            var code = Random.Shared.Next(100000, 999999).ToString();
            Col("smsCodes").Add(new JObject { ["mobile"] = r.S("mobile"), ["code"] = code, ["sendTime"] = Now() });
            return new JObject { ["status"] = "1", ["msg"] = "发送成功", ["verificationCode"] = code };
        };
        api["member.open"] = r =>
        {
            if (string.IsNullOrEmpty(r.S("mobile")) || Members(r).Any(m => m.Is("mobile", r.S("mobile")))) throw Fail("手机号为空或已注册");
            var m = (JObject)r.D.DeepClone();
            m["id"] = NewId(); m["tenantId"] = r.TenantId; if (string.IsNullOrEmpty(m.S("no"))) m["no"] = "M" + m["id"]; m["status"] = 1; m["joinTime"] = Now();
            m["shopId"] = r.StoreId; m["shopNo"] = r.StoreNo; m["totalAmount"] = 0; m["totalPoint"] = 0; m["cardList"] = m["cardList"] as JArray ?? new JArray();
            var type = Col("memberCardTypes").Rows().FirstOrDefault(t => t.Is("id", m.S("cardTypeId"))) ?? Col("memberCardTypes").Rows().First(t => t.S("defaultFlag") == "1");
            var card = NewCard(r, m, type, m.S("cardNo"), m.S("password"));
            card["cardMedium"] = string.IsNullOrEmpty(m.S("cardNo")) ? 3 : 1;
            ((JArray)m["cardList"]).Add(card);
            Col("members").Add(m);
            return new JObject { ["status"] = "0", ["msg"] = "开户成功", ["id"] = m["id"], ["memberId"] = m["id"], ["no"] = m["no"], ["cardNo"] = card["cardNo"], ["cardMedium"] = card.S("cardMedium") };
        };
        api["member.update"] = r =>
        {
            var m = MemberById(r, r.S("id"));
            foreach (var k in new[] { "name", "sex", "mobile", "linkphone", "birthday", "email", "address", "memberLevelId", "memberTypeNo", "description" })
                if (r.D.G(k) is { Type: not JTokenType.Null } v) m[k] = v;
            return new JObject { ["status"] = "1", ["msg"] = "修改成功", ["id"] = m["id"] };
        };
        api["member.open.newcard"] = r =>
        {
            var m = MemberById(r, r.S("memberId"));
            var type = Col("memberCardTypes").Rows().FirstOrDefault(t => t.Is("id", r.S("cardTypeId"))) ?? throw Fail("卡类型不存在");
            var card = NewCard(r, m, type, r.S("cardNo"), r.S("password"));
            card["creditAmount"] = r.M("creditAmount");
            ((JArray)(m["cardList"] ??= new JArray())).Add(card);
            return new JObject { ["status"] = "0", ["msg"] = "开卡成功", ["cardNo"] = card["cardNo"], ["cardFaceNo"] = card["cardFaceNo"], ["id"] = card["id"] };
        };
        api["member.card.updatePwd"] = r =>
        {
            var m = MemberById(r, r.S("memberId"));
            var c = Cards(m).FirstOrDefault();
            if (!PwdOk(c?.S("CardPwd") ?? m.S("password"), r.S("oldPassword"))) return new JObject { ["status"] = "1", ["msg"] = "原密码错误" };
            m["password"] = Plain(r.S("newPassword"));
            foreach (var x in Cards(m)) x["CardPwd"] = m["password"];
            return new JObject { ["status"] = "0", ["message"] = "密码修改成功", ["msg"] = "" };
        };
        api["member.pwd.valid"] = r =>
        {
            var m = MemberById(r, r.S("memberId"));
            var c = Cards(m).FirstOrDefault();
            if (!PwdOk(c?.S("CardPwd") ?? m.S("password"), r.S("password"))) throw Fail("会员密码错误");
            return null;
        };
        api["member.card.cancel.check"] = r =>
        {
            var (m, c) = CardOf(r, r.S("cardNo"));
            var type = Col("memberCardTypes").Rows().FirstOrDefault(t => t.Is("id", c.S("cardTypeId")));
            var bal = c.M("totalAmount") - c.M("giftAmount");
            return new JObject { ["status"] = 0, ["isCancel"] = (int)(type?.M("isCancel") ?? 0), ["globalAmount"] = bal, ["deductionAmount"] = c.M("giftAmount"), ["refundAmount"] = Math.Max(0, bal) };
        };
        api["member.card.cancel"] = r =>
        {
            var (m, c) = CardOf(r, r.S("cardNo"));
            CheckPwd(c, m, r.S("password"), false, 0);
            decimal total = c.M("totalAmount"), refund = Math.Max(0, total - c.M("giftAmount"));
            AddBalance(m, c, -total);
            c["status"] = 5;
            return new JObject { ["status"] = 0, ["totalAmount"] = total, ["globalAmount"] = refund, ["deductitonFee"] = total - refund, ["refundAmount"] = refund, ["subjectId"] = NewId() };
        };
        api["member.card.exchange"] = r =>
        {
            var (m, c) = CardOf(r, r.S("oldCardNo"));
            CheckPwd(c, m, r.S("password"), false, 0);
            if (Members(r).SelectMany(Cards).Any(x => x.Is("cardNo", r.S("newCardNo")))) throw Fail("新卡号已被使用");
            c["oldCardNo"] = c["cardNo"]; c["cardNo"] = r.S("newCardNo"); c["cardFaceNo"] = r.S("newCardNo");
            return new JObject { ["status"] = 0, ["cardNo"] = c["cardNo"], ["faceNo"] = c["cardFaceNo"], ["mobile"] = m["mobile"], ["totalAmount"] = c["totalAmount"], ["globalAmount"] = c["globalAmount"], ["giftAmount"] = c.M("giftAmount") };
        };
        api["member.card.change"] = r =>
        {
            var c = Members(r).SelectMany(Cards).FirstOrDefault(x => x.Is("cardNo", r.S("memberCardCode")) || x.Is("cardFaceNo", r.S("memberCardCode"))) ?? throw Fail("会员卡不存在");
            if (!PwdOk(c.S("CardPwd"), r.S("memberCode"))) throw Fail("会员卡密码错误");
            c["status"] = r.S("tag") switch { "3" or "FROZE" => 3, "5" => 4, _ => 1 }; // 3 挂失 4 解挂 5 冻结 6 解冻
            return new JObject { ["status"] = 1, ["cardNo"] = c["cardNo"] };
        };
        api["member.card.recharge.scheme.query"] = r => Col("rechargeSchemes").Rows().FirstOrDefault(s => s.S("status") == "0") is { } s ? Out(s) : null;
        api["member.card.recharge"] = r => Recharge(r, "recharge", true);
        api["member.small.recharge"] = r => Recharge(r, "smallRecharge", false);
        api["member.small.recharge.marketing.query"] = r =>
        {
            var due = r.M("receivableAmount");
            return new JObject
            {
                ["status"] = "1", ["msg"] = "",
                ["marketingList"] = new JArray(Col("smallRechargeSchemes").Rows().Where(s => due >= s.M("startAmount")).Select(s => new JObject
                {
                    ["schemeId"] = s["schemeId"], ["schemeNo"] = s["schemeNo"], ["schemeDetailId"] = s["schemeDetailId"], ["startAmount"] = s["startAmount"], ["receivableAmount"] = due,
                    ["rechargeAmount"] = Math.Ceiling(due), ["giftAmount"] = Math.Round(Math.Ceiling(due) * s.M("giftRate"), 2)
                }))
            };
        };
        api["member.card.recharge.reverse"] = r =>
        {
            var t = TradeBy("recharge", null, r.S("voucherNo"));
            var (m, c) = CardOf(r, t.S("cardNo"));
            // the corrected recharge (actualAmount/giftAmount in yuan, as the page sends them) takes the wrong one's place
            decimal back = (t.M("rechargeAmount") + t.M("giftAmount")) / 100, amount = r.M("actualAmount"), gift = r.M("giftAmount"), pre = c.M("totalAmount"), prePoint = m.M("totalPoint");
            if (pre - back + amount + gift < 0) throw Fail("会员卡余额不足");
            Refund(r, t, new JObject { ["rechargeType"] = 2 });
            AddBalance(m, c, amount + gift - back, gift - t.M("giftAmount") / 100);
            AddPoint(m, -Math.Min(m.M("totalPoint"), t.M("giftPoint") / 100));
            var n = NewTrade(r, "recharge", m, c, new JObject
            {
                ["preAmount"] = Fen(pre), ["rechargeAmount"] = Fen(amount), ["actualAmount"] = Fen(amount), ["giftAmount"] = Fen(gift), ["aftAmount"] = Fen(c.M("totalAmount")),
                ["prePoint"] = (int)(prePoint * 100), ["giftPoint"] = 0, ["aftPoint"] = (int)(m.M("totalPoint") * 100), ["rechargeDate"] = Now(),
                ["payTypeNo"] = r.S("payTypeNo"), ["payTypeName"] = r.S("payTypeName"), ["rechargeType"] = 2
            });
            n["tradeNo"] = n["voucherNo"]; // the page keeps it as the new order's voucher number, which a later correction sends back
            return n;
        };
        api["member.recharge.list"] = r => Page(r, Col("trades").Rows().Where(t => t.Is("kind", "recharge") && (r.S("tradeNo") is not { Length: > 0 } n || t.Is("tradeNo", n)))
            .Select(t => new JObject { ["rechargeNo"] = t["voucherNo"], ["voucherNo"] = t["voucherNo"], ["outTradeNo"] = t["tradeNo"], ["memberId"] = t["memberId"], ["memberName"] = t["name"], ["mobile"] = t["mobile"], ["cardNo"] = t["cardNo"], ["cardFaceNo"] = t["cardFaceNo"], ["chargeAmount"] = t.M("rechargeAmount") / 100, ["giftAmount"] = t.M("giftAmount") / 100, ["preAmount"] = t.M("preAmount") / 100, ["aftAmount"] = t.M("aftAmount") / 100, ["payTypeNo"] = t["payTypeNo"], ["payTypeName"] = t["payTypeName"], ["status"] = t.S("refunded") == "1" ? 2 : 1 }));
        api["member.trade.pay.check"] = r => Pay(r, true);
        api["member.trade.pay"] = r => Pay(r, false);
        api["member.trade.query"] = r => TradeBy("pay", r.S("tradeNo"), r.S("voucherNo"));
        api["member.trade.refund"] = r =>
        {
            // RefundOrderDialog: totalAmount (fen) goes back onto the card, pointValue (hundredths) are the earned points taken back
            var t = TradeBy("pay", r.S("tradeNo"), null);
            var (m, c) = CardOf(r, t.S("cardNo"));
            decimal amount = r.M("totalAmount"), point = Math.Min(r.M("pointValue") / 100, m.M("totalPoint"));
            if (amount > t.M("totalAmount")) throw Fail("退款金额不能大于支付金额");
            var o = Refund(r, t, new JObject { ["totalAmount"] = (int)amount, ["pointValue"] = Fen(point), ["preAmount"] = Fen(c.M("totalAmount")), ["prePoint"] = Fen(m.M("totalPoint")) });
            AddBalance(m, c, amount / 100);
            AddPoint(m, -point);
            o["aftAmount"] = Fen(c.M("totalAmount")); o["aftPoint"] = Fen(m.M("totalPoint"));
            return o;
        };
        api["member.point.pay.check"] = r => PointPay(r, true);
        api["member.point.pay"] = r => PointPay(r, false);
        api["member.point.pay.refund"] = r =>
        {
            var t = TradeBy("point", r.S("tradeNo"), r.S("voucherNo"));
            var m = MemberById(r, t.S("memberId"));
            var point = (r.M("pointValue") > 0 ? r.M("pointValue") : t.M("pointValue")) / 100;
            var o = Refund(r, t, new JObject { ["prePoint"] = (int)(m.M("totalPoint") * 100), ["pointValue"] = (int)(point * 100) });
            AddPoint(m, point);
            o["aftPoint"] = (int)(m.M("totalPoint") * 100);
            return o;
        };
        api["member.point.change"] = r =>
        {
            var m = MemberById(r, r.S("memberId"));
            AddPoint(m, r.S("type") == "1" ? r.M("point") : -r.M("point")); // PointAdjustDialog: 1 增加, 0 扣减
            NewTrade(r, "pointChange", m, null, new JObject { ["point"] = r.M("point"), ["type"] = r.S("type"), ["reason"] = r.S("reason") });
            return new JObject { ["totalPoint"] = m["totalPoint"] };
        };
        api["member.change.amount.save"] = r => ChangeAmount(r, 1);
        api["member.change.amount.pay"] = r => ChangeAmount(r, -1);
        api["member.change.amount.refund"] = r =>
        {
            var t = TradeBy("changePay", r.S("refundPayNo"), r.S("voucherNo"));
            var m = MemberById(r, t.S("memberId"));
            var amount = r.M("refundChangeAmount") > 0 ? r.M("refundChangeAmount") : t.M("changeAmount");
            var o = Refund(r, t, new JObject { ["refundChangeAmount"] = amount });
            m["smallChangeAmount"] = m.M("smallChangeAmount") + amount;
            o["aftAmount"] = m["smallChangeAmount"];
            return o;
        };
        api["member.elecCoupon.newQuery"] = r =>
        {
            var rows = Col("elecCoupons").Rows().Where(e => (r.S("memberId") is null or "0" || e.Is("memberId", r.S("memberId")))
                && (string.IsNullOrEmpty(r.S("count")) || e.Is("couponNo", r.S("count"))) && (r.S("status") == null || e.Is("status", r.S("status"))));
            return Page(r, rows);
        };
        api["order.elecCoupon.check.extend"] = r =>
        {
            var used = new JArray();
            foreach (var d in r.D.G("details").Rows())
            {
                var e = Col("elecCoupons").Rows().FirstOrDefault(x => x.Is("couponId", d.S("couponId")) || x.Is("id", d.S("couponId"))) ?? throw Fail($"电子券[{d.S("couponId")}]不存在");
                // ElecCoupon.Status: 0 not claimed, 1 claimed (usable), 2 redeemed, 3 expired
                if (e.S("status") != "1") throw Fail($"电子券[{e.S("couponNo")}]已使用或失效");
                if (d.M("consumAmount") < e.M("leastCost")) throw Fail($"电子券[{e.S("couponNo")}]未达到使用门槛");
                e["status"] = 2; e["orderNo"] = r.S("orderNo");
                used.Add(e["couponNo"]);
            }
            return new JObject { ["status"] = "1", ["tradeNo"] = NewNo("EC"), ["orderNo"] = r.S("orderNo"), ["coupons"] = used };
        };
        api["member.gift.info.list"] = r => new JArray(Col("memberGifts").Rows().Select(Out));
        api["member.gift.exchange.product"] = r =>
        {
            var m = MemberById(r, r.S("memberId"));
            var c = Cards(m).FirstOrDefault() ?? new JObject();
            CheckPwd(c, m, r.S("cardPwd"), r.S("isNoPwd") == "1", 0);
            decimal need = 0, pre = m.M("totalPoint");
            foreach (var p in r.D.G("productList").Rows())
            {
                // GiftExchangeProduct: giftId, num; a gift's limitNum 0 is no limit (MemberGiftInfo.ValidQuantity)
                var g = Col("memberGifts").Rows().FirstOrDefault(x => x.Is("id", p.S("giftId"))) ?? throw Fail("兑换商品不存在");
                var q = Math.Max(1, p.M("num"));
                if (g.M("limitNum") > 0 && g.M("limitNum") - g.M("usedQuantity") < q) throw Fail($"[{g.S("name")}]可兑换数量不足");
                g["usedQuantity"] = g.M("usedQuantity") + q;
                need += g.M("point") * q;
            }
            AddPoint(m, -need);
            return new JObject { ["preTotalPoint"] = pre.ToString(), ["shouldPoint"] = need.ToString(), ["aftTotalPoint"] = m.S("totalPoint") };
        };
        // pointConsumeValue points are worth pointConsumeMoneyValue yuan (member settings), paid onto the member's stored-value card.
        api["member.gift.exchange.amount"] = r =>
        {
            var (m, c) = CardOf(r, r.S("cardNo"));
            CheckPwd(c, m, r.S("cardPwd"), r.S("isNoPwd") == "1", 0);
            decimal Set(string k) => Col("memberSettings").Rows().FirstOrDefault(x => x.Is("setKey", k))?.M("setValue") ?? 0;
            decimal point = r.M("point"), prePoint = m.M("totalPoint"), preAmount = c.M("totalAmount"), amount = Set("pointConsumeValue") == 0 ? 0 : Math.Round(point * Set("pointConsumeMoneyValue") / Set("pointConsumeValue"), 2);
            AddPoint(m, -point);
            AddBalance(m, c, amount);
            return new JObject { ["preTotalPoint"] = prePoint.ToString(), ["shouldPoint"] = point.ToString(), ["aftTotalPoint"] = m.S("totalPoint"), ["preTotalAmount"] = preAmount.ToString(), ["shouldAmount"] = amount.ToString(), ["aftTotalAmount"] = c.S("totalAmount") };
        };
        api["giftcard.query"] = r => Out(GiftCard(r, r.S("keyword")));
        api["giftcard.active"] = r =>
        {
            var g = GiftCard(r, r.S("keyword"));
            if (g.S("activeFlag") == "1") throw Fail("礼品卡已激活");
            g["activeFlag"] = 1;
            return new JObject { ["status"] = "1", ["cardNo"] = g["cardNo"], ["amount"] = g["amount"] };
        };
        api["giftcard.trade.pay.check"] = r => GiftPay(r, true);
        api["giftcard.trade.pay"] = r => GiftPay(r, false);
        api["giftcard.trade.query"] = r => TradeBy("giftcard", r.S("tradeNo"), r.S("voucherNo"));
        api["giftcard.trade.refund"] = r =>
        {
            var t = TradeBy("giftcard", r.S("tradeNo"), null);
            var g = GiftCard(r, t.S("cardNo"));
            var amount = r.M("totalAmount") > 0 ? r.M("totalAmount") : t.M("totalAmount");
            var o = Refund(r, t, new JObject { ["preAmount"] = Fen(g.M("amount")), ["totalAmount"] = (int)amount });
            g["amount"] = g.M("amount") + amount / 100;
            o["aftAmount"] = Fen(g.M("amount"));
            return o;
        };
        api["gift.card.sale.order.upload"] = r =>
        {
            if (Col("giftCardSales").Rows().FirstOrDefault(s => s.Is("tradeNo", r.S("tradeNo"))) is { } done) return new JObject { ["status"] = "0", ["msg"] = "重复上传", ["serverId"] = done["serverId"], ["tradeNo"] = r.S("tradeNo") };
            foreach (var i in r.D.G("items").Rows())
            {
                var g = GiftCard(r, i.S("cardNo") ?? i.S("faceNo"));
                if (g.S("saleFlag") == "1") throw Fail($"礼品卡[{g.S("faceNo")}]已售出");
                g["saleFlag"] = 1; g["activeFlag"] = 1; g["saleDate"] = Now();
            }
            r.D["serverId"] = NewId();
            Col("giftCardSales").Add(r.D);
            return new JObject { ["status"] = "0", ["msg"] = "", ["serverId"] = r.D["serverId"], ["tradeNo"] = r.S("tradeNo") };
        };
        api["member.times.count.scheme.query"] = r => new JArray(Col("timesCountSchemes").Rows().Where(s => string.IsNullOrEmpty(r.S("projectId")) || s.Is("projectId", r.S("projectId"))).Select(Out));
        api["member.times.count.memberTimesQuery"] = r => new JArray(Col("memberTimes").Rows().Where(t => t.Is("memberId", r.S("memberId")) && t.M("effectiveCount") > 0).Select(Out));
        api["member.times.count.project.recharge"] = r =>
        {
            var m = MemberById(r, r.S("memberId"));
            var p = Col("timesCountProjects").Rows().FirstOrDefault(x => x.Is("id", r.S("projectId"))) ?? throw Fail("计次项目不存在");
            // a scheme recharge sends only the scheme id: its count and validity come from the scheme
            var sc = Col("timesCountSchemes").Rows().FirstOrDefault(x => x.Is("id", r.S("schemeId")));
            int given = sc != null ? (int)sc.M("totalCount") : (int)r.M("rechargeQuantity"), qty = given + (int)r.M("giftQuantity");
            var days = (int)r.M("validiteDays") is > 0 and var d ? d : (int)(sc?.M("validiteDays") ?? 0);
            var rec = new JObject { ["recordId"] = long.Parse(NewId()), ["memberId"] = m["id"], ["projectId"] = p["id"], ["projectNo"] = p["no"], ["projectName"] = p["name"], ["totalCount"] = qty, ["effectiveCount"] = qty, ["endDate"] = days > 0 ? DateTime.Now.AddDays(days).ToString("yyyy-MM-dd") : "2099-12-31" };
            Col("memberTimes").Add(rec);
            var t = NewTrade(r, "times", m, null, new JObject { ["projectId"] = p["id"], ["projectName"] = p["name"], ["rechargeQuantity"] = given, ["giftQuantity"] = (int)r.M("giftQuantity"), ["actualAmount"] = r.M("actualAmount"), ["recordId"] = rec["recordId"] });
            return t;
        };
        api["member.times.count.project.consume"] = r =>
        {
            var m = MemberById(r, r.S("memberId"));
            var list = new JArray();
            foreach (var i in r.D.G("itemList").Rows())
            {
                var rec = Col("memberTimes").Rows().FirstOrDefault(t => t.Is("recordId", i.S("recordId")) && t.Is("memberId", m.S("id"))) ?? throw Fail("计次记录不存在");
                int pre = (int)rec.M("effectiveCount"), q = (int)i.M("quantity");
                if (pre < q) throw Fail($"[{rec.S("projectName")}]剩余次数不足");
                rec["effectiveCount"] = pre - q;
                list.Add(new JObject { ["projectId"] = rec["projectId"], ["projectNo"] = rec["projectNo"], ["projectName"] = rec["projectName"], ["preQuantity"] = pre, ["consumeQuantity"] = q, ["aftQuantity"] = pre - q });
            }
            var t = NewTrade(r, "timesConsume", m, null, new JObject { ["serverId"] = NewId(), ["msg"] = "", ["consumeProjectList"] = list });
            return t;
        };
        api["plus.programme.lists"] = r => new JArray(Col("plusSchemes").Rows().Select(Out));
        api["plus.programme.order.upload"] = r =>
        {
            if (Col("plusOrders").Rows().FirstOrDefault(o => o.Is("tradeNo", r.S("tradeNo"))) is { } done) return new JObject { ["status"] = "0", ["msg"] = "重复上传", ["serverId"] = done["serverId"], ["tradeNo"] = done["tradeNo"] };
            var m = MemberById(r, r.S("memberId"));
            var s = Col("plusSchemes").Rows().FirstOrDefault(x => x.Is("id", r.S("plusDetailId")) || x.Is("id", r.S("plusProgrammeId"))) ?? throw Fail("PLUS方案不存在");
            var from = DateTime.TryParse(m.S("plusEndDateStr"), out var end) && end > DateTime.Now ? end : DateTime.Now;
            m["isPlus"] = 1; m["plusEndDateStr"] = from.AddDays((int)s.M("effectiveDay")).ToString("yyyy-MM-dd");
            var o = (JObject)r.D.DeepClone(); o["serverId"] = NewId(); o["storeId"] = r.StoreId; o["memberName"] ??= m["name"]; o["detailName"] = s["detailName"]; o["validiteDays"] = s["effectiveDay"]; o["setDate"] = Now();
            o["startDate"] = from.ToString("yyyy-MM-dd"); o["endDate"] = m["plusEndDateStr"];
            Col("plusOrders").Add(o);
            return new JObject { ["status"] = "0", ["msg"] = "", ["serverId"] = o["serverId"], ["tradeNo"] = o["tradeNo"], ["plusEndDate"] = m["plusEndDateStr"] };
        };
        api["plus.programme.record.list"] = r => Page(r, Col("plusOrders").Rows().Where(o => Visible(r, o) && Has(o, r.S("keyword"), "memberName", "memberMobileNo", "tradeNo") && In(o.S("setDate"), r.S("startDate"), r.S("endDate")))
            .Select(o => new JObject
            {
                ["operateTime"] = o["setDate"], ["storeName"] = o["shopName"], ["memberName"] = o["memberName"], ["mobile"] = o["memberMobileNo"], ["plusDetailNo"] = o["plusDetailId"], ["plusDetailName"] = o["detailName"],
                ["programmeNo"] = o["plusProgrammeId"], ["programmeName"] = o["detailName"], ["saleAmount"] = o["saleAmount"], ["paidAmount"] = o["paidAmount"], ["validiteDays"] = o["validiteDays"],
                ["startDate"] = o["startDate"], ["endDate"] = o["endDate"]
            }));
        foreach (var (name, key) in new[] { ("member.purchased.product.list", ""), ("member.purchased.product.sort.list", "specId"), ("member.purchased.brand.sort.list", "brandId") })
            api[name] = r =>
            {
                var items = Col("orders").Rows().Where(o => o.Is("memberId", r.S("memberId"))).SelectMany(o => o["items"].Rows().Select(i => (o, i)));
                if (key == "") return Page(r, items.Select(x => { var i = (JObject)x.i.DeepClone(); i["saleDate"] = x.o["saleDate"]; return i; }));
                return Page(r, items.GroupBy(x => key == "brandId" ? Col("products").Rows().FirstOrDefault(p => p.Is("id", x.i.S("productId")))?.S("brandId") : x.i.S("specId"))
                    .Select(g => new JObject { [key] = g.Key, ["productName"] = g.First().i["productName"], ["quantity"] = g.Sum(x => x.i.M("quantity")), ["amount"] = g.Sum(x => x.i.M("amount")) })
                    .OrderByDescending(x => x.M("quantity")));
            };
    }
}
