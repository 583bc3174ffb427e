// Stand-in backend: uploads (orders, shift tickets, deposits), stock, price tickets, notices and the online shop.
using Newtonsoft.Json.Linq;

namespace DALLALIN.RENRIRA.Server;

public partial class Backend
{
    static bool In(string value, string from, string to) =>
        (string.IsNullOrEmpty(from) || string.CompareOrdinal(value ?? "", from) >= 0) && (string.IsNullOrEmpty(to) || string.CompareOrdinal(value ?? "", to.Length == 10 ? to + " 23:59:59" : to) <= 0);
    static bool Has(JObject row, string keyword, params string[] keys) => string.IsNullOrEmpty(keyword) || keys.Any(k => row.S(k)?.Contains(keyword) == true);

    /// <summary>Stock rows of a warehouse and spec, joined with the product and the store (StockSummaryWarehouse / ProductStockList).</summary>
    IEnumerable<JObject> Stock(Req r)
    {
        foreach (var s in Col("stocks").Rows())
        {
            var wh = Col("warehouses").Rows().FirstOrDefault(w => w.Is("id", s.S("warehouseId")));
            var spec = Col("productSpecs").Rows().FirstOrDefault(x => x.Is("id", s.S("specId")));
            var p = Col("products").Rows().FirstOrDefault(x => x.Is("id", spec?.S("productId")));
            var store = Col("stores").Rows().FirstOrDefault(x => x.Is("id", wh?.S("storeId")));
            if (wh == null || p == null || !store.Is("tenantId", r.TenantId)) continue;
            var q = s.M("quantity");
            yield return new JObject
            {
                ["storeId"] = store["id"], ["storeNo"] = store["code"], ["storeName"] = store["name"], ["warehouseId"] = wh["id"], ["warehouseNo"] = wh["no"], ["warehouseName"] = wh["name"],
                // productNo is the barcode (the stock pages head it 条码 and search it as 商品条码/规格码)
                ["productId"] = p["id"], ["productNo"] = p["barCode"], ["specCode"] = spec["specCode"], ["productName"] = p["name"], ["subNo"] = p["subNo"], ["specId"] = spec["id"], ["specName"] = spec["specification"],
                ["unitId"] = p["unitId"], ["unitName"] = Col("units").Rows().FirstOrDefault(u => u.Is("id", p.S("unitId")))?["name"], ["categoryId"] = p["categoryId"], ["brandId"] = p["brandId"], ["supplierId"] = p["supplierId"], ["quantity"] = q, ["totalQuantity"] = q,
                ["costAmount"] = q * spec.M("purPrice"), ["saleAmount"] = q * spec.M("salePrice")
            };
        }
    }

    IEnumerable<JObject> StockFiltered(Req r)
    {
        string Ids(string k) => r.D.G(k) is JArray a ? string.Join(",", a.Select(J.Str)) : r.S(k);
        var specIds = Ids("specIds") ?? Ids("ids"); var productIds = Ids("productIds");
        return Stock(r).Where(x => (r.S("warehouseId") is not { Length: > 0 } w || x.Is("warehouseId", w)) && (r.S("storeId") is not { Length: > 0 } st || x.Is("storeId", st))
            && (r.S("specId") is not { Length: > 0 } sp || x.Is("specId", sp)) && (string.IsNullOrEmpty(specIds) || specIds.Split(',').Contains(x.S("specId")))
            && (string.IsNullOrEmpty(productIds) || productIds.Split(',').Contains(x.S("productId")))
            && (r.S("categoryId") is not { Length: > 0 } c || x.Is("categoryId", c)) && (r.S("brandId") is not { Length: > 0 } b || x.Is("brandId", b))
            && Has(x, r.S("productName"), "productName") && Has(x, r.S("productNo"), "productNo", "specCode") && Has(x, r.S("subNo"), "subNo")
            && (r.S("isNonzero") != "1" && r.S("isNonzero") != "True" || x.M("quantity") != 0));
    }

