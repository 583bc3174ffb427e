// Stand-in for the store backend: the signed api envelope, the unsigned extend calls and the uploads,
// answered from the in-memory data loaded from seed.json.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DALLALIN.RENRIRA.Server;

public class ApiException(string msg, int code = 1) : Exception(msg) { public int Code { get; } = code; }

public static class J
{
    public static JToken G(this JObject o, string k) => o?.GetValue(k, StringComparison.OrdinalIgnoreCase);
    public static string S(this JObject o, string k) => Str(o.G(k));
    public static string Str(JToken t) => t is JValue v && v.Value != null ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : t is JContainer ? t.ToString(Formatting.None) : null;
    public static decimal M(this JObject o, string k) => decimal.TryParse(o.S(k), NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d : 0;
    public static bool Is(this JObject o, string k, string v) => !string.IsNullOrEmpty(v) && o.S(k) == v;
    public static IEnumerable<JObject> Rows(this JToken a) => a?.OfType<JObject>() ?? [];
}

public partial class Backend
{
    /// <summary>Result codes: 0 ok, 1 refused, 401 bad app_key/sign, 404 unknown api name, 1001 tenant frozen (ReturnResult.WebTenantFreezeStatus).</summary>
    public const int Ok = 0, Refused = 1, BadSign = 401, TenantFrozen = 1001, NoSuchApi = 404;

    public sealed class Req
    {
        public string Name; public JObject D; public JObject Term; public byte[] File; public string FileName;
        public string TenantId => Term.S("tenantId");
        public string StoreId => Term.S("storeId");
        public string StoreNo => Term.S("storeNo");
        public string S(string k) => D.S(k);
        public decimal M(string k) => D.M(k);
    }

    readonly JObject db;
    readonly object gate = new();
    public object Gate => gate;
    readonly Dictionary<string, Func<Req, JToken>> api = new();
    readonly Dictionary<string, int> versions = new();
    long seq = 100000000;
    public Func<string, string, Task> Publish = (_, _) => Task.CompletedTask;
    public readonly Dictionary<string, byte[]> Files = new();
    /// <summary>This server's address (set by ServerHost.Start): download addresses in replies are absolute.</summary>
    public string BaseUrl = "";

    public Backend(JObject seed)
    {
        db = seed;
        foreach (var w in Col("workers").Rows())
        {
            var mods = w["x_modules"];
            var codes = mods?.Type == JTokenType.String && (string)mods == "*" ? Col("permissionCodes") : mods ?? new JArray();
            foreach (var c in codes) Col("workerModules").Add(new JObject { ["id"] = NewId(), ["tenantId"] = w["tenantId"], ["userId"] = w["id"], ["moduleNo"] = c });
        }
        // the seed's pictures (base64 "content"), served under /files
        foreach (var f in Col("files").Rows()) Files[f.S("name")] = Convert.FromBase64String(f.S("content"));
        RegisterDownloads(); RegisterCommon(); RegisterMember(); RegisterStore();
    }

    public JArray Col(string name) => (JArray)(db[name] ??= new JArray());
    string NewId() => Interlocked.Increment(ref seq).ToString();
    string NewNo(string prefix) => prefix + DateTime.Now.ToString("yyyyMMddHHmmss") + NewId()[^4..];
    static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    static ApiException Fail(string msg, int code = Refused) => new(msg, code);
    static JObject Reply(int code, string msg, JToken data = null) => new() { ["code"] = code, ["msg"] = msg, ["message"] = msg, ["data"] = data };
    public int Version(string type) => versions.TryGetValue(type, out var v) ? v : 1;

    static readonly HashSet<string> Hidden = ["password", "CardPwd", "x_modules", "x_posNos", "x_ver", "x_group", "x_key"];
    /// <summary>A copy of a stored row without the server-only fields.</summary>
    public static JToken Out(JToken t)
    {
        var c = t.DeepClone();
        foreach (var p in (c as JContainer)?.DescendantsAndSelf().OfType<JProperty>().Where(p => Hidden.Contains(p.Name)).ToList() ?? [])
            p.Remove();
        return c;
    }

    static bool Visible(Req r, JObject row) =>
        (row["tenantId"] == null || row.Is("tenantId", r.TenantId)) && (row["storeId"] == null || row.Is("storeId", r.StoreId));

