/*
 * Runs the app's background work on two loops, both started once by Start. A dedicated thread
 * walks the registered jobs in order and calls Run on each, then sleeps two seconds; each job's
 * Ticket decides whether it actually executes. A second loop on the thread pool runs every 100 ms:
 * it refreshes the customer display when that config is on and takes one entry from the print
 * queue to print. Stop asks each job to stop and lets the job thread leave after its current
 * round, while the print loop keeps going.
 */
using DALLALIN.RENRIRA.Android.Business.PrintEngine;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Tasks
{
    public class JobManager
    {
        /// <summary>
        /// Jobs are kept in the order InitTask adds them. StartTask iterates this list and GetJob
        /// searches it.
        /// </summary>
        private static List<BaseJob> _jobs = new List<BaseJob>();

        private static bool _isStart = false;
        private static Thread _thread = null;
        /// <summary>
        /// The job thread reads this only after a full round, before it sleeps.
        /// </summary>
        private static bool _isStop = false;

        /// <summary>
        /// 任务注册
        /// </summary>
        private static void InitTask()
        {
            // Intervals are in seconds: sale orders every 5, network every 20, deposits every 25,
            // MQTT and special prices every 60, shift tickets every 300, POS status every 1800.
            // Real gaps can be longer, because the loop checks only every two seconds and runs its
            // jobs one after another.
            _jobs.Clear();

            AddJob(new MqttJob(), 60);
            AddJob(new NetworkJob(), 20);
            AddJob(new OrderUploadJob(), 5);
            AddJob(new DepositOrderUpload(), 25);
            AddJob(new LowerLevelUploadJob(), 300);
            AddJob(new CheckPosStatusJob(), 1800);
            AddJob(new NormalJob(), 60);
        }

        /// <summary>
        /// 启动任务
        /// </summary>
        public static void Start()
        {
            // A second Start returns early. The flag is set only after the job thread has been
            // started.
            if (_isStart)
            {
                return;
            }
            //注册任务
            InitTask();
            //线程开启
            StartTask();
            _isStart = true;
            StartTimerTask();
        }

        private static bool IsStartedTimerTask = false;
        private static void StartTimerTask()
        {
            if (IsStartedTimerTask)
                return;
            if (IsStartedTimerTask)
                return;

            IsStartedTimerTask = true;
            // This loop never ends. Its finally sleeps 100 ms on each pass, including after a
            // continue.
            Task.Run(async () =>
            {
                int sleepInterval = 100;
                while (true)
                {
                    try
                    {
                        try
                        {
                            // Before the cache loads, continue skips printing as well, but the
                            // finally still sleeps.
                            if (BusinessDataCache.Cache == null)
                            {
                                continue;
                            }
                            //判断与客显的连接是否中断
                            if (BusinessDataCache.Cache.GlobalConfigBoolValue(GlobalConfigKey.KeyConstant.guestshowEnable))
                            {
                                GuestShowUtils.Instance.BeginDisplayData();
                            }
                        }
                        catch (Exception e)
                        {
                            LogUtil.Error(e, "客显显示异常");
                        }

                        try
                        {
                            // One queued entry is handled per pass. Item1 picks the ticket kind
                            // and Item2 holds the payload.
                            Tuple<PrintTicketEnum, object> item = PrinterQueue.Instance.Dequeue();
                            if (item != null)
                            {
                                switch (item.Item1)
                                {
                                    case PrintTicketEnum.JYCX_T37040:
                                        // The payload is cast to a pair of printer settings and
                                        // print contents. Each content is encoded as GBK bytes,
                                        // and the port type picks the factory that builds the
                                        // printer from the Data map (ip, device, baud).
                                        Tuple<TicketForPricePrintItem.PriceTicketPrinterObject, List<DALLALIN.RENRIRA.Android.Business.PrintEngine.Define.PrintContent>> priceitem = (Tuple<TicketForPricePrintItem.PriceTicketPrinterObject, List<DALLALIN.RENRIRA.Android.Business.PrintEngine.Define.PrintContent>>)item.Item2;
                                        if (priceitem == null)
                                        {
                                            continue;
                                        }
                                        List<byte[]> bytes = new List<byte[]>();
                                        foreach (DALLALIN.RENRIRA.Android.Business.PrintEngine.Define.PrintContent printc in priceitem.Item2)
                                        {
                                            byte[] eng_bytes = Encoding.GetEncoding("GBK").GetBytes(printc.Content.ToString());
                                            bytes.Add(eng_bytes);
                                        }

                                        Printer printer = null;
                                        if (priceitem.Item1.PortType == DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.网口)
                                        {
                                            printer = PrinterFactory.GetNetPrinter(priceitem.Item1.Data["ip"]);
                                        }
                                        else if (priceitem.Item1.PortType == DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.USB)
                                        {
                                            printer = PrinterFactory.GetUsbPrinter(priceitem.Item1.Data["device"]);
                                        }
                                        else if (priceitem.Item1.PortType == DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.串口)
                                        {
                                            printer = PrinterFactory.GetSerialPrinter(priceitem.Item1.Data["device"], priceitem.Item1.Data["baud"].ToInt(0));
                                        }
                                        else if (priceitem.Item1.PortType == DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer.PortType.蓝牙)
                                        {
                                            printer = PrinterFactory.GetBluetoothPrinter(priceitem.Item1.Data["device"]);
                                        }
                                        // With an unmatched port type no printer is made and the
                                        // bytes are dropped. After a print the loop waits one
                                        // extra second.
                                        if (printer != null)
                                        {
                                            await printer.Print(bytes);
                                            await Task.Delay(1000);
                                        }
                                        break;
                                    case PrintTicketEnum.包装价签:
                                        // Package labels carry an OrderItem as payload and also
                                        // wait one second after printing.
                                        await PrintHelper.PrintOrderItemPackageLabel(item.Item1, (OrderItem)item.Item2);
                                        await Task.Delay(1000);
                                        break;
                                    default: break;
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            LogUtil.Error(e, "打印队列错误");
                        }
                    }
                    finally
                    {
                        Thread.Sleep(sleepInterval);
                    }
                }
            });
        }

        /// <summary>
        /// 开启任务
        /// </summary>
        private static void StartTask()
        {
            if (_thread == null)
            {
                // Thread takes a void delegate. After the first await that yields, the rest of
                // this async loop continues on whatever thread resumes it.
                _thread = new Thread(async () =>
                {
                    while (true)
                    {
                        foreach (var job in _jobs)
                        {
                            try
                            {
                                // A slow Execute delays every later job in the round. Errors are
                                // logged and the round goes on.
                                await job.Run();
                            }
                            catch (Exception e)
                            {
                                LogUtil.Error("执行job错误", e);
                            }
                        }

                        if (_isStop)
                        {
                            break;
                        }
                        Thread.Sleep(2 * 1000);
                    }
                });
                _thread.Start();
            }
        }

        /// <summary>
        /// 停止任务
        /// </summary>
        public static void Stop()
        {
            // Each job's Stop is called first, which does nothing unless a subclass overrides it,
            // and then _isStop is set. _isStart stays true, so a later Start returns early.
            _jobs.ForEach(job =>
            {
                if (job != null)
                {
                    job.Stop();
                }
            });
            _isStop = true;
        }

        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="job">任务</param>
        /// <param name="interval">时间间隔(秒)</param>
        private static void AddJob(IJob job, int interval)
        {
            // The cast requires every IJob passed here to be a BaseJob; any other type throws
            // InvalidCastException.
            job.Ticket = interval;

            _jobs.Add((BaseJob)job);
        }

        public static BaseJob GetJob(Type type)
        {
            if (type == null)
            {
                return null;
            }

            // Matches by full type name and returns the first registered job of exactly that type,
            // or null if none matches. A base type does not match its subclasses.
            return _jobs.Find(t => t.GetType().FullName == type.FullName);
        }
    }
}