    /// <summary>A stock report page with its totals row (`sum`: [{quantity,costAmount,saleAmount}] over all matching rows).</summary>
    static JObject StockPage(Req r, IEnumerable<JObject> rows)
    {
        var all = rows.ToList(); var o = Page(r, all);
        o["sum"] = new JArray(new JObject { ["quantity"] = all.Sum(x => x.M("quantity")), ["costAmount"] = all.Sum(x => x.M("costAmount")), ["saleAmount"] = all.Sum(x => x.M("saleAmount")) });
        return o;
    }

    JObject Summary(Req r, string key, string nameKey) => StockPage(r, StockFiltered(r).GroupBy(x => x.S(key)).Select(g =>
    {
        var o = new JObject { [key] = g.Key, ["quantity"] = g.Sum(x => x.M("quantity")), ["costAmount"] = g.Sum(x => x.M("costAmount")), ["saleAmount"] = g.Sum(x => x.M("saleAmount")) };
        if (nameKey != null) o[nameKey] = key switch
        {
            "brandId" => Col("brands").Rows().FirstOrDefault(b => b.Is("id", g.Key))?["name"],
            "categoryId" => Col("categories").Rows().FirstOrDefault(b => b.Is("id", g.Key))?["name"],
            _ => g.First()[nameKey]
        };
        if (key == "categoryId") o["categoryCode"] = Col("categories").Rows().FirstOrDefault(b => b.Is("id", g.Key))?["code"];
        return o;
    }));

    /// <summary>A ticket list (without its items) and the items of one ticket, for the price label, adjust price and receipt tickets;
    /// noKey and manKey are the request's names for the ticket number (sn) and its maker (setMan).</summary>
    void Tickets(string list, string detail, string col, string idKey, string noKey, string manKey)
    {
        api[list] = r => Page(r, Col(col).Rows().Where(t => Visible(r, t) && Has(t, r.S(noKey), "sn") && Has(t, r.S("keyword"), "sn", "memo") && Has(t, r.S(manKey), "setMan")
            && (string.IsNullOrEmpty(r.S("status")) || r.S("status") == "-1" || t.Is("status", r.S("status"))) && In(t.S("setDate"), r.S("startDate") ?? r.S("beginDate"), r.S("endDate")))
            .Select(t => { var o = (JObject)t.DeepClone(); o.Remove("items"); o["itemCount"] = t["items"]?.Count() ?? 0; return o; }));
        api[detail] = r => Page(r, Col(col).Rows().Where(t => t.Is("id", r.S(idKey))).SelectMany(t => t["items"].Rows()));
    }

    /// <summary>A deposit's status as ReportDepositHistory shows it: 0 nothing taken, 1 partly taken, 2 all taken.</summary>
    static int DepositStatus(JObject d) => d["items"].Rows().All(i => i.M("receiveQuantity") >= i.M("depositQuantity")) ? 2 : d["items"].Rows().Any(i => i.M("receiveQuantity") > 0) ? 1 : 0;

    JObject MallOrder(Req r) => Col("mallOrders").Rows().FirstOrDefault(o => (o.Is("id", r.S("orderId")) || o.Is("tradeNo", r.S("orderId"))) && Visible(r, o)) ?? throw Fail("订单不存在");

    /// <summary>The shop's reply: success is status "1" for some calls and "0" for others (as each caller checks); refusals are "-1".</summary>
    static JObject Done(string status, string msg) => new() { ["status"] = status, ["message"] = msg, ["msg"] = msg };

    /// <summary>Moves an online order from one of the given states to the next; more runs first and may refuse or change the target.
    /// Group-buy orders keep their state in groupOrderStatus (GroupbyOrderStatus: 1 paid, 2 shipped, 3 received).</summary>
    void Step(string name, string ok, string[] from, int to, Func<Req, JObject, int?> more = null, string field = "orderStatus") => api[name] = r =>
    {
        var o = MallOrder(r);
        if (!from.Contains(o.S(field))) return Done("-1", "订单状态已变更,请刷新");
        o[field] = more?.Invoke(r, o) ?? to;
        o["modifyDate"] = Now();
        var d = Done(ok, "操作成功");
        if (name == "mall.order.receive") d["order"] = MallOut(o);
        return d;
    };

