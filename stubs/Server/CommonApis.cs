// Stand-in backend: the download lists, data versions, login and the terminal's own calls.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Server;

public partial class Backend
{
    /// <summary>dataType of server.data.version and the seed collections behind it.</summary>
    static readonly Dictionary<string, string[]> DataTypes = new()
    {
        ["WORKER"] = ["workers", "workerModules", "workerRoles", "workerData"], ["PRODUCT_CATEGORY"] = ["categories"], ["PRODUCT_BRAND"] = ["brands"],
        ["PRODUCT_UNIT"] = ["units"], ["PRODUCT"] = ["products"], ["SUPPLIER"] = ["suppliers"], ["PAYMODE"] = ["payModes"],
        ["MAKE_CATEGORY"] = ["makeCategories"], ["MAKE_INFO"] = ["makeInfos"], ["STORE_INFO"] = ["stores"], ["MEMBER_SETTING"] = ["memberSettings"],
        ["MEMBER_TYPE"] = ["memberTypes"], ["MEMBER_LEVEL"] = ["memberLevels"], ["MEMBER_TAG"] = ["memberTags"], ["MEMBER_POINT_RULE"] = ["memberPointRules"],
        ["PROMOTION_TICKET"] = ["promotionTickets"], ["TIMES_COUNT_PROJECT"] = ["timesCountProjects"], ["WAREHOUSE_INFO"] = ["warehouses"],
        ["PAY_SETTING"] = ["paySettings"], ["MEMBER_CARD_TYPE"] = ["memberCardTypes"], ["LINE_SALES_SETTING"] = ["salesSettings"], ["VICE_SCREEN"] = ["adverts"],
        ["PLATEFORM"] = ["plateforms"], ["BASE_PARAMETER"] = ["baseParameters"], ["PLUS_PRODUCT"] = ["productPlus"], ["PRINT_IMG"] = ["printImages"]
    };