    /// <summary>Pages rows as the client asks (pageNumber from 1, pageSize; none = all) into {list,totalCount}.</summary>
    static JObject Page(Req r, IEnumerable<JToken> rows)
    {
        var all = rows.ToList();
        int n = Math.Max(1, (int)r.M("pageNumber")), size = (int)r.M("pageSize");
        if (size <= 0) size = Math.Max(1, all.Count);
        var page = new JArray(all.Skip((n - 1) * size).Take(size).Select(Out));
        var o = new JObject { ["list"] = page, ["totalCount"] = all.Count, ["pageNumber"] = n, ["pageSize"] = size, ["pageCount"] = (all.Count + size - 1) / size };
        return o;
    }

    static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

    /// <summary>The sign BaseApi.BuildRequest makes: MD5(secret + sorted key+value pairs + secret), timestamp as yyyy-MM-dd HH:mm:ss.</summary>
    public static string Sign(JObject env, string secret)
    {
        var ts = J.Str(env["timestamp"]);
        if (DateTime.TryParse(ts, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var t))
            ts = (t.Kind == DateTimeKind.Utc ? t.ToLocalTime() : t).ToString("yyyy-MM-dd HH:mm:ss");
        var pairs = new SortedDictionary<string, string>(StringComparer.Ordinal)
        {
            ["app_key"] = J.Str(env["app_key"]), ["format"] = J.Str(env["format"]), ["name"] = J.Str(env["name"]),
            ["timestamp"] = ts, ["version"] = J.Str(env["version"])
        };
        var data = J.Str(env["data"]);
        if (data != null) pairs["data"] = data;
        return Md5(secret + string.Concat(pairs.Select(p => p.Key + p.Value)) + secret);
    }

