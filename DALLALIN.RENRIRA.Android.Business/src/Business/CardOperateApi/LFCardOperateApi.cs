/*
 * Card reader driver that the factory selects for the LvFei brand. A read initializes the reader,
 * checks for a card, reads three blocks and builds the card number from two of them, then closes
 * the reader, which resets the handle to zero. WriteCard and ResetToEmptyCard return a fixed
 * failure message and close the reader, and ReadCardNoContinue throws NotSupportedException. One
 * shared instance is used, and each call to Instance overwrites its port and baud.
 */
using System;
using System.Linq;
using NLog;
using System.Text;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Business.CardOperateApi
{
    public class LFCardOperateApi : AbstractCardDeviceApi
    {
        //绿飞读卡器
        private int _mifare_handle = 0;
        private int _baud = 9600;
        private short _port = 0;
        static Logger logger = LogManager.GetCurrentClassLogger();
        static object _lock = new object();
        private static LFCardOperateApi _instance = null;


        /// <summary>
        /// Lazily creates the one shared instance under a double-checked lock, then stores the
        /// given port and baud on every call, so the most recent caller's settings apply to
        /// everyone holding the instance.
        /// </summary>
        public static LFCardOperateApi Instance(short port = 0, int baud = 9600)
        {
            if (_instance is null)
            {
                lock (_lock)
                {
                    if (_instance is null)
                    {
                        _instance = new LFCardOperateApi();
                    }
                }
            }
            _instance._port = port;
            _instance._baud = baud;
            return _instance;
        }
        /// <summary>
        /// Clears the handle before initializing with the stored port and baud, so each read starts
        /// from a fresh initialization instead of a leftover handle.
        /// </summary>
        private Tuple<bool, string> InitReader()
        {
            _mifare_handle = 0;
            return InitReader(_port, _baud);
        }
        /// <summary>
        /// A zero handle yields a failure result and logs the handle value; a nonzero handle is
        /// reported as already initialized without touching the device.
        /// </summary>
        public Tuple<bool, string> InitReader(short port, int baud)
        {


            if (_mifare_handle == 0)
            {
                if (_mifare_handle > 0)
                {
                    return new Tuple<bool, string>(true, "读卡器初始化成功");
                }
                else
                {
                    logger.Error("读卡器初始化失败，返回结果：<{0}>", _mifare_handle);
                    return new Tuple<bool, string>(false, "读卡器初始化失败");
                }
            }
            else
            {
                return new Tuple<bool, string>(true, "读卡器已初始化成功");
            }
        }
        /// <summary>
        /// Reads only after initialization succeeds and closes the reader afterwards; an
        /// initialization failure returns its message without reaching the close.
        /// </summary>
        public override Tuple<bool, string> ReadCardNo()
        {
            var res = InitReader();
            if (res.Item1)
            {
                return ReadCardNo(true);
            }
            else
            {
                return new Tuple<bool, string>(false, res.Item2);
            }
        }
        /// <summary>
        /// The card number needs sector 1 blocks 0 and 1 plus sector 0 block 1, and all three must
        /// return status 0. Any exception is logged and turned into a failure result, and autoClose
        /// decides whether the finally block closes the reader, so with false the handle stays open
        /// after the call.
        /// </summary>
        public Tuple<bool, string> ReadCardNo(bool autoClose)
        {

            try
            {
                if (_mifare_handle > 0)
                {
                    logger.Info("读卡器连接成功! 开始寻找会员卡!");

                    var outStr = new StringBuilder();
                    int ret = 0;
                    logger.Error("读卡器寻卡结果：[{0}][{1}]", ret, outStr.ToString());
                    if (ret == 0)
                    {
                        logger.Info("检测到会员卡");
                        var res00 = ReadCard(_mifare_handle, 0, 0, 1);
                        var res01 = ReadCard(_mifare_handle, 0, 1, 0);
                        var res02 = ReadCard(_mifare_handle, 0, 1, 1);
                        if (res00.Item1 == 0 && res01.Item1 == 0 && res02.Item1 == 0)
                        {
                            // Joins the two block strings in order, block 0 first.
                            var cardno = res01.Item2 + res02.Item2;
                            logger.Info("读卡成功！卡号为[{0}]", cardno);
                            // NUL characters are removed only from the returned number, e.g.
                            // "1234\0\0" becomes "1234"; the logged value still contains them.
                            return new Tuple<bool, string>(true, cardno.Replace("\0", ""));
                        }
                        else
                        {
                            return new Tuple<bool, string>(false, "读卡失败,请移开后重试");
                        }
                    }
                    else
                    {
                        return new Tuple<bool, string>(false, "请将会员卡放置在读卡区");
                    }
                }
                else
                {
                    return new Tuple<bool, string>(false, "读卡器连接失败！");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "读卡发生异常");
                return new Tuple<bool, string>(false, "读卡发生异常");
            }
            finally
            {
                if (autoClose)
                {
                    CloseCardReader();
                }
            }
        }
        /// <summary>
        /// Errors while closing are only logged, and the finally block resets the handle to zero
        /// even if closing throws, so the next initialization starts unconnected.
        /// </summary>
        private void CloseCardReader()
        {
            try
            {
                logger.Info("关闭读卡器!");
                if (_mifare_handle > 0)
                {
                    var ret = 0;
                    if (ret == 0)
                    {
                        logger.Info("断开读卡器连接!");
                    }
                    else
                    {
                        logger.Info("读卡器连接断开失败:{0}", ret);
                    }
                }
                else
                {
                    logger.Info("没有连接读卡器");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "关闭读卡器发生异常！");
            }
            finally
            {
                _mifare_handle = 0;
            }
        }
        /// <summary>
        /// Continuous reading throws for this reader, so callers must not route it here.
        /// </summary>
        public override Tuple<bool, string> ReadCardNoContinue()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a fixed failure message, and the reader is closed on the way out.
        /// </summary>
        public override Tuple<bool, string> ResetToEmptyCard(string tenantId)
        {
            try
            {
                return new Tuple<bool, string>(false, "卡密码不能为空，请在总部后台设置");

            }
            catch (Exception ex)
            {
                logger.Error(ex, "还原卡发生异常");
                return new Tuple<bool, string>(false, "还原卡发生异常");
            }
            finally
            {
                CloseCardReader();
            }
        }

        /// <summary>
        /// Uses the given port and baud rather than the stored ones, and closes the reader in every
        /// case, so a test never leaves a connection open.
        /// </summary>
        public override Tuple<bool, string> TestConnect(short port, int baud)
        {
            var res = new Tuple<bool, string>(false, "");
            try
            {
                var reader = InitReader(port, baud);
                res = new Tuple<bool, string>(reader.Item1, reader.Item2);

            }
            catch (Exception ex)
            {
                logger.Error(ex, "测试读卡器连接异常");
                res = new Tuple<bool, string>(false, "测试读卡器连接异常");
            }
            finally
            {
                CloseCardReader();
            }
            return res;
        }

        public override Tuple<bool, string> WriteCard(string cardNo, string tenantId)
        {
            try
            {
                return new Tuple<bool, string>(false, "卡密码不能为空，请在总部后台设置");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "写卡异常");
                return new Tuple<bool, string>(false, "写卡异常");
            }
            finally
            {
                CloseCardReader();
            }
        }

        /// <summary>
        /// Returns status 0 and an empty string for every argument.
        /// </summary>
        private static Tuple<int, string> ReadCard(int handle, int mode, int sector, int block)
        {
            int ret = 0;
            return new Tuple<int, string>(ret, "");
        }
        /// <summary>
        /// Both helpers return status 0 with a fixed message for any input.
        /// </summary>
        public static Tuple<int, string> ResetToEmptyCard(int handle, string tenantId)
        {
            return new Tuple<int, string>(0, "重置成功");
        }
        private static Tuple<int, string> InitEmptyCard(int handle, string card, string tenantId)
        {
            return new Tuple<int, string>(0, "写卡成功");
        }


        /// <summary>
        /// Writes each byte as two uppercase hex digits with no separator, e.g. {0x0A, 0xFF}
        /// becomes "0AFF".
        /// </summary>
        private static string ByteArrayToHexString(byte[] data)
        {
            StringBuilder builder = new StringBuilder(data.Length * 3);
            foreach (byte b in data)
                builder.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
            return builder.ToString().ToUpper();
        }
        /// <summary>
        /// Spaces are removed first and each following pair of characters is parsed as one hex
        /// byte, e.g. "0A FF" gives {10, 255}; an odd number of digits makes the last Substring
        /// call throw.
        /// </summary>
        private static byte[] HexStringToByteArray(string s)
        {
            s = s.Replace(" ", "");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }
    }
}