    void RegisterDownloads()
    {
        // 'p' = {list,totalCount} (Download*Response, BasePagerResponseData), 'l' = the whole list.
        foreach (var (name, col, style) in new[]
        {
            ("product.brand.lists", "brands", 'p'), ("product.category.lists", "categories", 'p'), ("product.unit.lists", "units", 'p'),
            ("product.lists", "products", 'p'), ("product.code.lists", "productCodes", 'p'), ("product.contact.lists", "productContacts", 'p'),
            ("product.spec.lists", "productSpecs", 'p'), ("store.product.lists", "storeProducts", 'p'), ("worker.lists", "workers", 'p'),
            ("worker.posmodule.lists", "workerModules", 'p'), ("worker.pos.role.lists", "workerRoles", 'p'), ("worker.rule.list", "workerData", 'p'),
            ("supplier.lists", "suppliers", 'p'), ("payMode.lists", "payModes", 'p'), ("warehouse.list", "warehouses", 'p'),
            ("member.card.type.consume.range", "memberCardTypeConsumeRanges", 'p'), ("promotion.ticket.lists", "promotionTickets", 'p'),
            ("promotion.product.black.lists", "promotionProductBlacks", 'p'), ("promotion.brand.lists", "promotionBrands", 'p'),
            ("promotion.category.lists", "promotionCategories", 'p'), ("promotion.product.lists", "promotionProducts", 'p'),
            ("promotion.mix.rule.lists", "promotionMixRules", 'p'), ("promotion.gift.product.lists", "promotionGiftProducts", 'p'),
            ("member.times.count.project.list", "timesCountProjects", 'p'), ("member.times.count.project.detail.list", "timesCountProjectDetails", 'p'),
            ("advert.picture.lists", "adverts", 'p'), ("advert.caption.lists", "advertCaptions", 'p'), ("plateform.lists", "plateforms", 'p'),
            ("baseparameter.list", "baseParameters", 'p'), ("product.plus.lists", "productPlus", 'p'), ("print.image.list", "printImages", 'p'),
            ("member.setting", "memberSettings", 'l'), ("member.level", "memberLevels", 'l'), ("member.level.category.discount", "memberLevelCategoryDiscounts", 'l'),
            ("member.type", "memberTypes", 'l'), ("member.tag.group", "memberTagGroups", 'l'), ("member.tag", "memberTags", 'l'),
            ("member.point.rule", "memberPointRules", 'l'), ("member.point.rule.category", "memberPointRuleCategories", 'l'),
            ("member.point.rule.brand", "memberPointRuleBrands", 'l'), ("member.card.type", "memberCardTypes", 'l'),
            ("pay.setting.list", "paySettings", 'l'), ("pay.group.setting.list", "payGroupSettings", 'l'), ("pos.sale.setting.template", "salesSettings", 'l'),
            ("make.category.lists", "makeCategories", 'p'), ("make.info.lists", "makeInfos", 'p'), ("store.list", "stores", 'p')
        })
        {
            api[name] = r =>
            {
                var rows = Col(col).Rows().Where(x => Visible(r, x));
                if (col == "products") rows = rows.Select(WithAllCode);
                // pictures are downloaded from this server: their storageAddress is its absolute address
                if (col is "adverts" or "printImages") rows = rows.Select(x => { var c = (JObject)x.DeepClone(); c["storageAddress"] = BaseUrl + x.S("storageAddress"); return c; });
                // promotion detail lists come per page of tickets: promotionTicketIds "id1,id2"
                if (r.S("promotionTicketIds") is { } ids) rows = rows.Where(x => ids.Split(',').Contains(x.S("promotionId")));
                if (col == "promotionProducts") rows = rows.Where(x => x.S("status") != "2");
                if (col == "stores" && r.S("storeId") is { } sid) return Page(r, rows.Where(x => x.Is("id", sid)));
                return style == 'l' ? new JArray(rows.Select(Out)) : Page(r, rows);
            };
        }
        api["server.data.version"] = r => new JArray(DataTypes.Keys.Concat(["KIT_PLAN", "ELEME_PRODUCT_MAPPING"]).Select(t =>
            new JObject { ["dataType"] = t, ["dataVersion"] = Version(t).ToString(), ["tenantId"] = r.TenantId }));
        // products changed after the client's version, for download.new.product
        api["data.version.check"] = r =>
        {
            var since = (int)r.M("version");
            var ids = Col("products").Rows().Where(p => Visible(r, p) && (int)p.M("x_ver") > since).Select(p => p["id"]).ToList();
            return new JObject { ["type"] = ids.Count > 0 ? "yes" : "no", ["data"] = new JArray(ids), ["dataVersion"] = Version("PRODUCT").ToString() };
        };
        api["download.new.product"] = r =>
        {
            var ids = (r.D.G("productIds") ?? new JArray()).Select(J.Str).ToHashSet();
            JArray Of(string col) => new(Col(col).Rows().Where(x => Visible(r, x) && ids.Contains(x.S(col switch { "products" => "id", "productContacts" => "masterId", _ => "productId" })))
                .Select(x => col == "products" ? WithAllCode(x) : x).Select(Out));
            return new JObject { ["product"] = Of("products"), ["productCode"] = Of("productCodes"), ["productContact"] = Of("productContacts"), ["productSpec"] = Of("productSpecs"), ["storeProduct"] = Of("storeProducts") };
        };
        api["download.new.promotion"] = r =>
        {
            var ids = (r.D.G("promotionIds") ?? new JArray()).Select(J.Str).ToHashSet();
            JArray Of(string col) => new(Col(col).Rows().Where(x => ids.Contains(x.S(col == "promotionTickets" ? "id" : "promotionId"))).Select(Out));
            return new JObject
            {
                ["promotionList"] = Of("promotionTickets"), ["productBlackList"] = Of("promotionProductBlacks"), ["productCategory"] = Of("promotionCategories"),
                ["productBrand"] = Of("promotionBrands"), ["productList"] = Of("promotionProducts"), ["ruleList"] = Of("promotionMixRules"), ["giftProductList"] = Of("promotionGiftProducts")
            };
        };
    }

