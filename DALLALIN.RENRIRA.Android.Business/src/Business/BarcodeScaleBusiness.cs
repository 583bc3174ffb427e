/*
 * Stores barcode scale records and the products assigned to each scale in the local database, and
 * pushes those products to the scales over TCP. The records are kept through transactional helpers
 * from BaseBusiness. DoUpload is the main path. It picks a scale implementation from the brand
 * name, reads the STEELYARD settings, loads the scale's product rows and joins them with the
 * saleable products. Unless a full upload is requested, it keeps only the changed products, sends
 * them, and on success writes the sent values back onto the product rows. Progress and errors are
 * reported as text messages on the "barcodescale_status:notify" event rather than returned.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Model;
using System.Linq.Expressions;
using System.Net;
using System.Text;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 传秤业务实现
    /// </summary>
    public class BarcodeScaleBusiness : BaseBusiness
    {
        /// <summary>
        /// Guards creation of the shared instance in Instance.
        /// </summary>
        private static object _lock = new object();

        private static BarcodeScaleBusiness _instance = null;

        /// <summary>
        /// 本地变量，标记实例(传秤程序)唯一性
        /// </summary>
        private static bool _isRunning = false;

        /// <summary>
        /// Reports whether a TCP connection to ip:port opens within 5000 ms. Text that
        /// IPAddress.TryParse rejects returns false without any connection attempt, and any
        /// exception during connect also yields false.
        /// </summary>
        public static Task<bool> TestBarCodeScaleIp(string ip, int port)
        {
            return Task.Run(() =>
            {
                if (IPAddress.TryParse(ip, out _))
                {
                    try
                    {
                        TcpSocketAsynchClient client = new TcpSocketAsynchClient(ip, port);
                        if (client.Connect(5000))
                        {
                            client.Close();

                            return true;
                        }

                        return false;
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }


            });
        }

        /// <summary>
        /// Double-checked lazy singleton: the second null check inside the lock keeps two threads
        /// that both saw null from each creating an instance.
        /// </summary>
        public static BarcodeScaleBusiness Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new BarcodeScaleBusiness();
                        }
                    }
                }

                return _instance;
            }
        }

        public Task Delete(BarcodeScaleItem item)
        {
            return Task.Run(async () =>
            {
                // Product rows are deleted before the scale row itself, and both run in one
                // transaction so neither is removed alone.
                await ExecuteForTran(db =>
                {
                    db.Execute("DELETE FROM pos_barcode_scale_item_product WHERE scaleItemId=?", item.Id);
                    db.Delete(item);
                });
            });
        }

        /// <summary>
        /// 测试条码秤
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public async Task CheckScaleStatus(List<BarcodeScaleItem> items)
        {
            // Each scale is reset to NORMAL and becomes LINK_FAIL as soon as one of its
            // comma-separated addresses fails. The remaining addresses are not tried after the
            // first failure. The addresses are probed one after another, so a dead scale costs up
            // to 5 seconds per address tried.
            foreach (var item in items)
            {
                var ips = item.IpAddress.Split(",", StringSplitOptions.RemoveEmptyEntries);
                item.Status = BarcodeScaleStatus.NORMAL;
                foreach (var ip in ips)
                {
                    if (await TestBarCodeScaleIp(ip, item.Port.ToInt()) == false)
                    {
                        item.Status = BarcodeScaleStatus.LINK_FAIL;
                        break;
                    }
                }
            }

            // All tested statuses are saved together after every probe has finished.
            await ExecuteForTran(db =>
            {
                db.UpdateAll(items);
            });
        }

        /// <summary>
        /// 保存秤信息
        /// </summary>
        /// <param name="item"></param>
        /// <param name="products"></param>
        /// <returns></returns>
        public Task Save(BarcodeScaleItem item, List<BarcodeScaleItemProduct> products)
        {
            return Task.Run(async () =>
            {
                bool isUpdate = true;
                // A blank Id marks a new scale: it gets a SnowFlakeUtil id and starts as INIT.
                // Only then are the products pointed at it. For an update, the products keep
                // whatever ScaleItemId they already carry.
                if (string.IsNullOrWhiteSpace(item.Id))
                {
                    item.Id = SnowFlakeUtil.GetIdStr();
                    isUpdate = false;
                    products.ForEach(t =>
                    {
                        t.ScaleItemId = item.Id;
                    });
                }

                await ExecuteForTran(db =>
                {
                    if (isUpdate)
                    {
                        db.Update(item);
                    }
                    else
                    {
                        item.Status = BarcodeScaleStatus.INIT;
                        db.Insert(item);
                    }

                    // The product list is replaced wholesale: every existing row for the scale is
                    // deleted and the given list inserted, all inside the same transaction as the
                    // scale row.
                    db.Execute("DELETE FROM pos_barcode_scale_item_product WHERE scaleItemId=?", item.Id);
                    db.InsertAll(products);
                });
            });
        }

        /// <summary>
        /// 获取秤列表
        /// </summary>
        /// <returns></returns>
        public Task<List<BarcodeScaleItem>> List()
        {
            return Task.Run(() =>
            {
                return Query<BarcodeScaleItem>();
            });
        }

        /// <summary>
        /// 获取秤商品
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public Task<List<BarcodeScaleItemProduct>> ListItems(BarcodeScaleItem item)
        {
            return Task.Run(() =>
            {
                // Returns the product rows whose ScaleItemId equals the scale's Id.
                return Query<BarcodeScaleItemProduct>(t => t.ScaleItemId == item.Id);
            });
        }

        /// <summary>
        /// 传秤
        /// </summary>
        /// <param name="item"></param>
        /// <param name="uploadAll"></param>
        /// <returns></returns>
        public Task DoUpload(BarcodeScaleItem item, bool uploadAll, bool uploadPromotionPrice = true)
        {
            return Task.Run(async () =>
            {
                // While another upload is in progress this call returns silently, without a
                // message.
                if (_isRunning)
                {
                    return;
                }

                // Thrown before _isRunning is set and outside the try, so it faults the returned
                // task instead of producing a notify message.
                if (item == null)
                {
                    throw new MessageException("条码秤不能为空");
                }


                _isRunning = true;
                IBarcodeScale barcodeScale = null;

                try
                {
                    BarCodeScaleBrandEnum barcodeScaleBrandType = default(BarCodeScaleBrandEnum);
                    // An unrecognized brand name leaves the enum at its default value.
                    // GetBarcodeScale then throws for anything other than 大华TM系列, and that lands
                    // in the catch below, so the null branch after it never runs.
                    Enum.TryParse(item.BrandName, out barcodeScaleBrandType);
                    barcodeScale = GetBarcodeScale(barcodeScaleBrandType);

                    if (barcodeScale == null)
                    {
                        var emptyInfo = uploadAll ? "无可传输数据" : "数据无变化，跳过传输";

                        EventsManager.MsgEvent.Send("barcodescale_status:notify", $"<{item.Name}>传秤{emptyInfo}");
                        return;
                    }

                    // A setting of "12" selects 13-digit barcodes; any other value, including a
                    // missing one, selects 18-digit barcodes.
                    string str = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_type");
                    BarCodeTypeEnum bacodeTypeTrans = str == "12" ? BarCodeTypeEnum.the13_bit_barcode : BarCodeTypeEnum.the18_bit_barcode;
                    string barcodeSign = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_identification");
                    int barcodeMoneyDegree = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_amount").ToInt();
                    int barcodeWeightDegree = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_weight").ToInt();
                    // Thrown inside the try, so the catch turns it into a "传秤异常" notify message
                    // and finally clears _isRunning.
                    if (string.IsNullOrEmpty(barcodeSign))
                    {
                        throw new MessageException("电子秤条码标识不能为空");
                    }

                    var items = await ListItems(item);

                    if (items.IsNullOrEmpty())
                    {
                        var emptyInfo = uploadAll ? "无可传输数据" : "数据无变化，跳过传输";

                        EventsManager.MsgEvent.Send("barcodescale_status:notify", $"<{item.Name}>传秤{emptyInfo}");
                        return;
                    }

                    List<string> itemProductIds = items.ConvertAll<string>(x => x.ProductId);
                    // Only products that GetCanSaleProduct returns and that are assigned to this
                    // scale are kept. Assigned products that are no longer saleable drop out
                    // silently.
                    var allProducts = ProductBusiness.Instance.GetCanSaleProduct().Where(p => itemProductIds.Contains(p.Id));
                    List<ProductExt> products = new List<ProductExt>();
                    if (allProducts != null && allProducts.Count() > 0)
                    {
                        products = allProducts.ToList();
                    }

                    // Keyed by product id; if two rows share a ProductId, the later row wins.
                    Dictionary<string, BarcodeScaleItemProduct> itemProductMap = new Dictionary<string, BarcodeScaleItemProduct>();
                    items.ForEach(x =>
                    {
                        itemProductMap[x.ProductId] = x;
                    });

                    //非全量上传，只传有变化的商品
                    if (!uploadAll)
                    {
                        List<ProductExt> incrementList = new List<ProductExt>();

                        // A product is sent incrementally only when CompareProductItemChange finds
                        // a difference from what was last recorded for this scale.
                        products.ForEach(x =>
                        {
                            if (itemProductMap.ContainsKey(x.Id))
                            {

                                BarcodeScaleItemProduct scaleItemProduct = itemProductMap[x.Id];

                                if (CompareProductItemChange(x, scaleItemProduct))
                                {
                                    incrementList.Add(x);
                                }
                            }
                        });


                        products = incrementList;
                    }

                    if (products != null && products.Count > 0)
                    {
                        // The list is replaced by the result of DeepCloneByEmit before the loop
                        // below overwrites SteelyardCode and SpecialPrice.
                        products = products.DeepCloneByEmit();
                    }

                    products.ForEach(x =>
                    {
                        // The product's own non-blank SteelyardCode wins over the scale row's
                        // code; a blank one is filled from the scale row. For example, product
                        // "12" with row "15" stays "12", while product "" with row "15" becomes
                        // "15".
                        var tempStr = x.SteelyardCode;
                        if (itemProductMap.ContainsKey(x.Id))
                        {
                            x.SteelyardCode = itemProductMap[x.Id].SteelyardCode;
                        }
                        if (!string.IsNullOrWhiteSpace(tempStr) && x.SteelyardCode != tempStr)
                        {
                            x.SteelyardCode = tempStr;
                        }
                        // When promotion prices are off, the sale price is sent in the
                        // SpecialPrice field, and that is also what gets recorded as TransPrice
                        // after a successful upload.
                        if (!uploadPromotionPrice)
                        {
                            x.SpecialPrice = x.SalePrice;
                        }
                    });

                    if (products != null && products.Count() > 0)
                    {
                        var enableHotkey = item.EnableHotKey;
                        var result = barcodeScale.UploadGoods(item, products, bacodeTypeTrans, barcodeSign, barcodeMoneyDegree, barcodeWeightDegree);

                        EventsManager.MsgEvent.Send("barcodescale_status:notify", $"<{item.Name}>传秤{(result ? "成功" : "失败")}");

                        // The rows are updated only when UploadGoods reports true, so after a
                        // partial failure every product in the batch is compared again on the next
                        // incremental upload.
                        if (result)
                        {
                            List<BarcodeScaleItemProduct> updateItemList = new List<BarcodeScaleItemProduct>();


                            products.ForEach(tempProduct =>
                            {
                                if (itemProductMap.ContainsKey(tempProduct.Id))
                                {

                                    var scaleItemProduct = itemProductMap[tempProduct.Id];
                                    // Records exactly what was sent so the next incremental run
                                    // compares against it. TransCount moves off zero, which stops
                                    // the "never sent" rule from forcing a resend.
                                    scaleItemProduct.TransPrice = tempProduct.SpecialPrice;
                                    scaleItemProduct.BarCode = tempProduct.BarCode;
                                    scaleItemProduct.Name = tempProduct.Name;
                                    scaleItemProduct.ShortName = tempProduct.ShortName;
                                    scaleItemProduct.ValidDays = tempProduct.ValidDays;
                                    scaleItemProduct.UnitName = tempProduct.UnitName;
                                    scaleItemProduct.WeightWay = tempProduct.WeightWay;
                                    if (scaleItemProduct.SteelyardCode != tempProduct.SteelyardCode && !string.IsNullOrWhiteSpace(tempProduct.SteelyardCode))
                                    {
                                        scaleItemProduct.SteelyardCode = tempProduct.SteelyardCode;
                                    }
                                    scaleItemProduct.TransCount += 1;

                                    updateItemList.Add(scaleItemProduct);
                                }
                            });

                            if (updateItemList.Count > 0)
                            {
                                // The scale's sync time and NORMAL status are saved in the same
                                // transaction as its product rows.
                                item.LastSyncDate = DateTime.Now.ToDateTimeString();
                                item.Status = BarcodeScaleStatus.NORMAL;
                                await ExecuteForTran(db =>
                                {
                                    db.Update(item);
                                    db.UpdateAll(updateItemList);
                                });
                            }
                        }
                    }
                    else
                    {
                        var emptyInfo = uploadAll ? "无可传输数据" : "数据无变化，跳过传输";

                        EventsManager.MsgEvent.Send("barcodescale_status:notify", $"<{item.Name}>传秤{emptyInfo}");
                    }

                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "传秤异常");
                    EventsManager.MsgEvent.Send("barcodescale_status:notify", "传秤异常:" + ex.Message);
                }
                finally
                {
                    // Clearing _isRunning in finally lets the next call proceed whether the upload
                    // returned early, succeeded or threw.
                    if (barcodeScale != null)
                    {
                        barcodeScale = null;
                    }

                    _isRunning = false;
                }

            });
        }


        /// <summary>
        /// Only 大华TM系列 maps to an implementation; any other brand value throws ArgumentException,
        /// which DoUpload's catch reports. A new DahuaTMBarcodeScale is created for each upload, so
        /// its fields start fresh every time.
        /// </summary>
        private IBarcodeScale GetBarcodeScale(BarCodeScaleBrandEnum type)
        {
            if (type == BarCodeScaleBrandEnum.大华TM系列)
            {
                return new DahuaTMBarcodeScale();
            }

            throw new ArgumentException("无效条码秤品牌");
        }

        /// <summary>
        /// 比较商品与秤商品信息是否有变化
        /// </summary>
        private static bool CompareProductItemChange(ProductExt product, BarcodeScaleItemProduct item)
        {
            // Any difference in the listed fields counts as a change. The steelyard code is
            // compared only when HandCodeFlag is 0 and the product has a non-blank code. A row
            // with TransCount 0 always counts as changed, so products never sent are always
            // included.
            if (item.Name != product.Name
                || item.ShortName != product.ShortName
                || item.BarCode != product.BarCode
                || item.SpecId != product.SpecId
                || (item.HandCodeFlag == 0 && !string.IsNullOrWhiteSpace(product.SteelyardCode) && item.SteelyardCode != product.SteelyardCode)
                || item.TransPrice != product.SpecialPrice
                || item.UnitName != product.UnitName
                || item.ValidDays != product.ValidDays
                || item.WeightWay != product.WeightWay
                || item.TransCount == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Brand-specific upload contract; DahuaTMBarcodeScale is the implementation here.
        /// </summary>
        public interface IBarcodeScale
        {
            bool UploadGoods(BarcodeScaleItem item, List<ProductExt> products, BarCodeTypeEnum barcodeType, string barcodeSign, int amountPrecision, int weightPrecision);
            bool UploadHotKeys(List<ProductExt> products);
        }

        public class DahuaTMBarcodeScale : IBarcodeScale
        {
            /// <summary>
            /// One record per product, built by UploadGoods and formatted into a text line by
            /// SetGoods.
            /// </summary>
            public class BarCodeScaleGoods
            {
                public string pluCode { get; set; }
                public string code { get; set; }
                public decimal price { get; set; }
                public string goodsName { get; set; }
                public int weightWay { get; set; }
                public int validDays { get; set; }
                public string barcodeSign { get; set; }
                public string productId { get; set; }

            }

            /// <summary>
            /// Set by UploadGoods and read by SendGoods for addresses and port, so SendGoods
            /// depends on UploadGoods having run first.
            /// </summary>
            private BarcodeScaleItem barCodeScale;

            /// <summary>
            /// Set to true at the start of sending and to false by any unreachable scale, exception
            /// or empty reply; UploadGoods returns it.
            /// </summary>
            private bool allSent;

            private void SendGoods(List<BarCodeScaleGoods> goods)
            {
                foreach (BarCodeScaleGoods goodsItem in goods)
                {
                    // Prices are sent as whole cents in six digits. For example, 9999.99 becomes
                    // 999999 and passes, while 10000 becomes 1000000 and rejects the whole batch
                    // before anything is sent.
                    if (goodsItem.price * 100m > 999999m)
                    {
                        throw new MessageException("商品【" + goodsItem.goodsName + "】的价格过大，不能超过9999.99元");
                    }
                }

                Dictionary<string, string> temp = new Dictionary<string, string>();
                // The code identifier is re-read from settings here. SetGoods gets this value
                // rather than each record's barcodeSign field, and the value "0" is refused
                // outright.
                string barcodeSign = BusinessDataCache.Cache.GetLineSystemSet("STEELYARD", "electronic_code_identification");
                if (string.IsNullOrEmpty(barcodeSign))
                {
                    throw new MessageException("电子秤条码标识不能为空");
                }

                if (barcodeSign == "0")
                {
                    throw new MessageException("请在后台系统->基础设置菜单中设置2位电子秤条码标识");
                }

                foreach (var goodInfo in goods)
                {
                    var value = SetGoods(goodInfo, barcodeSign);
                    // Dictionary.Add throws if two records share a productId, which aborts the
                    // upload before any connection.
                    temp.Add(goodInfo.productId, value);
                }

                // Duplicate addresses are removed, so a scale listed twice is sent to once.
                List<string> ipList = barCodeScale.IpAddress.Split(",", StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
                allSent = true;

                foreach (var ip in ipList)
                {
                    // Only addresses starting with "192.168." (or this machine, 127.*) are sent
                    // to; any other entry is skipped without a message.
                    if (ip.StartsWith("192.168.") || ip.StartsWith("127."))
                    {
                        try
                        {
                            EventsManager.MsgEvent.Send("barcodescale_status:notify", "准备传秤-" + ip + ":" + barCodeScale.Port);
                            // Unlike CheckScaleStatus, this passes 4100 to ToInt when converting
                            // the configured port.
                            TcpSocketAsynchClient tcpClient = new TcpSocketAsynchClient(ip, barCodeScale.Port.ToInt(4100));
                            if (!tcpClient.Connect(5000))
                            {
                                EventsManager.MsgEvent.Send("barcodescale_status:notify", $"传秤-{ip}:{barCodeScale.Port}无法连接");
                                allSent = false;
                                continue;
                            }

                            // Each formatted record is sent as its own message and needs a reply
                            // within the timeouts. A record without a reply marks the upload as
                            // incomplete but does not stop the rest.
                            foreach (string key in temp.Keys)
                            {

                                string text = temp[key];
                                // Text is encoded as GB2312, then a carriage return, line feed and
                                // byte 3 are appended to end the record.
                                List<byte> data = Encoding.GetEncoding("gb2312").GetBytes(text).ToList();
                                data.Add(13);
                                data.Add(10);
                                data.Add(3);
                                if (tcpClient.SendWaitReply(data.ToArray(), 5000, 5000).IsNullOrEmpty())
                                {
                                    allSent = false;
                                    var good = goods.Find(t => t.productId == key);
                                    if (good != null)
                                    {
                                        EventsManager.MsgEvent.Send("barcodescale_status:notify", $"传秤-{ip}:{barCodeScale.Port}-失败，商品:{good.goodsName}");
                                    }
                                }
                            }
                            tcpClient.Close();

                            // This message reports the total record count for the address even
                            // when some records got no reply.
                            EventsManager.MsgEvent.Send("barcodescale_status:notify", $"传秤-{ip}:{barCodeScale.Port}完成，共{temp.Count}条");
                        }
                        catch (Exception ex)
                        {
                            allSent = false;
                            LogUtil.Error("传秤失败！", ex);
                            EventsManager.MsgEvent.Send("barcodescale_status:notify", $"传秤-{ip}:{barCodeScale.Port}异常，{ex.Message}");
                        }
                    }
                }
            }

            /// <summary>
            /// Builds one fixed-width record. For example, pluCode "12" becomes "0012", barcode
            /// "12345" becomes "0012345", and price 12.50 becomes "001250". Valid days of 30 become
            /// "030", and anything from 1000 up is capped at "999".
            /// </summary>
            private string SetGoods(BarCodeScaleGoods goods, string barcodeSign)
            {
                string pluCode = goods.pluCode;
                string code = goods.code;
                string price = ObjectExtend.ToStr((int)(goods.price * 100m));
                string goodsName = goods.goodsName;
                // Only the first 9 characters of the name are kept before it is converted with
                // ChineseToCoding.
                if (goodsName.Length > 9)
                {
                    goodsName = goodsName.Substring(0, 9);
                }

                goodsName = StringExpand.ChineseToCoding(goodsName);

                pluCode = pluCode.PadLeft(4, '0');
                price = price.PadLeft(6, '0');
                code = code.PadLeft(7, '0');
                string validDays = "000";
                if (goods.validDays < 1000)
                {
                    validDays = goods.validDays.ToStr().PadLeft(3, '0');
                }
                else
                {
                    validDays = "999";
                }

                // Weigh mode 1 is written as "0" and every other mode as "1". The final Replace
                // removes every space in the assembled string, including any inside the barcode or
                // converted name, so the spaces in the template only separate fields for reading.
                string value = $"!0V {pluCode} A {code} {price} {((goods.weightWay == 1) ? "0" : "1")} 00 00 00 {validDays} {barcodeSign} 00 0000000000000 00000 00 00 00 00 00 00 00 00 00 00 00 00 00 00 B {goodsName} 00 C00D00E".Replace(" ", "");
                return value;
            }

            public bool UploadGoods(BarcodeScaleItem item, List<ProductExt> products, BarCodeTypeEnum barcodeType, string barcodeSign, int amountPrecision, int weightPrecision)
            {
                barCodeScale = item;
                List<BarCodeScaleGoods> goods = new List<BarCodeScaleGoods>();
                // Collects the four-character codes already taken by products that have a
                // steelyard code, so generated codes can avoid them. A code like "7" becomes
                // "0007", and "12345" is cut to "1234".
                List<string> seqList = new List<string>();
                products.ForEach(p =>
                {
                    if (!string.IsNullOrEmpty(p.SteelyardCode))
                    {
                        seqList.Add(p.SteelyardCode.PadLeft(4, '0').Substring(0, 4));
                    }
                });
                int m = 0;
                products.ForEach(product =>
                {

                    string seq = product.SteelyardCode;

                    // Products without a steelyard code get the next free sequence number starting
                    // at 0001, skipping numbers already used by steelyard codes in this batch.
                    if (string.IsNullOrEmpty(seq))
                    {
                        // Example: with "0001" and "0003" taken, the first uncoded product tries
                        // 0001 and settles on 0002, and the next tries 0003 and settles on 0004.
                        // The counter m is shared across products, so numbers only increase within
                        // a batch.
                        int num = ++m;
                        seq = num.ToString().PadLeft(4, '0');

                        if (seqList.Contains(seq))
                        {
                            while (m < 4000)
                            {
                                num = ++m;
                                seq = num.ToString().PadLeft(4, '0');

                                if (!seqList.Contains(seq))
                                {
                                    break;
                                }
                            }

                        }
                    }
                    else
                    {
                        // Explicit codes are normalised the same way as in seqList, by
                        // left-padding to four and keeping the first four characters.
                        seq = seq.PadLeft(4, '0');
                        seq = seq.Substring(0, 4);
                    }

                    goods.Add(new BarCodeScaleGoods
                    {
                        barcodeSign = barcodeSign,
                        code = product.BarCode,
                        pluCode = seq,
                        goodsName = product.Name,
                        price = product.SpecialPrice,
                        validDays = (int)product.ValidDays,
                        productId = product.Id,
                        weightWay = product.WeightWay

                    });
                });

                SendGoods(goods);

                // This returns false if some scales could not be reached or some records got no
                // reply, so the caller does not record those products as transmitted.
                return allSent;
            }

            /// <summary>
            /// Reports success without sending anything.
            /// </summary>
            public bool UploadHotKeys(List<ProductExt> products)
            {
                return true;
            }
        }
    }
}
