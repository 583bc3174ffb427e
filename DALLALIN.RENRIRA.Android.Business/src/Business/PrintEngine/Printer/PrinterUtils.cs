/*
 * Turns a list of print rows into raw byte arrays and sends them to a printer. BuildPrintByteData
 * does the conversion, GBK-encoding text and Base64-decoding images, and logs then rethrows any
 * error. GetPrintContent wraps it under a shared lock and reports success or failure as a tuple
 * without printing. PrintContent looks up the cached printer by Id, builds the bytes and awaits
 * the printer's Print, turning any exception into a failure tuple.
 */
using System.Diagnostics;
using System.Text;
using DALLALIN.RENRIRA.Android.Business.PrintEngine.Define;
using LogUtil = DALLALIN.RENRIRA.Android.Common.LogUtil;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    public class PrinterUtils
    {
        /// <summary>
        /// Held by GetPrintContent for the whole conversion, so concurrent calls build bytes one at
        /// a time. Being public and static, other code can lock on the same object.
        /// </summary>
        public static object _lock = new object();

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns one byte array per piece of content, in input order. Errors are logged and then
        /// rethrown to the caller.
        /// </summary>
        private static List<byte[]> BuildPrintByteData(PrinterObject pobj, List<PrintContent> content)
        {
            List<byte[]> result = new List<byte[]>();
            try
            {
                // A null or empty list is only logged, and an empty result list is returned
                // without an exception.
                if (content != null && content.Count > 0)
                {
                    foreach (PrintContent p in content)
                    {
                        switch (p.Format)
                        {
                            // A barcode row can add zero, one or two arrays. Example: Content
                            // "123", PrintBarcodeByImage 1 and a BitmapFile give the GBK bytes of
                            // "123" first, then the decoded image bytes.
                            case RowFormat.Barcode:
                                if (p.Content != null && !string.IsNullOrEmpty(p.Content.ToString()))
                                {
                                    byte[] data = Encoding.GetEncoding("GBK").GetBytes(p.Content.ToString());
                                    result.Add(data);
                                }
                                // The image is added only when the printer flag is exactly 1 and
                                // BitmapFile holds more than whitespace.
                                if (pobj.PrintBarcodeByImage == 1 && !string.IsNullOrWhiteSpace(p.BitmapFile))
                                {
                                    BitmapToByte(result, p);
                                }
                                break;
                            case RowFormat.QRCode:
                                if (p.Content != null && !string.IsNullOrEmpty(p.Content.ToString()))
                                {
                                    byte[] data = Encoding.GetEncoding("GBK").GetBytes(p.Content.ToString());
                                    result.Add(data);
                                }
                                if (pobj.PrintBarcodeByImage == 1 && !string.IsNullOrWhiteSpace(p.BitmapFile))
                                {
                                    BitmapToByte(result, p);
                                }
                                break;
                            // Unlike barcode and QR rows, a bitmap row adds its image whenever
                            // BitmapFile is non-null, whatever the printer flag says.
                            case RowFormat.Bitmap:
                                if (p.Content != null && !string.IsNullOrEmpty(p.Content.ToString()))
                                {
                                    byte[] data = Encoding.GetEncoding("GBK").GetBytes(p.Content.ToString());
                                    result.Add(data);
                                }
                                if (p.BitmapFile != null)
                                {
                                    BitmapToByte(result, p);
                                }
                                break;
                            // Other formats encode Content with no check, so Content must be
                            // non-null here.
                            default:
                                {
                                    byte[] data = Encoding.GetEncoding("GBK").GetBytes(p.Content.ToString());
                                    result.Add(data);
                                }
                                break;
                        }
                    }
                }
                else
                {
                    logger.Error("不满足打印条件!");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "串口打印异常");
                // A bare throw keeps the original stack trace for the caller's catch.
                throw;
            }
            return result;
        }

        private static void BitmapToByte(List<byte[]> result, PrintContent p)
        {
            // BitmapFile must be valid Base64. Otherwise FromBase64String throws FormatException,
            // which the caller's catch logs and rethrows.
            byte[] bitmapData = Convert.FromBase64String(p.BitmapFile);
            result.Add(bitmapData);
        }

        /// <summary>
        /// 将一个byte数组转成十六进制
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteToHexStr(byte[] bytes)
        {
            StringBuilder returnStr = new StringBuilder();
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Two upper-case hex digits per byte: {0x0A, 0xFF} gives "0AFF". A null array
                    // gives "".
                    returnStr.Append(bytes[i].ToString("X2"));
                }
            }
            return returnStr.ToString();
        }

        /// <summary>
        /// 获取打印内容
        /// </summary>
        /// <param name="pobj"></param>
        /// <param name="content"></param>
        /// <returns>Item1 成功,Item2 提示信息，Item3 实际打印内容</returns>
        public static Tuple<bool, string, List<byte[]>> GetPrintContent(PrinterObject pobj, List<PrintContent> content)
        {
            logger.Info("打印入口，打印内容：" + JSON.Serialize(content));
            // The content is logged before the lock is taken, so log entries from waiting callers
            // can appear before earlier calls finish.
            lock (_lock)
            {
                Stopwatch sw = Stopwatch.StartNew();
                Tuple<bool, string, List<byte[]>> dResult = null;

                try
                {
                    // BuildPrintByteData logs and rethrows its errors, so a failure in it reaches
                    // the failure branch below.
                    dResult = new Tuple<bool, string, List<byte[]>>(true, "打印成功", BuildPrintByteData(pobj, content));
                }
                catch
                {
                    // On failure Item3 is null, so callers must check Item1 before using the byte
                    // arrays.
                    dResult = new Tuple<bool, string, List<byte[]>>(false, "打印出现错误，请检查配置", null);
                }
                finally
                {
                    System.Threading.Thread.Sleep(10);
                    foreach (PrintContent p in content)
                    {
                        RowFormat f = p.Format;
                    }
                    // The elapsed time includes the 10 ms sleep above as well as the byte
                    // building.
                    logger.Info("打印核心耗时<{0}>", sw.ElapsedMilliseconds);
                }
                return dResult;
            }
        }

        /// <summary>
        /// 打印内容
        /// </summary>
        /// <param name="pobj"></param>
        /// <param name="content"></param>
        public static async Task<Tuple<bool, string>> PrintContent(PrinterObject pobj, List<PrintContent> content)
        {
            Tuple<bool, string, List<byte[]>> dResult = null;
            try
            {
                // The printer is resolved by Id from the cached printer list, not from the passed
                // object. Settings in pobj are still used for PrintBarcodeByImage.
                var item = BusinessDataCache.Cache.PrinterItems.Find(t => t.Id == pobj.Id);
                if (item == null)
                {
                    return new Tuple<bool, string>(false, "找不到打印机");
                }
                Business.Printer p = PrinterFactory.GetPrinter(item);
                if (p == null)
                    return new Tuple<bool, string>(false, "找不到打印机");
                // Bytes are built directly, not through GetPrintContent, so this path does not
                // take _lock. A build exception lands in the catch below.
                dResult = new Tuple<bool, string, List<byte[]>>(true, "打印成功", BuildPrintByteData(pobj, content));
                if (!dResult.Item1)
                {
                    return new Tuple<bool, string>(false, dResult.Item2);
                }
                // The arrays are handed over in the order BuildPrintByteData produced them.
                await p.Print(dResult.Item3);
                return new Tuple<bool, string>(true, string.Empty);
            }
            catch (Exception ex)
            {
                LogUtil.Error("打印出现错误，请检查配置", ex);
                // Every exception, whether from lookup, encoding or printing, returns the same
                // generic message. The details go only to the log.
                return new Tuple<bool, string>(false, "打印出现错误，请检查配置");
            }
            finally
            {
                System.Threading.Thread.Sleep(10);
                foreach (PrintContent p in content)
                {
                    RowFormat f = p.Format;
                    System.Threading.Thread.Sleep(10);
                }
            }
        }
    }
}