    /// <summary>A product with allCode: its barcode and its codes of product.code.lists, comma separated (the client matches a scan against it).</summary>
    JObject WithAllCode(JObject p)
    {
        var c = (JObject)p.DeepClone();
        c["allCode"] = string.Join(",", Col("productCodes").Rows().Where(x => x.Is("productId", p.S("id"))).Select(x => x.S("code"))
            .Prepend(p.S("barCode")).Where(x => !string.IsNullOrEmpty(x)).Distinct());
        // the ids of the product's category and its parents, root first, as the app matches categories on it
        var path = new List<string>();
        for (var cat = p.S("categoryId"); !string.IsNullOrEmpty(cat) && cat != "0" && !path.Contains(cat);)
        {
            path.Insert(0, cat);
            cat = Col("categories").Rows().FirstOrDefault(x => x.Is("id", cat))?.S("parentId");
        }
        c["categoryPath"] = string.Join(",", path);
        return c;
    }

    JObject Worker(Req r, string no) => Col("workers").Rows().FirstOrDefault(w => w.Is("no", no) && w.Is("tenantId", r.TenantId));

    void RegisterCommon()
    {
        api["worker.login"] = r =>
        {
            var tenant = Col("tenants").Rows().First(t => t.Is("id", r.TenantId));
            if (tenant.S("status") == "1") throw Fail("该租户已被冻结，请联系管理员！", TenantFrozen);
            var w = Worker(r, r.S("userName"));
            if (w == null || !w.Is("storeId", r.StoreId) && w.S("storeId") != null) throw Fail("工号不存在！");
            if (!BCrypt.Net.BCrypt.Verify(r.S("pwd") ?? "", w.S("passwd"))) throw Fail("工号或者密码错误！");
            if (w.S("status") != "1" || w.S("posLoginFlag") == "0") throw Fail("该员工已停用或无收银权限");
            var log = new JObject { ["id"] = NewId(), ["workerId"] = w["id"], ["posNo"] = r.Term["posNo"], ["loginTime"] = Now() };
            Col("loginLogs").Add(log);
            var o = (JObject)Out(w);
            o["tenant"] = new JObject { ["name"] = tenant["name"], ["code"] = tenant["code"], ["shortName"] = tenant["shortName"] };
            o["loginLogId"] = log["id"];
            o["permission"] = new JArray(Col("workerModules").Rows().Where(m => m.Is("userId", w.S("id"))).Select(m => m["moduleNo"]));
            return o;
        };
        api["worker.logout"] = r =>
        {
            var log = Col("loginLogs").Rows().FirstOrDefault(l => l.Is("id", r.S("loginLogId")));
            if (log != null) log["logoutTime"] = Now();
            return null;
        };
        // The app sends both passwords encrypted with DesUtils.EncryptString.
        api["worker.newpwd"] = r =>
        {
            var w = Worker(r, r.S("workerNo")) ?? throw Fail("工号不存在！");
            if (!BCrypt.Net.BCrypt.Verify(r.S("oldPwd") ?? "", w.S("passwd")) && !BCrypt.Net.BCrypt.Verify(Plain(r.S("oldPwd")), w.S("passwd"))) throw Fail("原密码错误");
            w["passwd"] = BCrypt.Net.BCrypt.HashPassword(Plain(r.S("newPwd")), 10);
            DataChanged(r.TenantId, "WORKER");
            return Out(w);
        };
        api["all.workers.info"] = r => new JArray(Col("workers").Rows().Where(w => w.Is("tenantId", r.TenantId)).Select(Out));
        api["worker.area.store.lists"] = r => new JArray(Col("stores").Rows().Where(s => s.Is("tenantId", r.TenantId)).Select(s => new JObject { ["id"] = s["id"], ["no"] = s["code"], ["name"] = s["name"] }));
        api["pos.status.check"] = r => r.Term.S("enabled") == "1";
        api["pos.err.upload"] = r => { Col("errorLogs").Add(r.D); return null; };
        api["server.version.get.new"] = r =>
        {
            var latest = Col("appVersions").Rows().LastOrDefault();
            var newer = latest != null && System.Version.TryParse(latest.S("versionNum"), out var lv) && (!System.Version.TryParse(r.S("versionId"), out var cv) || lv > cv);
            return new JObject { ["hasNew"] = newer, ["versionNum"] = latest?["versionNum"], ["uploadFile"] = newer ? BaseUrl + latest.S("uploadFile") : null };
        };
        api["store.config"] = r =>
        {
            var salt = Convert.ToHexString(RandomNumberGenerator.GetBytes(4));
            return new JObject { ["Salt"] = salt, ["Data"] = DesUtils.EncryptString(db["storeConfig"].ToString(Formatting.None), salt + r.StoreId) };
        };
        // storeId "0" (or none) lists the backups of every store of the tenant
        api["local.setting.query"] = r => new JArray(Col("settingBackups").Rows().Where(b => b.Is("tenantId", r.TenantId) && (r.S("storeId") is null or "" or "0" || b.Is("storeId", r.S("storeId")))).Select(Out));
        api["local.setting.query.insingle"] = r => Col("settingBackups").Rows().FirstOrDefault(b => b.Is("id", r.S("id"))) ?? throw Fail("备份不存在");
        // the app's restore takes only backups named "ANDROID|..." (both apps here are Android terminals); no name gets a dated one
        api["local.setting.upload"] = r =>
        {
            Col("settingBackups").Add(new JObject { ["id"] = long.Parse(NewId()), ["tenantId"] = r.TenantId, ["name"] = "ANDROID|" + (string.IsNullOrWhiteSpace(r.S("fileName")) ? DateTime.Now.ToString("yyyyMMddHHmmss") : r.S("fileName")), ["posNo"] = r.Term["posNo"], ["storeId"] = r.StoreId, ["storeName"] = r.Term["storeName"], ["settingData"] = r.S("settings"), ["createDate"] = Now() });
            // 最多5条，超过时覆盖最早的备份
            foreach (var old in Col("settingBackups").Rows().Where(b => b.Is("tenantId", r.TenantId) && b.Is("storeId", r.StoreId) && b.Is("posNo", r.Term.S("posNo"))).SkipLast(5).ToList()) old.Remove();
            return null;
        };
        api["local.setting.delete"] = r => { (Col("settingBackups").Rows().FirstOrDefault(b => b.Is("id", r.S("id"))) ?? throw Fail("备份不存在")).Remove(); return null; };
        api["upload.zip.file"] = r =>
        {
            if (r.File == null) throw Fail("缺少上传文件file1");
            var name = NewId() + Path.GetExtension(r.FileName ?? ".zip");
            Files[name] = r.File;
            return new JObject { ["status"] = "0", ["serverId"] = name, ["msg"] = "", ["fileUrl"] = "/files/" + name };
        };
        // The tenant's catalogue: a barcode of another store's product can be listed here, an unknown one gets defaults.
        api["product.quick.create.check"] = r =>
        {
            var code = Col("productCodes").Rows().FirstOrDefault(c => c.Is("code", r.S("barcode")) && Visible(r, c));
            if (code != null && Col("storeProducts").Rows().Any(x => x.Is("specId", code.S("specId")) && x.Is("storeId", r.StoreId))) throw Fail($"条码[{r.S("barcode")}]的商品已在本店上架");
            var p = Col("products").Rows().FirstOrDefault(x => x.Is("id", code?.S("productId")));
            var spec = Col("productSpecs").Rows().FirstOrDefault(x => x.Is("id", code?.S("specId")));
            var info = new JObject { ["barcode"] = r.S("barcode"), ["name"] = p?["name"] ?? "", ["unit"] = Col("units").Rows().FirstOrDefault(u => u.Is("id", p?.S("unitId")))?["name"] ?? "" };
            if (p != null)
            {
                var ext = (JObject)Out(p);
                foreach (var k in new[] { "salePrice", "purPrice", "vipPrice" }) ext[k] = spec?[k];
                ext["specId"] = spec?["id"];
                info["productId"] = p["id"];
                info["productDefault"] = ext.ToString(Formatting.None);
            }
            else
            {
                var c = Col("categories").Rows().First();
                info["productDefault"] = new JObject { ["categoryId"] = c["id"], ["unitId"] = Col("units").Rows().First()["id"], ["supplierId"] = Col("suppliers").Rows().First()["id"], ["salePrice"] = "0", ["vipPrice"] = "0", ["purPrice"] = "0", ["stockFlag"] = "1", ["weightWay"] = "0", ["weightFlag"] = "0" }.ToString(Formatting.None);
            }
            return new JObject { ["productInfoMap"] = info };
        };
        api["product.quick.create"] = r =>
        {
            var barcode = r.S("barcode") ?? throw Fail("条码不能为空");
            var code = Col("productCodes").Rows().FirstOrDefault(c => c.Is("code", barcode) && Visible(r, c));
            decimal price = r.M("salePrice"), cost = r.M("purPrice");
            JObject p, spec;
            if (code != null)
            {
                if (Col("storeProducts").Rows().Any(x => x.Is("specId", code.S("specId")) && x.Is("storeId", r.StoreId))) throw Fail($"条码[{barcode}]的商品已在本店上架");
                p = Col("products").Rows().First(x => x.Is("id", code.S("productId")));
                spec = Col("productSpecs").Rows().First(x => x.Is("id", code.S("specId")));
            }
            else
            {
                string pid = NewId(), no = pid[^6..];
                p = new JObject { ["id"] = pid, ["tenantId"] = r.TenantId, ["categoryId"] = r.S("categoryId"), ["no"] = no, ["name"] = r.S("name") ?? throw Fail("商品名称不能为空"), ["unitId"] = r.S("unitId"), ["supplierId"] = r.S("supplierId"), ["status"] = 1, ["stockFlag"] = (int)r.M("stockFlag"), ["weightFlag"] = (int)r.M("weightFlag"), ["weightWay"] = (int)r.M("weightWay"), ["posSellFlag"] = 1, ["barCode"] = barcode, ["subNo"] = no };
                spec = new JObject { ["id"] = NewId(), ["tenantId"] = r.TenantId, ["productId"] = pid, ["specNo"] = no, ["specCode"] = barcode, ["specification"] = "默认", ["salePrice"] = price, ["purPrice"] = cost, ["vipPrice"] = r.M("vipPrice"), ["status"] = 1, ["isDefault"] = 1 };
                Col("products").Add(p); Col("productSpecs").Add(spec);
                Col("productCodes").Add(new JObject { ["id"] = NewId(), ["tenantId"] = r.TenantId, ["productId"] = pid, ["specId"] = spec["id"], ["code"] = barcode });
            }
            var sp = new JObject { ["id"] = NewId(), ["tenantId"] = r.TenantId, ["storeId"] = r.StoreId, ["productId"] = p["id"], ["specId"] = spec["id"], ["salePrice"] = price, ["purPrice"] = cost, ["vipPrice"] = r.M("vipPrice"), ["status"] = 1, ["stockFlag"] = p["stockFlag"] };
            Col("storeProducts").Add(sp);
            p["x_ver"] = Version("PRODUCT") + 1;
            DataChanged(r.TenantId, "PRODUCT");
            return new JObject { ["product"] = Out(WithAllCode(p)), ["specList"] = new JArray(Out(spec)), ["storeProductList"] = new JArray(Out(sp)) };
        };
        api["eorder.send"] = r =>
        {
            Col("eorders").Add(r.D);
            return new JObject { ["code"] = 0, ["msg"] = "成功", ["data"] = new JObject { ["tradeNo"] = r.S("tradeNo") } };
        };
    }
}