    /// <summary>An online order as the shop sends it: with its item count, total quantity, create time, and postWayDes after postWay
    /// (TakeoutOrder fills the text from postWay when the key comes).</summary>
    JObject MallOut(JObject o)
    {
        var c = (JObject)Out(o);
        c["itemCount"] = o["items"].Rows().Count();
        // a weighed item counts as one piece (as the till counts it)
        c["totalQuantity"] = o["items"].Rows().Sum(i => Col("products").Rows().Any(p => p.Is("id", i.S("productId")) && p.S("weightFlag") == "1") ? 1 : i.M("quantity"));
        c["postWayDes"] = "";
        // the shop sends its create time in unix seconds (DateTimeUtil.GetFormatDateTime reads it so)
        if (DateTime.TryParse(o.S("saleDate"), out var t)) c["createDate"] = new DateTimeOffset(t).ToUnixTimeSeconds().ToString();
        return c;
    }

    void RegisterStore()
    {
        api["upload.business.order"] = r =>
        {
            var tradeNo = r.S("tradeNo") ?? throw Fail("单号不能为空");
            if (Col("orders").Rows().FirstOrDefault(o => o.Is("tradeNo", tradeNo)) is { } done)
                return new JObject { ["status"] = "0", ["serverId"] = done["serverId"], ["msg"] = "重复上传", ["tradeNo"] = tradeNo };
            var o = (JObject)r.D.DeepClone();
            o["serverId"] = NewId(); o["storeId"] = r.StoreId; o["tenantId"] = r.TenantId; o["uploadTime"] = Now();
            var wh = Col("stores").Rows().First(s => s.Is("id", r.StoreId)).S("warehouseId");
            foreach (var i in o["items"].Rows())
            {
                var s = Col("stocks").Rows().FirstOrDefault(x => x.Is("warehouseId", wh) && x.Is("specId", i.S("specId")));
                if (s == null && i.S("specId") != null) Col("stocks").Add(s = new JObject { ["warehouseId"] = wh, ["specId"] = i.S("specId"), ["quantity"] = 0 });
                if (s != null) s["quantity"] = s.M("quantity") - i.M("quantity");
            }
            Col("orders").Add(o);
            return new JObject { ["status"] = "0", ["serverId"] = o["serverId"], ["msg"] = "", ["tradeNo"] = tradeNo };
        };
        api["upload.shift.ticket"] = r =>
        {
            var key = r.S("shiftId") ?? r.S("id") ?? r.S("ticketId");
            if (key != null && Col("shiftTickets").Rows().FirstOrDefault(t => t.Is("x_key", key)) is { } done)
                return new JObject { ["status"] = "0", ["serverId"] = done["serverId"], ["msg"] = "重复上传" };
            var t = (JObject)r.D.DeepClone();
            t["serverId"] = NewId(); t["x_key"] = key; t["storeId"] = r.StoreId; t["uploadTime"] = Now();
            Col("shiftTickets").Add(t);
            return new JObject { ["status"] = "0", ["serverId"] = t["serverId"], ["msg"] = "" };
        };
        api["assistant.product.saleamount.sort"] = r => new JObject
        {
            ["list"] = new JArray(Col("orders").Rows().Where(o => o.Is("storeId", r.StoreId) && In(o.S("saleDate"), r.S("startTime"), r.S("endTime")))
                .SelectMany(o => o["items"].Rows()).GroupBy(i => i.S("productId")).OrderByDescending(g => g.Sum(i => i.M("amount")))
                .Take(Math.Max(1, (int)r.M("pageSize"))).Select((g, n) => new JObject { ["tenantId"] = r.TenantId, ["storeId"] = r.StoreId, ["productId"] = g.Key, ["orderNo"] = n + 1, ["localFlag"] = 0 }))
        };
        api["sale.promotion.quanty.query"] = r =>
        {
            var rows = Col("orders").Rows().Where(o => o.Is("memberId", r.S("memberId")) || string.IsNullOrEmpty(r.S("memberId")))
                .SelectMany(o => o["items"].Rows().Where(i => i.Is("specId", r.S("specId")) && (i.Is("promotionId", r.S("promotionId")) || o["promotions"].Rows().Any(p => p.Is("promotionId", r.S("promotionId"))))).Select(i => (o, i))).ToList();
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            return new JObject { ["dayQuantity"] = rows.Where(x => x.o.S("saleDate")?.StartsWith(today) == true).Sum(x => x.i.M("quantity")), ["totalQuantity"] = rows.Sum(x => x.i.M("quantity")) };
        };
        // deposits: an uploaded deposit order, picks against its items, and the reports over both
        api["upload.business.deposit"] = r =>
        {
            // one upload per client record (its id); a later record of the same trade keeps the deposit number and adds its items to it
            if (Col("deposits").Rows().FirstOrDefault(d => d["clientIds"] is JArray a && a.Any(x => (string)x == r.S("id"))) is { } done)
                return new JObject { ["status"] = "1", ["msg"] = "重复上传", ["serverId"] = done.S("id"), ["depositNo"] = done.S("depositNo") };
            var d = (JObject)r.D.DeepClone();
            d["clientOrderId"] = r.S("orderId"); d["clientTradeNo"] = r.S("tradeNo"); d["id"] = NewId(); d["depositNo"] = r.S("orderNo") ?? NewNo("D");
            d["storeId"] = r.StoreId; d["tenantId"] = r.TenantId; d["depositTime"] = r.S("setDate") ?? Now();
            foreach (var i in d["items"].Rows()) { i["id"] ??= NewId(); i["depositNo"] = d["depositNo"]; i["depositQuantity"] = i.M("depositQuantity") > 0 ? i.M("depositQuantity") : i.M("quantity"); i["receiveQuantity"] = 0; }
            if (Col("deposits").Rows().FirstOrDefault(x => x.Is("depositNo", d.S("depositNo"))) is { } same) { foreach (var i in d["items"]) ((JArray)same["items"]).Add(i); d = same; }
            else Col("deposits").Add(d);
            d["totalQuantity"] = d["items"].Rows().Sum(i => i.M("depositQuantity"));
            d["status"] = DepositStatus(d);
            ((JArray)(d["clientIds"] ??= new JArray())).Add(r.S("id"));
            return new JObject { ["status"] = "1", ["msg"] = "", ["serverId"] = d.S("id"), ["depositNo"] = d.S("depositNo") };
        };
        // a member takes deposited goods back in any store of the tenant (cross-store pickup): the pickup page always searches by deposit number, mobile or card
        IEnumerable<JObject> Deposits(Req r) => Col("deposits").Rows().Where(d => d.Is("tenantId", r.TenantId) && Has(d, r.S("depositNo"), "depositNo") && Has(d, r.S("mobile"), "mobile")
            && Has(d, r.S("cardNo"), "cardNo") && Has(d, r.S("cardfaceNo"), "cardfaceNo") && Has(d, r.S("tradeNo"), "clientTradeNo"));
        api["deposit.product.list"] = r => Page(r, Deposits(r).Where(d => d["items"].Rows().Any(i => i.M("depositQuantity") > i.M("receiveQuantity"))));
        api["deposit.product.detail"] = r => Page(r, Deposits(r).SelectMany(d => d["items"].Rows().Select(i =>
        {
            var o = (JObject)i.DeepClone(); o["quantity"] = i.M("depositQuantity") - i.M("receiveQuantity"); o["memberId"] = d["memberId"]; o["memberName"] = d["memberName"]; o["happendTime"] = d["depositTime"];
            return o;
        })));
        api["upload.business.pick"] = r =>
        {
            var d = Col("deposits").Rows().FirstOrDefault(x => x.Is("id", r.S("orderId")) || x.Is("depositNo", r.S("orderNo")) || x.Is("depositNo", r.S("pickNo"))) ?? throw Fail("寄存单不存在");
            foreach (var p in r.D.G("items").Rows())
            {
                var i = d["items"].Rows().FirstOrDefault(x => x.Is("id", p.S("id")) || x.Is("specId", p.S("specId"))) ?? throw Fail("寄存商品不存在");
                var q = p.M("quantity");
                if (i.M("depositQuantity") - i.M("receiveQuantity") < q) throw Fail($"[{i.S("productName")}]剩余寄存数量不足");
                Col("picks").Add(new JObject
                {
                    ["pickId"] = NewId(), ["pickNo"] = r.S("pickNo") ?? NewNo("P"), ["depositId"] = d["id"], ["depositNo"] = d["depositNo"], ["itemDepositId"] = i["id"], ["storeId"] = r.StoreId, ["depositStoreId"] = d["storeId"],
                    ["productId"] = i["productId"], ["productNo"] = i["productNo"], ["productName"] = i["productName"], ["specId"] = i["specId"], ["specName"] = i["specName"], ["memberId"] = d["memberId"], ["memberName"] = d["memberName"],
                    // as ReportDepositTakeHistory heads them: deposited (aquantity), taken before and after this pickup (before/afterRquantity), left (cquantity)
                    ["mobile"] = d["mobile"], ["aquantity"] = i.M("depositQuantity"), ["beforeRquantity"] = i.M("receiveQuantity"), ["quantity"] = q, ["afterRquantity"] = i.M("receiveQuantity") + q,
                    ["cquantity"] = i.M("depositQuantity") - i.M("receiveQuantity") - q,
                    ["workerId"] = r.S("workerId"), ["workerNo"] = r.S("workerNo"), ["workerName"] = r.S("workerName"), ["happendTime"] = r.S("setDate") ?? Now(), ["clientTradeNo"] = r.S("flowTradeNo")
                });
                i["receiveQuantity"] = i.M("receiveQuantity") + q;
            }
            d["status"] = DepositStatus(d);
            return new JObject { ["status"] = "1", ["msg"] = "", ["depositNo"] = d["depositNo"] };
        };
        api["deposit.record.rpt"] = r => Page(r, Col("deposits").Rows().Where(d => Visible(r, d) && In(d.S("depositTime"), r.S("startTime"), r.S("endTime")) && Has(d, r.S("mobile"), "mobile") && Has(d, r.S("tradeNo"), "clientTradeNo", "depositNo") && Has(d, r.S("workerNo"), "workerNo")));
        api["pick.record.rpt"] = r => Page(r, Col("picks").Rows().Where(p => Visible(r, p) && In(p.S("happendTime"), r.S("startTime"), r.S("endTime")) && Has(p, r.S("takeNo"), "pickNo") && Has(p, r.S("depositNo"), "depositNo") && Has(p, r.S("productNo"), "productNo") && Has(p, r.S("name"), "memberName") && Has(p, r.S("phone"), "mobile")));
        foreach (var name in new[] { "product.residue.rpt", "item.sum.rpt" })
            api[name] = r => Page(r, Col("deposits").Rows().Where(d => Visible(r, d)).SelectMany(d => d["items"].Rows()).Where(i => Has(i, r.S("productNo"), "productNo") && Has(i, r.S("productName"), "productName"))
                .GroupBy(i => i.S("specId")).Select(g =>
                {
                    var i = g.First();
                    var p = Col("products").Rows().FirstOrDefault(x => x.Is("id", i.S("productId")));
                    var store = Col("stores").Rows().FirstOrDefault(x => x.Is("id", r.StoreId));
                    return new JObject
                    {
                        ["id"] = g.Key, ["storeNo"] = store?["code"], ["storeName"] = store?["name"], ["productId"] = i["productId"], ["productNo"] = i["productNo"], ["productName"] = i["productName"], ["subNo"] = p?["subNo"],
                        ["specId"] = g.Key, ["specName"] = i["specName"], ["depositQuantity"] = g.Sum(x => x.M("depositQuantity")), ["reciveQuantity"] = g.Sum(x => x.M("receiveQuantity")),
                        ["cquantity"] = g.Sum(x => x.M("depositQuantity") - x.M("receiveQuantity")),
                        ["categoryName"] = Col("categories").Rows().FirstOrDefault(c => c.Is("id", p?.S("categoryId")))?["name"], ["brandName"] = Col("brands").Rows().FirstOrDefault(b => b.Is("id", p?.S("brandId")))?["name"]
                    };
                }));
        foreach (var name in new[] { "headquarters.cross.pick.rpt", "store.cross.pick.rpt" })
            api[name] = r => Page(r, Col("picks").Rows().Where(p => !p.Is("storeId", p.S("depositStoreId")) && (name[0] == 'h' || p.Is("storeId", r.StoreId) || p.Is("depositStoreId", r.StoreId))
                && (r.S("dStoreId") is null or "" or "0" || p.Is("depositStoreId", r.S("dStoreId"))) && (r.S("pStoreId") is null or "" or "0" || p.Is("storeId", r.S("pStoreId"))) && In(p.S("happendTime"), r.S("startTime"), r.S("endTime")))
                .Select(p =>
                {
                    var o = (JObject)p.DeepClone();
                    o["dStoreName"] = Col("stores").Rows().FirstOrDefault(s => s.Is("id", p.S("depositStoreId")))?["name"];
                    o["storeName"] = Col("stores").Rows().FirstOrDefault(s => s.Is("id", p.S("storeId")))?["name"];
                    o["unitName"] = Col("units").Rows().FirstOrDefault(u => u.Is("id", Col("products").Rows().FirstOrDefault(x => x.Is("id", p.S("productId")))?.S("unitId")))?["name"];
                    return o;
                }));
        // stock
        api["stock.summary.warehouse.extend.signSpec"] = r => StockPage(r, StockFiltered(r));
        api["stock.summary.warehouse.extend"] = r => StockPage(r, StockFiltered(r));
        api["stock.summary.warehouse"] = r => StockPage(r, StockFiltered(r));
        api["stock.summary.product"] = r => StockPage(r, StockFiltered(r));
        api["stock.summary.store"] = r => Summary(r, "storeId", "storeName");
        api["stock.summary.brand"] = r => Summary(r, "brandId", "brandName");
        api["stock.summary.category"] = r => Summary(r, "categoryId", "categoryName");
        // tickets
        // price-label tickets as the till reads them (PriceTicketImportPriceLabel): number, store, times printed (status 1 = printed
        // before, 0 = not yet), maker; an item carries its ticket and the number of labels asked for
        api["product.price.label.list"] = r => Page(r, Col("priceLabels").Rows().Where(t => Visible(r, t) && Has(t, r.S("keyword"), "sn", "memo")
            && (r.S("status") == "1") == (t.M("printNum") > 0) && In(t.S("setDate"), r.S("startDate"), r.S("endDate"))).Select(t =>
            {
                var store = Col("stores").Rows().FirstOrDefault(x => x.Is("id", t.S("storeId")));
                return new JObject { ["id"] = t["id"], ["no"] = t["sn"], ["storeNo"] = store?["code"], ["storeName"] = store?["name"], ["printNum"] = (int)t.M("printNum"), ["createUser"] = t["setMan"], ["createDate"] = t["setDate"] };
            }));
        api["product.price.label.get"] = r => Page(r, Col("priceLabels").Rows().Where(t => t.Is("id", r.S("ticketId")))
            .SelectMany(t => t["items"].Rows().Select(i => { var o = (JObject)i.DeepClone(); o["ticketId"] = t["id"]; return o; })));
        Tickets("product.adjustPrice.list", "product.adjustPrice.detail", "adjustPrices", "ticketId", "ticketNo", "setMan");
        Tickets("purchase.receive.list", "purchase.receive.detail", "purchaseReceipts", "orderId", "orderNo", "performer");
        api["product.price.label.update"] = r =>
        {
            var ids = (r.D.G("id") as JArray ?? new JArray(r.D.G("id"))).Select(J.Str).ToHashSet();
            // the till sends the ids of the tickets whose labels it printed
            foreach (var t in Col("priceLabels").Rows().Where(t => ids.Contains(t.S("id")))) t["printNum"] = (int)t.M("printNum") + 1;
            return null;
        };
        // notices
        api["store.notice.lists"] = r => Page(r, Col("notices").Rows().Where(n => Visible(r, n) && (r.S("noticeStatus") is not ("0" or "1") || n.Is("readFlag", r.S("noticeStatus")))).OrderByDescending(n => n.S("sendTime")));
        // read and delete answer "1" when done (NoticeForm and NoticeDetailListForm check the data so)
        api["store.notice.read"] = r => { foreach (var n in Notices(r)) n["readFlag"] = 1; return "1"; };
        api["store.notice.delete"] = r => { foreach (var n in Notices(r).ToList()) n.Remove(); return "1"; };
        // the online shop
        IEnumerable<JObject> Mall(Req r, bool group) => Col("mallOrders").Rows().Where(o => Visible(r, o) && (o.S("x_group") == "1") == group
            && Has(o, r.S("keyword"), "tradeNo", "name", "memberId") && Has(o, r.S("memberValue"), "name", "phone") && In(o.S("saleDate"), r.S("startTime"), r.S("endTime"))
            && (r.S("orderId") is not { Length: > 0 } id || o.Is("id", id) || o.Is("tradeNo", id)));
        api["mall.order.list"] = r => Page(r, Mall(r, false).Where(o => r.S("status") is null or "0" or "-99" || o.Is("orderStatus", r.S("status"))).Select(MallOut));
        api["mall.store.todo.order.list"] = r => Page(r, Mall(r, false).Where(o => o.S("orderStatus") is "2" or "3").Select(MallOut));
        api["mall.store.todo.grouporder.list"] = r => Page(r, Mall(r, true).Where(o => r.S("status") is null or "0" ? o.S("groupOrderStatus") == "1" : o.Is("groupOrderStatus", r.S("status"))).Select(MallOut));
        api["mall.order.return.apply.pos.list"] = r => Page(r, Mall(r, false).Where(o => o.S("returnStatus") == "1" && (r.S("agreeStatus") == null || o.Is("agreeStatus", r.S("agreeStatus")))).Select(MallOut));
        // an accepted order for pickup in store (PostWay 自提 = 0) waits for pickup (11), another one for shipping (3)
        Step("mall.order.receive", "1", ["2"], 3, (r, o) => o.S("postWay") == "0" ? 11 : null);
        Step("mall.order.refuse", "1", ["2"], -1, (r, o) => { o["backCause"] = r.S("refuseCause"); return null; });
        Step("mall.order.delivery", "1", ["3"], 4, (r, o) => { o["expressName"] = r.S("expressName"); o["expressNo"] = r.S("expressNo"); o["deliveryWorkerNo"] = r.S("deliverWorkerNo"); return null; });
        Step("mall.store.grouporder.delivery", "0", ["1"], 2, (r, o) => { o["expressName"] = r.S("expressName"); o["expressNo"] = r.S("expressNo"); return null; }, "groupOrderStatus");
        Func<Req, JObject, int?> code = (r, o) => o.S("deliveryCode") is { } c && c != r.S("receiptCode") ? throw Fail("核销码错误") : null;
        Step("mall.store.order.confirm.receipt", "0", ["4", "11"], 5, code);
        Step("mall.store.grouporder.confirm.receipt", "0", ["1", "2"], 3, code, "groupOrderStatus");
        // A return application is first confirmed (1: agreed, applyStatus 4; 2: refused), then an agreed one is refunded.
        api["mall.order.return.apply.confirm"] = r =>
        {
            var o = MallOrder(r);
            if (o.S("returnStatus") != "1" || o.S("agreeStatus") != "0") return Done("-1", "该退货申请已处理");
            bool ok = r.S("confirmStatus") == "1";
            o["agreeStatus"] = ok ? 1 : 2; o["applyStatus"] = ok ? 4 : 3;
            if (!ok) { o["returnStatus"] = 6; o["orderStatus"] = 5; }
            var d = Done("0", ok ? "已同意退货" : "已拒绝退货"); d["applyStatus"] = o.S("applyStatus");
            return d;
        };
        api["mall.order.return.apply.agree"] = r =>
        {
            var o = MallOrder(r);
            if (o.S("returnStatus") != "1" || o.S("agreeStatus") == "2") return Done("-1", "该退货申请已处理");
            o["agreeStatus"] = 2; o["applyStatus"] = 5; o["returnStatus"] = 4; o["orderStatus"] = 6;
            return Done("0", "退货完成");
        };
        api["mall.store.setBusiness"] = r =>
        {
            var s = Col("stores").Rows().First(x => x.Is("id", r.StoreId));
            s["mallBusinessFlag"] = (int)r.M("mallBusinessFlag");
            return Out(s);
        };
    }

    IEnumerable<JObject> Notices(Req r)
    {
        var ids = (r.D.G("recipientIds") ?? new JArray()).Select(J.Str).ToHashSet();
        return Col("notices").Rows().Where(n => Visible(r, n) && (ids.Contains(n.S("recipientId")) || ids.Contains(n.S("id"))));
    }
}
