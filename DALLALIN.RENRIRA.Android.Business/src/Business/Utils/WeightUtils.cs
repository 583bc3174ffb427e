/*
 * Runs one shared connection to a serial weighing scale whose brand, port, baud and poll rate come
 * from the SteelyardDeviceParameter config. StartEngine opens the port with a brand-specific frame
 * reader and subscribes one receive handler; for every brand value except the two that only push
 * data, it also starts a timer whose TimerQueryWeight sends poll bytes and counts ticks with no
 * reply. Each receive handler gathers chunks in a byte buffer until a complete frame is present,
 * then hands it to a parser that sets Status and Weight, whose setters broadcast every change
 * through MsgEvent. Every receive handler except CasReceiveDataEvent also resets the shared
 * silent-tick counter. ClearZero and PeelSkin pause the timer, send brand commands and return
 * result flags that reply parsers may set meanwhile. CloseEngine undoes StartEngine, and
 * StartingFlag keeps a second StartEngine from reopening until CloseEngine has run.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Business.EventsManager;

namespace DALLALIN.RENRIRA.Android.Business.Utils
{
    /// <summary>
    /// 电子秤处理类
    /// </summary>
    public class WeightUtils
    {
        /// <summary>
        /// Taken only by the lazy creation inside Instance; no other member of the class locks on
        /// it, so it does not serialise the timer, the receive handlers or the command methods.
        /// </summary>
        static object _lock = new object();
        /// <summary>
        /// 是否正在查询重量
        /// </summary>
        static bool _isQuerying = false;

        /// <summary>
        /// The one port in use. StartEngine assigns a new SerialPortExtension on each pass through
        /// a brand case, and CloseEngine closes it and sets it to null. TimerQueryWeight and the
        /// clear-zero and peel methods test it for null before using it.
        /// </summary>
        private SerialPortExtension? serialPort;

        /// <summary>
        /// Number of silent ticks TimerQueryWeight tolerates before reporting openfail. It applies
        /// to every brand value with a timer case except the one polled with 0x24, which uses
        /// dbgMaxErrorTimes instead.
        /// </summary>
        readonly int ps1xMaxErrorTimes = 5;
        /// <summary>
        /// Longer limit of 20 silent ticks. It is used only by the branch that polls with 0x24 for
        /// the scale read by DBACSGReceiveDataEvent.
        /// </summary>
        readonly int dbgMaxErrorTimes = 20;

        /// <summary>
        /// ps1x清零结果
        /// </summary>
        private bool _clearZeroResult = false;
        /// <summary>
        /// 清零结果
        /// </summary>
        public bool ClearZeroResult => _clearZeroResult;

        /// <summary>
        /// ps1x去皮结果
        /// </summary>
        private bool _peelSkinResult = false;
        /// <summary>
        /// 去皮结果
        /// </summary>
        public bool PeelSkinResult => _peelSkinResult;

        /// <summary>
        /// ps1x开钱箱结果
        /// </summary>
        private bool _openCashBoxResult = false;

        /// <summary>
        /// 开钱箱结果
        /// </summary>
        public bool OpenCashBoxResult => _openCashBoxResult;

        /// <summary>
        /// Set to true by StartEngine once the scale is enabled in config, and cleared only at the
        /// end of CloseEngine. A failed open, an unknown brand value or an exception in StartEngine
        /// all leave it true. In those cases a later StartEngine returns false at once until
        /// CloseEngine has run.
        /// </summary>
        public bool StartingFlag { get; set; }

        #region 重量赋值

        /// <summary>
        /// Starts as 未启用 until StartEngine or a parser changes it. Every write through Status sends
        /// a notification, including writes of the value already held.
        /// </summary>
        private WeightStatusEnum _status = WeightStatusEnum.未启用;
        /// <summary>
        /// 电子秤状态
        /// </summary>
        public WeightStatusEnum Status
        {
            get => _status;
            set
            {
                _status = value;
                // Broadcasts on every set, with no comparison against the old value. Parsers
                // assign a status for each frame, so listeners receive the same state repeatedly
                // while the scale keeps sending.
                MsgEvent.Send("steelyard_status:notify", _status);
            }
        }

        private decimal _weight = 0.000M;
        /// <summary>
        /// 实时重量
        /// </summary>
        public decimal Weight
        {
            get => _weight;
            set
            {
                // When the flag read by SettingChanged is on, the incoming value is doubled before
                // ToRound(3). For example, a parser value of 1.234 is stored and broadcast as
                // 2.468. Parsers already round to three places, so the doubling applies to the
                // rounded figure.
                _weight = (_weightResult2UnitJin ? value * 2 : value).ToRound(3);
                // Sends the stored value, possibly doubled, on every set. This includes the zero
                // written by TimerQueryWeight when it gives up on a silent scale, so listeners see
                // 0 alongside the openfail status.
                MsgEvent.Send("steelyard_weight:notify", _weight);
            }
        }
        #endregion

        /// <summary>
        /// 单例
        /// </summary>
        static WeightUtils? _instance = null;
        /// <summary>
        /// Read by the Weight setter on every reading. StartEngine calls SettingChanged before
        /// opening the port, so the flag is re-read at each start, and a config change applies from
        /// the next start onward.
        /// </summary>
        static bool _weightResult2UnitJin = false;
        /// <summary>
        /// Lazy creation with double-checked locking. The outer null test skips the lock once the
        /// instance exists. The inner test stops two threads that both saw null from each creating
        /// an instance.
        /// </summary>
        public static WeightUtils Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new WeightUtils();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Shaped like an async message handler but completes synchronously. It ignores sender and
        /// args and only reloads the steelyard_unit_use_jin flag into the static field used by the
        /// Weight setter.
        /// </summary>
        protected async Task SettingChanged(object? sender, MsgEventArgs? args)
        {
            _weightResult2UnitJin = BusinessDataCache.Cache.GlobalConfigBoolValue("steelyard_unit_use_jin");
            await Task.CompletedTask;
        }

        /// <summary>
        /// Polling timer for the active brand. It stays null until StartEngine creates one and is
        /// null again after CloseEngine. ClearZero and PeelSkin call Stop and Start on it without a
        /// null check, so a null timer there raises an exception caught in those methods.
        /// </summary>
        private System.Timers.Timer? timer;

        /// <summary>
        /// Loaded from config only while it is null, on the first StartEngine, and never cleared,
        /// including by CloseEngine. All later starts, closes, commands and Cas frame checks branch
        /// on the brand chosen at that first load. Later edits to SteelyardDeviceParameter are not
        /// read again.
        /// </summary>
        private Model.SteelyardParam steelyardParam;

        /// <summary>
        /// Count of consecutive silent timer ticks, shared by all brands. TimerQueryWeight
        /// increments it after each tick's check. Receive handlers set it back to zero as soon as
        /// any chunk arrives, before deciding whether the bytes are usable.
        /// </summary>
        int ps1xQueryTimes = 0;
        /// <summary>
        /// 加载配置中的称重信息
        /// </summary>
        /// <returns></returns>

        public Model.SteelyardParam LoadSteelyard()
        {
            Model.SteelyardParam param = null;
            var paramString = BusinessDataCache.Cache.GlobalConfigStringValue("SteelyardDeviceParameter");
            // A missing or empty config string gives a SteelyardParam with its default values.
            // Anything else is deserialized from JSON as stored, with no checks on port, baud or
            // rate.
            if (string.IsNullOrEmpty(paramString))
            {
                param = new Model.SteelyardParam();
            }
            else
            {
                param = JsonUtils.Deserialize<Model.SteelyardParam>(paramString);
            }

            return param;
        }

        /// <summary>
        /// 开启电子秤
        /// </summary>
        /// <returns></returns>
        public async Task<bool> StartEngine()
        {
            var result = false;
            try
            {

                if (StartingFlag)
                {
                    return false;
                }

                // With the scale disabled in config, Status becomes 未启用 and nothing is opened.
                // StartingFlag is still false here, so a later call after enabling can proceed.
                if (BusinessDataCache.Cache.GlobalConfigBoolValue("SteelyardEnable", false) == false)
                {
                    Status = WeightStatusEnum.未启用;
                    return false;
                }
                // Reloads the doubling flag before any port is opened, so the first reading after
                // this start already uses the current setting.
                await SettingChanged(this, null);

                // The flag and the 待称重 status are set before the port is opened. A failed open
                // then changes the status to openfail but does not clear the flag.
                StartingFlag = true;
                Status = WeightStatusEnum.待称重;

                if (steelyardParam == null)
                {
                    steelyardParam = LoadSteelyard();
                }
                // rate comes from config and paces the brand values whose ticks send a query.
                // dbgRate fixes 1000 ms for the brand values whose ticks send nothing and only
                // count silence. System.Timers.Timer throws when Interval is set to zero or less,
                // so a Rate of 0 from config ends in the catch below with openfail.
                var rate = steelyardParam.Rate;
                int dbgRate = 1000;
                // Each case creates a port, subscribes that brand's receive handler and opens it
                // at the configured port and baud with the brand's frame reader. Where a timer is
                // used, a successful open replaces any earlier timer with one wired to
                // TimerQueryWeight. A failed open sets openfail and leaves result false.
                switch (steelyardParam.Name)
                {
                    case SteelyardBrandEnum.顶尖PS1X:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= PS1XReceiveDataEvent;
                        serialPort.ReceiveDataEvent += PS1XReceiveDataEvent;
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PS1XReader);
                        if (result)
                        {
                            // Any timer from an earlier start is stopped and disposed before the
                            // new one is created. Otherwise two timers could both fire
                            // TimerQueryWeight and share the silent-tick counter.
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            // Ticks every Rate milliseconds; each tick sends this brand's one-byte
                            // query and then updates the silent-tick counter.
                            this.timer.Interval = rate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开顶尖PS1X端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开顶尖PS1X端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.凯士PRPLUS216:
                    case SteelyardBrandEnum.凯士PRPLUS404:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= CasReceiveDataEvent;
                        serialPort.ReceiveDataEvent += CasReceiveDataEvent;
                        // No timer is started for these two brand values; they are read only from
                        // what the scale pushes. For the first brand value the ternary picks
                        // CasPRPLUS404Reader, and CasReceiveDataEvent sends that same brand's
                        // 25-byte buffer to ParseCas404Data. The second gets CasPRPLUS216Reader
                        // and the 7-byte ParseCas216Data path. Reader and parser choices therefore
                        // have to be changed together.
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", steelyardParam.Name == SteelyardBrandEnum.凯士PRPLUS216 ? SteelyardReadUtil.CasPRPLUS404Reader : SteelyardReadUtil.CasPRPLUS216Reader);
                        if (result)
                        {
                            LogUtil.Info("打开凯士PRPLUS端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开凯士PRPLUS端口失败");
                        }
                        break;

                    case SteelyardBrandEnum.顶尖PBX:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= PBXReceiveDataEvent;
                        serialPort.ReceiveDataEvent += PBXReceiveDataEvent;
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PBXReader);

                        if (result)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            // Nothing is sent at open for this brand value, and TimerQueryWeight
                            // sends nothing for it either. The fixed 1000 ms timer only counts
                            // ticks until the scale's own transmissions reset the counter.
                            this.timer.Interval = dbgRate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开顶尖PBX一秤主动发端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开顶尖PBX一秤主动发端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.顶尖PBX一秤主动发:
                    case SteelyardBrandEnum.映拓:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= PBXReceiveDataEvent;
                        serialPort.ReceiveDataEvent += PBXReceiveDataEvent;
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PBXReader);

                        if (result)
                        {
                            //打开后，先发送主动开启地磅
                            serialPort.Send(new byte[] { 0x3C, 0x41, 0x4C, 0x3E, 0x09 });
                            // The timer starts only after the five-byte opening command has been
                            // sent. From then on each tick sends the single byte 0x11 for both
                            // brand values that share this case.
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            this.timer.Interval = rate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开顶尖PBX端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开顶尖PBX端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.大华ACS:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= DHACSReceiveDataEvent;
                        serialPort.ReceiveDataEvent += DHACSReceiveDataEvent;
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHACSReader);
                        if (result)
                        {
                            // 0x50 goes out once right after opening and again on every tick.
                            // Because of this, the first reading does not have to wait a full
                            // interval.
                            serialPort.Send(new byte[] { 0x50 });

                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            this.timer.Interval = rate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开大华ACS端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开大华ACS端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.dhAcs_30_A:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= DHACSAReceiveDataEvent;
                        serialPort.ReceiveDataEvent += DHACSAReceiveDataEvent;
                        // This case and the cases handled by DHACS30AbReceiveDataEvent,
                        // DHTCS300AbReceiveDataEvent and JYTCSReceiveDataEvent all open with
                        // SteelyardReadUtil.DHReader. Each then parses with its own handler and
                        // frame rules.
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader);
                        if (result)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            // Ticks for this brand value send no query, so readings depend on the
                            // scale transmitting on its own. The timer only counts silence at a
                            // fixed 1000 ms.
                            this.timer.Interval = dbgRate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开大华ACS-A系列端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开大华ACS-A系列端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.大华地磅:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= DHDBReceiveDataEvent;
                        serialPort.ReceiveDataEvent += DHDBReceiveDataEvent;
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHDBReader);
                        if (result)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            this.timer.Interval = dbgRate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开大华地磅端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开大华ACS-A系列端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.大华ACS一30Ab:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= DHACS30AbReceiveDataEvent;
                        serialPort.ReceiveDataEvent += DHACS30AbReceiveDataEvent;
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader);
                        if (result)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            this.timer.Interval = dbgRate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开大华ACS一30Ab系列端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开大华ACS一30Ab系列端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.大华TCS一300Ab:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= DHTCS300AbReceiveDataEvent;
                        serialPort.ReceiveDataEvent += DHTCS300AbReceiveDataEvent;
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader);
                        if (result)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            this.timer.Interval = dbgRate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开大华TCS一300Ab系列端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开大华TCS一300Ab系列端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.耐克斯ADSP:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= ADSPReceiveDataEvent;
                        serialPort.ReceiveDataEvent += ADSPReceiveDataEvent;
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.ADSPReader);
                        if (result)
                        {
                            //主动发16进制的 13，如果是133则是主动发送
                            serialPort.Send(new byte[] { 0x13 });

                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            this.timer.Interval = rate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开耐克斯ADSP端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开耐克斯ADSP端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.ytxy:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= YTReceiveDataEvent;
                        serialPort.ReceiveDataEvent += YTReceiveDataEvent;
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.YTReader);
                        if (result)
                        {
                            // The opening command differs from the per-tick query.
                            // TimerQueryWeight sends a five-byte frame that begins with the same
                            // 0x55 0xAA header that YTReceiveDataEvent waits for.
                            serialPort.Send(new byte[] { 0x3C, 0x59, 0x54, 0x3E, 0x09 });
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            this.timer.Interval = rate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开映拓端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开映拓端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.建宇tcs一15:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= JYTCSReceiveDataEvent;
                        serialPort.ReceiveDataEvent += JYTCSReceiveDataEvent;
                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader);
                        if (result)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = new System.Timers.Timer();
                            this.timer.Interval = dbgRate;//间隔时间
                            this.timer.Elapsed -= TimerQueryWeight!;
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开建宇tcs一15系列端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开建宇tcs一15系列端口失败");
                        }
                        break;
                    case SteelyardBrandEnum.迪宝G系列:
                        serialPort = new SerialPortExtension();
                        serialPort.ReceiveDataEvent -= DBACSGReceiveDataEvent;
                        serialPort.ReceiveDataEvent += DBACSGReceiveDataEvent;

                        result = serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DBASCGReader);

                        if (result)
                        {
                            //连接就发一条指令
                            serialPort.Send(new byte[] { 0x24 });

                            // Polls every Rate milliseconds with 0x24, the byte also sent once
                            // just above. It tolerates dbgMaxErrorTimes silent ticks instead of
                            // ps1xMaxErrorTimes.
                            this.timer = new System.Timers.Timer();
                            this.timer.Interval = rate;//间隔时间
                            this.timer.Elapsed += TimerQueryWeight!;
                            this.timer.Start();
                            LogUtil.Info("打开迪宝G系列端口");
                        }
                        else
                        {
                            Status = WeightStatusEnum.openfail;
                            LogUtil.Info("打开迪宝G系列端口失败");
                        }
                        break;
                    // A brand value without a case opens nothing and returns false. StartingFlag
                    // stays true and Status stays 待称重.
                    default:

                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Open, Send or the timer setup all end here with openfail. The
                // port may already be open and the handler subscribed when this happens; only
                // CloseEngine undoes that.
                LogUtil.Error(ex, "打开电子秤端口失败");
                Status = WeightStatusEnum.openfail;
            }
            return result;
        }
        /// <summary>
        /// 关闭电子秤
        /// </summary>
        /// <returns></returns>
        public void CloseEngine()
        {
            try
            {
                // A null steelyardParam means StartEngine never got as far as loading it, so there
                // is nothing to close. StartingFlag is left as it is.
                if (steelyardParam == null)
                {
                    return;
                }
                // Each case undoes StartEngine's work for that brand value: it stops and disposes
                // the timer, detaches the receive handler, closes the port and drops both
                // references. A later StartEngine then builds everything afresh.
                switch (steelyardParam.Name)
                {
                    case SteelyardBrandEnum.顶尖PS1X:
                        if (this.timer != null)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = null;
                        }
                        if (this.serialPort != null)
                        {
                            this.serialPort.Close();
                            this.serialPort = null;
                        }
                        break;
                    case SteelyardBrandEnum.凯士PRPLUS216:
                    case SteelyardBrandEnum.凯士PRPLUS404:
                        // These two brand values never start a timer, so only the port and its
                        // handler are released.
                        if (this.serialPort != null)
                        {
                            this.serialPort.ReceiveDataEvent -= CasReceiveDataEvent;
                            this.serialPort.Close();
                            this.serialPort = null;
                        }
                        break;
                    case SteelyardBrandEnum.顶尖PBX一秤主动发:
                    case SteelyardBrandEnum.映拓:
                        {
                            if (this.timer != null)
                            {
                                this.timer?.Stop();
                                this.timer?.Dispose();
                                this.timer = null;
                            }
                            if (this.serialPort != null)
                            {
                                this.serialPort.ReceiveDataEvent -= PBXReceiveDataEvent;
                                this.serialPort.Close();
                                this.serialPort = null;
                            }
                        }
                        break;
                    case SteelyardBrandEnum.顶尖PBX:
                    case SteelyardBrandEnum.ytxy:
                        {
                            if (this.timer != null)
                            {
                                this.timer?.Stop();
                                this.timer?.Dispose();
                                this.timer = null;
                            }
                            if (this.serialPort != null)
                            {
                                this.serialPort.ReceiveDataEvent -= PBXReceiveDataEvent;
                                this.serialPort.Close();
                                this.serialPort = null;
                            }
                        }
                        break;
                    case SteelyardBrandEnum.大华地磅:
                        if (this.timer != null)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = null;
                        }
                        if (this.serialPort != null)
                        {
                            this.serialPort.ReceiveDataEvent -= DHDBReceiveDataEvent;
                            this.serialPort.Close();
                            this.serialPort = null;
                        }
                        break;
                    case SteelyardBrandEnum.大华ACS:
                        if (this.timer != null)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = null;
                        }
                        if (this.serialPort != null)
                        {
                            this.serialPort.ReceiveDataEvent -= DHACSReceiveDataEvent;
                            this.serialPort.Close();
                            this.serialPort = null;
                        }
                        break;
                    case SteelyardBrandEnum.大华ACS一30Ab:
                        if (this.timer != null)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = null;
                        }
                        if (this.serialPort != null)
                        {
                            this.serialPort.ReceiveDataEvent -= DHACS30AbReceiveDataEvent;
                            this.serialPort.Close();
                            this.serialPort = null;
                        }
                        break;
                    case SteelyardBrandEnum.大华TCS一300Ab:
                        if (this.timer != null)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = null;
                        }
                        if (this.serialPort != null)
                        {
                            this.serialPort.ReceiveDataEvent -= DHTCS300AbReceiveDataEvent;
                            this.serialPort.Close();
                            this.serialPort = null;
                        }
                        break;
                    case SteelyardBrandEnum.dhAcs_30_A:
                        if (this.timer != null)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = null;
                        }
                        if (this.serialPort != null)
                        {
                            this.serialPort.ReceiveDataEvent -= DHACSAReceiveDataEvent;
                            this.serialPort.Close();
                            this.serialPort = null;
                        }
                        break;
                    case SteelyardBrandEnum.建宇tcs一15:
                        if (this.timer != null)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = null;
                        }
                        if (this.serialPort != null)
                        {
                            this.serialPort.ReceiveDataEvent -= JYTCSReceiveDataEvent;
                            this.serialPort.Close();
                            this.serialPort = null;
                        }
                        break;
                    case SteelyardBrandEnum.迪宝G系列:
                        if (this.timer != null)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = null;
                        }
                        if (this.serialPort != null)
                        {
                            this.serialPort.ReceiveDataEvent -= DBACSGReceiveDataEvent;
                            this.serialPort.Close();
                            this.serialPort = null;
                        }
                        break;
                    case SteelyardBrandEnum.耐克斯ADSP:
                        if (this.timer != null)
                        {
                            this.timer?.Stop();
                            this.timer?.Dispose();
                            this.timer = null;
                        }
                        if (this.serialPort != null)
                        {
                            this.serialPort.ReceiveDataEvent -= ADSPReceiveDataEvent;
                            this.serialPort.Close();
                            this.serialPort = null;
                        }
                        break;
                    default:
                        break;
                }
                // Reached only when the switch finishes without an exception. If Close throws, the
                // flag stays set and StartEngine keeps returning false.
                StartingFlag = false;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "关闭秤异常");
            }
        }

        /// <summary>
        /// 定时查询重量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerQueryWeight(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on thread-pool threads, so a slow tick can
            // overlap the next one. While an earlier tick has not reached its finally block, later
            // ticks return here without sending or counting.
            if (_isQuerying)
            {
                return;
            }

            _isQuerying = true;
            // Raw timestamp used by the duration check in finally.
            var stopwatch = Stopwatch.GetTimestamp();
            try
            {
                // In each polling case, Send comes before the counter test. Starting from zero,
                // ticks one to five raise the counter to 5 with no reply. The sixth tick sends its
                // query, sees 5, reports openfail and weight 0, resets to 0 and increments to 1.
                // The fault is therefore reported on every sixth silent tick until a chunk
                // arrives.
                switch (steelyardParam.Name)
                {
                    case SteelyardBrandEnum.顶尖PS1X:
                        if (serialPort != null)
                        {
                            // 0x05 is the per-tick query for this brand value; its replies are
                            // collected by PS1XReceiveDataEvent.
                            serialPort.Send(new byte[] { 0x05 });
                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.openfail;
                                // Written through the setter, so the zero is broadcast and, like
                                // any reading, doubled first when the jin flag is on, which leaves
                                // it zero.
                                Weight = 0.00m;
                                LogUtil.Error(string.Format("顶尖PS1X超时{0}次未获取到重量，上报异常", ps1xMaxErrorTimes));
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    case SteelyardBrandEnum.耐克斯ADSP:
                        if (serialPort != null)
                        {
                            //主动发16进制的 13
                            serialPort.Send(new byte[] { 0x13 });
                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.openfail;
                                Weight = 0.00m;
                                LogUtil.Error(string.Format("耐克斯ADSP超过{0}次未获取到重量，上报异常", ps1xMaxErrorTimes));
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    case SteelyardBrandEnum.顶尖PBX一秤主动发:
                    case SteelyardBrandEnum.映拓:
                        {
                            if (serialPort != null)
                            {
                                serialPort.Send(new byte[] { 0x11 });
                                if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                                {
                                    Status = WeightStatusEnum.openfail;
                                    Weight = 0.00m;
                                    LogUtil.Error(string.Format("顶尖PBX超过{0}次未获取到重量，上报异常", ps1xMaxErrorTimes));
                                    ps1xQueryTimes = 0;
                                }
                                ps1xQueryTimes++;
                            }
                        }
                        break;

                    case SteelyardBrandEnum.迪宝G系列:
                        {
                            if (serialPort != null)
                            {
                                serialPort.Send(new byte[] { 0x24 });
                                // Same pattern with the limit of 20. The fault appears on the
                                // twenty-first silent tick, and then on every twenty-first after
                                // that.
                                if (ps1xQueryTimes >= dbgMaxErrorTimes)
                                {
                                    Status = WeightStatusEnum.openfail;
                                    Weight = 0.00m;
                                    LogUtil.Error(string.Format("迪宝G系列超过{0}次未获取到重量，上报异常", dbgMaxErrorTimes));
                                    ps1xQueryTimes = 0;
                                }
                                ps1xQueryTimes++;
                            }
                        }
                        break;
                    // This brand value gets no query; the tick only measures how long the scale
                    // has been silent.
                    case SteelyardBrandEnum.顶尖PBX:
                        {
                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.openfail;
                                Weight = 0.00m;
                                LogUtil.Error(string.Format("顶尖PBX一秤主动发超过{0}次未获取到重量，上报异常", ps1xMaxErrorTimes));
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    case SteelyardBrandEnum.大华ACS:
                        {
                            if (serialPort != null)
                            {
                                serialPort.Send(new byte[] { 0x50 });
                                if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                                {
                                    Status = WeightStatusEnum.openfail;
                                    Weight = 0.00m;
                                    LogUtil.Error(string.Format("大华ACS15Ab超过{0}次未获取到重量，上报异常", ps1xMaxErrorTimes));
                                    ps1xQueryTimes = 0;
                                }
                                ps1xQueryTimes++;
                            }
                        }
                        break;
                    // Both brand values share this counting-only branch and the same log text.
                    case SteelyardBrandEnum.dhAcs_30_A:
                    case SteelyardBrandEnum.建宇tcs一15:
                        {
                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.openfail;
                                Weight = 0.00m;
                                LogUtil.Error(string.Format("大华ACS一A系列超过{0}次未获取到重量，上报异常", ps1xMaxErrorTimes));
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    case SteelyardBrandEnum.大华地磅:
                        {
                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.openfail;
                                Weight = 0.00m;
                                LogUtil.Error(string.Format("大华地磅超过{0}次未获取到重量，上报异常", ps1xMaxErrorTimes));
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    case SteelyardBrandEnum.大华ACS一30Ab:
                        {
                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.openfail;
                                Weight = 0.00m;
                                LogUtil.Error(string.Format("大华ACS一30Ab超过{0}次未获取到重量，上报异常", ps1xMaxErrorTimes));
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;

                    case SteelyardBrandEnum.大华TCS一300Ab:
                        {
                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.openfail;
                                Weight = 0.00m;
                                LogUtil.Error(string.Format("大华TCS一300Ab超过{0}次未获取到重量，上报异常", ps1xMaxErrorTimes));
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    case SteelyardBrandEnum.ytxy:
                        if (serialPort != null)
                        {
                            // The per-tick query for this brand value carries the 0x55 0xAA header
                            // used by its replies.
                            serialPort.Send(new byte[] { 0x55, 0xAA, 0x02, 0x67, 0x69 });
                            if (ps1xQueryTimes >= ps1xMaxErrorTimes)
                            {
                                Status = WeightStatusEnum.openfail;
                                Weight = 0.00m;
                                LogUtil.Error(string.Format("映拓超时{0}次未获取到重量，上报异常", ps1xMaxErrorTimes));
                                ps1xQueryTimes = 0;
                            }
                            ps1xQueryTimes++;
                        }
                        break;
                    // Brand values without a case do nothing on a tick. This includes the two that
                    // never start a timer.
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "轮询获取allvalue异常");
            }
            finally
            {
                // Only ticks that took longer than 300 ms are logged, with the measured
                // milliseconds, which helps spot blocking Send calls.
                var jsElapsedMilliseconds = Stopwatch.GetElapsedTime(stopwatch).TotalMilliseconds;
                if (jsElapsedMilliseconds > 300)
                {
                    LogUtil.Error(string.Format("称重获取重量执行耗时<{0}>", jsElapsedMilliseconds));
                }
                // Cleared in finally, so an exception inside a case cannot leave every later tick
                // returning early.
                _isQuerying = false;
            }

        }
        /// <summary>
        /// Frame buffer used only by ADSPReceiveDataEvent and kept apart from serialBytes. It holds
        /// the bytes of a weight frame that begins with 0x01 and is parsed at exactly 26 bytes
        /// ending in 0x04.
        /// </summary>
        private byte[] adspSerialBytes = new byte[0];

        /// <summary>
        /// 耐克斯ADSP重量接收数据处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ADSPReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            // Reset before any check. Any chunk, even one dropped or treated as a command reply
            // below, postpones the openfail report from TimerQueryWeight.
            ps1xQueryTimes = 0;

            try
            {
                byte[] recvData = e.ReceivedBytes;
                if (recvData.Length == 0)
                {
                    return;
                }

                // A chunk containing 0x7E is treated as a command reply. The bytes from its first
                // 0x7E onward are dispatched on the byte two places after it, and none of the
                // chunk is added to the weight buffer.
                if (recvData.Contains<byte>(0x7E))
                {
                    var data = recvData.Skip(Array.FindIndex(recvData, x => x == 0x7E)).ToArray();
                    // Length above 3 ensures that data[2], the dispatch byte, and data[3], the
                    // byte the reply parsers test, both exist.
                    if (data.Length > 3)
                    {
                        switch (data[2])
                        {
                            case 0xE6://用板载键区置数模式称量
                                break;
                            case 0xE7://开启/关闭键盘
                                break;
                            case 0xE8://开钱箱
                                ParseADSPReceiveOpenCashBoxData(data);
                                break;
                            // Both 0x13, the same byte the timer sends as a query, and 0xE4, the
                            // third byte of the clear-zero command, route to the clear-zero
                            // parser.
                            case 0x13://清零
                            case 0xE4://清零
                                ParseADSPReceiveClearZeroData(data);
                                break;
                            case 0xE5://去皮
                                ParseADSPReceivePeelSkinData(data);
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // A lone 0x06 empties the buffer, so the weight frame that follows starts
                    // clean at index 0.
                    if (recvData.Length == 1)
                    {
                        if (recvData[0] == 0x06)
                        { //收到读取重量应答
                            adspSerialBytes = new byte[0];
                        }
                    }

                    // A chunk starting with 0x01 replaces the buffer with that chunk. Any other
                    // chunk is appended to the bytes already held, which lets a frame split across
                    // several chunks be rebuilt.
                    if (recvData.Length > 0 && recvData[0] == 0x01)
                    {
                        adspSerialBytes = new byte[0];
                        adspSerialBytes = adspSerialBytes.Concat(recvData).ToArray();
                    }
                    else
                    {
                        adspSerialBytes = adspSerialBytes.Concat(recvData).ToArray();
                    }

                    // Only an exact 26-byte buffer with 0x01 first and 0x04 last is parsed. The
                    // buffer is not emptied after a parse. It is replaced when the next chunk
                    // starting with 0x01 arrives, or dropped by the length check once more bytes
                    // are appended to it.
                    if (adspSerialBytes.Length == 26 && adspSerialBytes[0] == 0x01 && adspSerialBytes[25] == 0x04)
                    {
                        byte[] cache = (byte[])adspSerialBytes.Clone();
                        ParseADSPData(cache);
                    }
                    else if (adspSerialBytes.Length > 26)
                    {
                        // Past 26 bytes no frame can match, so everything held is discarded.
                        // Collection restarts with later chunks.
                        LogUtil.Info("秤堆积长度超过26");
                        adspSerialBytes = new byte[0];
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "耐克斯ADSP接收数据处理异常");
            }
        }

        /// <summary>
        /// 解析耐克斯ADSP数据
        /// </summary>
        /// <param name="data"></param>
        private void ParseADSPData(byte[] data)
        {
            // Frame layout as read here: bytes 3 to 9 are ASCII text, byte 13 a status byte, byte
            // 14 the net-weight sign, bytes 15 to 20 the net weight as ASCII text, and bytes 21
            // and 22 further text. Weight and status come only from the sign, the net weight and
            // the status byte.
            if (data.Length == 26 && data[0] == 0x01 && data[25] == 0x04)
            {
                decimal headWeight = Encoding.ASCII.GetString(data.Skip(3).Take(7).ToArray()).ToDecimal();
                byte[] status = data.Skip(13).Take(1).ToArray();
                string netWeightSymbol = Encoding.ASCII.GetString(data.Skip(14).Take(1).ToArray());
                string netWeightString = Encoding.ASCII.GetString(data.Skip(15).Take(6).ToArray());
                string tariffWeight = Encoding.ASCII.GetString(data.Skip(21).Take(2).ToArray());

                decimal netWeight = netWeightString.ToDecimal();
                // The status byte becomes an eight-character binary string, most significant bit
                // first, so AB is bit 7 and Y is bit 0. Only E (bit 1) and Y are consulted. For
                // 0x03, "00000011" has E set and gives error. 0x01 gives normal and 0x00 gives
                // stable, provided the net weight is positive and nonzero.
                var bin = Convert.ToString(status[0], 2).PadLeft(8, '0');
                string AB = bin.Substring(0, 1);
                string CD = bin.Substring(1, 1);
                string R = bin.Substring(2, 1);
                string Q = bin.Substring(3, 1);
                string OSL = bin.Substring(4, 1);
                string OSH = bin.Substring(5, 1);
                string E = bin.Substring(6, 1);
                string Y = bin.Substring(7, 1);
                // A minus sign takes priority over every status bit: downout is set, and the
                // weight is negated further down. For example, a sign of "-" with net text parsed
                // to 1.5 yields Weight -1.5.
                if (netWeightSymbol == "-")
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    bool flag = true;
                    if (E == "1")
                    {
                        Status = WeightStatusEnum.error;
                        flag = false;
                    }
                    if (flag)
                    {
                        // A zero net weight reports 待称重 before the stability bit is examined, so
                        // an empty scale never shows normal or stable.
                        if (netWeight == 0.000m)
                        {
                            Status = WeightStatusEnum.待称重;
                            flag = false;
                        }
                    }
                    if (flag)
                    {
                        if (Y == "1")
                        {
                            Status = WeightStatusEnum.normal;
                        }
                        else
                        {
                            Status = WeightStatusEnum.stable;
                        }
                    }
                }
                if (netWeightSymbol == "-")
                {
                    Weight = 0.000m - netWeight;
                }
                else
                {
                    Weight = netWeight;
                }
            }
            else
            {
                // Reached only by direct calls with another shape, since ADSPReceiveDataEvent
                // checks the same length and end bytes before calling.
                Status = WeightStatusEnum.openfail;
            }
        }

        /// <summary>
        /// 耐克斯ADSP清零
        /// </summary>
        /// <returns></returns>
        private bool ClearZeroADSP()
        {
            // Cleared first, so the value returned reflects only a reply that
            // ParseADSPReceiveClearZeroData handled during the sends and pauses below. ClearZero
            // ignores this return value and returns the same field.
            _clearZeroResult = false;
            try
            {

                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        // Reopens at the configured port and baud but passes null where
                        // StartEngine passes a frame reader.
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                    if (serialPort.IsOpen)
                    {
                        // Pending outgoing bytes are discarded before the command, so the command
                        // is not queued behind earlier output.
                        serialPort.DiscardOutBuffer();
                        // The command is sent up to three times, 100 ms apart, and each repeat
                        // happens only if the previous Send returned true. The calling thread is
                        // blocked for up to about 200 ms. During that time the receive handler may
                        // set _clearZeroResult.
                        bool isSend = serialPort.Send(new byte[] { 0x7E, 0x00, 0xE4, 0x9A, 0x7F });
                        if (isSend)//调零
                        {
                            Thread.Sleep(100);
                            if (serialPort.Send(new byte[] { 0x7E, 0x00, 0xE4, 0x9A, 0x7F }))
                            {
                                Thread.Sleep(100);
                                serialPort.Send(new byte[] { 0x7E, 0x00, 0xE4, 0x9A, 0x7F });
                            }
                        }
                    }
                    else
                    {
                        LogUtil.Error("清零失败：未打开端口");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "清零异常");
            }
            finally
            {
                // Runs whatever happened above and makes one more attempt to reopen a port that
                // still reports closed, again without a frame reader.
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                }
            }
            return _clearZeroResult;

        }
        /// <summary>
        /// 解析adsp清零数据
        /// </summary>
        /// <param name="data"></param>
        private void ParseADSPReceiveClearZeroData(byte[] data)
        {
            //7E 00 19 00 7E 00 E4 9A 7F
            if (data.Length == 6 && data[0] == 0x7E)
            {
                // In a reply of exactly six bytes counted from its first 0x7E, byte 3 equal to
                // 0x00 means success and any other value means failure. Replies of any other
                // length also count as failure.
                if (data[3] == 0x00)
                {
                    _clearZeroResult = true;
                }
                else
                {
                    _clearZeroResult = false;
                }
            }
            else
            {
                _clearZeroResult = false;
            }
        }
        /// <summary>
        /// 耐克斯ADSP去皮
        /// </summary>
        /// <returns></returns>
        private bool PeelSkinADSP()
        {
            // Same send-three-times pattern as ClearZeroADSP, using the command whose third byte
            // is 0xE5 and without discarding the output buffer. PeelSkin stores the value this
            // returns.
            _peelSkinResult = false;
            try
            {

                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                    if (serialPort.IsOpen)
                    {
                        bool isSend = serialPort.Send(new byte[] { 0x7E, 0x00, 0xE5, 0x9B, 0x7F });
                        if (isSend)
                        {
                            Thread.Sleep(100);
                            if (serialPort.Send(new byte[] { 0x7E, 0x00, 0xE5, 0x9B, 0x7F }))
                            {
                                Thread.Sleep(100);
                                serialPort.Send(new byte[] { 0x7E, 0x00, 0xE5, 0x9B, 0x7F });
                            }
                        }
                    }
                    else
                    {
                        LogUtil.Error("去皮失败：未打开端口");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "去皮异常");
            }
            finally
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                }
            }
            return _peelSkinResult;

        }

        /// <summary>
        /// 解析adsp去皮数据
        /// </summary>
        /// <param name="data"></param>
        private void ParseADSPReceivePeelSkinData(byte[] data)
        {
            //7E 00 19 00 7E 00 E4 9A 7F
            //(01) 是用去皮键操作回零； 
            //(02) 是去皮键清零失败；
            if (data.Length > 4 && data[0] == 0x7E)
            {
                // Unlike the clear-zero and cash-box parsers, any reply longer than four bytes is
                // accepted. Byte 3 of 0x00 is success and any other value is failure.
                if (data[3] == 0x00)
                {
                    _peelSkinResult = true;
                }
                else
                {
                    _peelSkinResult = false;
                }
            }
            else
            {
                _peelSkinResult = false;
            }
        }

        /// <summary>
        /// 解析adsp开钱箱
        /// </summary>
        /// <param name="data"></param>
        private void ParseADSPReceiveOpenCashBoxData(byte[] data)
        {
            //7E 00 19 00 7E 00 E4 9A 7F
            if (data.Length == 6 && data[0] == 0x7E)
            {
                // Same six-byte test as the clear-zero reply. The result goes into
                // _openCashBoxResult, which OpenCashBoxResult exposes; only a reply with 0xE8 as
                // its dispatch byte reaches here.
                if (data[3] == 0x00)
                {
                    _openCashBoxResult = true;
                }
                else
                {
                    _openCashBoxResult = false;
                }
            }
            else
            {
                _openCashBoxResult = false;
            }
        }


        /// <summary>
        /// Frame buffer shared by every receive handler except ADSPReceiveDataEvent. Only one
        /// brand's handler is subscribed at a time, and each handler decides when to restart, parse
        /// or empty it.
        /// </summary>
        private byte[] serialBytes = new byte[0];
        private void DHDBReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;

            var recvData = e.ReceivedBytes;
            if (recvData.Length == 0)
            {
                return;
            }
            var weightData = recvData.Skip(Array.FindIndex(recvData, x => x == 0x77)).ToArray();
            // An empty buffer takes the chunk from its first 0x77 on (whole when it has none); a
            // started frame takes the whole chunk. A frame is only found when the buffer itself
            // begins with 0x77.
            serialBytes = serialBytes.Concat(serialBytes.Length == 0 ? weightData : recvData).ToArray();
            // A frame is the buffer's first 13 bytes when they start with 0x77 and byte 12 is
            // 0x0A. Any extra bytes after byte 12 are handed over with it and then discarded by
            // the reset in finally.
            if (serialBytes.Length >= 13 && serialBytes[0] == 0x77 && serialBytes[12] == 0x0A)
            {
                try
                {
                    //重量
                    ParseDHDBData(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华地磅重异常");
                }
                finally
                {
                    // Emptied after every parse attempt, whether it succeeded or threw.
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }

            //容错处理，大于13个字节了，仍然没有截取到合适的重量指令
            if (serialBytes.Length > 13)
            {
                // A buffer that passes 13 bytes without matching is dropped. This happens, for
                // instance, when it did not begin with 0x77. The next chunk is then taken again
                // from its first 0x77.
                serialBytes = null;
                serialBytes = new byte[] { };
            }

        }

        private void ParseDHDBData(byte[] data)
        {
            // Re-tests the shared buffer rather than data. The caller passes that same buffer, so
            // the two checks agree.
            if (serialBytes.Length >= 13 && serialBytes[0] == 0x77 && serialBytes[12] == 0x0A)
            {
                ///77 = wFF0 +13位数字+ “k” +” kg”字符 0D 0A //当+-位 为“ff”或者“nf”则是重量有效，当+-位为“oL”或者“--" 则是超重
                string signBit = Encoding.Default.GetString(data.Take(2).ToArray());
                // The weight is the six characters at bytes 2 to 7. A "-" at byte 8 negates it, so
                // text "012.50" with "-" gives -12.5 and status downout.
                string weightStr = Encoding.Default.GetString(data.Skip(2).Take(6).ToArray());
                string zero = Encoding.Default.GetString(data.Skip(8).Take(1).ToArray());
                string kg = Encoding.Default.GetString(data.Skip(9).Take(2).ToArray());

                decimal weight = weightStr.ToDecimal();
                if (zero == "-")
                {
                    //负数
                    weight = 0.000m - weight;
                }

                // Status follows the sign alone: zero gives 待称重, negative gives downout and
                // positive gives normal. The frame provides no stability information here. The
                // same three-way split is repeated by most parsers below.
                if (weight == 0.000M)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (weight < 0.000M)
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    Status = WeightStatusEnum.normal;
                }
                Weight = Math.Round(weight, 3);
            }
        }

        private void DHACSReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;

            var recvData = e.ReceivedBytes;
            if (recvData.Length == 0)
            {
                return;
            }
            // Any chunk containing 0x02 restarts the buffer with the chunk from the 0x02 on.
            if (recvData.Contains<byte>(0x02))
            {
                serialBytes = null;
                serialBytes = new byte[] { };
                var weightData = recvData.Skip(Array.FindIndex(recvData, x => x == 0x02)).ToArray();
                serialBytes = serialBytes.Concat(weightData).ToArray();
            }
            else
            {
                serialBytes = serialBytes.Concat(recvData).ToArray();
            }

            // A frame needs at least 11 bytes, with 0x02 first and the fixed bytes 0x20 0x4B 0x47
            // at indexes 8 to 10. A frame split across chunks is joined by the append branch
            // above, as long as the later chunks contain no 0x02.
            if (serialBytes.Length >= 11 && serialBytes[0] == 0x02 && serialBytes[8] == 0x20 && serialBytes[9] == 0x4B && serialBytes[10] == 0x47)
            {
                try
                {
                    //重量
                    ParseDHACSData(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华ACS称重异常");
                }
                finally
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }
            //容错处理，大于33个字节了，仍然没有截取到合适的重量指令
            if (serialBytes.Length > 33)
            {
                // 33 is three times the 11-byte minimum. An unmatched buffer longer than that is
                // dropped.
                serialBytes = null;
                serialBytes = new byte[] { };
            }
        }

        private void ParseDHACSData(byte[] data)
        {
            if (serialBytes.Length >= 11 && serialBytes[0] == 0x02 && serialBytes[8] == 0x20 && serialBytes[9] == 0x4B && serialBytes[10] == 0x47)
            {
                //0D 20 01 +0000.00 0D 0A  //重量+000.00
                string weightStr = Encoding.Default.GetString(data.Skip(3).Take(5).ToArray());
                // The weight is the five characters at bytes 3 to 7, just before the fixed bytes
                // at indexes 8 to 10. Status then follows the same zero, negative and positive
                // split as ParseDHDBData.
                decimal weight = weightStr.ToDecimal();

                if (weight == 0.000M)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (weight < 0.000M)
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    Status = WeightStatusEnum.normal;
                }
                Weight = Math.Round(weight, 3);
            }
        }



        /// <summary>
        /// 大华ACS-A系列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DHACSAReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;

            var recvData = e.ReceivedBytes;
            if (recvData.Length == 0)
            {
                return;
            }
            // Any chunk containing 0x0A (LF) restarts the buffer with that chunk from the 0x0A on.
            if (recvData.Contains<byte>(0x0A))
            {
                serialBytes = null;
                serialBytes = new byte[] { };
                var weightData = recvData.Skip(Array.FindIndex(recvData, x => x == 0x0A)).ToArray();
                serialBytes = serialBytes.Concat(weightData).ToArray();
            }
            else
            {
                serialBytes = serialBytes.Concat(recvData).ToArray();
            }

            // A frame is at least 22 bytes starting with 0x0A 0x0D. Because any chunk holding 0x0A
            // restarts the buffer above, bytes that came before that 0x0A in the same chunk never
            // reach a frame.
            if (serialBytes.Length >= 22 && serialBytes[0] == 0x0A && serialBytes[1] == 0x0D)
            {
                try
                {
                    //重量
                    ParseDHACSAData(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华ACS-A系列称重异常");
                }
                finally
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }

            //容错处理，大于44个字节了，仍然没有截取到合适的重量指令
            if (serialBytes.Length > 44)
            {
                // 44 is twice the 22-byte frame. An unmatched buffer beyond that length is
                // dropped.
                serialBytes = null;
                serialBytes = new byte[] { };
            }
        }

        private void ParseDHACSAData(byte[] data)
        {
            if (serialBytes.Length >= 22 && serialBytes[0] == 0x0A && serialBytes[1] == 0x0D)
            {
                //0A0D + 符号（1个字节） + +0000.00 + 单位（1个字节） +空格... + 稳定或不稳定（1个字节） + ST空格 +STX（1个字节）
                string weightStr = Encoding.Default.GetString(data.Skip(2).Take(5).ToArray());
                // Reads the five characters at bytes 2 to 6, directly after the 0x0A 0x0D header,
                // and applies the same zero, negative and positive status split.
                decimal weight = weightStr.ToDecimal();

                if (weight == 0.000M)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (weight < 0.000M)
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    Status = WeightStatusEnum.normal;
                }
                Weight = Math.Round(weight, 3);
            }
        }
        /// <summary>
        /// 迪宝G系列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DBACSGReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            // Reset before the length check, so even the short chunks ignored below count as a
            // reply for the silent-tick counter.
            ps1xQueryTimes = 0;

            var recvData = e.ReceivedBytes;
            // Chunks under 8 bytes are dropped outright. There is no buffering, so each chunk of 8
            // or more bytes is read as one complete reading.
            if (recvData.Length < 8)
            {
                return;
            }
            try
            {
                var weightString = Encoding.Default.GetString(recvData);
                // The whole chunk is decoded as text, and GetDecimal extracts the number from it.
                // The result then takes the same three-way status split as the other sign-only
                // parsers.
                var weight = weightString.GetDecimal();
                Console.WriteLine("weight=======>" + weightString);
                if (weight == 0.000M)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (weight < 0.000M)
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    Status = WeightStatusEnum.normal;
                }
                Weight = Math.Round(weight, 3);
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "迪宝G系列称重异常");
            }
        }

        private void JYTCSReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;

            var recvData = e.ReceivedBytes;
            if (recvData.Length == 0)
            {
                return;
            }
            // Framing matches DHACSAReceiveDataEvent: the buffer restarts at 0x0A, a frame is at
            // least 22 bytes with 0x0A 0x0D first, and the buffer is dropped past 44 bytes.
            if (recvData.Contains<byte>(0x0A))
            {
                serialBytes = null;
                serialBytes = new byte[] { };
                var weightData = recvData.Skip(Array.FindIndex(recvData, x => x == 0x0A)).ToArray();
                serialBytes = serialBytes.Concat(weightData).ToArray();
            }
            else
            {
                serialBytes = serialBytes.Concat(recvData).ToArray();
            }

            if (serialBytes.Length >= 22 && serialBytes[0] == 0x0A && serialBytes[1] == 0x0D)
            {
                try
                {
                    //重量
                    ParseJYTCSData(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华ACS-A系列称重异常");
                }
                finally
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }

            //容错处理，大于44个字节了，仍然没有截取到合适的重量指令
            if (serialBytes.Length > 44)
            {
                serialBytes = null;
                serialBytes = new byte[] { };
            }

        }

        private void ParseJYTCSData(byte[] data)
        {
            if (serialBytes.Length >= 22 && serialBytes[0] == 0x0A && serialBytes[1] == 0x0D && serialBytes.Length >= 22 && serialBytes[0] == 0x0A && serialBytes[1] == 0x0D)
            {
                string pointFront = "0";
                //TCS - 15.1 协议为： 
                //0A+0D+有效位(8)+符号位(8)+重量数据1（4位）+重量数据2（2位）+小数点位（8）+单位LB（8）+空格（8）+0（8）+空格（8）+BCC校验（DB1-DB22异或值）
                //小数点前理论上讲后4位，实际仅取2位
                if (serialBytes[2] == 0x20)
                {
                    // When byte 2 is 0x20, the integer part is byte 3 alone; otherwise it is bytes
                    // 2 and 3, trimmed. For example, bytes 2 to 6 of "12345" give "12", and "
                    // 2345" gives "2".
                    pointFront = Encoding.Default.GetString(data.Skip(3).Take(1).ToArray()).Trim();//0A0D XX 0000.00 实际时0.00
                }
                else
                {
                    pointFront = Encoding.Default.GetString(data.Skip(2).Take(2).ToArray()).Trim();//0A0D XX 0000.00 实际时0.00
                }

                // The fractional part is always bytes 4 to 6, trimmed, with "0" used when they are
                // blank. The two examples therefore become 12.345 and 2.345, and byte 3 is never
                // part of the fraction.
                string pointRight = Encoding.Default.GetString(data.Skip(4).Take(3).ToArray()).Trim();//0A0D XX 0000.00

                if (string.IsNullOrEmpty(pointRight))
                {
                    pointRight = "0";
                }

                // The two text parts are joined with a dot and converted. The status split matches
                // the other sign-only parsers.
                decimal weight = $"{pointFront}.{pointRight}".ToDecimal();

                if (weight == 0.000M)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (weight < 0.000M)
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    Status = WeightStatusEnum.normal;
                }
                Weight = Math.Round(weight, 3);
            }
        }

        private void DHACS30AbReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;
            var recvData = e.ReceivedBytes;
            if (recvData.Length == 0)
            {
                return;
            }
            // No start marker is searched for. Every chunk is appended, and a frame must line up
            // from index 0 so that 0x0A 0x0D land at indexes 20 and 21.
            serialBytes = serialBytes.Concat(recvData).ToArray();

            if (serialBytes.Length >= 22 && serialBytes[20] == 0x0A && serialBytes[21] == 0x0D)
            {
                try
                {
                    //重量
                    ParseDHACS30AbData(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华ACS-30Ab系列称重异常");
                }
                finally
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }
            //容错处理，缓存中出现0x0D，仍然没有截取到合适的重量指令
            if (serialBytes.Contains<byte>(0x0D))
            {
                // After a successful parse the buffer is already empty, so this fires only when an
                // 0x0D arrived anywhere other than the end of an aligned frame. The whole buffer
                // is dropped, including any bytes after that 0x0D in the same chunk, so the next
                // chunk starts at index 0.
                serialBytes = null;
                serialBytes = new byte[] { };
            }

        }

        private void ParseDHACS30AbData(byte[] data)
        {
            if (serialBytes.Length >= 22 && serialBytes[20] == 0x0A && serialBytes[21] == 0x0D)
            {

                // The integer part is bytes 0 and 1 and the fractional part bytes 2 to 4, each
                // trimmed, with "0" used for blanks. "12345" gives 12.345, and " 0050" gives
                // 0.050.
                string weightStrPoint = Encoding.Default.GetString(data.Take(2).ToArray()).Trim();
                if (string.IsNullOrEmpty(weightStrPoint))
                {
                    weightStrPoint = "0";
                }
                string weightStr = Encoding.Default.GetString(data.Skip(2).Take(3).ToArray()).Trim();
                if (string.IsNullOrEmpty(weightStr))
                {
                    weightStr = "0";
                }
                decimal weight1 = $"{weightStrPoint}.{weightStr}".ToDecimal();
                decimal weight = weight1;

                if (weight == 0.000M)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (weight < 0.000M)
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    Status = WeightStatusEnum.normal;
                }
                Weight = Math.Round(weight, 3);
            }
        }


        private void DHTCS300AbReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;

            var recvData = e.ReceivedBytes;
            if (recvData.Length == 0)
            {
                return;
            }
            // Same alignment and 0x0D reset rules as DHACS30AbReceiveDataEvent; only the parser
            // differs.
            serialBytes = serialBytes.Concat(recvData).ToArray();

            if (serialBytes.Length >= 22 && serialBytes[20] == 0x0A && serialBytes[21] == 0x0D)
            {
                try
                {
                    //重量
                    ParseDHTCS300AbReceiveData(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "大华TCS-300Ab系列称重异常");
                }
                finally
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }
            //容错处理，缓存中出现0x0D，仍然没有截取到合适的重量指令
            if (serialBytes.Contains<byte>(0x0D))
            {
                serialBytes = null;
                serialBytes = new byte[] { };
            }

        }

        private void ParseDHTCS300AbReceiveData(byte[] data)
        {
            if (serialBytes.Length >= 22 && serialBytes[20] == 0x0A && serialBytes[21] == 0x0D)
            {

                string weightStrPoint = Encoding.Default.GetString(data.Take(2).ToArray()).Trim();
                if (string.IsNullOrEmpty(weightStrPoint))
                {
                    weightStrPoint = "0";
                }
                string weightStr = Encoding.Default.GetString(data.Skip(2).Take(3).ToArray()).Trim();
                if (string.IsNullOrEmpty(weightStr))
                {
                    weightStr = "0";
                }
                // The same two fields are concatenated without a dot and divided by 100, so the
                // last two digits become decimals. "12" and "345" give 12345 / 100 = 123.45, and "
                // 1" with "234" gives 12.34.
                decimal weight = (weightStrPoint + weightStr).ToDecimal() / 100;

                if (weight == 0.000M)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (weight < 0.000M)
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    Status = WeightStatusEnum.normal;
                }
                Weight = Math.Round(weight, 3);
            }
        }

        /// <summary>
        /// 顶尖PBX重量接收数据处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PBXReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;

            var recvData = e.ReceivedBytes;
            //记录所有的数据
            string recvHexString1 = BitConverter.ToString(recvData, 0);
            if (recvData.Length == 0)
            {
                return;
            }
            // A chunk containing 0x3C is a command reply. Taken from its first 0x3C, byte 1
            // selects the peel parser ('T') or the clear-zero parser ('Z') when at least 8 bytes
            // are present. The weight buffer is then emptied.
            if (recvData.Contains<byte>(0x3C))
            {
                var data = recvData.Skip(Array.FindIndex(recvData, x => x == 0x3C)).ToArray();
                if (data.Length >= 8)
                {
                    switch (data[1])
                    {
                        case (byte)'T':
                            ParsePBXReceivePeelSkinData(data);
                            break;
                        case (byte)'Z':
                            ParsePBXReceiveClearZeroData(data);
                            break;
                        default:
                            break;
                    }
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
                else
                {
                    // A shorter reply chunk is appended whole, not from its 0x3C, to the weight
                    // buffer. There the 0x01 restart and the 15-byte rule below clear it in due
                    // course.
                    serialBytes = serialBytes.Concat(recvData).ToArray();
                }
            }
            else
            {
                // A chunk starting with 0x01 throws away any partial frame held so far before it
                // is appended.
                if (recvData[0] == 0x01)
                {
                    if (serialBytes != null && serialBytes.Length > 0)
                    {
                        serialBytes = new byte[] { };
                    }
                }

                serialBytes = serialBytes.Concat(recvData).ToArray();
                // A weight frame is 15 bytes, with 0x01 0x02 first and 0x03 0x04 at indexes 13 and
                // 14. Parsing reads from index 0.
                if (serialBytes.Length >= 15 && serialBytes[0] == 0x01 && serialBytes[1] == 0x02 && serialBytes[13] == 0x03 && serialBytes[14] == 0x04)
                {
                    try
                    {
                        //重量
                        ParsePbxData(serialBytes);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error(ex, "顶尖PBX称重异常");
                    }
                }

                //容错处理，大于15个字节了，仍然没有截取到合适的重量指令
                if (serialBytes.Length >= 15)
                {
                    // This also covers the parsed case. No finally clears the buffer after
                    // ParsePbxData, so any buffer of 15 or more bytes is emptied here, whether or
                    // not it matched.
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }
        }
        private void ParsePbxData(byte[] data)
        {
            try
            {
                //OK
                if (data.Length >= 15 && data[0] == 0x01 && data[1] == 0x02 && data[13] == 0x03 && data[14] == 0x04)
                {
                    // Byte 2 is a stability letter, bytes 3 to 9 the weight text and bytes 10 and
                    // 11 the unit code.
                    string weightStabilityString = Encoding.Default.GetString(data.Skip(2).Take(1).ToArray());

                    string unitString = Encoding.Default.GetString(data.Skip(10).Take(2).ToArray());
                    // Spaces are removed and a comma becomes a dot before conversion, so "  1,250"
                    // reads as 1.250.
                    decimal weight = Encoding.Default.GetString(data.Skip(3).Take(7).ToArray()).Replace(" ", string.Empty).Replace(",", ".").ToDecimal();
                    decimal newResult = 0.000m;
                    // Unit codes convert the reading by fixed factors, and an unknown code keeps
                    // the value. For example, 1.25 under TL gives 1.25 × 37.5 / 500 = 0.09375,
                    // which is rounded to 0.094 below.
                    switch (unitString.Trim().ToUpper())
                    {
                        case "G":
                            newResult = weight / 1000;  //转换为公斤
                            break;
                        case "KG":
                            newResult = weight;  //公斤
                            break;
                        case "TJ":  //台斤
                            newResult = weight * 0.6m;  //取300克，原有2008年出现过高达0.028m误差
                            break;
                        case "TL":  //市斤
                            newResult = (weight * 37.5m) / 500;
                            break;
                        case "SJ":  //市两
                            newResult = weight / 2;  //转为双公斤
                            break;
                        case "LB":  //磅
                            newResult = weight * 0.454m; //公斤
                            break;
                        default:
                            newResult = weight;
                            break;
                    }

                    // Stability is read only for positive results: S gives normal, U stable, F
                    // error and any other letter openfail. Zero and negative results ignore the
                    // letter.
                    if (newResult == 0.000M)
                    {
                        Status = WeightStatusEnum.待称重;
                    }
                    else if (newResult < 0.000M)
                    {
                        Status = WeightStatusEnum.downout;
                    }
                    else
                    {
                        switch (weightStabilityString)
                        {
                            case "S":
                                Status = WeightStatusEnum.normal;
                                break;
                            case "U":
                                Status = WeightStatusEnum.stable;
                                break;
                            case "F":
                                Status = WeightStatusEnum.error;
                                break;
                            default:
                                Status = WeightStatusEnum.openfail;
                                break;
                        }
                    }
                    // Rounded to three places here; the Weight setter may then double the value
                    // and pass it through ToRound again.
                    Weight = Math.Round(newResult, 3);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "pbx接收数据处理异常");
            }

        }

        /// <summary>
        /// 顶尖PBX清零
        /// </summary>
        /// <returns></returns>
        private bool ClearZeroPBX()
        {
            // Same three-send pattern as ClearZeroADSP, with a five-byte command. The result turns
            // true only if PBXReceiveDataEvent routes a 'Z' reply to ParsePBXReceiveClearZeroData
            // during the roughly 200 ms of sends. ClearZero sends every brand value that listens
            // through PBXReceiveDataEvent here.
            _clearZeroResult = false;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                    if (serialPort.IsOpen)
                    {
                        serialPort.DiscardOutBuffer();
                        bool isSend = serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 });
                        if (isSend)//调零
                        {
                            Thread.Sleep(100);
                            if (serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 }))
                            {
                                Thread.Sleep(100);
                                serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 });
                            }
                        }

                    }
                    else
                    {
                        LogUtil.Error("清零失败：未打开端口");
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "清零异常");
            }
            finally
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                }
            }
            return _clearZeroResult;

        }
        /// <summary>
        /// 解析pbx清零数据
        /// </summary>
        /// <param name="data"></param>
        private void ParsePBXReceiveClearZeroData(byte[] data)
        {
            if (data.Length >= 8 && data[0] == 0x3C && data[1] == 0x5A)
            {
                // Requires at least 8 bytes with 0x3C and then 0x5A, the byte the caller matched
                // as 'Z'. Byte 6 of 0x0E or 0x0D is success; anything else is failure.
                if (data[6] == 0x0E || data[6] == 0x0D)
                {
                    _clearZeroResult = true;
                }
                else
                {
                    _clearZeroResult = false;
                }
            }
            else
            {
                _clearZeroResult = false;
            }
        }
        /// <summary>
        /// 顶尖PBX去皮
        /// </summary>
        /// <returns></returns>
        private bool PeelSkinPBX()
        {
            // Mirrors ClearZeroPBX with the peel command and without discarding the output buffer.
            // Success comes only from a 'T' reply checked by ParsePBXReceivePeelSkinData.
            _peelSkinResult = false;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                    if (serialPort.IsOpen)
                    {
                        bool isSend = serialPort.Send(new byte[] { 0x3C, 0x54, 0x4B, 0x3E, 0x09 });
                        if (isSend)
                        {
                            Thread.Sleep(100);
                            if (serialPort.Send(new byte[] { 0x3C, 0x54, 0x4B, 0x3E, 0x09 }))
                            {
                                Thread.Sleep(100);
                                serialPort.Send(new byte[] { 0x3C, 0x54, 0x4B, 0x3E, 0x09 });
                            }
                        }
                    }
                    else
                    {
                        LogUtil.Error("去皮失败：未打开端口");
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "去皮异常");
            }
            finally
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                }
            }
            return _peelSkinResult;

        }

        /// <summary>
        /// 解析pbx去皮数据
        /// </summary>
        /// <param name="data"></param>
        private void ParsePBXReceivePeelSkinData(byte[] data)
        {
            if (data.Length >= 8 && data[0] == 0x3C && data[1] == 0x54)
            {
                // Same test as the clear-zero reply, here after 0x3C and 0x54, the byte the caller
                // matched as 'T'.
                if (data[6] == 0x0E || data[6] == 0x0D)
                {
                    _peelSkinResult = true;
                }
                else
                {
                    _peelSkinResult = false;
                }
            }
            else
            {
                _peelSkinResult = false;
            }
        }

        /// <summary>
        /// ps1x重量接收数据处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PS1XReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;
            var recvData = e.ReceivedBytes;
            string recvHexString1 = BitConverter.ToString(recvData, 0);
            var recvHexString = "";
            recvHexString = BitConverter.ToString(recvData).Replace("-", "");
            if (recvData.Length == 0)
            {
                return;
            }


            // For single-byte chunks, the two control bytes empty the buffer and any other byte is
            // appended as part of a frame.
            if (recvData.Length == 1)
            {
                ///当秤收到下位机呼叫信号时会回复确认字符0x06 ，秤在稳定模式时会发送数据。0x15 :重量不稳定； 
                if (recvData[0] == 0x06 || recvData[0] == 0x15)
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
                else
                {
                    serialBytes = serialBytes.Concat(recvData).ToArray();
                }
            }
            else
            {
                // Multi-byte chunks are appended from their first 0x01. FindIndex returns -1 when
                // there is none, and Skip(-1) keeps the whole chunk, so the tail of a frame still
                // joins its head.
                var data = recvData.Skip(Array.FindIndex(recvData, x => x == 0x01)).ToArray();
                serialBytes = serialBytes.Concat(data).ToArray();

            }

            // Same 15-byte frame shape as PBXReceiveDataEvent. Here the buffer is emptied in
            // finally after every parse attempt.
            if (serialBytes.Length >= 15 && serialBytes[0] == 0x01 && serialBytes[1] == 0x02 && serialBytes[13] == 0x03 && serialBytes[14] == 0x04)
            {
                try
                {
                    //重量
                    ParsePs1xData(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "顶尖PS1X称重异常");
                }
                finally
                {
                    serialBytes = null;
                    serialBytes = new byte[] { };
                }
            }
            //容错处理，大于多个字节了，仍然没有截取到合适的重量指令
            if (serialBytes.Length > 15 * 3)
            {
                // 15 * 3 lets three frames' worth, 45 bytes, build up without a match before the
                // buffer is dropped.
                serialBytes = null;
                serialBytes = new byte[] { };
            }
        }

        private void ParsePs1xData(byte[] data)
        {
            //OK
            if (data.Length >= 15 && data[0] == 0x01 && data[1] == 0x02 && data[13] == 0x03 && data[14] == 0x04)
            {
                string weightStabilityString = Encoding.Default.GetString(data.Skip(2).Take(1).ToArray());

                string unitString = Encoding.Default.GetString(data.Skip(10).Take(2).ToArray());
                decimal weight = Encoding.Default.GetString(data.Skip(3).Take(7).ToArray()).Replace(" ", string.Empty).Replace(",", ".").ToDecimal();
                decimal newResult = 0.000m;
                // This unit switch has no default. An unrecognised unit code leaves the result at
                // 0, which reports 待称重 and a weight of 0.
                switch (unitString.Trim().ToUpper())
                {
                    case "G":
                        newResult = weight / 1000;  //转换为公斤
                        break;
                    case "KG":
                        newResult = weight;  //公斤
                        break;
                    case "TJ":  //台斤
                        newResult = weight * 0.6m;  //取300克，原有2008年出现过高达0.028m误差
                        break;
                    case "TL":  //市斤
                        newResult = (weight * 37.5m) / 500;
                        break;
                    case "SJ":  //市两
                        newResult = weight / 2;  //转为双公斤
                        break;
                    case "LB":  //磅
                        newResult = weight * 0.454m; //公斤
                        break;
                }

                if (newResult == 0.000M)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (newResult < 0.000M)
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    // There is no F case here, so any letter other than S or U gives openfail.
                    switch (weightStabilityString)
                    {
                        case "S":
                            Status = WeightStatusEnum.normal;
                            break;
                        case "U":
                            Status = WeightStatusEnum.stable;
                            break;
                        default:
                            Status = WeightStatusEnum.openfail;
                            break;
                    }
                }
                Weight = Math.Round(newResult, 3);
            }
        }

        /// <summary>
        /// ps1x清零结果
        /// </summary>        /// <returns></returns>
        private bool ClearZeroPs1x()
        {
            // The result starts at true, and nothing in this method sets it back, so ClearZero
            // reports true for this brand value once the method returns. The command bytes are the
            // same as those in ClearZeroPBX.
            _clearZeroResult = true;
            try
            {

                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                    if (serialPort.IsOpen)
                    {
                        serialPort.DiscardOutBuffer();
                        bool isSend = serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 });
                        if (isSend)//调零
                        {
                            Thread.Sleep(100);
                            if (serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 }))
                            {
                                Thread.Sleep(100);
                                serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 });
                            }
                        }
                    }
                    else
                    {
                        LogUtil.Error("清零失败：未打开端口");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "清零异常");
            }
            finally
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                }
            }
            return _clearZeroResult;

        }
        /// <summary>
        /// ps1x去皮结果
        /// </summary>
        /// <returns></returns>
        private bool PeelSkinPs1x()
        {
            // The result starts at true, as in ClearZeroPs1x, and PeelSkin returns it. The command
            // bytes are the same as those in PeelSkinPBX.
            _peelSkinResult = true;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                    if (serialPort.IsOpen)
                    {
                        bool isSend = serialPort.Send(new byte[] { 0x3C, 0x54, 0x4B, 0x3E, 0x09 });
                        if (isSend)
                        {
                            Thread.Sleep(100);
                            if (serialPort.Send(new byte[] { 0x3C, 0x54, 0x4B, 0x3E, 0x09 }))
                            {
                                Thread.Sleep(100);
                                serialPort.Send(new byte[] { 0x3C, 0x54, 0x4B, 0x3E, 0x09 });
                            }
                        }
                    }
                    else
                    {
                        LogUtil.Error("去皮失败：未打开端口");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "去皮异常");
            }
            finally
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                }
            }
            return _peelSkinResult;

        }

        #region 凯士重量Cas PR Plus
        /// <summary>
        /// 获取重量的方法
        /// </summary>
        /// <returns></returns>
        private void CasReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            // Unlike the other handlers, this one does not reset the silent-tick counter; no timer
            // runs for these brand values.
            var recvData = e.ReceivedBytes;
            if (recvData.Length == 0)
            {
                return;
            }
            //记录所有的数据
            string recvHexString1 = BitConverter.ToString(recvData, 0);
            if (recvData.Length > 1)
            {
                // A chunk of two or more bytes starting with 0x0A 0x0D restarts the buffer. Every
                // other chunk, including single bytes, is appended.
                if (recvData[0] == 0x0A && recvData[1] == 0x0D)
                {
                    serialBytes = new byte[] { };
                    serialBytes = serialBytes.Concat(recvData).ToArray();
                }
                else
                {
                    serialBytes = serialBytes.Concat(recvData).ToArray();
                }
            }
            else
            {
                serialBytes = serialBytes.Concat(recvData).ToArray();
            }

            // Parsed only when the buffer length matches exactly: 25 bytes for 凯士PRPLUS216, 7
            // for 凯士PRPLUS404. A longer buffer waits for the next 0x0A 0x0D chunk.
            switch (steelyardParam.Name)
            {
                case SteelyardBrandEnum.凯士PRPLUS216:
                    {

                        if (serialBytes.Length != 25)
                        {
                            break;
                        }
                        ParseCas404Data(serialBytes);

                    }
                    break;
                case SteelyardBrandEnum.凯士PRPLUS404:
                    {
                        if (serialBytes.Length != 7)
                        {
                            break;
                        }
                        ParseCas216Data(serialBytes);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 获取凯士秤216的数据
        /// </summary>
        /// <param name="data"></param>
        private void ParseCas216Data(byte[] data)
        {
            if (data.Length == 7 && data[0] == 0x0A && data[1] == 0x0D)
            {
                // Take(6) from offset 2 of a 7-byte frame yields only five bytes, indexes 2 to 6.
                string weightString = Encoding.Default.GetString(data.Skip(2).Take(6).ToArray());
                decimal weight = weightString.ToDecimal();
                // The value is scaled from thousandths: text parsed to 1250 becomes 1.25, and the
                // status split then uses the scaled figure.
                weight = Math.Round(weight / 1000, 3);
                if (weight == 0.000M)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (weight < 0.000M)
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    Status = WeightStatusEnum.normal;
                }
                Weight = Convert.ToDecimal(weight);
            }
        }

        /// <summary>
        /// 解析Cas404数据
        /// </summary>
        /// <param name="data"></param>
        private void ParseCas404Data(byte[] data)
        {
            if (data.Length == 25 && data[0] == 0x0A && data[1] == 0x0D)
            {
                // The weight text is bytes 2 to 7 and is used without scaling. Status follows the
                // same zero, negative and positive split.
                string weightString = Encoding.Default.GetString(data.Skip(2).Take(6).ToArray());
                string tareWeightString = Encoding.Default.GetString(data.Skip(10).Take(6).ToArray());
                string unitString = Encoding.Default.GetString(data.Skip(18).ToArray());
                decimal weight = weightString.ToDecimal();
                if (weight == 0.000M)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (weight < 0.000M)
                {
                    Status = WeightStatusEnum.downout;
                }
                else
                {
                    Status = WeightStatusEnum.normal;
                }
                Weight = Convert.ToDecimal(weight);
            }
        }
        #endregion

        #region 映拓重量数据获取
        /// <summary>
        /// 重量接收数据处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void YTReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            ps1xQueryTimes = 0;
            byte[] recvData = e.ReceivedBytes;
            if (recvData.Length == 0)
            {
                return;
            }

            // A chunk of two or more bytes starting with 0x55 0xAA restarts the buffer; other
            // chunks are appended.
            if (recvData.Length > 1)
            {
                if (recvData[0] == 0x55 && recvData[1] == 0xAA)
                {
                    serialBytes = new byte[] { };
                    serialBytes = serialBytes.Concat(recvData).ToArray();
                }
                else
                {
                    serialBytes = serialBytes.Concat(recvData).ToArray();
                }
            }
            else
            {
                serialBytes = serialBytes.Concat(recvData).ToArray();
            }

            // Only a buffer of exactly 10 or 18 bytes that begins with the header is parsed, and
            // it is then emptied. A buffer that grows past those lengths is not cleared here and
            // waits for the next header chunk to restart it.
            if (serialBytes.Length == 10 || serialBytes.Length == 18)
            {
                if (serialBytes[0] == 0x55 && serialBytes[1] == 0xAA)
                {
                    try
                    {
                        //重量
                        string recvHexString2 = BitConverter.ToString(serialBytes, 0);
                        // The hex text is the buffer as BitConverter formats it: two hex digits
                        // per byte joined by '-'. ParseYTData splits it back into per-byte
                        // strings.
                        ParseYTData(serialBytes, recvHexString2);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error(ex, "映拓系列称重异常");
                    }
                    finally
                    {
                        serialBytes = null;
                        serialBytes = new byte[] { };
                    }
                }
            }
        }

        private void ParseYTData(byte[] data, string hex2)
        {
            try
            {
                if (data.Length == 10 || data.Length == 18)
                {
                    if (serialBytes[0] == 0x55 && serialBytes[1] == 0xAA)
                    {
                        var tempHex = hex2.Split('-');

                        // Byte 4 becomes an eight-character binary string, most significant bit
                        // first. Bit 0 is the zero flag, bit 1 overrides it with "2", and bits 4
                        // to 2 form the unit code. For example, 0x05 is "00000101": bit 0 gives
                        // "1", bit 1 is 0, and the unit code is "001".
                        var statusBin = Convert.ToString(Convert.ToInt32(tempHex[4], 16), 2).PadLeft(8, '0');
                        var gotZero = statusBin.Substring(statusBin.Length - 1);//状态位-回零: 1为回零, 0不回零
                        if (statusBin.Substring(statusBin.Length - 2, 1) == "1")
                        {
                            gotZero = "2";
                        }

                        var unit = statusBin.Substring(statusBin.Length - 5, 3);
                        var xweight = string.Join("", tempHex.Skip(5).Take(4).ToArray());
                        decimal weight;

                        // Bytes 5 to 8 form an eight-digit hex weight in thousandths. When byte 5
                        // is 0x80, the remaining three bytes are the magnitude of a negative
                        // value. So 00 00 04 D2 gives 1234 / 1000 = 1.234, and 80 00 04 D2 gives
                        // -1.234.
                        if (xweight.Substring(0, 2) == "80")
                        {
                            weight = (((-Int32.Parse(xweight.Substring(2), System.Globalization.NumberStyles.HexNumber))) / (1000m));
                        }
                        else
                        {
                            weight = ((Int32.Parse(xweight, System.Globalization.NumberStyles.HexNumber) / (1000m)));
                        }



                        decimal newResult = 0.000m;
                        // Unit codes 001, 010 and 100 scale the value; 000 and any other code keep
                        // it. With the 0x05 example, the 1.234 reading is halved to 0.617.
                        switch (unit)
                        {
                            case "000":
                                newResult = weight;  //公斤
                                break;
                            case "001":
                                newResult = weight / 2;  //转为双公斤
                                break;
                            case "010":
                                newResult = weight * 0.454m; //公斤
                                break;
                            case "100":
                                newResult = weight * 0.028m;
                                break;
                            default:
                                newResult = weight;
                                break;
                        }

                        if (newResult == 0.000M)
                        {
                            Status = WeightStatusEnum.待称重;
                        }
                        else if (newResult < 0.000M)
                        {
                            Status = WeightStatusEnum.downout;
                        }
                        else
                        {
                            // For positive values the zero flag chooses the status: "0" gives
                            // normal, "1" stable and "2" error. The 0x05 example therefore reports
                            // stable.
                            switch (gotZero)
                            {
                                case "0":
                                    Status = WeightStatusEnum.normal;
                                    break;
                                case "1":
                                    Status = WeightStatusEnum.stable;
                                    break;
                                case "2":
                                    Status = WeightStatusEnum.error;
                                    break;
                                default:
                                    Status = WeightStatusEnum.openfail;
                                    break;
                            }
                        }

                        Weight = Math.Round(newResult, 3);
                    }

                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "映拓接收数据处理异常");
            }

        }

        /// <summary>
        /// 映拓清零
        /// </summary>
        /// <returns></returns>
        private bool ClearZeroYT()
        {
            _clearZeroResult = false;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                    if (serialPort.IsOpen)
                    {
                        serialPort.DiscardOutBuffer();
                        // The result is whether Send succeeded, not a reply from the scale. There
                        // are no repeats or pauses, unlike the other clear-zero methods.
                        _clearZeroResult = serialPort.Send(new byte[] { 0x55, 0xAA, 0x02, 0x04, 0x06 });//调零

                    }
                    else
                    {
                        LogUtil.Error("清零失败：未打开端口");
                    }
                }


            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "清零异常");
            }
            finally
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                }
            }
            return _clearZeroResult;

        }
        /// <summary>
        /// 解析映拓清零数据
        /// </summary>
        /// <param name="data"></param>
        private void ParseYTReceiveClearZeroData(byte[] data)
        {
            // Checks the same 0x3C reply layout as ParsePBXReceiveClearZeroData, not the 0x55 0xAA
            // framing that YTReceiveDataEvent collects.
            if (data.Length >= 8 && data[0] == 0x3C && data[1] == 0x5A)
            {
                if (data[6] == 0x0E || data[6] == 0x0D)
                {
                    _clearZeroResult = true;
                }
                else
                {
                    _clearZeroResult = false;
                }
            }
            else
            {
                _clearZeroResult = false;
            }
        }
        /// <summary>
        /// 映拓去皮
        /// </summary>
        /// <returns></returns>
        private bool PeelSkinYT()
        {
            _peelSkinResult = false;
            try
            {

                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                    if (serialPort.IsOpen)
                    {
                        // The result is the Send outcome, as in ClearZeroYT.
                        _peelSkinResult = serialPort.Send(new byte[] { 0x55, 0xAA, 0x02, 0x03, 0x05 });//皮重
                    }
                    else
                    {
                        LogUtil.Error("去皮失败：未打开端口");
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "去皮异常");
            }
            finally
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null);
                    }
                }
            }
            return _peelSkinResult;

        }

        /// <summary>
        /// 解析映拓去皮数据
        /// </summary>
        /// <param name="data"></param>
        private void ParseYTReceivePeelSkinData(byte[] data)
        {
            if (data.Length >= 8 && data[0] == 0x3C && data[1] == 0x54)
            {
                // Same test as ParsePBXReceivePeelSkinData: 0x3C, then 0x54, then byte 6 of 0x0E
                // or 0x0D.
                if (data[6] == 0x0E || data[6] == 0x0D)
                {
                    _peelSkinResult = true;
                }
                else
                {
                    _peelSkinResult = false;
                }
            }
            else
            {
                _peelSkinResult = false;
            }
        }
        #endregion
        /// <summary>
        /// 清零
        /// </summary>
        public bool ClearZero()
        {
            // Reset first, so a null steelyardParam or a brand value without a case returns false.
            _clearZeroResult = false;
            try
            {
                if (steelyardParam != null)
                {
                    switch (steelyardParam.Name)
                    {
                        case SteelyardBrandEnum.顶尖PS1X:
                            // The timer is paused so no query goes out between command sends, then
                            // resumed. The called method catches its own exceptions, so Start is
                            // reached. After CloseEngine the timer is null, so Stop throws, the
                            // catch below logs it, and false is returned.
                            timer.Stop();
                            _clearZeroResult = ClearZeroPs1x();
                            timer.Start();
                            break;
                        case SteelyardBrandEnum.耐克斯ADSP:
                            timer.Stop();
                            // The return value is not stored, but ClearZeroADSP works on this same
                            // field, so whatever it left there is returned below.
                            ClearZeroADSP();
                            timer.Start();
                            break;
                        case SteelyardBrandEnum.顶尖PBX:
                        case SteelyardBrandEnum.顶尖PBX一秤主动发:
                        case SteelyardBrandEnum.映拓:
                            timer.Stop();
                            // Every brand value in this group receives through
                            // PBXReceiveDataEvent, so a 'Z' reply from any of them can set the
                            // field.
                            ClearZeroPBX();
                            timer.Start();
                            break;
                        case SteelyardBrandEnum.大华ACS:
                            // These brand values have no clear-zero command here, so they always
                            // report false without touching the timer or the port.
                            _clearZeroResult = false;
                            break;
                        case SteelyardBrandEnum.大华ACS一30Ab:
                        case SteelyardBrandEnum.大华地磅:
                        case SteelyardBrandEnum.大华TCS一300Ab:
                        case SteelyardBrandEnum.迪宝G系列:
                        case SteelyardBrandEnum.建宇tcs一15:
                            _clearZeroResult = false;
                            break;
                        case SteelyardBrandEnum.ytxy:
                            timer.Stop();
                            // ClearZeroYT writes its Send result into the shared field, which is
                            // what this method returns.
                            ClearZeroYT();
                            timer.Start();
                            break;
                        default:

                            break;
                    }
                }
                else
                {
                    _clearZeroResult = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "清零异常");

            }
            return _clearZeroResult;
        }
        /// <summary>
        /// 去皮
        /// </summary>
        /// <returns></returns>
        public bool PeelSkin()
        {
            // Follows ClearZero case for case but stores each helper's return value. Brand values
            // missing from the switch, such as the two without a timer, fall to default and report
            // false.
            _peelSkinResult = false;
            try
            {
                if (steelyardParam != null)
                {
                    switch (steelyardParam.Name)
                    {
                        case SteelyardBrandEnum.顶尖PS1X:
                            timer.Stop();
                            _peelSkinResult = PeelSkinPs1x();
                            timer.Start();
                            break;
                        case SteelyardBrandEnum.耐克斯ADSP:
                            timer.Stop();
                            _peelSkinResult = PeelSkinADSP();
                            timer.Start();
                            break;
                        case SteelyardBrandEnum.顶尖PBX:
                        case SteelyardBrandEnum.顶尖PBX一秤主动发:
                        case SteelyardBrandEnum.映拓:
                            timer.Stop();
                            _peelSkinResult = PeelSkinPBX();
                            timer.Start();
                            break;
                        case SteelyardBrandEnum.大华ACS:
                            _peelSkinResult = false;
                            break;
                        case SteelyardBrandEnum.大华ACS一30Ab:
                        case SteelyardBrandEnum.大华地磅:
                        case SteelyardBrandEnum.大华TCS一300Ab:
                        case SteelyardBrandEnum.迪宝G系列:
                        case SteelyardBrandEnum.建宇tcs一15:
                            _peelSkinResult = false;
                            break;
                        case SteelyardBrandEnum.ytxy:
                            timer.Stop();
                            _peelSkinResult = PeelSkinYT();
                            timer.Start();
                            break;
                        default:

                            break;
                    }
                }
                else
                {
                    _peelSkinResult = false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "去皮异常");

            }
            return _peelSkinResult;
        }

    }
}
