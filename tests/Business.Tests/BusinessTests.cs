/*
 * Runs the business layer against a real local database in a fresh temp directory. A single static
 * Setup task prepares code pages, the database path and tables, the cached settings, and the
 * static store, worker and shift, and every test awaits it first. Each test then writes the cache
 * lists or rows it needs, such as PromotionEntitys, ProductExts or a points rule, directly into
 * BusinessDataCache.Cache or the database. It then drives OrderBusiness, PromotionEngine,
 * PromotionBusiness, MemberBusiness or JobManager and asserts on the resulting prices, amounts,
 * points or flags.
 */
using System.Text;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Tasks;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace Business.Tests;

/// <summary>
/// The business layer as the apps use it: one local database, the static cache and session, and
/// the background job loop. The tests share that state, so they run one after another.
/// </summary>
public class BusinessTests
{
    /// <summary>
    /// A static initializer runs once per type, so Setup starts once and every test awaits the same
    /// Task; if Setup throws, each test's await rethrows that failure.
    /// </summary>
    private static readonly Task Ready = Setup();

    /// <summary>
    /// What the host and login do before any job: code pages, a database file and its tables, the
    /// cached settings, the registered store, the worker and the open shift. Backend addresses point at a closed port here.
    /// </summary>
    private static async Task Setup()
    {
        // Without this provider, Encoding.GetEncoding on .NET only returns the few encodings built
        // into the runtime, and any code-page encoding would throw.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // A GUID in "N" format is 32 hex digits without hyphens, so each run gets its own
        // directory and database file.
        var dir = Path.Combine(Path.GetTempPath(), "business-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        LogUtil.BaseDirectory = dir;
        // Set before any database call below, so the tables and every later query in these tests
        // use this file.
        BaseBusiness.DbPath = Path.Combine(dir, "pos.db3");
        // The chained assignment gives all three backend URLs the same value.
        BusinessConsts.ApiUrl = BusinessConsts.ApiUrlExtend = BusinessConsts.ApiUploadUrl = "http://127.0.0.1:9/";
        // The tables must exist before the cache loads below read settings from them.
        await new InitBusiness().InitTables();
        // The three settings caches are loaded from the freshly created tables, in this order,
        // before the static login state is set.
        await BusinessDataCache.Cache.UpdateCache<LineSalesSetting>();
        await BusinessDataCache.Cache.UpdateCache<LineSystemSet>();
        await BusinessDataCache.Cache.UpdateCache<Config>();
        BusinessDataCache.Cache.Authc = new Authc { TenantId = "T1", StoreId = "S1", StoreNo = "001", StoreName = "一号店", PosNo = "01" };
        BusinessConsts.Worker = new Worker { No = "1001", Name = "张三" };
        BusinessConsts.Shift = new ShiftLog { Id = "SH1", No = "1", Name = "早班" };
    }

    [Fact]
    public async Task Tables_are_created_and_a_saved_config_reads_back()
    {
        // Every test awaits the shared setup before touching the cache or the database.
        await Ready;
        // The config is saved under group "business" and key "order_no". The value is then read
        // back both through the cache and straight from the Config table.
        Assert.True(await BusinessDataCache.Cache.SaveConfig("business", "order_no", "42"));
        Assert.Equal("42", BusinessDataCache.Cache.GetConfigStringValue("order_no"));
        // This reads the table directly rather than the cache, so it shows the value was persisted
        // and not only cached.
        var rows = await new InitBusiness().GetDb().Table<Config>().Where(c => c.Keys == "order_no").ToListAsync();
        // Assert.Single also fails if saving left more than one row with this key.
        Assert.Equal("42", Assert.Single(rows).Values);
    }

    [Fact]
    public async Task A_promotion_below_the_member_price_wins_and_prices_the_order()
    {
        await Ready;
        // Sale price 10 and member price 9. An empty, non-null SpecList gives the product a single
        // spec, SP1.
        var product = new ProductExt { Id = "P1", SpecId = "SP1", Name = "牛奶", SalePrice = 10m, VipPrice = 9m, SpecList = new List<ProductSpec>() };
        var level = new MemberLevel { No = "L1", Name = "金卡", DiscountWay = 1 };
        var member = new Member { MemberLevel = level };
        // Today's date as yyyy-MM-dd is used for both StartDate and EndDate, and the times span
        // the whole day. This keeps the promotion active whenever the test runs.
        var today = DateTime.Now.ToString("yyyy-MM-dd");
        // Replaces whatever promotion list an earlier test left in the shared cache.
        BusinessDataCache.Cache.PromotionEntitys = new List<PromotionEntity>
        {
            new PromotionEntity
            {
                // A Discount of 80 on P1/SP1 means 80% of the sale price: 10 × 0.8 = 8, which is
                // below the member price of 9.
                Ticket = new PromotionTicket { Id = "PT1", Sn = "SN1", Type = "p_d_s_zjzk", Mode = "01", ScopeType = "01", Status = 1,
                    StartDate = today, EndDate = today, StartTime = "00:00:00", EndTime = "23:59:59" },
                Products = new List<PromotionProduct> { new PromotionProduct { ProductId = "P1", SpecId = "SP1", Discount = 80m } }
            }
        };

        var biz = OrderBusiness.Instance;
        var order = biz.NewOrderObject(member);
        var item = biz.NewOrderItem(order, product, OrderItemJoinType.扫描条码);
        item.Quantity = 2;
        order.Items.Add(item);
        // ApplyVipPrice must report that it applied the level's price. The recalculation that
        // follows then puts the member price of 9 on the line.
        Assert.True(biz.ApplyVipPrice(item, level, level.DiscountWay));
        OrderBusiness.Calculate(item, false);
        Assert.Equal(9m, item.Price);

        // Only the first element of the returned tuple, whether a promotion took effect, is used.
        var (effect, _, _) = await PromotionEngine.Calculate(order, item);
        // The line is recalculated before the order, so the order totals are built from the
        // promoted line: 8 × 2 = 16 receivable.
        OrderBusiness.Calculate(item, false);
        OrderBusiness.Calculate(order);

        Assert.True(effect);
        Assert.Equal(8m, item.Price);
        Assert.Equal(16m, order.ReceivableAmount);
    }

    [Fact]
    public async Task Two_category_discounts_without_product_rows_still_discount_the_item()
    {
        await Ready;
        // The product belongs to category C1 and has no member price. It is matched only through
        // the category discounts below.
        var juice = new ProductExt { Id = "P6", SpecId = "SP6", CategoryId = "C1", Name = "果汁", SalePrice = 10m, SpecList = new List<ProductSpec>() };
        var today = DateTime.Now.ToString("yyyy-MM-dd");
        // As the cache builds them when the store has no promotion product rows: Products stays null.
        BusinessDataCache.Cache.PromotionEntitys = new[] { (Id: "PT3", Category: "C1", Discount: 80m), (Id: "PT4", Category: "C2", Discount: 90m) }.Select(p => new PromotionEntity
        {
            Ticket = new PromotionTicket { Id = p.Id, Sn = p.Id, Type = "c_d_s_zjzk", Mode = "01", ScopeType = "01", Status = 1,
                StartDate = today, EndDate = today, StartTime = "00:00:00", EndTime = "23:59:59" },
            Categorys = new List<PromotionCategory> { new PromotionCategory { PromotionId = p.Id, CategoryId = p.Category, Discount = p.Discount } }
        }).ToList();
        // A null member makes this a non-member order, so no member price competes with the
        // promotion.
        var order = OrderBusiness.Instance.NewOrderObject(null);
        var item = OrderBusiness.Instance.NewOrderItem(order, juice, OrderItemJoinType.扫描条码);
        order.Items.Add(item);

        // Of the two tickets, only PT3 names category C1, so the juice line gets 80%: 10 × 0.8 =
        // 8. PT4's C2 discount does not apply.
        var (effect, _, _) = await PromotionEngine.Calculate(order, item);
        OrderBusiness.Calculate(item, false);

        // Comparing tuples checks both values in one assertion.
        Assert.Equal((true, 8m), (effect, item.Price));
    }

    [Fact]
    public async Task A_quantity_tier_price_builds_each_lines_entry_from_that_line()
    {
        await Ready;
        var milk = new ProductExt { Id = "P3", SpecId = "SP3", Name = "酸奶", SalePrice = 10m, SpecList = new List<ProductSpec>() };
        // Bread's MinPrice of 7.5 is above the tier's special price of 7. The expected bargain
        // price is therefore 7.5, not 7.
        var bread = new ProductExt { Id = "P4", SpecId = "SP4", Name = "面包", SalePrice = 8m, MinPrice = 7.5m, SpecList = new List<ProductSpec>() };
        var today = DateTime.Now.ToString("yyyy-MM-dd");
        BusinessDataCache.Cache.PromotionEntitys = new List<PromotionEntity>
        {
            new PromotionEntity
            {
                // A quantity tier: from 2 to 99 units of a listed spec, the special price 7
                // applies.
                Ticket = new PromotionTicket { Id = "PT2", Sn = "SN2", Type = "p_t_s_fullquantity", Mode = "01", ScopeType = "01", Status = 1,
                    StartDate = today, EndDate = today, StartTime = "00:00:00", EndTime = "23:59:59" },
                Products = new List<PromotionProduct>
                {
                    new PromotionProduct { ProductId = "P3", SpecId = "SP3", LowerQuantityLimit = 2m, UpperQuantityLimit = 99m, SpecialPrice = 7m },
                    new PromotionProduct { ProductId = "P4", SpecId = "SP4", LowerQuantityLimit = 2m, UpperQuantityLimit = 99m, SpecialPrice = 7m }
                }
            }
        };
        var biz = OrderBusiness.Instance;
        var order = biz.NewOrderObject(null);
        // Two separate lines of the same milk spec plus one bread line. Each line's promotion
        // entry must point at its own line's Id.
        var first = biz.NewOrderItem(order, milk, OrderItemJoinType.扫描条码);
        var second = biz.NewOrderItem(order, milk, OrderItemJoinType.扫描条码);
        var other = biz.NewOrderItem(order, bread, OrderItemJoinType.扫描条码);
        order.Items.AddRange(new[] { first, second, other });

        // The cashier's engine groups every listed spec: the bread line's entry is its own, floored at its minimum price.
        await PromotionEngine.Calculate(order, first);
        // Exactly one ZJTJ entry must sit on the bread line. Assert.Single with a predicate fails
        // on none or on several.
        var entry = Assert.Single(other.AttendPromotions, p => p.PromotionType == PromotionType.ZJTJ);
        Assert.Equal((other.Id, 7.5m), (entry.ItemId, entry.BargainPrice));

        // The quantity-plus path (PromotionBusiness) groups lines of the same spec: the second milk line's entry is its own.
        await PromotionBusiness.Calculate(order, first);
        // The second milk line must hold exactly one 线上促销 entry, and that entry's ItemId must be
        // the second line's own Id.
        Assert.Equal(second.Id, Assert.Single(second.AttendPromotions, p => p.PromotionType == PromotionType.线上促销).ItemId);
    }

    [Fact]
    public async Task Another_members_points_order_today_leaves_this_members_daily_limit_free()
    {
        await Ready;
        var db = new InitBusiness().GetDb();
        // A points rule for level "1": PointType 2, CountPointValue 5, LimitCount 1. The cache is
        // refreshed right after so the business code sees the new rule.
        await db.InsertAsync(new MemberPointRule { Id = "R1", LevelId = "1", PointType = 2, CountPointValue = 5m, LimitCount = 1 });
        await BusinessDataCache.Cache.UpdateCache<MemberPointRule>();
        // An order by a different member, M9, that already earned 5 points. The test shows it does
        // not count against member M3's limit of one.
        await db.InsertAsync(new OrderObject { Id = "O-M9", TradeNo = "T-M9", MemberId = "M9", AddPoint = 5m });

        // IsConsumePoint 1 on the default card, and PointFlag 1 on the product below, make this
        // sale eligible for points.
        var member = new Member { Id = "M3", Name = "王五", DefaultCard = new MemberCard { CardNo = "C3", IsConsumePoint = 1 } };
        var order = OrderBusiness.Instance.NewOrderObject(member);
        var item = OrderBusiness.Instance.NewOrderItem(order, new ProductExt { Id = "P5", SpecId = "SP5", SalePrice = 12m, PointFlag = 1, SpecList = new List<ProductSpec>() }, OrderItemJoinType.扫描条码);
        order.Items.Add(item);
        // The line is calculated before the order, so the order totals include the 12 sale price
        // before points are worked out.
        OrderBusiness.Calculate(item, false);
        OrderBusiness.Calculate(order);

        // The third tuple element is the points awarded. It is expected to equal the rule's
        // CountPointValue of 5.
        var (ok, _, points) = await MemberBusiness.Instance.CalculateMemberOrderPoint(member, order);

        Assert.Equal((true, 5m), (ok, points));
    }

    [Fact]
    public async Task A_member_taken_off_a_sale_leaves_no_member_on_the_order()
    {
        await Ready;
        var member = new Member { Id = "M1", Name = "李四", Mobile = "13800000000", DefaultCard = new MemberCard { CardNo = "C1" } };
        var order = OrderBusiness.Instance.NewOrderObject(member);
        // Calculate copies the member's details onto the order, giving IsMember 1 and the member's
        // name.
        OrderBusiness.Calculate(order);
        Assert.Equal((1, "李四"), (order.IsMember, order.MemberName));

        // Clearing Member and recalculating must clear every member field, not only IsMember.
        order.Member = null;
        OrderBusiness.Calculate(order);

        Assert.Equal((0, null, null, null), (order.IsMember, order.MemberName, order.MemberNo, order.MemberId));
    }

    [Fact]
    public async Task The_job_loop_runs_the_normal_job_that_applies_plus_prices()
    {
        await Ready;
        // The product is put into the cached product list so the job can find it by spec SP2.
        var product = new ProductExt { Id = "P2", SpecId = "SP2", SalePrice = 20m, SpecList = new List<ProductSpec>() };
        BusinessDataCache.Cache.ProductExts = new List<ProductExt> { product };
        // The plus price is valid from one day before now to one day after, written with a time
        // part, so the current moment falls inside the window.
        BusinessDataCache.Cache.ProductPlus = new List<ProductPlus>
        {
            new ProductPlus { SpecId = "SP2", PlusPrice = 15m, ValidStartDate = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), ValidendDate = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss") }
        };

        // The loop runs in the background. The test polls every 200 ms for up to 30 s until the
        // job has set PlusFlag on the cached product.
        JobManager.Start();
        try
        {
            var until = DateTime.Now.AddSeconds(30);
            while (!product.PlusFlag && DateTime.Now < until) await Task.Delay(200);
        }
        finally
        {
            // Stopping inside finally keeps the job loop from running on after this test, even
            // when the wait throws.
            JobManager.Stop();
        }

        // If the wait timed out, PlusFlag is still false and this assertion fails.
        Assert.True(product.PlusFlag);
        Assert.Equal(15m, product.PlusPrice);
    }
}
