/*
 * Drives a customer-facing display over a serial port, using settings from the global
 * configuration cache. Instance loads the JSON settings through RefreshInstance. The async
 * DisplayData(type, data) only queues text. Each BeginDisplayData call removes one queued item and
 * writes it with the synchronous overload, which opens a port, sends a form feed, a mode command
 * and the framed data, then closes the port. The enable flag, test flag, settings and queue are
 * all static, so GetTempInstance or RefreshInstance changes what every instance does.
 */
using NLog;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.VModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{

    public class GuestShowUtils
    {
        #region 单例
        /// <summary>
        /// With no stored instance, settings are reloaded. If display stays disabled, each access
        /// returns a new parameterless instance. Its AmountDisplayType is 1, and its display calls
        /// do nothing because the static flag is off.
        /// </summary>
        public static GuestShowUtils Instance
        {
            get { 
                if(_instance == null)
                {
                    RefreshInstance();
                }
                if (!enableKx) { 
                    enableKx = false;
                    _instance = new GuestShowUtils();
                }
                return _instance; 
            }
        }

        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 启用客显标识
        /// </summary>
        static bool enableKx = false;
        private static GuestShowUtils _instance;
        private static object _lock = new object();
        /// <summary>
        /// Settings used by every port write, whichever instance or config argument is involved.
        /// </summary>
        private static GuestShowItem param;
        /// <summary>
        /// Set only by GetTempInstance. While it is true, Total amounts are queued without the
        /// OrderBusiness check.
        /// </summary>
        private static bool isTest;
        #endregion
        public string spPortName;

        #region 带参单例
        private int spBaudRate;
        private int spDataBits;
        private GuestShowItem _config;
        #endregion

        #region 临时创建一个对象测试
        /// <summary>
        /// 创建临时对象
        /// </summary>
        /// <param name="_spPortName"></param>
        /// <param name="_spBaudRate"></param>
        /// <param name="_spStopBits"></param>
        /// <param name="_spDataBits"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static GuestShowUtils GetTempInstance(string _spPortName, int _spBaudRate,string _spStopBits, int _spDataBits, GuestShowItem config)
        {
            try
            {
                var guestShowUtils = new GuestShowUtils(_spPortName, _spBaudRate, _spStopBits, _spDataBits, config);
                // Overwrites the static settings and turns display and test mode on for all
                // instances until RefreshInstance resets them.
                param = config;
                enableKx = true;
                isTest = true;
                return guestShowUtils;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "初始化客显异常");
                throw;
            }
        }
        #endregion

        public static void RefreshInstance()
        {
            try
            {
                // Flags and instance are cleared first. A disabled setting, an empty or unparsable
                // parameter string, or an exception therefore leaves display off. Errors are
                // logged, not thrown.
                isTest = false;
                enableKx = false;
                _instance = null;
                if (BusinessDataCache.Cache.GlobalConfigBoolValue("guestshowEnable", false))
                {
                    string param_json = BusinessDataCache.Cache.GlobalConfigStringValue("guestshowParameter");
                    if (!string.IsNullOrEmpty(param_json))
                    {
                        param = JsonUtils.Deserialize<GuestShowItem>(param_json);
                        if (param != null)
                        {
                            // Stop bits are passed as text, but the constructor does not store
                            // them.
                            _instance = new GuestShowUtils(param.Port, param.Parameter.Baud, param.Parameter.StopNum.ToString(), param.Parameter.DataNum, param);
 
                            enableKx = true;
                        }
                    }
                }
                logger.Info(enableKx ? "启用客显" : "不启用客显");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "初始化客显异常");
            }
        }

        #region 私有化构造
        private GuestShowUtils()
        {

        }

        /// <summary>
        /// 合计金额文本
        /// </summary>
        public int AmountDisplayType
        {
            get { 
                if(_config != null)
                {
                    return _config.DisplayType;
                }
                // The default of 1 applies when no config was given, as on the parameterless
                // instance.
                return 1;
            }
        }
        public GuestShowUtils(string _spPortName, int _spBaudRate, string _spStopBits, int _spDataBits, GuestShowItem config)
        {
            spBaudRate = _spBaudRate;
            spDataBits = _spDataBits;
            spPortName = _spPortName;
            _config = config;

            // A config is copied into the static settings only while none are set, so later
            // instances keep the earlier settings.
            if (param == null)
            {
                param = config;
            }
        }
        #endregion

        /// <summary>
        /// Shared by all instances. The async DisplayData fills it, and each BeginDisplayData call
        /// drains one item.
        /// </summary>
        static ConcurrentQueue<Tuple<CustomerDisplayType, string>> displayDataQueue = new ConcurrentQueue<Tuple<CustomerDisplayType, string>>();

        /// 客显显示异步
        /// <summary>
        /// 客显显示
        /// </summary>
        /// <param name="displayType">显示类型</param>
        /// <param name="data">要显示的金额或提示</param>
        /// <returns>操作成功返回true否则false</returns>
        /// 
        public async Task DisplayData(CustomerDisplayType displayType,
            string data)
        {
            try
            {
                if (!enableKx)
                {
                    return;
                }
                /// 测试时直接显示总计
                /// 
                if (!isTest)
                {
                    /// 如果是非管理员添加商品且设置了隐藏金额显示时有添加商品时间来进行判断则隐藏总计
                    if (displayType == CustomerDisplayType.Total)
                    {
                        // A false answer replaces the total with "0.00" before queueing, so the
                        // display hides the real amount.
                        if (!await OrderBusiness.Instance.CanSendTotalAmountToGuestShow())
                        {
                            data = "0.00";
                        }
                    }
                }
                // Nothing is sent yet; the entry waits until BeginDisplayData runs.
                displayDataQueue.Enqueue(new Tuple<CustomerDisplayType, string>(displayType, data));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "客显异常");
            }
        }
        /// <summary>
        /// 同步客显
        /// </summary>
        /// <param name="displayType"></param>
        /// <param name="data"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public bool DisplayData(CustomerDisplayType displayType,
            string data, GuestShowItem config)
        {
            var result = true;
            SerialPort sp = null;
            try
            {
                // Port and baud come from the static settings, and the config argument is not
                // read. A new port is created on each call and closed in finally.
                sp = new SerialPort(param.Port, param.Parameter.Baud, false, null);
                // A form feed is written before every message.
                sp.Write('\f'.ToString());

                string modeCmd = string.Empty;
                // Display types not listed leave modeCmd empty, which parses to an empty string
                // and sends nothing.
                switch (displayType)
                {
                    case CustomerDisplayType.Clear:
                        modeCmd = param.Parameter.OffLightCmd;
                        break;
                    case CustomerDisplayType.Price:
                        modeCmd = param.Parameter.PriceLightCmd;
                        break;
                    case CustomerDisplayType.Recive:
                        modeCmd = param.Parameter.PaidLightCmd;
                        break;
                    case CustomerDisplayType.Total:
                        modeCmd = param.Parameter.TotalLightCmd;
                        break;
                    case CustomerDisplayType.Change:
                        modeCmd = param.Parameter.ChangeLightCmd;
                        break;
                }
                /// ESC 后面的字符
                sp.Write(ParseEscPosCommand(modeCmd));
                ///显示数据
                if (!string.IsNullOrEmpty(data) && !string.IsNullOrEmpty(param.Parameter.R1DisplayCmd))
                {
                    // Splits at the letter d into the bytes sent before and after the data. For
                    // example, "1,2,d,3" sends bytes 1 and 2, then the data, then byte 3. Any
                    // other number of pieces skips the data.
                    string[] cmdList = param.Parameter.R1DisplayCmd.Split('d');
                    if (cmdList.Count() == 2)
                    {
                        string Rlcmd = ParseEscPosCommand(cmdList[0]) + data + ParseEscPosCommand(cmdList[1]);
                        sp.Write(Rlcmd);
                    }
                }

            }
            catch(Exception ex)
            {
                // Any failure, including a non-numeric command part, makes the method return false
                // instead of throwing.
                result = false;
                logger.Error(ex, "客显显示异常");
            }
            finally
            {
                if(sp != null)
                {
                    sp.Close();
                }
            }
            return result;
        }
        public void BeginDisplayData()
        {
            if (!enableKx)
            {
                return;
            }
            Tuple<CustomerDisplayType, string> entity;
            // At most one entry is shown per call, so the caller must call this repeatedly to
            // drain the queue. An empty queue does nothing.
            if (displayDataQueue.TryDequeue(out entity))
            {
                try
                {
                    DisplayData(entity.Item1, entity.Item2, param);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "客显显示异常");
                }
            }
        }

        /// <summary>
        /// 解析ESC命令字符串并转换为实际字符
        /// </summary>
        /// <param name="command">包含ESC命令的字符串，如"g,5,&23"</param>
        /// <returns>解析后的实际字符</returns>
        private string ParseEscPosCommand(string command)
        {
            // A null or empty command yields no output.
            if (string.IsNullOrEmpty(command))
            {
                return string.Empty;
            }

            // 按逗号分割命令
            string[] parts = command.Split(',');
            List<byte> bytes = new List<byte>();

            // Each comma-separated part must be a decimal number from 0 to 255. Blank parts are
            // skipped, and anything else makes Convert.ToByte throw.
            foreach (string part in parts)
            {
                if (part == null || string.IsNullOrEmpty(part.Trim()))
                {
                    continue;
                }
                bytes.Add(Convert.ToByte(part.Trim()));
            }

            // The bytes are decoded as UTF-8, so "65,66" becomes "AB". A lone value above 127 is
            // not valid UTF-8 and decodes to a replacement character.
            var result = System.Text.Encoding.UTF8.GetString(bytes.ToArray());

            return result;
        }
    }
}
