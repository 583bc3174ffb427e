/*
 * Builds and serves the in-memory product catalogue for the POS, and resolves scanned or typed
 * codes against it. CacheProductExtSilent calls CacheProductExt, which queries the local SQLite
 * tables, collapses spec rows into one entry per product and attaches spec lists, bundle
 * components and promotion lists. It then stores the list in BusinessDataCache.Cache.ProductExts
 * and recalculates special and PLUS prices in place on those cached objects. The lookup methods
 * (GetCanSaleProduct, GetPosCanSaleProduct, GetProduct, QueryBagProduct, CacheHotSellingProduct)
 * only read that shared list, so they see nothing until a reload has stored it. CreateNewProduct
 * writes a server-created product locally and then triggers the same reload.
 */
using System.Diagnostics;
using System.Text;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using SQLite;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 商品业务
    /// </summary>
    public class ProductBusiness : BaseBusiness
    {
        /// <summary>
        /// Guards only the first creation inside the Instance getter. It is static, so all threads
        /// share the same lock object.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Stays null until Instance is first read. After that it always holds the same object.
        /// </summary>
        private static ProductBusiness? _instance = null;

        /// <summary>
        /// 是否缓存完成
        /// </summary>
        public static bool ProductCacheIsOk = true;

        /// <summary>
        /// Lazily creates one shared ProductBusiness. The outer null test skips the lock once the
        /// object exists. The inner test stops a second thread, which also saw null before the lock
        /// was released, from creating another instance.
        /// </summary>
        public static ProductBusiness Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        // Re-checked inside the lock because another thread may have assigned
                        // _instance while this one waited.
                        if (_instance == null)
                            _instance = new ProductBusiness();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 获取POS机可销售商品
        /// </summary>
        /// <returns></returns>
        public List<ProductExt> GetPosCanSaleProduct()
        {
            // Starts as an empty list, so callers can enumerate the result without a null check.
            // The read goes through Instance, but GetCanSaleProduct only reads the static cache,
            // so the result is the same whichever object is used.
            List<ProductExt> pspList = new List<ProductExt>();
            //获取所有可销售的商品信息
            List<ProductExt>? psplist = Instance.GetCanSaleProduct();
            //根据pos上是否需要销售进行区分
            if (psplist != null && psplist.Count > 0)
            {
                // Only items flagged for POS sale (PosSellFlag == 1) are kept. When the cache is
                // not loaded, an empty list is returned rather than null.
                pspList = psplist.FindAll(x => x.PosSellFlag == 1);
            }
            return pspList;
        }

        /// <summary>
        /// Turns one input string into a SaleProductVModel. A 13- or 18-character input that starts
        /// with the configured scale prefix takes the weighed-goods path: it reads the precision
        /// settings, matches a PLU and marks the model IsWeight. Every other input is matched
        /// against the product's own codes. Product is null in the returned model when nothing
        /// matches, so callers must check it rather than expect an exception. Exceptions come only
        /// from configuration problems or a failed check digit.
        /// </summary>
        public SaleProductVModel? GetProduct(string inputVal)
        {
            //获取所有pos机可销售的商品信息
            List<ProductExt>? posproductList = GetPosCanSaleProduct();
            //获取电子称码识别标识;配置的电子秤条码标识
            string barcodeFlag = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_identification");
            //判断条码是否符合要求
            if (inputVal.Length == 13 || inputVal.Length == 18)
            {
                // The scale path is used only when the code has a scale length and a prefix is
                // configured. With no prefix configured, every input goes to the ordinary lookup.
                if (!string.IsNullOrEmpty(barcodeFlag) && inputVal.StartsWith(barcodeFlag))
                {
                    //条码类型
                    //称重条码类型，12金额，07重量
                    string barcodeType = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_type");
                    // Only amount codes ("12") and weight codes ("07") are supported. Any other
                    // setting throws here, before any product is searched.
                    if (barcodeType != "12" && barcodeType != "07")
                    {
                        throw MessageException.GetException("无法识别金额码12、重量码07，当前设置为：" + barcodeType);
                    }
                    //获取电子称金额码精度
                    string moneyDegree = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_amount");
                    //获取电子称重量码精度：
                    string weightDegree = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_weight");
                    //条码精度处理 重量时 计算时 添加条码重量商品 判断 有的话取该商品重量精度
                    string barcodeCountWeightDegree = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "count_product_weight");
                    // The amount and weight precisions are both required whatever the configured
                    // barcode type is. A weight-type setup with no amount precision still throws
                    // here.
                    if (string.IsNullOrEmpty(moneyDegree))
                    {
                        throw MessageException.GetException("失败！未设置条码金额精度");
                    }
                    if (string.IsNullOrEmpty(weightDegree))
                    {
                        throw MessageException.GetException("失败！未设置条码重量精度");
                    }
                    if (string.IsNullOrEmpty(barcodeCountWeightDegree))
                    {
                        // If no count-weight precision is configured, it defaults to 0. The other
                        // two precisions are required and throw when missing.
                        barcodeCountWeightDegree = "0";
                    }
                    // The three precision strings are converted once here, so both barcode
                    // branches hand the same integers to the view model.
                    int iMoneyDegree = moneyDegree.ToInt(0);
                    int iWeightDegree = weightDegree.ToInt(0);
                    int iBarcodeCountWeightDegree = barcodeCountWeightDegree.ToInt(0);
                    // Declared outside both branches because each branch assigns and returns it.
                    ProductExt? product;
                    //若条码位数为13位，表示为EAN13条码
                    if (inputVal.Length == 13)
                    {
                        //电子秤码校验
                        bool checkLastNumBoolean = BusinessDataCache.Cache.GlobalConfigBoolValue("EAN13_last_num_check", false);
                        // Checking the EAN-13 check digit is optional and off by default. The
                        // calculation is run over the first 12 digits and compared with digit 13.
                        if (checkLastNumBoolean)
                        {
                            //检查最后一位校验位
                            var checkLastResultCode = OrderUtils.CalculateEAN13LastNum(inputVal.Substring(0, 12));
                            // The computed digit is turned into text and compared with the
                            // thirteenth character of the input. Any mismatch stops the scan
                            // before a product lookup.
                            if (checkLastResultCode.ToString() != inputVal.Substring(12, 1))
                            {
                                throw MessageException.GetException("商品条码校验不合法，请确认扫描的条码是否正确！");
                            }
                        }
                        // Both the 13- and 18-digit forms take the PLU from the five characters
                        // after a two-character prefix. For example, "2812345000123" gives
                        // "12345". Only the first product whose BarCode equals it is used.
                        string barCode = inputVal.Substring(2, 5);
                        //查找条码包含PLU码的数据
                        product = posproductList?.FirstOrDefault(o => o.BarCode == barCode);
                        // This method does not parse the amount or the weight out of the barcode.
                        // It passes the raw input, the type and the precisions on so the caller
                        // can do that. UseSteelyardPrice is not set in the 13-digit case, so the
                        // model keeps its default value.
                        return new SaleProductVModel
                        {
                            Product = product,
                            InputVal = inputVal,
                            BarcodeCountWeightDegree = iBarcodeCountWeightDegree,
                            BarcodeMoneyDegree = iMoneyDegree,
                            BarcodeWeightDegree = iWeightDegree,
                            BarcodeType = barcodeType,
                            IsWeight = true
                        };
                    }
                    //若条码位数为18位，表示用18位条码电子称码的方式，用商品条码金额
                    else if (inputVal.Length == 18)
                    {
                        //获取销售配置，是否强制从电子秤条码取商品售价，1是，0不是
                        var getLocalBarcodePrice = BusinessDataCache.Cache.GetLineSalesSetting("get_barcode_price_when_barcode18");
                        // The scale price is off unless the sales setting below turns it on. This
                        // flag is set only on the 18-digit path.
                        bool use_fn_price = false;
                        // Only the exact value "1" turns on using the price from the scale
                        // barcode. Any other value, or no value, leaves it off.
                        if (!string.IsNullOrEmpty(getLocalBarcodePrice) && getLocalBarcodePrice.Equals("1"))
                        {
                            use_fn_price = true;
                        }
                        // The 18-digit form uses the same PLU slice as the 13-digit form, but no
                        // check-digit test is run on it.
                        string barCode = inputVal.Substring(2, 5);
                        //查找条码包含PLU码的数据
                        product = posproductList?.FirstOrDefault(o => o.BarCode == barCode);
                        // Apart from the scale-price flag, this model is filled exactly like the
                        // 13-digit one, so the caller can treat both forms the same way.
                        return new SaleProductVModel
                        {
                            Product = product,
                            InputVal = inputVal,
                            BarcodeCountWeightDegree = iBarcodeCountWeightDegree,
                            BarcodeMoneyDegree = iMoneyDegree,
                            BarcodeWeightDegree = iWeightDegree,
                            BarcodeType = barcodeType,
                            IsWeight = true,
                            UseSteelyardPrice = use_fn_price
                        };
                    }
                    else
                    {
                        throw MessageException.GetException($"称重条码非法，位数：{inputVal.Length}");
                    }
                }
            }
            //非条码的情况
            //商品条码
            var pspInfo = posproductList?.FirstOrDefault(o => o.BarCode == inputVal || o.SubNo == inputVal || o.OtherNo == inputVal || o.AllCode.Split(',', StringSplitOptions.RemoveEmptyEntries).Contains(inputVal));
            // Reached by every input that is not a prefixed 13- or 18-character scale code. For
            // example, a 13-digit code without the prefix also arrives here. The first item in
            // cache order whose BarCode, SubNo or OtherNo equals the input wins. AllCode was
            // wrapped as ",A,B," during caching; splitting with RemoveEmptyEntries gives
            // ["A","B"], so the input must equal a whole entry. Matching is exact and
            // case-sensitive.
            return new SaleProductVModel
            {
                InputVal = inputVal,
                Product = pspInfo
            };

        }

        /// <summary>
        /// 获取所有的袋子信息
        /// </summary>
        /// <returns></returns>
        public List<ProductExt> QueryBagProduct()
        {
            // isBag was set per spec row when the cache was built. Only bags that are POS-sellable
            // are returned, so a bag spec with PosSellFlag other than 1 is left out.
            return GetPosCanSaleProduct().Where(o => o.isBag == 1).ToList();
        }

        /// <summary>
        /// 获取可销售的商品信息
        /// </summary>
        /// <returns></returns>
        public List<ProductExt>? GetCanSaleProduct()
        {
            //判断本地缓存中是否有值，如果有取本地缓存数据，如果没有则返回空
            if (BusinessDataCache.Cache.ProductExts != null)
            {
                // Status values 3 and 4 are left out of what can be sold. The result is a new
                // list, but it holds the same cached objects, so changing an item changes the
                // cache.
                return BusinessDataCache.Cache.ProductExts?.Where(o => o.Status != 3 && o.Status != 4).ToList();
            }
            else
            {
                // A null result means the cache has not been loaded. A loaded cache with nothing
                // sellable returns an empty list instead, so callers can tell the two cases apart.
                return null;
            }


        }

        /// <summary>
        /// 获取商品排序配置
        /// </summary>
        /// <returns></returns>
        public ProductStyleParam? GetProductSetting()
        {
            // Remains null when the feature switch is off, so callers must handle a null style
            // parameter.
            ProductStyleParam? productStyle = null;
            bool isUse = BusinessDataCache.Cache.GlobalConfigBoolValue("ProductStyleEnable");
            if (isUse)
            {
                string config = BusinessDataCache.Cache.GetConfigStringValue("ProductStyleParameter");
                // The stored configuration string is expected to be JSON in the ProductStyleParam
                // shape.
                productStyle = JsonUtils.Deserialize<ProductStyleParam>(config);
            }
            return productStyle;
        }

        /// <summary>
        /// 商品排序
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="productType"></param>
        /// <returns></returns>
        public List<ProductExt> ProductSortType(List<ProductExt> dataSource, ProductOrderByType productType)
        {
            // A null source is returned as null. Every sort builds a new list, so the caller's
            // list is never reordered in place.
            if (dataSource != null)
            {
                switch (productType)
                {
                    case ProductOrderByType.Positive:
                        // Ascending by SalePrice. OrderBy is stable, so items with equal prices
                        // keep their input order.
                        dataSource = dataSource.OrderBy(x => x.SalePrice).ToList();
                        break;
                    case ProductOrderByType.ReverseSort:
                        // Descending by SalePrice, again stable for ties.
                        dataSource = dataSource.OrderByDescending(x => x.SalePrice).ToList();
                        break;
                    case ProductOrderByType.Code:
                        // Orders by BarCode with the default string comparer, so the result is a
                        // text order, not a numeric one. For example, "100" sorts before "20".
                        dataSource = dataSource.OrderBy(x => x.BarCode).ToList();
                        break;
                    // Any other enum value returns the same list instance unchanged.
                    default:
                        break;
                }
            }
            return dataSource;
        }

        /// <summary>
        /// Rebuilds the catalogue and publishes it. If CacheProductExt returns null, the previous
        /// cache and its prices stay exactly as they were, and no price pass runs.
        /// </summary>
        public async Task CacheProductExtSilent()
        {
            try
            {
                // The flag is false only while the reload runs. The finally block sets it back
                // even if the reload throws, so the flag cannot stay stuck at false.
                ProductCacheIsOk = false;
                long startTimestamp = Stopwatch.GetTimestamp();
                // All database work happens here. Nothing in the shared cache is touched until
                // this call completes with a list.
                List<ProductExt>? products = await CacheProductExt();
                if (products == null)
                {
                    // Returning from inside try still runs the finally block, so ProductCacheIsOk
                    // is set back to true on this path too.
                    return;
                }
                // The whole list is swapped in before any special or PLUS prices are recalculated
                // on it. For a short time, readers can see items whose SpecialPrice equals
                // SalePrice.
                BusinessDataCache.Cache.ProductExts = products;
                double totalElapsed = Stopwatch.GetElapsedTime(startTimestamp).TotalMilliseconds;
                // Must run after the assignment above, because UpdateCacheProductSpecialPrice
                // reads BusinessDataCache.Cache.ProductExts rather than the local list.
                UpdateCacheProductSpecialPrice();
            }
            finally
            {
                ProductCacheIsOk = true;
            }
        }

        /// <summary>
        /// 缓存销售商品信息
        /// </summary>
        /// <returns></returns>
        public async Task<List<ProductExt>?> CacheProductExt()
        {
            // The watch first times the three queries (t1). It is then restarted to time the
            // assembly and is stopped at the end of the try block.
            Stopwatch watch = Stopwatch.StartNew();
            // Keyed by product id. It ends up holding exactly one ProductExt per product, and its
            // values become the returned catalogue.
            Dictionary<string, ProductExt> realDic = new();
            List<ProductExt> realLst = new();

            try
            {
                List<ProductContact>? productContactList = null;


                // Returns one row per spec of each product, joined with that spec's store record.
                // Because the joins are inner joins, a product without a spec or without a store
                // row is not loaded at all. Unit, category, brand and supplier names come from
                // left joins and stay null when the referenced row is missing. Only store rows
                // with status 1, 2 or 3 and specs with deleteFlag 0 are kept.
                var productExtList = await Query<ProductExt>($@"select p.`id`, p.`tenantId`, p.`categoryId`, p.`categoryPath`, p.`type`, p.`no`, p.`barCode`, p.`subNo`, p.`otherNo`, p.`name`, p.`english`, p.`rem`, p.`shortName`, p.`unitId`, p.`brandId`, p.`storageType`, p.`storageAddress`, sp.`supplierId`, sp.`managerType`, p.`purchaseControl`, p.`purchaserCycle`, p.`validDays`, p.`productArea`, p.`status`, p.`spNum`, sp.`stockFlag`, p.`quickInventoryFlag`,p.`posSellFlag`, p.`batchStockFlag`, p.`weightFlag`, p.`weightWay`, p.`steelyardCode`, p.`labelPrintFlag`, sp.`foreDiscount`, sp.`foreGift`, p.`promotionFlag`, sp.`branchPrice`, sp.`foreBargain`, p.`returnType`, p.`returnRate`, sp.`pointFlag`, p.`pointValue`, p.`introduction`, p.`purchaseTax`, p.`saleTax`, p.`lyRate`, p.`allCode`, p.`deleteFlag`, p.`allowEditSup`, p.`ext1`, p.`ext2`, p.`ext3`, p.`createUser`, p.`createDate`, p.`modifyUser`, p.`modifyDate`, ps.specification as specName, ps.id as specId,
                                            pc.name as categoryName, pc.code as categoryNo, pu.name as unitName, pb.name as brandName, sp.batchPrice, sp.batchPrice2, sp.batchPrice3, sp.batchPrice4, sp.batchPrice5, sp.batchPrice6, sp.batchPrice7, sp.batchPrice8, sp.minPrice, sp.otherPrice, sp.postPrice, sp.purPrice, sp.salePrice, sp.vipPrice, sp.vipPrice2, sp.vipPrice3, sp.vipPrice4, sp.vipPrice5, sp.mallFlag, ps.isDefault, ps.purchaseSpec,
                                             su.name as supplierName, su.no as supplierNo,ps.specCode,p.extendInfo,colorSizeFlag
                                                     from pos_product p 
                                                     inner join pos_product_spec ps on p.id = ps.productId
                                                     inner join pos_store_product sp on ps.id = sp.specId
                                                     left join pos_product_unit pu on p.unitId = pu.id
                                                     left join pos_product_category pc on p.categoryId = pc.id
                                                     left join pos_product_brand pb on p.brandId = pb.id
                                                     left join pos_supplier su on sp.supplierId = su.id
                                                     where sp.status in (1, 2, 3) and ps.deleteFlag = 0;");

                // Loads the bundle links read below: MasterId is compared with a product id, and
                // SlaveSpecId and SlaveNum describe each component.
                productContactList = await Query<ProductContact>();
                //购物袋标记取自规格表
                var bagSpecIds = (await Query<ProductSpec>()).Where(x => x.isBag == 1).Select(x => x.Id).ToHashSet();
                long t1 = watch.ElapsedMilliseconds;
                LogUtil.Info($"组装缓存商品数据1，耗时<{t1}>");
                // Restarting here makes the final log line report only the assembly time when the
                // method succeeds.
                watch.Restart();

                if (productExtList != null)
                {
                    // This grouping assumes productContactList is not null. If the contact query
                    // returns null, the exception is caught below and the method goes on with
                    // whatever realDic holds at that point.
                    Dictionary<string, List<ProductContact>> productMasterDic = productContactList!.GroupBy(g => g.MasterId).ToDictionary(k => k.Key, v => v.ToList());
                    // Groups the spec rows by product id. The multi-spec branch reads it to
                    // collect every spec of the current product.
                    Dictionary<string, List<ProductExt>> productExtDic = productExtList.GroupBy(g => g.Id).ToDictionary(k => k.Key, v => v.ToList());

                    // The query returns one row per spec, so a product with several specs shows up
                    // several times. realDic keeps a single entry per product id. For each id, the
                    // row that is written last determines which entry is kept.
                    foreach (var productExt in productExtList)
                    {
                        if (productExtDic.ContainsKey(productExt.Id))
                        {
                            string productId = productExt.Id;
                            string specId = productExt.SpecId;
                            //加码连接符号，优化条码判断方式
                            productExt.AllCode = $",{productExt.AllCode},";
                            //特价默认为原价
                            productExt.SpecialPrice = productExt.SalePrice;
                            // The bag flag is taken from the spec row, so within one product some
                            // specs can be bags and others not.
                            productExt.isBag = bagSpecIds.Contains(specId) ? 1 : 0;

                            // Only composite and assembly products get a BindingList of
                            // components. For every other type, BindingList is left as the row's
                            // own value.
                            if (productExt.Type == (int)ProductType.Composite || productExt.Type == (int)ProductType.Assembly)
                            {
                                if (productContactList != null && productContactList.Count > 0)
                                {
                                    List<ProductContact> tempMasterExcs = new List<ProductContact>();
                                    // A bundle without link rows keeps an empty tempMasterExcs,
                                    // and the component step is skipped.
                                    if (productMasterDic.ContainsKey(productId))
                                    {
                                        tempMasterExcs = productMasterDic[productId];
                                    }
                                    // Components are resolved only for bundles that have links. A
                                    // link whose SlaveSpecId matches no loaded row is skipped
                                    // silently.
                                    if (tempMasterExcs.Count > 0)
                                    {
                                        List<ProductExt> tempSlaveLst = new List<ProductExt>();
                                        foreach (var exc in tempMasterExcs)
                                        {
                                            // Components are matched by spec id against every
                                            // loaded row. Each one is deep-cloned so that setting
                                            // SlaveNum on the copy does not change the shared
                                            // catalogue row.
                                            ProductExt? slaveObj = productExtList.Find(x => x.SpecId == exc.SlaveSpecId);
                                            if (slaveObj != null)
                                            {
                                                ProductExt tempExt = slaveObj.DeepCloneByEmit();
                                                tempExt.SlaveNum = exc.SlaveNum;
                                                // When a bundle lists the same component spec more
                                                // than once, only the last listed SlaveNum is kept.
                                                ProductExt? dupExt = tempSlaveLst.Find(b => b.SpecId == slaveObj.SpecId);
                                                if (dupExt != null)
                                                {
                                                    tempSlaveLst.Remove(dupExt);
                                                    tempSlaveLst.Add(tempExt);
                                                }
                                                else
                                                {
                                                    tempSlaveLst.Add(tempExt);
                                                }
                                            }
                                        }
                                        // BindingList is replaced only when at least one component
                                        // resolved, so an empty list is never assigned.
                                        if (tempSlaveLst.Count > 0)
                                        {
                                            productExt.BindingList = tempSlaveLst;
                                        }
                                    }
                                }
                            }

                            //启用多规格时
                            if (productExt.SpNum > 0)
                            {
                                // This block runs once for every spec row of a multi-spec product
                                // and rebuilds the same spec list each time. Example: rows S1
                                // (IsDefault 0) and S2 (IsDefault 1). Processing either row gives
                                // defaultProductExt = S2 and S2.SpecList = [S1, S2], and realDic
                                // stores S2. The cached entry is therefore the default spec's row,
                                // whichever row is processed last.
                                ProductExt? productEx = null;
                                List<ProductExt>? childProductExtList = productExtDic[productId];
                                if (childProductExtList != null && childProductExtList.Count > 0)
                                {
                                    // Only the first row flagged IsDefault == 1 is used. A product
                                    // with no default row falls through to the current row below.
                                    ProductExt? defaultProductExt = childProductExtList.FirstOrDefault(x => x.IsDefault == 1);
                                    List<ProductSpec> specList = new List<ProductSpec>();
                                    foreach (var childUnsExt in childProductExtList)
                                    {
                                        // Each spec entry copies prices from its own joined row,
                                        // so every spec carries its own sale, VIP and batch
                                        // prices. PlusPrice here is only a starting value, since
                                        // UpdatePlusProductPrice resets it to SalePrice.
                                        ProductSpec itemProductSpec = new ProductSpec
                                        {
                                            Id = childUnsExt.SpecId,
                                            TenantId = childUnsExt.TenantId,
                                            ProductId = productId,
                                            Specification = childUnsExt.SpecName,
                                            PurPrice = childUnsExt.PurPrice,
                                            SalePrice = childUnsExt.SalePrice,
                                            MinPrice = childUnsExt.MinPrice,
                                            VipPrice = childUnsExt.VipPrice,
                                            VipPrice2 = childUnsExt.VipPrice2,
                                            VipPrice3 = childUnsExt.VipPrice3,
                                            VipPrice4 = childUnsExt.VipPrice4,
                                            VipPrice5 = childUnsExt.VipPrice5,
                                            PlusPrice = childUnsExt.PlusPrice,
                                            PurchaseSpec = childUnsExt.PurchaseSpec,
                                            PostPrice = childUnsExt.PostPrice,
                                            BatchPrice = childUnsExt.BatchPrice,
                                            OtherPrice = childUnsExt.OtherPrice,
                                            IsDefault = childUnsExt.IsDefault,
                                            SpecCode = childUnsExt.SpecCode,
                                        };

                                        specList.Add(itemProductSpec);
                                    }
                                    if (specList.Count > 0)
                                    {
                                        if (defaultProductExt != null)
                                        {
                                            // The list is attached to the default row, not to the
                                            // row being processed. This is the object that realDic
                                            // will store.
                                            defaultProductExt.SpecList = specList;
                                            productEx = defaultProductExt;
                                        }
                                        else
                                        {
                                            // With no default spec, each row gets its own copy of
                                            // the list. Because realDic is overwritten on each
                                            // pass, the last row of the product ends up cached.
                                            productExt.SpecList = specList;
                                        }
                                    }
                                }
                                if (productEx == null)
                                {
                                    realDic[productId] = productExt;
                                }
                                else
                                {
                                    // Storing by key overwrites any entry an earlier spec row of
                                    // the same product wrote.
                                    realDic[productId] = productEx;
                                }
                            }
                            else
                            {
                                // A product with a single spec still gets a one-item SpecList.
                                // UpdatePlusProductPrice calls SpecList.ForEach on every cached
                                // item, so SpecList must not be null.
                                List<ProductSpec> specLstSupport = new List<ProductSpec>();
                                ProductSpec productSpec = new ProductSpec
                                {
                                    Id = productExt.SpecId,
                                    TenantId = productExt.TenantId,
                                    ProductId = productId,
                                    Specification = productExt.SpecName,
                                    PurPrice = productExt.PurPrice,
                                    SalePrice = productExt.SalePrice,
                                    MinPrice = productExt.MinPrice,
                                    VipPrice = productExt.VipPrice,
                                    VipPrice2 = productExt.VipPrice2,
                                    VipPrice3 = productExt.VipPrice3,
                                    VipPrice4 = productExt.VipPrice4,
                                    VipPrice5 = productExt.VipPrice5,
                                    PurchaseSpec = productExt.PurchaseSpec,
                                    PlusPrice = productExt.PlusPrice,
                                    PostPrice = productExt.PostPrice,
                                    BatchPrice = productExt.BatchPrice,
                                    OtherPrice = productExt.OtherPrice,
                                    IsDefault = productExt.IsDefault,
                                    SpecCode = productExt.SpecCode,
                                };
                                specLstSupport.Add(productSpec);
                                productExt.SpecList = specLstSupport;
                                // For single-spec products, the cached entry is the only row, and
                                // its SpecList holds just its own spec.
                                realDic[productId] = productExt;
                            }
                        }
                    }
                }
                long t2 = watch.ElapsedMilliseconds;
                watch.Stop();
            }
            catch (Exception exsql)
            {
                // The whole exception, including its stack trace, is logged. The partial realDic
                // is then discarded.
                LogUtil.Error($"缓存销售商品数据发生异常:{exsql}");
                return null;
            }
            finally
            {
                // Runs on both paths. After success the watch was stopped, so the logged time is
                // the assembly time. After an exception it is the time since the last start or
                // restart.
                LogUtil.Info($"组装缓存商品数据，耗时<{watch.ElapsedMilliseconds}>");
            }
            // realDic is read only when the queries and assembly complete. After an exception the
            // method returns null instead of a partial list.
            List<ProductExt> productExlist = realDic.Values.ToList();
            //这里拼接商品规格编码
            productExlist.ForEach(s =>
            {
                if (s.SpecList != null && s.SpecList.Count > 0)
                {
                    // Blank codes are skipped before joining. A product whose specs all have blank
                    // codes keeps its original SpecCode.
                    var allCode = string.Join(",", s.SpecList.Where(p => !string.IsNullOrWhiteSpace(p.SpecCode)).Select(p => p.SpecCode));
                    if (!string.IsNullOrWhiteSpace(allCode))
                    {
                        // The spec codes are lowercased and wrapped in commas so callers can do
                        // whole-entry matching. For example, specs "A1" and "b2" give ",a1,b2,".
                        s.SpecCode = "," + allCode.ToLower() + ",";
                    }
                }
            });

            //设置商品的促销信息
            await AddPromotionInfoToProduct(productExlist);

            // Promotion lists are attached at this point, but SpecialPrice still equals SalePrice.
            // The price passes run only after the caller stores the list in the cache.
            return productExlist;
        }

        /// <summary>
        /// 将已参与促销商品附加到商品数据中
        /// </summary>
        /// <param name="productExlist">缓存的商品数据</param>
        public async Task AddPromotionInfoToProduct(List<ProductExt> productExlist)
        {
            //赋值促销信息
            if (productExlist != null && productExlist.Count > 0)
            {
                //有参与促销的商品
                Stopwatch watch = Stopwatch.StartNew();
                // The lookup is keyed by SpecId. Each cached product is matched through the single
                // spec its entry represents, so promotions on other specs of the same product are
                // not attached to it.
                var psdic = await GetProductPromotions(productExlist!);
                //促销改变原有的商品特价，应该放在这个方法内实现，UpdateCacheProductSpecialPrice
                if (psdic != null && psdic.Keys.Count > 0)
                {
                    //判断商品是否参与促销，赋值商品促销信息
                    foreach (var ps in productExlist!)
                    {
                        // An entry is marked as in a promotion when its own SpecId has at least
                        // one promotion in the dictionary.
                        if (psdic.ContainsKey(ps.SpecId))
                        {
                            ps.PromotionNow = true;
                            ps.PromotionList = psdic[ps.SpecId];
                        }
                        else
                        {
                            // Flags are set to false only when the dictionary has some entries.
                            // When no promotion applies at all, PromotionNow is left as loaded.
                            ps.PromotionNow = false;
                        }
                    }
                }
                // Logs the time spent on promotion lookup and assignment together.
                LogUtil.Info("商品添加已参与促销信息耗时：" + watch.ElapsedMilliseconds);
                watch.Stop();
            }
        }

        /// <summary>
        /// 更新缓存商品的特价
        /// </summary>
        public static void UpdateCacheProductSpecialPrice()
        {
            // Works on the shared cache list itself, so every change below is visible at once to
            // readers of BusinessDataCache.Cache.ProductExts.
            List<ProductExt>? caching = BusinessDataCache.Cache.ProductExts;
            if (caching == null || caching.Count == 0)
            {
                // Nothing to price before the first successful reload, or when the catalogue is
                // empty.
                return;
            }
            //普通特价更新
            UpdateProductSpecialPrice(caching, DateTime.Now);
            //PLUS价格更新
            UpdatePlusProductPrice(caching, DateTime.Now);
        }

        /// <summary>
        /// Resets PLUS data on every item, then applies each PLUS row that is valid at calTime.
        /// Exceptions are logged and not rethrown, so a failure part way leaves some items already
        /// reset or updated.
        /// </summary>
        public static void UpdatePlusProductPrice(List<ProductExt>? _allProduct, DateTime calTime)
        {
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                if (_allProduct == null || _allProduct.Count == 0)
                {
                    return;
                }
                // Every item and spec is first reset to its normal price and the PLUS flag is
                // cleared. This keeps an expired PLUS entry from lingering after a reload. The
                // reset runs even when no PLUS rows exist.
                Parallel.ForEach<ProductExt>(_allProduct, (entity) =>
                {
                    // Each parallel iteration writes only to its own entity and that entity's spec
                    // entries. No two iterations write the same object.
                    entity.PlusFlag = false;
                    entity.PlusPrice = entity.SalePrice;
                    entity.SpecList.ForEach(x =>
                    {
                        x.PlusFlag = false;
                        x.PlusPrice = x.SalePrice;
                    });
                });
                // Read after the reset, so an empty or missing PLUS table still leaves every item
                // at its normal price.
                List<ProductPlus>? ppList = BusinessDataCache.Cache.ProductPlus;
                if (ppList == null || ppList.Count == 0)
                {
                    return;
                }
                // Rows are applied in list order. When two valid rows share a SpecId, the later
                // row's price and dates are the ones left in place.
                foreach (var plusProduct in ppList)
                {
                    // CheckProductPlusPrice converts the validity dates before they are checked
                    // for null. With a null date, Convert.ToDateTime gives DateTime.MinValue, so
                    // the window check can fail or pass before the null test excludes the entry.
                    if (CheckProductPlusPrice(plusProduct, calTime) && plusProduct.ValidendDate != null && plusProduct.ValidStartDate != null)
                    {
                        // This matches only the spec that the cached entry itself represents. A
                        // PLUS row for a non-default spec of a multi-spec product finds no main
                        // object, but its spec entry is still updated below.
                        var mainObj = _allProduct.FirstOrDefault(x => x.SpecId == plusProduct.SpecId);
                        if (mainObj != null)
                        {
                            mainObj.PlusFlag = true;
                            mainObj.PlusPrice = plusProduct.PlusPrice;
                            mainObj.ValidStartDate = plusProduct.ValidStartDate;
                            mainObj.ValidendDate = plusProduct.ValidendDate;
                        }
                        // Only the first product whose SpecList contains this spec is updated.
                        var specObj = _allProduct.FirstOrDefault(x => x.SpecList.Exists(y => y.Id == plusProduct.SpecId));
                        // When no product lists the spec, only the main-object update above, if
                        // any, takes effect.
                        if (specObj != null)
                        {
                            var specDetailObj = specObj.SpecList.FirstOrDefault(x => x.Id == plusProduct.SpecId);
                            if (specDetailObj != null)
                            {
                                specDetailObj.PlusFlag = true;
                                specDetailObj.PlusPrice = plusProduct.PlusPrice;
                                specDetailObj.ValidStartDate = plusProduct.ValidStartDate;
                                specDetailObj.ValidendDate = plusProduct.ValidendDate;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged with the exception and swallowed, so the caller goes on as
                // if the pass had completed.
                LogUtil.Error(e, "更新PLUS商品价格异常");
            }
            finally
            {
                // Runs on every exit path, including the early returns, so each call logs its
                // duration.
                LogUtil.Info($"更新PLUS商品价格信息耗时：{watch.ElapsedMilliseconds}");
                watch.Stop();
            }
        }

        /// <summary>
        /// 更新缓存商品特价
        /// <para>根据促销信息设置商品特价</para>
        /// </summary>
        /// <param name="_allProduct">所有的可销售商品信息</param>
        /// <param name="calTime">处理商品特价的时间点</param>
        public static void UpdateProductSpecialPrice(List<ProductExt>? _allProduct, DateTime calTime)
        {
            // Lowers each item's SpecialPrice to the lowest price offered by any currently valid
            // promotion, but never below MinPrice. Example: SalePrice 10, MinPrice 7, rate 0.6: 6
            // is raised to 7, and 7 < 10, so SpecialPrice becomes 7. A later fixed price of 8 is
            // not below 7, so it is ignored. Prices only go down within a call. Fresh objects from
            // CacheProductExt start at SalePrice, so a reload starts again from there.
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                if (_allProduct == null || _allProduct.Count == 0)
                {
                    return;
                }

                //主方法已设置特价最初始为售价，辅助赋值，防止异常
                _allProduct.ForEach((entity) =>
                {
                    // This fills in SpecialPrice for items whose value was never set. A genuine
                    // special price of 0 is also reset to SalePrice here.
                    if (entity.SpecialPrice == 0)
                    {
                        entity.SpecialPrice = entity.SalePrice;
                    }
                });
                //以下由现有促销数据根据商品生成商品可用特价表
                //用到的促销类型：
                //满量特价p_t_s_fullquantity,商品折扣p_d_s_zjzk,品牌折扣b_d_s_zjzk,类别折扣c_d_s_zjzk,全单折扣a_d_s_zjzk,专机特价p_t_s_zjtj
                List<string> applyPromotions = new List<string> { "p_t_s_fullquantity", "p_d_s_zjzk", "b_d_s_zjzk", "c_d_s_zjzk", "a_d_s_zjzk", "p_t_s_zjtj" };
                // Only these six promotion types affect the shelf special price. Promotions of
                // other types never change it.
                List<PromotionEntity>? _allPromotions = BusinessDataCache.Cache.PromotionEntitys?.FindAll(x => applyPromotions.Contains(x.Ticket.Type));
                // Without any promotion of these types, every SpecialPrice stays at its starting
                // value.
                if (_allPromotions == null || _allPromotions.Count == 0)
                {
                    return;
                }
                var newAllPromotions = new List<PromotionEntity>();
                _allPromotions.ForEach(c =>
                {
                    // Member-only tickets and tickets outside their date, time or day window are
                    // dropped. The same check is repeated inside the loop, and both calls use
                    // DateTime.Now rather than calTime.
                    if (CheckPromotionEffect4SpecialPrice(c.Ticket, DateTime.Now))
                    {
                        newAllPromotions.Add(c);
                    }
                });
                foreach (var promotionInfo in newAllPromotions)
                {
                    //根据方案信息查询商品信息（品项特价，商品折扣，专机特价）
                    //每种方案找有效商品
                    var ticket = promotionInfo.Ticket;
                    // The same ticket check is run again on each promotion kept by the filter
                    // above.
                    if (CheckPromotionEffect4SpecialPrice(ticket, DateTime.Now))
                    {
                        // A null blacklist lets every spec through CheckProductBlack in the brand,
                        // category and whole-order cases.
                        var black = promotionInfo.ProductBlacks;
                        var ticketId = ticket.Id;
                        var list = promotionInfo.Products;
                        var mixRuleList = promotionInfo.MixRules;
                        var catList = promotionInfo.Categorys;
                        var brandList = promotionInfo.Brands;
                        //根据方案的类型赋值特价
                        switch (ticket.Type)
                        {
                            //"p_t_s_fullquantity"满量特价方案
                            case "p_t_s_fullquantity":
                                if (list != null && list.Count > 0)
                                {
                                    foreach (var entity in list)
                                    {
                                        //多量特价不取上限关系
                                        if (entity.LowerQuantityLimit <= 1)
                                        {
                                            // Only tiers that start at one unit change the shelf
                                            // price. A tier needing two or more units does not, so
                                            // it is left to checkout. The first cached item with
                                            // this SpecId is the one priced.
                                            var innerProduct = _allProduct.FirstOrDefault(x => x.SpecId == entity.SpecId)!;
                                            if (innerProduct != null)
                                            {
                                                // This promotion type stores a fixed price per entry
                                                // rather than a rate, so it is used as is before the
                                                // MinPrice floor.
                                                var tempSpecilPrice = (entity.SpecialPrice); //商品的特价
                                                //以下为防止特价小于成本价或最小价，方便价签打印使用
                                                if (tempSpecilPrice < innerProduct.MinPrice)
                                                {
                                                    tempSpecilPrice = innerProduct.MinPrice;
                                                }
                                                // Strict less-than: an equal price does not replace
                                                // the current one, so the date text from the
                                                // promotion that first set that price is kept.
                                                if (tempSpecilPrice < innerProduct.SpecialPrice)
                                                {
                                                    innerProduct.SpecialPrice = tempSpecilPrice; //原本code已经设置值
                                                    // The label date text is updated only when this
                                                    // promotion actually lowers the price.
                                                    innerProduct.SpecialPriceLimitDateDesc = promotionInfo.Ticket.ValidDateDesc;
                                                }

                                            }
                                        }
                                    }
                                }
                                break;
                            //"p_d_s_zjzk"商品折扣方案
                            case "p_d_s_zjzk":
                                if (list != null && list.Count > 0)
                                {
                                    foreach (var entity in list)
                                    {
                                        // The discount is applied to SalePrice and not to the
                                        // current SpecialPrice. Two discounts therefore do not
                                        // stack; the lower result wins.
                                        var innerProduct = _allProduct.FirstOrDefault(x => x.SpecId == entity.SpecId)!;
                                        if (innerProduct != null)
                                        {
                                            // The discount rate is multiplied by SalePrice and
                                            // rounded to two decimals. For example, if the rate is
                                            // 0.85 and SalePrice is 9.99, the result is 8.4915,
                                            // which rounds to 8.49. How Discount becomes a rate is
                                            // decided by Convert2CalculateRate.
                                            var tempSpecilPrice = DecimalUtils.ToRound(DecimalUtils.Convert2CalculateRate(entity.Discount) * innerProduct.SalePrice, 2);//对后面两位进行四舍五入变化
                                            //以下为防止特价小于成本价或最小价，方便价签打印使用
                                            if (tempSpecilPrice < innerProduct.MinPrice)
                                            {
                                                tempSpecilPrice = innerProduct.MinPrice;
                                            }
                                            if (tempSpecilPrice < innerProduct.SpecialPrice)
                                            {
                                                innerProduct.SpecialPrice = tempSpecilPrice; //原本code已经设置值
                                                innerProduct.SpecialPriceLimitDateDesc = promotionInfo.Ticket.ValidDateDesc;
                                            }
                                        }
                                    }
                                }
                                break;
                            //b_d_s_zjzk品牌折扣方案，是根据方案内的商品品牌进行筛选商品并处理折扣
                            case "b_d_s_zjzk":
                                if (brandList != null && brandList.Count > 0)
                                {
                                    foreach (var entity in brandList)
                                    {
                                        // Every cached item of the listed brand is a candidate. A
                                        // brand with several rows in one promotion is processed
                                        // once per row.
                                        var productList = _allProduct.FindAll(x => x.BrandId == entity.BrandId);
                                        if (productList != null && productList.Count > 0)
                                        {
                                            foreach (var innerProduct in productList)
                                            {
                                                // Brand, category and whole-order discounts check
                                                // the blacklist. The product-list cases above do
                                                // not.
                                                if (CheckProductBlack(black, innerProduct.SpecId))
                                                {
                                                    // Example: rate 0.8 on SalePrice 12.50 gives 10.00.
                                                    // If MinPrice is 11, the floor makes it 11.00.
                                                    var tempSpecilPrice = DecimalUtils.ToRound(DecimalUtils.Convert2CalculateRate(entity.Discount) * innerProduct.SalePrice, 2);//对后面两位进行四舍五入变化
                                                    //以下为防止特价小于成本价或最小价，方便价签打印使用
                                                    if (tempSpecilPrice < innerProduct.MinPrice)
                                                    {
                                                        tempSpecilPrice = innerProduct.MinPrice;
                                                    }
                                                    if (tempSpecilPrice < innerProduct.SpecialPrice)
                                                    {
                                                        innerProduct.SpecialPrice = tempSpecilPrice; //原本code已经设置值
                                                        innerProduct.SpecialPriceLimitDateDesc = promotionInfo.Ticket.ValidDateDesc;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            //c_d_s_zjzk类别折扣方案
                            case "c_d_s_zjzk":
                                if (catList != null && catList.Count > 0)
                                {
                                    foreach (var entity in catList)
                                    {
                                        // Category matching uses the exact CategoryId of the item,
                                        // not its category path, so items in sub-categories are
                                        // not included.
                                        var productlist = _allProduct.FindAll(x => x.CategoryId == entity.CategoryId);
                                        if (productlist != null && productlist.Count > 0)
                                        {
                                            foreach (var innerProduct in productlist)
                                            {
                                                if (CheckProductBlack(black, innerProduct.SpecId))
                                                {
                                                    var tempSpecilPrice = DecimalUtils.ToRound(DecimalUtils.Convert2CalculateRate(entity.Discount) * innerProduct.SalePrice, 2);//对后面两位进行四舍五入变化
                                                    //以下为防止特价小于成本价或最小价，方便价签打印使用
                                                    if (tempSpecilPrice < innerProduct.MinPrice)
                                                    {
                                                        tempSpecilPrice = innerProduct.MinPrice;
                                                    }
                                                    if (tempSpecilPrice < innerProduct.SpecialPrice)
                                                    {
                                                        innerProduct.SpecialPrice = tempSpecilPrice; //原本code已经设置值
                                                        innerProduct.SpecialPriceLimitDateDesc = promotionInfo.Ticket.ValidDateDesc;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            //a_d_s_zjzk 全单折扣方案-
                            case "a_d_s_zjzk":
                                if (mixRuleList != null && mixRuleList.Count > 0)
                                {
                                    // The whole-order discount uses only the first mix rule's rate
                                    // and applies it to every item in the list.
                                    var mixRuleDiscount = mixRuleList[0].Discount;
                                    // Every cached item not blacklisted for this promotion is a
                                    // candidate, whatever its brand or category.
                                    foreach (var innerProduct in _allProduct)
                                    {
                                        if (CheckProductBlack(black, innerProduct.SpecId))
                                        {
                                            var tempSpecilPrice = DecimalUtils.ToRound(DecimalUtils.Convert2CalculateRate(mixRuleDiscount) * innerProduct.SalePrice, 2);//对后面两位进行四舍五入变化
                                            //以下为防止特价小于成本价或最小价，方便价签打印使用
                                            if (tempSpecilPrice < innerProduct.MinPrice)
                                            {
                                                tempSpecilPrice = innerProduct.MinPrice;
                                            }
                                            if (tempSpecilPrice < innerProduct.SpecialPrice)
                                            {
                                                innerProduct.SpecialPrice = tempSpecilPrice; //原本code已经设置值
                                                innerProduct.SpecialPriceLimitDateDesc = promotionInfo.Ticket.ValidDateDesc;
                                            }
                                        }
                                    }
                                }
                                break;
                            //p_t_s_zjtj， 专机台价方案-单个指定商品
                            case "p_t_s_zjtj":
                                // An empty product list simply skips the loop.
                                if (list != null)
                                {
                                    foreach (var entity in list)
                                    {
                                        var innerProduct = _allProduct.FirstOrDefault(x => x.SpecId == entity.SpecId)!;
                                        if (innerProduct != null)
                                        {
                                            //没有数量限制时加入缓存，有数量限制判断在购物车结算时进行，记录一个生效时段
                                            if (entity.OrderNumLimit == 0 && entity.DayNumLimit == 0 && entity.AllNumLimit == 0)
                                            {
                                                // Only entries with no order, daily or total
                                                // quantity limit reach the shelf price. Limited
                                                // entries are left for checkout.
                                                var tempSpecilPrice = (entity.SpecialPrice);
                                                //以下为防止特价小于成本价或最小价，方便价签打印使用
                                                if (tempSpecilPrice < innerProduct.MinPrice)
                                                {
                                                    tempSpecilPrice = innerProduct.MinPrice;
                                                }
                                                if (tempSpecilPrice < innerProduct.SpecialPrice)
                                                {
                                                    innerProduct.SpecialPrice = tempSpecilPrice; //原本code已经设置值
                                                    innerProduct.SpecialPriceLimitDateDesc = promotionInfo.Ticket.ValidDateDesc;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged and swallowed. Items processed before the error keep their lowered
                // prices.
                LogUtil.Error(e, "更新商品库特价异常");

            }
            finally
            {
                LogUtil.Info($"更新商品特价信息耗时：{watch.ElapsedMilliseconds}");
                watch.Stop();
            }
        }

        /// <summary>
        /// 活动商品黑名单判断
        /// </summary>
        /// <param name="black"></param>
        /// <param name="specId"></param>
        /// <returns></returns>
        private static bool CheckProductBlack(List<PromotionProductBlack>? black, string specId)
        {
            // Returning true means the spec may receive the promotion. An empty blacklist also
            // allows every spec, because Exists finds nothing.
            if (black == null)
            {
                // A null blacklist allows every spec.
                return true;
            }
            //黑名单中没有该规格可以促销，有禁止促销规格返回false不进行促销
            return !black.Exists(x => x.SpecId == specId);
        }

        /// <summary>
        /// 判断PLUS商品价格是否有效
        /// </summary>
        /// <param name="plusProduct"></param>
        /// <param name="calTime"></param>
        /// <returns></returns>
        private static bool CheckProductPlusPrice(ProductPlus plusProduct, DateTime calTime)
        {
            //检查PLUS商品的有效期
            var validStart = Convert.ToDateTime(plusProduct.ValidStartDate);
            var validEnd = Convert.ToDateTime(plusProduct.ValidendDate);

            // Both ends are inclusive. A calTime exactly equal to the start or the end still
            // counts as valid.
            if (calTime.CompareTo(validStart) < 0 || calTime.CompareTo(validEnd) > 0)
            {
                //plus商品不在有效期内
                return false;
            }

            // Reached only when calTime lies within the start and end times, counting both ends.
            return true;
        }

        /// <summary>
        /// Decides whether a ticket can set shelf prices at calTime. It applies three tests in
        /// turn: the date range, the time-of-day window and the weekly or monthly day rule. Any
        /// failure returns false. A member-only ticket is rejected before any date is read. A
        /// StartTime that sorts after EndTime marks a window that crosses midnight, such as
        /// 22:00:00 to 06:00:00.
        /// </summary>
        private static bool CheckPromotionEffect4SpecialPrice(PromotionTicket ticket, DateTime calTime)
        {
            if (ticket.OnlyMemberFlag == (int)OnlyMemberFlagEnum.Need) //如果勾选会员适用会员非空非会员不适用会员信息
            {
                return false;
            }
            //检查有效日期
            if (ticket.StartTime.CompareTo(ticket.EndTime) > 0)
            {
                //有跨天时间
                var start = Convert.ToDateTime($"{ticket.StartDate} 00:00:00");
                // For an overnight window, the last valid day runs past midnight. With EndTime
                // 06:00:00, the range ends at 06:00:00 on the day after EndDate. The range always
                // starts at midnight of StartDate.
                DateTime end = Convert.ToDateTime($"{ticket.EndDate} {ticket.EndTime}").AddDays(1);
                if (calTime.CompareTo(start) < 0 || calTime.CompareTo(end) > 0)
                {
                    //促销方案不在有效期
                    return false;
                }
            }
            else
            {
                //正常日期值
                var start = Convert.ToDateTime($"{ticket.StartDate} 00:00:00");
                // For a same-day window, the whole of EndDate is included, up to 23:59:59.
                var end = Convert.ToDateTime($"{ticket.EndDate} 23:59:59");
                if (calTime.CompareTo(start) < 0 || calTime.CompareTo(end) > 0)
                {
                    //促销方案不在有效期
                    return false;
                }
            }

            //检查有效时段
            if (ticket.StartTime.CompareTo(ticket.EndTime) > 0)
            {
                //有跨天时段
                var start = Convert.ToDateTime($"{calTime.ToString("yyyy-MM-dd")} {ticket.StartTime}");
                var end = Convert.ToDateTime($"{calTime.AddDays(1).ToString("yyyy-MM-dd")} {ticket.EndTime}");
                // Example for a window from 22:00:00 to 06:00:00 on day D. At 23:00, end minus one
                // day is D 06:00, and 23:00 is later, so the window D 22:00 to D+1 06:00 holds and
                // passes. At 03:00 the value is not later, so both ends shift back a day to D-1
                // 22:00 to D 06:00, and 03:00 passes. At 12:00 there is no shift, and 12:00 is
                // before D 22:00, so the ticket fails.
                if (calTime.CompareTo(end.AddDays(-1)) <= 0)
                {
                    start = start.AddDays(-1);
                    end = end.AddDays(-1);
                }
                if (calTime.CompareTo(start) < 0 || calTime.CompareTo(end) > 0)
                {
                    //促销方案不在有效期
                    return false;
                }
            }
            else
            {
                //正常策略时段
                var start = Convert.ToDateTime($"{calTime.ToString("yyyy-MM-dd")} {ticket.StartTime}");
                // Both ends are built on the calTime date and are inclusive. Example: 08:00:00 to
                // 20:00:00 passes at 20:00:00 and fails at 20:00:01.
                var end = Convert.ToDateTime($"{calTime.ToString("yyyy-MM-dd")} {ticket.EndTime}");
                if (calTime.CompareTo(start) < 0 || calTime.CompareTo(end) > 0)
                {
                    //促销方案不在有效期
                    return false;
                }
            }

            //检查星期
            switch (ticket.DayType)
            {
                case DayTypeEnums.Monthly:
                    if (string.IsNullOrEmpty(ticket.ValidMonth))
                    {
                        LogUtil.Error($"促销档期<{ticket.ScheduleSn}>方案<{ticket.Sn}>未设置每月值，无效促销");
                        return false;
                    }
                    // Entries are not trimmed, so a stored value such as "1, 5" would give " 5",
                    // which never matches.
                    var dayList = ticket.ValidMonth.Split(',');
                    // The monthly check uses DateTime.Now, not calTime. Days are compared as plain
                    // strings, for example "5", not "05".
                    var currDay = DateTime.Now.Day;
                    if (!dayList.Contains(currDay.ToString()))
                    {
                        //当前天不在配置中
                        return false;
                    }
                    break;
                case DayTypeEnums.Weekly:
                    if (string.IsNullOrEmpty(ticket.ValidWeek))
                    {
                        LogUtil.Error($"促销档期<{ticket.ScheduleSn}>方案<{ticket.Sn}>未设置每周值，无效促销");
                        return false;
                    }
                    // DayOfWeek numbers Sunday as 0. ValidWeek uses 1 through 7, with Sunday as 7.
                    int week = Convert.ToInt32(calTime.DayOfWeek.ToString("d"));
                    if (week == 0)
                    {
                        week = 7;//0换成7才是对应星期日
                    }
                    // Example: on a Wednesday DayOfWeek is 3, so "3" must appear among the
                    // comma-separated ValidWeek entries.
                    var weekList = ticket.ValidWeek.Split(',');
                    if (!weekList.Contains(week.ToString()))
                    {
                        //当前天不在配置中
                        return false;
                    }
                    break;
                // Every-day tickets pass without a day test. Day types not listed here pass as
                // well.
                case DayTypeEnums.EveryDay:
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// 获取商品参与的有效促销列表
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<string, List<ProductPromotion>>?> GetProductPromotions(List<ProductExt> allProductExtList)
        {
            // Builds a map from SpecId to the promotions that apply to it now. Tickets are
            // pre-filtered in SQL by status, date, time window and day rule. Their product,
            // category, brand and blacklist rows are loaded, per-spec entries are built and
            // blacklisted pairs are dropped. On any exception the message is logged and the
            // dictionary built so far is returned, so callers never receive null from this method.
            var tips = "组装参与促销商品信息";
            //存储信息的变量
            Stopwatch watch = Stopwatch.StartNew();
            Dictionary<string, List<ProductPromotion>> productPromotionDic = new Dictionary<string, List<ProductPromotion>>();
            List<PromotionProductEx> allPromotionProductList = new List<PromotionProductEx>();
            List<PromotionProductEx> validPromotionProductList = new List<PromotionProductEx>();

            try
            {
                var now = DateTime.Now;
                // Dates and times are passed as zero-padded text, "yyyy-MM-dd" and "HH:mm:ss". For
                // these formats, text order in SQL matches time order.
                var nowDate = now.ToString("yyyy-MM-dd");
                var nowTime = now.ToString("HH:mm:ss");
                var ticketCon = new StringBuilder();
                ticketCon.Append(" where (status = 0 or status = 1) ");
                ticketCon.Append(" and startDate <= ? and endDate >= ? ");
                // A normal window needs startTime ≤ now ≤ endTime. An overnight window (startTime
                // > endTime) needs now ≥ startTime or now ≤ endTime. Example: 22:00:00 to 06:00:00
                // matches at 23:30:00 and at 05:00:00 but not at 12:00:00.
                ticketCon.Append(" and ((startTime <= endTime and startTime <= ? and endTime >= ?) or (startTime > endTime and (startTime <= ? or endTime >= ?))) ");
                // The weekday (Sunday as 7) and day of month are written directly into the SQL and
                // matched against each entry of the comma-separated stored field, such as "1,3".
                ticketCon.Append(" and (dayType = 'N' or (dayType ='W' and instr(',' || validWeek || ',', '," + (now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek) + ",') > 0) " +
                    "or (dayType ='M' and instr(',' || validMonth || ',', '," + now.Day.ToString() + ",') > 0));");

                List<PromotionTicket>? ticketList = null;
                //方案列表
                ticketList = await Query<PromotionTicket>($"select * from pos_promotion_ticket {ticketCon}", nowDate, nowDate, nowTime, nowTime, nowTime, nowTime);
                if (ticketList != null && ticketList.Count > 0)
                {
                    //存储方案映射
                    Dictionary<string, PromotionTicket> ticketMapProduct = new();
                    Dictionary<string, PromotionTicket> ticketMap = new();
                    List<string> oList = new();
                    //查询所有促销方案
                    foreach (var promotion in ticketList)
                    {
                        // Product-scope tickets go to their own map. Only they turn rows from
                        // pos_promotion_product into direct entries, while all other tickets are
                        // looked up through category and brand rows.
                        if (promotion.ScopeType == ScopeTypeEnums.Product)
                        {
                            ticketMapProduct[promotion.Id] = promotion;
                        }
                        else
                        {
                            ticketMap[promotion.Id] = promotion;
                        }
                        // Every ticket id is collected, whatever its scope, so the four detail
                        // queries below load rows for all of them.
                        oList.Add(promotion.Id);
                    }

                    ticketCon = new StringBuilder();
                    // One "?" is created per ticket id, and the same argument array is reused for
                    // all four queries below. oList is never empty here because ticketList has at
                    // least one row.
                    ticketCon.Append($" where promotionId in ({string.Join(",", oList.Select(_ => "?"))}) ");
                    // The ids are boxed into one array that is passed as the query arguments for
                    // each of the four queries.
                    object[] promotionIdArgs = oList.Cast<object>().ToArray();
                    List<PromotionProductBlack>? promotionPoductBlsckList = null;
                    //商品列表
                    List<PromotionProduct>? promotionPoductList = await Query<PromotionProduct>($"select * from pos_promotion_product {ticketCon}", promotionIdArgs);
                    //类别列表
                    List<PromotionCategory>? categoryList = await Query<PromotionCategory>($"select * from pos_promotion_category {ticketCon}", promotionIdArgs);
                    //品牌列表
                    List<PromotionBrand>? brandList = await Query<PromotionBrand>($"select * from pos_promotion_brand {ticketCon}", promotionIdArgs);
                    //商品促销保护黑名单列表
                    promotionPoductBlsckList = await Query<PromotionProductBlack>($"select * from pos_promotion_product_black {ticketCon}", promotionIdArgs);

                    //查询商品
                    if (promotionPoductList != null && promotionPoductList.Count > 0)
                    {
                        // Rows whose promotion is not product-scope are skipped here. They are
                        // still read later as allow-lists for category and brand tickets.
                        foreach (var promotionproduct in promotionPoductList)
                        {
                            // Rows listed in pos_promotion_product count as direct entries only
                            // for product-scope tickets. For other ticket types, they act as an
                            // allow-list within a category or brand.
                            if (ticketMapProduct.ContainsKey(promotionproduct.PromotionId))
                            {
                                var ticket = ticketMapProduct[promotionproduct.PromotionId];
                                // StartTime and EndTime join the ticket's date and time into one
                                // string, for example the StartDate followed by a space and
                                // "08:00:00".
                                var bIndex = new PromotionProductEx()
                                {
                                    PromotionId = ticket.Id,
                                    PromotionSn = ticket.Sn,
                                    Status = ticket.Status,
                                    StartTime = ticket.StartDate + " " + ticket.StartTime,
                                    EndTime = ticket.EndDate + " " + ticket.EndTime,
                                    DayType = ticket.DayType,
                                    ValidWeek = ticket.ValidWeek,
                                    ValidMonth = ticket.ValidMonth,
                                    ProductId = promotionproduct.ProductId,
                                    SpecId = promotionproduct.SpecId
                                };
                                allPromotionProductList.Add(bIndex);
                            }
                        }
                    }
                    LogUtil.Info("商品添加已参与促销信息耗时2：" + watch.ElapsedMilliseconds);
                    //查找类别需判断商品黑名单
                    if (categoryList != null && categoryList.Count > 0)
                    {
                        // Iterates the cached entries, so only the spec each entry represents can
                        // gain category or brand promotions.
                        foreach (var productExt in allProductExtList)
                        {
                            // Each product is matched to only the first promotion row for its
                            // category. A second promotion on the same category is not applied to
                            // the product here.
                            var category = categoryList.FirstOrDefault(x => x.CategoryId == productExt.CategoryId);
                            if (category != null)
                            {
                                // Despite its name, this list acts as an allow-list. Example: if
                                // category promotion C also lists specs S1 and S2, an item of that
                                // category with spec S3 gets nothing. If C lists no specs, every
                                // item in the category qualifies.
                                List<PromotionProduct> categoryDescludeList = new List<PromotionProduct>();
                                if (promotionPoductList != null && promotionPoductList.Count > 0)
                                {
                                    categoryDescludeList = promotionPoductList.FindAll(x => x.PromotionId == category.PromotionId);
                                }
                                // The ticketMap check skips category rows that belong to
                                // product-scope tickets.
                                if (productExt.CategoryId.Equals(category.CategoryId)
                                    && ticketMap.ContainsKey(category.PromotionId)
                                    && (categoryDescludeList.Count > 0 ? categoryDescludeList.Exists(x => x.SpecId == productExt.SpecId) : true))
                                {
                                    var ticket = ticketMap[category.PromotionId];
                                    var bIndex = new PromotionProductEx()
                                    {
                                        PromotionId = ticket.Id,
                                        PromotionSn = ticket.Sn,
                                        Status = ticket.Status,
                                        StartTime = ticket.StartDate + " " + ticket.StartTime,
                                        EndTime = ticket.EndDate + " " + ticket.EndTime,
                                        DayType = ticket.DayType,
                                        ValidWeek = ticket.ValidWeek,
                                        ValidMonth = ticket.ValidMonth,
                                        ProductId = productExt.Id,
                                        SpecId = productExt.SpecId
                                    };
                                    allPromotionProductList.Add(bIndex);
                                }
                            }
                        }
                    }
                    LogUtil.Info("商品添加已参与促销信息耗时3：" + watch.ElapsedMilliseconds);
                    //查找品牌需判断商品黑名单
                    if (brandList != null && brandList.Count > 0)
                    {
                        foreach (var productExt in allProductExtList)
                        {
                            // As with categories, only the first brand row matching the item's
                            // BrandId is considered.
                            var brand = brandList.FirstOrDefault(x => x.BrandId == productExt.BrandId);
                            if (brand != null)
                            {
                                List<PromotionProduct> brandDescludeList = new List<PromotionProduct>();
                                if (promotionPoductList != null && promotionPoductList.Count > 0)
                                {
                                    brandDescludeList = promotionPoductList.FindAll(x => x.PromotionId == brand.PromotionId);
                                }
                                // Brand rows that belong to product-scope tickets are skipped, and
                                // the same allow-list rule as for categories applies.
                                if (ticketMap.ContainsKey(brand.PromotionId)
                                    && (brandDescludeList.Count > 0 ? brandDescludeList.Exists(x => x.SpecId == productExt.SpecId) : true)
                                    )
                                {
                                    var ticket = ticketMap[brand.PromotionId];
                                    var bIndex = new PromotionProductEx()
                                    {
                                        PromotionId = ticket.Id,
                                        PromotionSn = ticket.Sn,
                                        Status = ticket.Status,
                                        StartTime = ticket.StartDate + " " + ticket.StartTime,
                                        EndTime = ticket.EndDate + " " + ticket.EndTime,
                                        DayType = ticket.DayType,
                                        ValidWeek = ticket.ValidWeek,
                                        ValidMonth = ticket.ValidMonth,
                                        ProductId = productExt.Id,
                                        SpecId = productExt.SpecId
                                    };
                                    allPromotionProductList.Add(bIndex);
                                }
                            }
                        }
                    }
                    LogUtil.Info("商品添加已参与促销信息耗时4：" + watch.ElapsedMilliseconds);
                    //查询黑名单过滤
                    if (promotionPoductBlsckList != null && promotionPoductBlsckList.Count > 0)
                    {
                        // An entry is dropped when its spec is blacklisted for that same promotion
                        // id. Blacklist entries for other promotions have no effect on it.
                        foreach (var entity in allPromotionProductList)
                        {
                            bool addFlag = true;
                            foreach (var innerEntity in promotionPoductBlsckList)
                            {
                                // An entry is blocked only when both the spec and the promotion id
                                // match the blacklist row.
                                if (innerEntity.SpecId.Equals(entity.SpecId) && innerEntity.PromotionId.Equals(entity.PromotionId))
                                {
                                    addFlag = false;
                                }
                            }
                            if (addFlag)
                            {
                                validPromotionProductList.Add(entity);
                            }
                        }
                    }
                    else
                    {
                        // With no blacklist rows, every collected entry is kept unchanged.
                        foreach (var entity in allPromotionProductList)
                        {
                            validPromotionProductList.Add(entity);
                        }
                    }
                    LogUtil.Info($"商品添加已参与促销信息耗时5：{watch.ElapsedMilliseconds}");
                    //获取促销信息
                    if (validPromotionProductList != null && validPromotionProductList.Count > 0)
                    {
                        foreach (var entity in validPromotionProductList)
                        {
                            // Each kept entry is turned into a ProductPromotion by CopyFrom before
                            // it is grouped.
                            var newEntity = entity.CopyFrom<PromotionProductEx, ProductPromotion>();
                            // A spec can end up with several promotions, and duplicates are
                            // possible when both a category and a brand match.
                            if (productPromotionDic.ContainsKey(entity.SpecId))
                            {
                                // Entries are appended in the order they were collected:
                                // product-scope first, then category, then brand.
                                productPromotionDic[entity.SpecId].Add(newEntity);
                            }
                            else
                            {
                                productPromotionDic[entity.SpecId] = new List<ProductPromotion>()
                                    {
                                        newEntity
                                    };
                            }
                        }
                    }
                    LogUtil.Info("商品添加已参与促销信息耗时6：" + watch.ElapsedMilliseconds);
                }
            }
            catch (Exception exsql)
            {
                // Only the exception message is logged here, without the stack trace.
                LogUtil.Error(tips + ":" + exsql.Message);
            }

            return productPromotionDic;
        }

        /// <summary>
        /// 缓存热卖商品数据
        /// </summary>
        /// <returns></returns>
        public async Task<List<ProductExt>> CacheHotSellingProduct()
        {
            // Stays empty when best-sellers are switched off, when nothing matches or when an
            // error occurs, so callers always get a list.
            var result = new List<ProductExt>();
            try
            {
                List<HotSelling>? hotSellings = null;
                // A setting of 0 turns best-sellers off. A setting of 2 reads rows with LocalFlag
                // 0, and any other value reads rows with LocalFlag 1.
                int dataOriginType = BusinessDataCache.Cache.GetConfigIntValue("hotSellingProductEnable");
                if (dataOriginType == 0)
                {
                    return result;
                }
                int localFlag = 1;
                if (dataOriginType == 2)
                {
                    localFlag = 0;
                }
                // Rows are sorted by ascending OrderNo, and this order is kept in the result.
                hotSellings = (await Query<HotSelling>(t => t.LocalFlag == localFlag))
                    .OrderBy(c => c.OrderNo).ToList();

                if (hotSellings != null && hotSellings.Count > 0)
                {
                    var productIdList = hotSellings.ConvertAll(x => x.ProductId);
                    // Reads the shared cache. Before the first successful reload this is null, and
                    // the result stays empty.
                    var posproductList = GetCanSaleProduct();
                    if (posproductList != null)
                    {
                        // Only items that can be sold and are flagged for POS sale are kept.
                        // Matching is by product id against the cached entries.
                        var hotProductInfoList = posproductList.FindAll(x => productIdList.Contains(x.Id) && x.PosSellFlag == 1);
                        // Results follow the OrderNo of the best-seller rows. Rows whose product
                        // cannot be sold, or is not for POS sale, are skipped.
                        foreach (var entity in hotSellings)
                        {
                            // A product id listed in several best-seller rows is added once per
                            // row.
                            var productInfo = hotProductInfoList.FirstOrDefault(x => entity.ProductId == x.Id);
                            if (productInfo != null)
                            {
                                result.Add(productInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception ext)
            {
                // Only the message is logged, and the list gathered so far is returned.
                LogUtil.Error("缓存热卖商品发生异常:" + ext.Message);
            }

            return result;
        }


        /// <summary>
        /// 创建新商品
        /// </summary>
        /// <param name="newProduct"></param>
        /// <returns></returns>
        public async Task<ProductExt?> CreateNewProduct(Dictionary<string, string> newProduct)
        {
            // The server call creates the product and returns a dictionary. The entries "product",
            // "specList" and "storeProductList" are read from it below.
            var result = await new CommonApi().CreateNewProduct(newProduct);
            if (result != null && result.ContainsKey("product") && result["product"] != null)
            {
                // Each part arrives as JSON text, which ToString exposes, and is deserialized
                // separately.
                var product = JsonUtils.Deserialize<Product>(result["product"].ToString()!);
                // This assumes specList and storeProductList are present whenever product is. The
                // price fields below are copied from the first spec only.
                var productSpec = JsonUtils.Deserialize<List<ProductSpec>>(result["specList"].ToString()!);
                var storeProduct = JsonUtils.Deserialize<List<StoreProduct>>(result["storeProductList"].ToString()!);
                if (product != null && productSpec != null && storeProduct != null)
                {
                    // A JSON round trip copies the matching Product fields into a new ProductExt.
                    // The price and spec fields that Product lacks are filled in from the first
                    // spec below.
                    var productExt = JsonUtils.Deserialize<ProductExt>(JsonUtils.Serialize(product));
                    productExt!.SalePrice = productSpec[0].SalePrice;
                    productExt.VipPrice = productSpec[0].VipPrice;
                    productExt.SpecId = productSpec[0].Id;
                    productExt.SpecName = productSpec[0].Specification;
                    productExt.PurPrice = productSpec[0].PurPrice;
                    productExt.SpecList = productSpec;

                    // All three tables are written inside the callback given to ExecuteForTran,
                    // with one existence check per row before each insert.
                    await ExecuteForTran((db) =>
                    {
                        // Each row is inserted only if its id does not exist yet. Existing rows
                        // are never updated, so running this again does not create duplicates.
                        var existProdcut = db.Query<Product>("select * from pos_product where id = @0", product.Id).FirstOrDefault();
                        // If the product row already exists it is left as is, and its specs and
                        // store rows are still checked one by one.
                        if (existProdcut == null)
                        {
                            db.Insert(product);
                        }

                        if (productSpec != null && productSpec.Count > 0)
                        {
                            foreach (var p_entity in productSpec)
                            {
                                var existSpec = db.Query<ProductSpec>("select * from pos_product_spec where id = @0", p_entity.Id).FirstOrDefault();
                                if (existSpec == null)
                                {
                                    db.Insert(p_entity);
                                }
                            }
                        }

                        if (storeProduct != null && storeProduct.Count > 0)
                        {
                            foreach (var spentity in storeProduct)
                            {
                                var existStore = db.Query<StoreProduct>("select * from pos_store_product where id = @0", spentity.Id).FirstOrDefault();
                                if (existStore == null)
                                {
                                    db.Insert(spentity);
                                }
                            }
                        }
                    });

                    // The log text names the current store, the worker and the new product.
                    string operateCon = $"门店:{BusinessConsts.Store.Name},[{BusinessConsts.Worker.Name}]执行了[新增商品]操作,新增商品为[{productExt.Name}]";
                    LogBusiness.Instance.Write(LogAction.Add, ModuleKeyCode.POSLOGIN_CREATE_PRODUCT_IN_POS, operateCon, "", "", 0, "", "", "", "");

                    // The catalogue is rebuilt from the database before "product:change" is sent.
                    // Listeners can therefore already find the new item in the cache.
                    await CacheProductExtSilent();
                    // Sent only after the reload finishes, with true as the payload.
                    EventsManager.MsgEvent.Send("product:change", true);

                    // The returned object is built locally and is not the instance held in the
                    // cache. Changing it does not change the cached catalogue.
                    return productExt;
                }
            }
            // Null means nothing was written locally: the server gave no product, or one of the
            // three parts could not be deserialized.
            return null;
        }

    }
}
