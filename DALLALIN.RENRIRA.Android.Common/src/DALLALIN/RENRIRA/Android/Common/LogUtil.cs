/*
 * Writes application logs through NLog to a daily CSV file in the logs folder under BaseDirectory.
 * The logger is built lazily on first use, under a lock. Setting BaseDirectory drops it, so the
 * next log call rebuilds the configuration for the new folder. Every level from Debug to Fatal
 * goes to the same file target.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 日志（NLog），按天写入 {BaseDirectory}/logs/yyyy-MM-dd.csv（日志文件页列出 .csv）
    /// </summary>
    public static class LogUtil
    {
        private static readonly object _lock = new object();
        private static string _baseDirectory = AppContext.BaseDirectory;
        private static Logger _logger;

        /// <summary>
        /// 日志根目录（应用启动时可设为应用数据目录），日志写在其下的 logs 文件夹
        /// </summary>
        public static string BaseDirectory
        {
            get => _baseDirectory;
            set
            {
                lock (_lock)
                {
                    _baseDirectory = value;
                    _logger = null;
                }
            }
        }

        /// <summary>
        /// 日志文件夹
        /// </summary>
        public static string LogDirectory => Path.Combine(BaseDirectory, "logs");

        private static Logger Logger
        {
            get
            {
                lock (_lock)
                {
                    if (_logger == null)
                    {
                        var config = new LoggingConfiguration();
                        var file = new FileTarget("file")
                        {
                            FileName = Path.Combine(LogDirectory, "${shortdate}.csv"),
                            Layout = "${longdate} [${level:uppercase=true}] ${message}${onexception:${newline}${exception:format=tostring}}",
                            Encoding = System.Text.Encoding.UTF8,
                            WriteBom = true, // 日志查看按 GBK 读，除非文件带 BOM
                        };
                        config.AddRule(LogLevel.Debug, LogLevel.Fatal, file);
                        // LogManager.Configuration is process-wide, so each rebuild replaces the
                        // NLog setup for the whole app.
                        LogManager.Configuration = config;
                        _logger = LogManager.GetLogger("App");
                    }
                    return _logger;
                }
            }
        }

        public static void Debug(string msg) => Logger.Debug(msg);

        public static void Info(string msg) => Logger.Info(msg);

        public static void Warn(string msg) => Logger.Warn(msg);

        public static void Error(string msg) => Logger.Error(msg);

        public static void Error(string msg, Exception ex) => Logger.Error(ex, msg);

        /// <summary>
        /// Without a message, the exception's own Message becomes the log text.
        /// </summary>
        public static void Error(Exception ex, string msg = null) => Logger.Error(ex, msg ?? ex?.Message);
    }
}