    public JObject HandleSigned(string body)
    {
        JObject env;
        try { env = JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }); }
        catch (JsonException) { return Reply(Refused, "请求格式错误"); }
        return Dispatch(env, null, null);
    }

    public JObject HandleUpload(JObject env, string fileName, byte[] file) => Dispatch(env, fileName, file);

    JObject Dispatch(JObject env, string fileName, byte[] file)
    {
        var name = J.Str(env?["name"]);
        lock (gate)
        {
            var term = Col("terminals").Rows().FirstOrDefault(t => t.Is("appKey", J.Str(env?["app_key"])));
            if (term == null) return Reply(BadSign, "app_key无效,请重新注册终端");
            if (!string.Equals(Sign(env, term.S("appSecret")), J.Str(env["sign"]), StringComparison.OrdinalIgnoreCase))
                return Reply(BadSign, "签名校验失败");
            if (name == null || !api.TryGetValue(name, out var handler)) return Reply(NoSuchApi, $"接口[{name}]不存在");
            var raw = J.Str(env["data"]);
            try
            {
                var req = new Req { Name = name, Term = term, File = file, FileName = fileName, D = string.IsNullOrWhiteSpace(raw) ? new JObject() : JToken.Parse(raw) as JObject ?? new JObject() };
                return Reply(Ok, "成功", handler(req));
            }
            catch (ApiException e) { return Reply(e.Code, e.Message); }
            catch (Exception e) when (e is JsonException or NullReferenceException or FormatException or InvalidOperationException or InvalidCastException or ArgumentException)
            {
                Console.Error.WriteLine($"{name}: {e}");
                return Reply(Refused, $"请求参数错误:{e.Message}");
            }
        }
    }

    /// <summary>Unsigned calls on the extend address: the raw payload names its api.</summary>
    public JObject HandleExtend(string body)
    {
        JObject b;
        try { b = JObject.Parse(body); }
        catch (JsonException) { return Reply(Refused, "请求格式错误"); }
        switch (b.S("api"))
        {
            case "ruok": return Reply(Ok, "当前服务器时间:" + Now());
            case "registextend":
                lock (gate)
                {
                    try { return Reply(Ok, "注册成功", Register(b)); }
                    catch (ApiException e) { return Reply(e.Code, e.Message); }
                }
            default: return Reply(NoSuchApi, $"接口[{b.S("api")}]不存在");
        }
    }

    /// <summary>Registers a terminal of a tenant's store: the same device keeps its pos number and gets new keys,
    /// a new one takes the store's next free terminal code.</summary>
    JObject Register(JObject b)
    {
        string tenantCode = b.S("tenantId"), storeCode = b.S("branchCode"), device = b.S("terminalUuid") ?? b.S("terminalMac");
        if (string.IsNullOrWhiteSpace(tenantCode)) throw Fail("商户编号不能为空");
        if (string.IsNullOrWhiteSpace(storeCode)) throw Fail("门店编号不能为空");
        var tenant = Col("tenants").Rows().FirstOrDefault(t => t.Is("code", tenantCode) || t.Is("id", tenantCode)) ?? throw Fail($"商户[{tenantCode}]不存在");
        var store = Col("stores").Rows().FirstOrDefault(s => s.Is("tenantId", tenant.S("id")) && s.Is("code", storeCode)) ?? throw Fail($"门店[{storeCode}]不存在");
        var terms = Col("terminals").Rows().Where(t => t.Is("storeId", store.S("id"))).ToList();
        var term = terms.FirstOrDefault(t => t.Is("device", device));
        if (term == null)
        {
            var posNo = store["x_posNos"].Select(p => (string)p).FirstOrDefault(p => !terms.Any(t => t.Is("posNo", p))) ?? throw Fail("门店终端数量已满");
            term = new JObject { ["posId"] = NewId(), ["posNo"] = posNo, ["device"] = device, ["tenantId"] = tenant["id"], ["storeId"] = store["id"], ["storeNo"] = store["code"], ["storeName"] = store["name"], ["enabled"] = 1 };
            Col("terminals").Add(term);
        }
        term["terminalType"] = b.S("terminalType");
        term["appKey"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
        term["appSecret"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        return new JObject
        {
            ["tenantId"] = term["tenantId"], ["storeId"] = term["storeId"], ["storeName"] = term["storeName"], ["storeNo"] = term["storeNo"],
            ["posId"] = term["posId"], ["posNo"] = term["posNo"], ["appKey"] = term["appKey"], ["appSecret"] = term["appSecret"]
        };
    }

    /// <summary>Changes the version of a data type and tells the tenant's terminals (MQTT type P30Voice = data update).</summary>
    void DataChanged(string tenantId, string type, string data = null)
    {
        versions[type] = Version(type) + 1;
        Notify($"notify/ls/{tenantId}", "P30Voice", type, data ?? Version(type).ToString());
    }

    /// <summary>Publishes an MqttData message {type, subType, resTopic, sendDate, data}.</summary>
    public void Notify(string topic, string type, string subType, string data) =>
        _ = Publish(topic, new JObject { ["type"] = type, ["subType"] = subType, ["resTopic"] = "", ["sendDate"] = Now(), ["data"] = data }.ToString(Formatting.None));

    /// <summary>Adds a row the way the online shop or the head office would (mallOrders: a new online order,
    /// notices: a store notice) and tells the store's terminals; makeCategories: a make category, fetched with the next download.</summary>
    public JObject Admin(string col, JObject row)
    {
        if (col is not ("mallOrders" or "notices" or "appVersions" or "makeCategories")) throw Fail($"不能添加[{col}]");
        lock (gate)
        {
            // a new app version: its package (base64 "package") is served under /files
            if (col == "appVersions")
            {
                var name = "app-" + row.S("versionNum") + ".apk";
                Files[name] = Convert.FromBase64String(row.S("package") ?? "");
                row.Remove("package");
                row["uploadFile"] = "/files/" + name;
                Col(col).Add(row);
                return row;
            }
            row["id"] ??= NewId();
            var store = Col("stores").Rows().FirstOrDefault(s => s.Is("id", row.S("storeId"))) ?? Col("stores").Rows().First();
            row["tenantId"] ??= store["tenantId"];
            row["storeId"] ??= store["id"];
            Col(col).Add(row);
            if (col == "makeCategories") return row;
            var topic = $"notify/ls/{store.S("tenantId")}/{store.S("code")}";
            // subType 1: new orders, 11: return applications
            if (col == "mallOrders")
                Notify(topic, "微店订单通知", row.S("returnStatus") == "1" ? "11" : "1", new JArray(new JObject { ["id"] = row["id"], ["status"] = row.S("orderStatus") ?? "2" }).ToString(Formatting.None));
            else { row["readFlag"] ??= 0; row["recipientId"] ??= NewId(); row["sendTime"] ??= Now(); Notify(topic, "StoreNotifyMsg", "", row.S("theme") ?? "门店通知"); }
            return row;
        }
    }

    /// <summary>Removes a make category added by Admin.</summary>
    public JObject AdminRemove(string col, string id)
    {
        if (col != "makeCategories") throw Fail($"不能删除[{col}]");
        lock (gate) Col(col).Rows().Where(r => r.Is("id", id)).ToList().ForEach(r => r.Remove());
        return new JObject { ["id"] = id };
    }
}
