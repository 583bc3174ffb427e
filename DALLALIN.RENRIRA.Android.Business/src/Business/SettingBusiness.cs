/*
 * Holds the settings-side business operations for the point-of-sale app. They cover module saving,
 * store product queries, printer and ticket setup, config rows, hot keys and hot-selling lists,
 * plus pass-through calls to the remote CommonApi for version checks and settings backups. Local
 * writes run through ExecuteForTran so related deletes and inserts commit together. Each write
 * that touches a cached type then calls BusinessDataCache.Cache.UpdateCache for that type, so
 * readers of the cache see the new rows. Product searches build SQL text with numbered @n
 * placeholders whose numbers match positions in a parallel argument list.
 */
using System.Text;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Business.Apis;

namespace DALLALIN.RENRIRA.Android.Business
{
    public class SettingBusiness : BaseBusiness
    {
        /// <summary>
        /// Guards creation of the shared instance in the Instance getter.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Created on first read of Instance and then reused for every later call.
        /// </summary>
        private static SettingBusiness _instance = null;

        public static SettingBusiness Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists, so later reads do not
                // contend on _lock.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited.
                        if (_instance == null)
                        {
                            _instance = new SettingBusiness();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 保存模块设置
        /// </summary>
        public async Task SaveModules(params DALLALIN.RENRIRA.Android.Model.Module[] modules)
        {
            // A null or empty call returns before any database or cache work.
            if (modules == null || modules.Length == 0) { return; }
            // The cache refresh comes after the update so it reloads the rows just written, not
            // the old ones.
            await this.Update(modules.ToList());
            await BusinessDataCache.Cache.UpdateCache<DALLALIN.RENRIRA.Android.Model.Module>();
        }

        #region 商品信息

        /// <summary>
        /// 查询门店商品信息
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="categoryId"></param>
        /// <param name="brandId"></param>
        /// <param name="supplierId"></param>
        /// <param name="status"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public async Task<Tuple<List<ProductExt>, int>> QueryStoreProducts(int pageIndex, int pageSize, string categoryId, string brandId, string supplierId, int status, string keyword)
        {
            // Base data query; one row per store product spec, because the inner joins need a spec
            // and a store product row, while unit, category, brand and supplier are left joined
            // and may come back null.
            string sql = @"select p.`id`, p.`tenantId`, p.`categoryId`, p.`categoryPath`, p.`type`, p.`no`, p.`barCode`, p.`subNo`, p.`otherNo`, p.`name`, p.`english`, p.`rem`, p.`shortName`, p.`unitId`, p.`brandId`, p.`storageType`, p.`storageAddress`, p.`supplierId`, p.`managerType`, p.`purchaseControl`, p.`purchaserCycle`, p.`validDays`, p.`productArea`, p.`status`, p.`spNum`, p.`stockFlag`, p.`batchStockFlag`, p.`weightFlag`, p.`weightWay`, p.`steelyardCode`, p.`labelPrintFlag`, p.`foreDiscount`, p.`foreGift`, p.`promotionFlag`, p.`branchPrice`, p.`foreBargain`, p.`returnType`, p.`returnRate`, p.`pointFlag`, p.`pointValue`, p.`introduction`, p.`purchaseTax`, p.`saleTax`, p.`lyRate`, p.`allCode`, p.`deleteFlag`, p.`allowEditSup`, p.`ext1`, p.`ext2`, p.`ext3`, p.`createUser`, p.`createDate`, p.`modifyUser`, p.`modifyDate`, ps.specification as specName, ps.id as specId,
                                            pc.name as categoryName, pc.code as categoryNo, pu.name as unitName, pb.name as brandName, sp.batchPrice, sp.minPrice, sp.otherPrice, sp.postPrice, sp.purPrice, sp.salePrice, sp.vipPrice, ps.isDefault,
                                             su.name as supplierName
                                                     from pos_product p 
                                                     inner join pos_product_spec ps on p.id = ps.productId
                                                     inner join pos_store_product sp on ps.id = sp.specId
                                                     left join pos_product_unit pu on p.unitId = pu.id
                                                     left join pos_product_category pc on p.categoryId = pc.id
                                                     left join pos_product_brand pb on p.brandId = pb.id
                                                     left join pos_supplier su on p.supplierId = su.id
                                                     where ps.deleteFlag = 0 ";

            // Row count with the same joins and base filter, so the total matches what the paged
            // query can return.
            string sqlCount = @"select count(*)
                                                     from pos_product p 
                                                     inner join pos_product_spec ps on p.id = ps.productId
                                                     inner join pos_store_product sp on ps.id = sp.specId
                                                     left join pos_product_unit pu on p.unitId = pu.id
                                                     left join pos_product_category pc on p.categoryId = pc.id
                                                     left join pos_product_brand pb on p.brandId = pb.id
                                                     left join pos_supplier su on p.supplierId = su.id
                                                     where ps.deleteFlag = 0 ";
            // The same condition text is appended to both the data and count queries, so filters
            // stay in step between them.
            StringBuilder condition = new StringBuilder();
            List<object> args = new List<object>();
            // Status is an int inlined into the SQL; zero or a negative value adds no status
            // filter.
            if (status > 0)
            {
                condition.Append($" and sp.status = {status}");
            }

            if (!string.IsNullOrEmpty(categoryId))
            {
                // The placeholder number is taken from args.Count before the value is added, so @n
                // always points at the value added next; with only a category given this is @0
                // bound to "%id%", which matches any categoryPath that contains the id anywhere.
                condition.Append($" and p.categoryPath like @{args.Count}");
                args.Add("%" + categoryId + "%");
            }

            if (!string.IsNullOrEmpty(brandId))
            {
                condition.Append($" and p.brandId = @{args.Count}");
                args.Add(brandId);
            }

            if (!string.IsNullOrEmpty(supplierId))
            {
                condition.Append($" and p.supplierId = @{args.Count}");
                args.Add(supplierId);
            }

            if (!string.IsNullOrEmpty(keyword))
            {
                // One argument serves all four LIKE tests, so the same index is reused; if
                // category and brand were also set this would be @2.
                int index = args.Count;
                condition.Append($" and (p.name like @{index} or p.allCode like @{index} or p.subNo like @{index} or p.rem like @{index})");
                args.Add("%" + keyword + "%");
            }
            // The ordering is part of the condition text, so the count query carries it as well.
            condition.Append(" order by p.categoryId, p.barCode");

            sql += condition.ToString();
            sqlCount += condition.ToString();

            // pageIndex is 1-based: pageIndex 3 with pageSize 20 gives "limit 40, 20", the 41st to
            // 60th rows. The limit is added only to the data query so the count stays the full
            // total.
            sql +=$" limit {(pageIndex - 1) * pageSize}, {pageSize}";
            // Both queries get their own copy of the same arguments, since they use the same
            // placeholders.
            var orders = await this.Query<ProductExt>(sql, args.ToArray());
            var totalCount = await this.ExecuteScalar<int>(sqlCount, args.ToArray());
            // Returns the page of rows with the unpaged total, for the caller to work out page
            // counts.
            return Tuple.Create(orders, totalCount);
        }
        #endregion

        #region 小票打印机

        /// <summary>
        /// 删除小票打印机
        /// </summary>
        /// <param name="item"></param>
        public async Task DeletePrinterItem(PrinterItem item)
        {
            // Ticket rows for the printer are removed before the printer row, and both deletes
            // share one transaction.
            await ExecuteForTran((db) =>
            {
                db.Execute("delete from pos_printer_ticket where printerId = @0", item.Id);
                db.Execute("delete from pos_printer_item where id = @0", item.Id);
            });
            // Both caches are refreshed after the transaction, because both tables changed.
            await BusinessDataCache.Cache.UpdateCache<PrinterItem>();
            await BusinessDataCache.Cache.UpdateCache<PrinterTicket>();
        }

        /// <summary>
        /// 保存打印机
        /// </summary>
        /// <param name="item"></param>
        /// <param name="ticketList"></param>
        public async Task SavePrinterItem(PrinterItem item, List<PrinterTicket> ticketList)
        {
            // Saves a printer and replaces its ticket list in one transaction.
            await ExecuteForTran((db) =>
            {
                // A null or whitespace Id marks a new printer; it gets a fresh snowflake id before
                // insert so the tickets below can point to it.
                if (item.Id.IsNullOrWhiteSpace())
                {
                    item.Id = SnowFlakeUtil.GetId().ToStr();
                    db.Insert(item);
                }
                else
                {
                    db.Update(item);
                }
                // Every ticket gets a new id and a copy of the printer's id and name on each save,
                // so ticket ids change every time a printer is saved.
                foreach (var t in ticketList)
                {
                    t.Id = SnowFlakeUtil.GetId().ToStr();
                    t.PrinterId = item.Id;
                    t.PrinterName = item.Name;
                }

                // All existing tickets for the printer are deleted before the new ones go in, so
                // the saved list replaces the old set rather than merging with it; an empty list
                // leaves the printer with no tickets.
                db.Execute("delete from pos_printer_ticket where printerId = @0", item.Id);
                if (ticketList.Count > 0)
                {
                    db.InsertAll(ticketList, true);
                }
            });
            // Caches are refreshed only after the transaction has returned.
            await BusinessDataCache.Cache.UpdateCache<PrinterItem>();
            await BusinessDataCache.Cache.UpdateCache<PrinterTicket>();
        }

        #endregion

        #region 抹零

        /// <summary>
        /// 抹零设置
        /// </summary>
        /// <param name="enableBillML"></param>
        /// <param name="enableProductML"></param>
        /// <param name="billMLType"></param>
        /// <param name="productMLType"></param>
        /// <param name="pay_real_amount_except_cash"></param>
        /// <param name="cart_show_single_maling"></param>
        /// <exception cref="MessageException"></exception>
        public async Task SaveMLConfig(bool enableBillML, bool enableProductML, string billMLType, string productMLType, bool pay_real_amount_except_cash, bool cart_show_single_maling)
        {
            // Builds the full set of rows for the "maling" group, which SaveConfig then writes
            // over the whole group.
            List<Config> configs = new List<Config>();

            // Validation runs before any row is built: an enabled mode with a null or empty rule
            // throws MessageException and nothing is saved.
            if (enableBillML && billMLType.IsNullOrEmpty()) { throw new MessageException("请选择抹零规则"); }
            if (enableProductML && productMLType.IsNullOrEmpty()) { throw new MessageException("请选择抹零规则"); }

            // The two enable flags are always written, as "1" or "0", whatever else is chosen.
            Config cg = new Config
            {
                Id = SnowFlakeUtil.GetId().ToStr(),
                Group = "maling",
                TenantId = BusinessConsts.TenantId,
                Keys = "malingEnable",
                Values = enableBillML ? "1" : "0"
            };
            configs.Add(cg);


            cg = new Config
            {
                Id = SnowFlakeUtil.GetId().ToStr(),
                Group = "maling",
                TenantId = BusinessConsts.TenantId,
                Keys = "malingSignleEnable",
                Values = enableProductML ? "1" : "0"
            };
            configs.Add(cg);

            // Rule rows for the bill are added only when bill mode is on. Since the whole group is
            // replaced on save, turning it off removes the old malingRule and
            // pay_real_amount_except_cash rows.
            if (enableBillML)
            {
                cg = new Config
                {
                    Id = SnowFlakeUtil.GetId().ToStr(),
                    Group = "maling",
                    TenantId = BusinessConsts.TenantId,
                    Keys = "pay_real_amount_except_cash",
                    Values = pay_real_amount_except_cash ? "1" : "0"
                };
                configs.Add(cg);
                cg = new Config
                {
                    Id = SnowFlakeUtil.GetId().ToStr(),
                    Group = "maling",
                    TenantId = BusinessConsts.TenantId,
                    Keys = "malingRule",
                    Values = billMLType
                };
                configs.Add(cg);
            }
            // Same for the product mode: its rule and display rows exist only while it is enabled.
            // For example, bill on and product off saves four rows: malingEnable=1,
            // malingSignleEnable=0, pay_real_amount_except_cash and malingRule.
            if (enableProductML)
            {
                cg = new Config
                {
                    Id = SnowFlakeUtil.GetId().ToStr(),
                    Group = "maling",
                    TenantId = BusinessConsts.TenantId,
                    Keys = "cart_show_single_maling",
                    Values = cart_show_single_maling ? "1" : "0"
                };
                configs.Add(cg);
                cg = new Config
                {
                    Id = SnowFlakeUtil.GetId().ToStr(),
                    Group = "maling",
                    TenantId = BusinessConsts.TenantId,
                    Keys = "malingSingleRule",
                    Values = productMLType
                };
                configs.Add(cg);
            }
            // Passing the group name makes the save replace every existing "maling" row.
            await SaveConfig(configs, "maling");
        }
        #endregion

        #region 保存配置信息
        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <param name="configs"></param>
        public async Task SaveConfig(List<Config> configs, string group)
        {
            // A null or empty list returns early, so the group's existing rows stay in place.
            if (configs.IsNullOrEmpty()) { return; }
            Console.WriteLine("开始保存配置文件");
            await ExecuteForTran((db) =>
            {
                // Deletes the whole group before inserting, so any key of that group missing from
                // configs is removed. The rows are not checked against the group argument, so rows
                // with another Group value are inserted as they are.
                db.Execute("delete from pos_config where [group]=@0", group);
                db.InsertAll(configs, true);
            });
            Console.WriteLine("开始更新cache");
            // The Config cache is reloaded after commit so readers see the new group contents.
            await BusinessDataCache.Cache.UpdateCache<Config>();
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <param name="configs"></param>
        public async Task SaveConfig(List<Config> configs)
        {
            // Unlike the group overload, this keeps other keys of the same groups and only
            // replaces the group and key pairs present in the list.
            if (configs.IsNullOrEmpty()) { return; }
            await ExecuteForTran((db) =>
            {
                foreach (var config in configs)
                {
                    // One delete per config, all inside the same transaction as the insert. A list
                    // holding the same group and key twice deletes once more and then inserts both
                    // rows.
                    db.Execute("delete from pos_config where [group]=@0 AND keys=@1", config.Group, config.Keys);
                }
                db.InsertAll(configs, true);
            });
            await BusinessDataCache.Cache.UpdateCache<Config>();
        }

        /// <summary>
        /// Single-row form of the keyed replace: deletes any row with the same group and key, then
        /// inserts this one.
        /// </summary>
        public async Task SaveConfig(Config config)
        {
            // A null config returns without touching the database or the cache.
            if (config == null) { return; }
            await ExecuteForTran((db) =>
            {
                db.Execute("delete from pos_config where [group]=@0 AND keys=@1", config.Group, config.Keys);
                db.Insert(config);
            });
            await BusinessDataCache.Cache.UpdateCache<Config>();
        }
        #endregion

        #region 热键

        /// <summary>
        /// 更改热键
        /// </summary>
        /// <param name="items"></param>
        public async Task UpdateHookKeys(List<HookKeyItem> items)
        {
            // Replaces every hot key row with the given list in one transaction; an empty list
            // leaves the table empty.
            await ExecuteForTran((db) =>
            {
                db.DeleteAll<HookKeyItem>();
                db.InsertAll(items, true);
            });
            await BusinessDataCache.Cache.UpdateCache<HookKeyItem>();
        }
        #endregion

        #region 热销产品
        /// <summary>
        /// Reads hot-selling rows of one kind, chosen by localFlag 1 or 0, in orderNo order and
        /// capped at 1000 rows.
        /// </summary>
        public async Task<List<HotSelling>> GetHotSellingProduct(bool isLocalFlag)
        {
            var sql = "select * from pos_product_hotselling where localFlag =" + (isLocalFlag ? "1" : "0") + " order by orderNo limit 1000";
            return await this.Query<HotSelling>(sql);
        }

        /// <summary>
        /// Fetches hot-selling products for the time range from the remote API and returns its list
        /// without storing it; SetHotSellingData is the method that writes such lists locally.
        /// </summary>
        public async Task<List<HotSelling>> LoadHotSellingProductFromService(string startTime, string endTime)
        {
            var api = new CommonApi();
            var result = await api.GetAutoHotSellingProducts(startTime, endTime);
            return result.list;
        }

        /// <summary>
        /// 搜索选择的产品列表
        /// </summary>
        /// <param name="searchProperty"></param>
        /// <param name="searchValue"></param>
        /// <param name="keyword"></param>
        /// <param name="isSelectSpecProduct"></param>
        /// <param name="isWeightProdcut"></param>
        /// <returns></returns>
        public async Task<List<ProductExt>> SearchSelectProducts(int pageIndex, int pageSize,string searchProperty, string searchValue, string keyword, bool isSelectSpecProduct, bool isWeightProdcut)
        {
            List<ProductExt> products = null;
            // Without spec selection the search runs in memory over the list returned by
            // ProductBusiness.Instance.GetPosCanSaleProduct.
            if (!isSelectSpecProduct)
            {
                products = ProductBusiness.Instance.GetPosCanSaleProduct();

                // Filters are chained lazily and only run when the list is counted or paged.
                var items = products.AsEnumerable();

                if (isWeightProdcut)
                {
                    items = items.Where(t => t.WeightFlag == 1);
                }

                // Only a non-empty searchValue filters; a searchProperty other than the three
                // names adds no filter.
                if (!searchValue.IsNullOrEmpty())
                {
                    if (searchProperty == "brandId")
                        items = items.Where(t => t.BrandId == searchValue);
                    else if (searchProperty == "categoryId")
                        items = items.Where(t => t.CategoryId == searchValue);
                    else if (searchProperty == "supplierId")
                        items = items.Where(t => t.SupplierId == searchValue);
                }

                if (!string.IsNullOrWhiteSpace(keyword))
                {
                    // A product matches if the keyword appears in its name, short name, bar code,
                    // sub number or remark. The nullable fields count as no match when null.
                    items = items.Where(p => p.Name.Contains(keyword) || (p.ShortName?.Contains(keyword) ?? false) || p.BarCode.Contains(keyword) || (p.SubNo?.Contains(keyword) ?? false) || (p.Rem?.Contains(keyword) ?? false));
                }
                var count = items.Count();

                // Same 1-based paging as the SQL path: pageIndex 2 with pageSize 50 skips 50 and
                // takes the next 50.
                products = items.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();

            }
            else
            {
                // With spec selection the query reads the database. It only includes specs with
                // store status 1 or 2 that are not deleted and whose product has posSellFlag 1,
                // and it adds store-level fields and left-joined kit plan columns.
                string sql = @"select p.`id`, p.`tenantId`, p.`categoryId`, p.`categoryPath`, p.`type`, p.`no`, p.`barCode`, p.`subNo`, p.`otherNo`, p.`name`, p.`english`, p.`rem`, p.`shortName`, p.`unitId`, p.`brandId`, p.`storageType`, p.`storageAddress`, sp.`supplierId`, sp.`managerType`, p.`purchaseControl`, p.`purchaserCycle`, p.`validDays`, p.`productArea`, p.`status`, p.`spNum`, sp.`stockFlag`, p.`batchStockFlag`, p.`weightFlag`, p.`posSellFlag`, p.`weightWay`, p.`steelyardCode`, p.`labelPrintFlag`, sp.`foreDiscount`, sp.`foreGift`, p.`promotionFlag`, sp.`branchPrice`, sp.`foreBargain`, p.`returnType`, p.`returnRate`, sp.`pointFlag`, p.`pointValue`, p.`introduction`, p.`purchaseTax`, p.`saleTax`, p.`lyRate`, p.`allCode`, p.`deleteFlag`, p.`allowEditSup`, p.`ext1`, p.`ext2`, p.`ext3`, p.`createUser`, p.`createDate`, p.`modifyUser`, p.`modifyDate`, ps.specification as specName, ps.id as specId,
                                            pc.name as categoryName, pc.code as categoryNo, pu.name as unitName, pb.name as brandName, sp.batchPrice, sp.minPrice, sp.otherPrice, sp.postPrice, sp.purPrice, sp.salePrice, sp.vipPrice, sp.mallFlag, ps.isDefault,
                                             su.name as supplierName, kp.chudaFlag, kp.chuda,kp.chupinFlag, kp.chupin, kp.labelFlag as chudaLabelFlag, kp.labelValue as chudaLabel
                                                     from pos_product p 
                                                     inner join pos_product_spec ps on p.id = ps.productId
                                                     inner join pos_store_product sp on ps.id = sp.specId
                                                     left join pos_product_unit pu on p.unitId = pu.id
                                                     left join pos_product_category pc on p.categoryId = pc.id
                                                     left join pos_product_brand pb on p.brandId = pb.id
                                                     left join pos_supplier su on sp.supplierId = su.id
                                                     left join pos_kit_plan_product kp on p.id = kp.productId
                                                     where sp.status in (1, 2) and ps.deleteFlag = 0 and p.posSellFlag = 1 
                            ";
                // Filter text and arguments are built in step, and each @n placeholder takes its
                // number from args.Count before the value is added.
                StringBuilder filter = new StringBuilder();
                List<object> args = new List<object>();
                if (isWeightProdcut)
                {
                    filter.Append(" AND p.weightFlag=1 ");
                }
                // Needs both searchValue and searchProperty to be non-blank; an unknown property
                // name adds nothing.
                if (!string.IsNullOrWhiteSpace(searchValue) && !string.IsNullOrWhiteSpace(searchProperty))
                {
                    if (searchProperty == "brandId")
                    {
                        filter.Append($" AND p.brandId=@{args.Count} ");
                        args.Add(searchValue);
                    }
                    else if (searchProperty == "supplierId")
                    {
                        filter.Append($" AND p.supplierId=@{args.Count} ");
                        args.Add(searchValue);
                    }
                    else if (searchProperty == "categoryId")
                    {
                        filter.Append($" AND p.categoryId=@{args.Count} ");
                        args.Add(searchValue);
                    }
                }

                if (!string.IsNullOrWhiteSpace(keyword))
                {
                    // One argument is shared by all five LIKE tests, so the index is read once and
                    // used five times.
                    int index = args.Count;
                    filter.Append($" AND (p.`name` LIKE @{index} OR p.shortName LIKE @{index} OR p.barCode LIKE @{index} OR p.subNo LIKE @{index} OR p.rem LIKE @{index}) ");
                    args.Add("%" + keyword + "%");
                }
                sql += filter.ToStr();
                // 1-based page offset, e.g. page 1 with size 30 gives "LIMIT 0,30".
                sql += $" LIMIT {(pageIndex - 1) * pageSize},{pageSize}";
                products = await this.Query<ProductExt>(sql, args.ToArray());
            }
            return products;
        }

        /// <summary>
        /// Loads the selectable products for a given set of spec ids, with the same joins and sale
        /// filters as the spec search.
        /// </summary>
        public async Task<List<ProductExt>> GetSelectProducts(List<string> specIds)
        {
            // A null or empty list returns a new empty list with no query, so no empty IN() clause
            // is ever built.
            if (specIds.IsNullOrEmpty())
            {
                return new List<ProductExt>();
            }
            string sql = @"select p.`id`, p.`tenantId`, p.`categoryId`, p.`categoryPath`, p.`type`, p.`no`, p.`barCode`, p.`subNo`, p.`otherNo`, p.`name`, p.`english`, p.`rem`, p.`shortName`, p.`unitId`, p.`brandId`, p.`storageType`, p.`storageAddress`, sp.`supplierId`, sp.`managerType`, p.`purchaseControl`, p.`purchaserCycle`, p.`validDays`, p.`productArea`, p.`status`, p.`spNum`, sp.`stockFlag`, p.`batchStockFlag`, p.`weightFlag`, p.`posSellFlag`, p.`weightWay`, p.`steelyardCode`, p.`labelPrintFlag`, sp.`foreDiscount`, sp.`foreGift`, p.`promotionFlag`, sp.`branchPrice`, sp.`foreBargain`, p.`returnType`, p.`returnRate`, sp.`pointFlag`, p.`pointValue`, p.`introduction`, p.`purchaseTax`, p.`saleTax`, p.`lyRate`, p.`allCode`, p.`deleteFlag`, p.`allowEditSup`, p.`ext1`, p.`ext2`, p.`ext3`, p.`createUser`, p.`createDate`, p.`modifyUser`, p.`modifyDate`, ps.specification as specName, ps.id as specId,
                                            pc.name as categoryName, pc.code as categoryNo, pu.name as unitName, pb.name as brandName, sp.batchPrice, sp.minPrice, sp.otherPrice, sp.postPrice, sp.purPrice, sp.salePrice, sp.vipPrice, sp.mallFlag, ps.isDefault,
                                             su.name as supplierName, kp.chudaFlag, kp.chuda,kp.chupinFlag, kp.chupin, kp.labelFlag as chudaLabelFlag, kp.labelValue as chudaLabel
                                                     from pos_product p 
                                                     inner join pos_product_spec ps on p.id = ps.productId
                                                     inner join pos_store_product sp on ps.id = sp.specId
                                                     left join pos_product_unit pu on p.unitId = pu.id
                                                     left join pos_product_category pc on p.categoryId = pc.id
                                                     left join pos_product_brand pb on p.brandId = pb.id
                                                     left join pos_supplier su on sp.supplierId = su.id
                                                     left join pos_kit_plan_product kp on p.id = kp.productId
                                                     where sp.status in (1, 2) and ps.deleteFlag = 0 and p.posSellFlag = 1 ";
            // Ids are put into the SQL as quoted literals. A null id becomes '' and each single
            // quote is doubled, so O'Neil becomes 'O''Neil' inside IN(...).
            sql += " AND ps.id IN(" + string.Join(",", specIds.Select(t=>"'"+(t ?? string.Empty).Replace("'", "''")+"'")) + ")";
            return await this.Query<ProductExt>(sql);
        }

        /// <summary>
        /// Runs the replace on a thread-pool task, so the returned task finishes only after the
        /// transaction does.
        /// </summary>
        public Task SetHotSellingData(List<HotSelling> datas, bool isLocal)
        {
            return Task.Run(async () =>
            {
                // A null or empty list returns early, so the stored rows of that kind are kept
                // rather than cleared.
                if (datas.IsNullOrEmpty())
                {
                    return;
                }
                await this.ExecuteForTran(db =>
                {
                    // Only rows with the matching localFlag are deleted before the insert, so
                    // local and non-local lists are replaced separately. No cache refresh follows.
                    db.Execute("delete from pos_product_hotselling where localFlag = " + (isLocal ? "1" : "0"));
                    db.InsertAll(datas, true);
                });
            });
        }
        #endregion

        #region 检查更新

        /// <summary>
        /// Version lookup delegated to a new CommonApi instance; the task is returned as is,
        /// without awaiting.
        /// </summary>
        public Task<VersionObject> GetVersionObject()
        {
            var api = new CommonApi();
            return api.GetVersionObject();
        }

        #endregion

        #region 备份还原

        /// <summary>
        /// 根据门店获取配置信息
        /// </summary>
        /// <param name="storeId"></param>
        /// <returns></returns>
        public Task<List<BakPosLocalSettingResponse>> QuerySettingBakData(string storeId)
        {
            // Passes an empty string as the second argument; QueryCurrentPosBakData passes
            // BusinessConsts.PosNo there.
            CommonApi api = new CommonApi();
            return api.QuerySettingBakData(storeId, string.Empty);
        }

        /// <summary>
        /// 获取本机的备份信息
        /// </summary>
        /// <returns></returns>
        public Task<List<BakPosLocalSettingResponse>> QueryCurrentPosBakData()
        {
            // Uses the store id and POS number held in BusinessConsts rather than parameters.
            CommonApi api = new CommonApi();
            return api.QuerySettingBakData(BusinessConsts.StoreId, BusinessConsts.PosNo);
        }

        /// <summary>
        /// 获取备份配置信息
        /// </summary>
        /// <param name="bakId"></param>
        /// <returns></returns>
        public Task<BakPosLocalSettingResponse> QuerySettingData(long bakId)
        {
            // Fetches a single backup record by its id from the remote API.
            CommonApi api = new CommonApi();
            return api.QuerySettingData(bakId);
        }

        /// <summary>
        /// 备份配置信息上传
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task UploadSetting(string settings,string fileName)
        {
            // Passes the settings text and file name straight to the remote upload call; nothing
            // is saved locally.
            CommonApi api = new CommonApi();
            return api.UploadSetting(settings, fileName);
        }

        /// <summary>
        /// 删除备份
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task DeleteSettingData(long id)
        {
            // Removes the backup on the remote side only; no local table or cache is changed.
            CommonApi api = new CommonApi();
            return api.DeleteSettingData(id);
        }

        #endregion
    }
}
