/*
 * Drives a serial Mifare card reader through one static instance, where most operations open the
 * reader, find a card, read or write its number and then close the reader again. The handle in
 * _mifare_handle is the shared state: a positive value means open, and CloseCardReader always sets
 * it back to zero. The m1card/enable custom setting, read once, picks between two paths. The
 * default path reads fixed blocks with MifareCardUtils, and the custom path reads the sector and
 * block given by GetCustomerCardInfo with MifareCustomCardUtils. Results come back as a success
 * flag plus either the card number or a user-facing message.
 */
using DALLALIN.RENRIRA.Android.Common;

namespace DALLALIN.RENRIRA.Android.Business.CardOperateApi;

public class MHCardOperateApi : AbstractCardDeviceApi
{
    /// <summary>
    /// 设备句柄
    /// </summary>
    private int _mifare_handle;
    /// <summary>
    /// 读卡间隔
    /// </summary>
    private const int TIMER_INTERVAL = 1000;
    
    public MHCardOperateApi()
    {
    }
    
    private static MHCardOperateApi _instance;

    /// <summary>
    /// The m1card enable flag is read only when the instance is first created, so later changes to
    /// that setting are not seen. Port and baud are overwritten on every call, so calling
    /// Instance() after Instance(2, 115200) resets them to 0 and 9600.
    /// </summary>
    public static MHCardOperateApi Instance(short port = 0, int baud = 9600)
    {
        if (_instance == null)
        {
            _instance = new MHCardOperateApi();
            _instance._customSettingFlag = CustomSettingUtils.Instance.GetValue("m1card", "enable") == "1";
        }
        _instance._port = port;
        _instance._baud = baud;
        return _instance;
    }

    /// <summary>
    /// Set by TerminationCardRead to stop the polling loop in ReadCardNoContinue, and cleared both
    /// when a loop starts and when it ends.
    /// </summary>
    private bool _termination;

    /// <summary>
    /// 自定义设置标识
    /// </summary>
    private bool _customSettingFlag;
    
    /// <summary>
    /// Has an effect only while a continuous read is running; otherwise the request is dropped, so
    /// a stop sent before the loop starts does not cancel it.
    /// </summary>
    public void TerminationCardRead()
    {
        if (_isUsing)
        {
            _termination = true;
        }
    }

    /// <summary>
    /// 设置的调用忙碌锁
    /// </summary>
    private bool _isUsing;

    /// <summary>
    /// 端口号
    /// </summary>
    private short _port;
    /// <summary>
    /// 毫通卡设置端口：0=COM1,1=COM2,2=COM3,3=COM4
    /// </summary>
    public static short TransPort2MH(string port)
    {
        // Any value other than COM1 to COM4, including null, maps to 0, the same as COM1.
        switch (port)
        {
            case "COM1":
                return 0;
            case "COM2":
                return 1;
            case "COM3":
                return 2;
            case "COM4":
                return 3;
            default:
                return 0;
        }
    }
    /// <summary>
    /// 波特率默认9600
    /// </summary>
    private int _baud = 9600;

    /// <summary>
    /// 测试连接
    /// </summary>
    /// <param name="port">端口号</param>
    /// <param name="baud">波特率</param>
    /// <returns></returns>
    public override Tuple<bool, string> TestConnect(short port, int baud)
    {
        // Uses the given port and baud rather than the stored ones, and on success beeps and
        // returns the reader version as the message. If a handle is already held, InitReader keeps
        // it and the given port is not used. The finally block closes the reader whatever
        // happened.
        var result = new Tuple<bool, string>(false, "");
        try
        {
            var connectResult = InitReader(port, baud);
            if (connectResult.Item1)
            {
                MifareCardUtils.Beep(_mifare_handle, 25);
                var version = MifareCardUtils.GetVersion(_mifare_handle);
                result = new Tuple<bool, string>(true, version);   
            }
            else
            {
                result = new Tuple<bool, string>(false, connectResult.Item2);   
            }
        }
        catch (Exception exception)
        {
            LogUtil.Error(exception, "测试读卡器连接异常");
            result = new Tuple<bool, string>(false, "测试读卡器连接异常");
        }
        finally
        {
            CloseCardReader();
        }

        return result;
    }

    private Tuple<bool, string> InitReader()
    {
        // Clearing the handle first forces a fresh Init with the stored port and baud, even if an
        // earlier handle was never closed.
        _mifare_handle = 0;
        return InitReader(_port, _baud);
    }

    public Tuple<bool, string> InitReader(short port, int baud)
    {
        // Opens the reader only when no handle is held; with a handle present it reports success
        // without touching the device. A zero or negative result from Init stays in the field, and
        // callers treat it as not open.
        if (_mifare_handle == 0)
        {
            _mifare_handle = MifareCardUtils.Init(port, baud);
            if (_mifare_handle > 0)
            {
                return new Tuple<bool, string>(true, "读卡器初始化成功");
            }
            else
            {
                LogUtil.Error($"读卡器初始化失败，返回结果：<{_mifare_handle}>");
                return new Tuple<bool, string>(false, $"读卡器初始化失败");
            }
        }

        return new Tuple<bool, string>(true, "读卡器已初始化成功");

    }


    public override Tuple<bool, string> ReadCardNo()
    {
        // One-shot read: opens the reader, reads once and, through autoClose true, closes it
        // afterwards.
        var readerResult = InitReader();
        if (readerResult.Item1)
        {
            return ReadCardNo(true);
        }
        else
        {
            return new Tuple<bool, string>(false, readerResult.Item2);
        }
    }

    public override Tuple<bool, string> ReadCardNoContinue()
    {
        // _isUsing is a busy flag so that one polling loop runs at a time; a second caller gets an
        // immediate failure instead of waiting.
        if (_isUsing)
        {
            return new Tuple<bool, string>(false, "正在读卡，请稍后重试！");
        }
        _isUsing = true;
        _termination = false;
        var result = new Tuple<bool, string>(false, "读卡失败") ;
        try
        {
            InitReader();
            if (_mifare_handle > 0)
            {
                // Polls until a read succeeds or TerminationCardRead is called, and failed reads
                // simply retry after TIMER_INTERVAL, so with no card and no stop the loop keeps
                // running. The flag is checked again after each read, so a stop requested during a
                // read skips the sleep.
                while (true)
                {
                    if (_termination)
                    {
                        break;
                    }
                    // autoClose false keeps the handle open between polls, and the finally block
                    // below closes it once.
                    var rResult = ReadCardNo(false);
                    if (rResult.Item1)
                    {
                        result = rResult;
                        break;
                    }

                    if (_termination)
                    {
                        break;
                    }
                    
                    System.Threading.Thread.Sleep(TIMER_INTERVAL);
                }
            }
            else
            {
                result = new Tuple<bool, string>(false, "读卡器打开失败！");
            }
        }
        catch (Exception exception)
        {
            LogUtil.Error(exception, "持续读卡发生异常");
            result = new Tuple<bool, string>(false, "读卡发生异常！");
        }
        finally
        {
            // Runs on success, stop and exception alike, so the reader is closed and both flags
            // are cleared for the next call.
            CloseCardReader();
            _termination = false;
            _isUsing = false;
        }

        return result;

    }



    /// <summary>
    /// 读取卡号
    /// </summary>
    /// <param name="autoClose">读卡后是否关闭读卡器</param>
    /// <returns></returns>
    public Tuple<bool, string> ReadCardNo(bool autoClose)
    {
        
        try
        {
            // Expects the caller to have opened the reader already; with no handle it fails
            // without trying to open one.
            if (_mifare_handle > 0)
            {
                if (_customSettingFlag)
                {
                    //独立的设置
                    LogUtil.Info("独立设置读卡器连接成功! 开始寻找会员卡!");
                    var cardResult = MifareCustomCardUtils.Card(_mifare_handle);
                    LogUtil.Error($"独立设置读卡器读卡结果：[{cardResult.Item1}][{cardResult.Item2}]");
                    // A result of 0 from Card means a card was found; any other value is reported
                    // as no card on the reader.
                    if (cardResult.Item1==0)
                    {
                        //寻卡
                        LogUtil.Info("检测到会员卡");
                        // Sector, block and key come from the m1card custom settings, and if the
                        // mode is not configured the read stops with that message.
                        var customerResult = GetCustomerCardInfo();
                        var key = new byte[]{0xff,0xff,0xff,0xff,0xff,0xff};
                        //目标设置为OpenKey 过期后 使用key00
                        var targetToOpenKey = new byte[]{0xff,0xff,0xff,0xff,0xff,0xff};
                        var sector = 1;
                        var block = 0;
                        if (customerResult.Item1)
                        {
                            key = customerResult.Item3;
                            targetToOpenKey = customerResult.Item4;
                            sector = customerResult.Item5;
                            block = customerResult.Item6;
                        }
                        else
                        {
                            return  new Tuple<bool, string>(false, customerResult.Item2);
                        }
                        //读取卡号
                        var readResult = MifareCustomCardUtils.Read(_mifare_handle,0,sector.ToInt(),block.ToInt(),key);
                        if (readResult.Item1 == 0)
                        {
                            var cardNo = readResult.Item2 ;
                            LogUtil.Info("读卡成功！卡号为["+cardNo+"]");
                            MifareCustomCardUtils.Beep(_mifare_handle, 25); //蜂鸣器
                            // Once a card was found, Halt is called on both success and failure
                            // before returning.
                            MifareCustomCardUtils.Halt(_mifare_handle);
                            // Every NUL character is removed, so "123\0\0" becomes "123".
                            return new Tuple<bool, string>(true, cardNo.Replace("\0", ""));

                        }
                        else
                        {
                            MifareCustomCardUtils.Halt(_mifare_handle);
                            return new Tuple<bool, string>(false, "读卡失败,请移开后重试");
                        }
                    }
                    else
                    {
                        return new Tuple<bool, string>(false, "请将会员卡放置在读卡区");
                        //也有可能没有会员卡
                    }
                }
                else
                {
                    LogUtil.Info("读卡器连接成功! 开始寻找会员卡!");
                    var cardResult = MifareCardUtils.Card(_mifare_handle);
                    LogUtil.Error($"读卡器读卡结果：[{cardResult.Item1}][{cardResult.Item2}]");
                    if (cardResult.Item1==0)
                    {
                        //寻卡
                        LogUtil.Info("检测到会员卡");
                        // All three reads must return 0, but only the second and third blocks form
                        // the card number; the first read serves only as a check.
                        var blockInfo1 = MifareCardUtils.Read(_mifare_handle, 0, 0, 1);
                        var blockInfo2 = MifareCardUtils.Read(_mifare_handle, 0, 1, 0);
                        var blockInfo3 = MifareCardUtils.Read(_mifare_handle, 0, 1, 1);
                        if (blockInfo1.Item1 == 0 && blockInfo2.Item1 == 0 && blockInfo3.Item1 == 0)
                        {
                            // For example, blocks "1234" and "5678" give "12345678" once NULs are
                            // stripped.
                            var cardNo = blockInfo2.Item2 + blockInfo3.Item2 ;
                            LogUtil.Info("读卡成功！卡号为["+cardNo+"]");
                            MifareCardUtils.Beep(_mifare_handle, 25);
                            MifareCardUtils.Halt(_mifare_handle);
                            return new Tuple<bool, string>(true, cardNo.Replace("\0", ""));
                        }
                        else
                        {
                            MifareCardUtils.Halt(_mifare_handle);
                            return new Tuple<bool, string>(false, "读卡失败,请移开后重试");
                        }
                    }
                    else
                    {
                        return new Tuple<bool, string>(false, "请将会员卡放置在读卡区");
                        //也有可能没有会员卡
                    }
                }
            }
            else
            {
                return new Tuple<bool, string>(false, "读卡器连接失败！");
            }
            
        }
        catch (Exception exc)
        {
            LogUtil.Error(exc, "读卡发生异常");
            return new Tuple<bool, string>(false, "读卡发生异常");
        }
        finally
        {
            // Only the one-shot path closes the reader here; ReadCardNoContinue and WriteCard pass
            // false and close it in their own finally blocks.
            if (autoClose)
            {
                CloseCardReader();
            }
        }
    }

    public override Tuple<bool, string> ResetToEmptyCard(string tenantId)
    {
        try
        {

            return new Tuple<bool, string>(false, "卡密码不能为空，请在总部后台设置");
        }
        catch (Exception exc)
        {
            LogUtil.Error(exc, "还原卡发生异常");
            return new Tuple<bool, string>(false, "还原卡发生异常");
        }
        finally
        {
            CloseCardReader();
        }
    }

    public override Tuple<bool, string> WriteCard(string cardNo,string tenantId)
    {
        try
        {
                // A write is attempted only when the custom card setting is enabled; otherwise the
                // call fails with a configuration message.
                if (_customSettingFlag)
                {
                    var customerResult = GetCustomerCardInfo();
                    var key = new byte[]{0xff,0xff,0xff,0xff,0xff,0xff};
                    //目标设置为OpenKey 过期后 使用key00
                    var targetToOpenKey = new byte[]{0xff,0xff,0xff,0xff,0xff,0xff};
                    var sector = 1;
                    var block = 0;
                    if (customerResult.Item1)
                    {
                        key = customerResult.Item3;
                        targetToOpenKey = customerResult.Item4;
                        sector = customerResult.Item5;
                        block = customerResult.Item6;
                    }
                    else
                    {
                        return  new Tuple<bool, string>(false, customerResult.Item2);
                    }


                    var startTime = DateTime.Now;

                    //最优写入方式
                    InitReader();
                    // InitReader() above forces a fresh open, and the handle must be positive
                    // before writing.
                    if (_mifare_handle > 0)
                    {
                        // Receives the current key, the target key, the trimmed number, the tenant
                        // id, the sector and the block, and returns 0 on success.
                        var changedResult = MifareCustomCardUtils.InitEmptyCard(key,targetToOpenKey,_mifare_handle,cardNo.Trim(),tenantId,sector.ToInt(),block.ToInt());
                        var endTime = DateTime.Now;
                        if (changedResult.Item1 == 0)
                        {
                            // The card is read back with the reader still open, and the write
                            // counts only if the read-back number equals cardNo; for example,
                            // writing 1001 and reading 1001 succeeds, while any other number
                            // fails.
                            var repeatRead =ReadCardNo(false);
                            if (repeatRead.Item1)
                            {
                                {
                                    var readCardNo = repeatRead.Item2;
                                    var endTime2 = DateTime.Now;
                                    // Logs the write time, the confirm-read time and the total,
                                    // each in whole milliseconds.
                                    LogUtil.Info($"卡号[{readCardNo}],耗时统计，写卡[{(int)(endTime - startTime).TotalMilliseconds}],重复读卡确认[{(int)(endTime2-endTime).TotalMilliseconds}],总耗时[{(int)(endTime2-startTime).TotalMilliseconds}]");
                                    if (cardNo==readCardNo)
                                    {
                                        return new Tuple<bool, string>(true, "写卡成功");
                                    }
                                    else
                                    {
                                        LogUtil.Error($"写入卡号[{cardNo}]与重读卡号[{readCardNo}]不一致，请检查!!!!!!");
                                        return new Tuple<bool, string>(false, "写卡失败");
                                    }
                                }
                            }
                            else
                            {
                                LogUtil.Error("写卡["+cardNo+"]成功，读卡失败");
                                return new Tuple<bool, string>(false, "写卡失败");
                            }

                        }
                        else
                        {
                            LogUtil.Error($"写卡[{cardNo}]失败");
                            return new Tuple<bool, string>(false, "写卡失败");
                        }
                    }
                    else
                    {
                        LogUtil.Error($"连接读卡器失败");
                        return new Tuple<bool, string>(false, "连接读卡器失败");
                    }
                }
                else
                {
                    return new Tuple<bool, string>(false, "卡密码不能为空，请在总部后台设置");
                }
                
        }
        catch (Exception exc)
        {
       
            LogUtil.Error(exc,"写卡["+cardNo+"]发生异常");
            return new Tuple<bool, string>(false, "写卡发生异常");
        }
        finally
        {
            // Closes the reader on every path, including early returns before InitReader, where
            // CloseCardReader finds no handle and only logs.
            CloseCardReader();
        }
    }

    
    


    /// <summary>
    /// 关闭卡座
    /// </summary>
    private void CloseCardReader()
    {
        // Never throws: errors are logged, and the handle is reset to 0 in finally even when Exit
        // fails, so the next InitReader call opens a new one.
        try
        {
            LogUtil.Info("关闭读卡器!");
            // Exit goes through MifareCardUtils for both the default and the custom path.
            if (_mifare_handle > 0)
            {
                 var ret = MifareCardUtils.Exit(_mifare_handle);
                 if (ret == 0)
                 {
                     LogUtil.Info("断开读卡器连接!");
                 }
                 else
                 {
                     LogUtil.Info($"读卡器连接断开失败:{ret}");   
                 }
            }
            else
            {
                LogUtil.Info("没有连接读卡器");        
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error(ex, "关闭读卡器发生异常！");
        }
        finally
        {
            //再次将读卡器标志恢复为0
            _mifare_handle = 0;
        }
    }

    #region 独立设置内容
    
    
    
    /// <summary>
    /// 获取自定义设置的卡号相关内容
    /// </summary>
    /// <returns>Item1成功标识；Item2错误信息；Item3原卡Key；Item4新卡Key；Item5扇区；Item6块号；Item7存储模式</returns>
    private Tuple<bool, string,byte[],byte[],int,int,string> GetCustomerCardInfo()
    {
        //存储模式
        var mode = CustomSettingUtils.Instance.GetValue("m1card", "mode");
        // A missing or empty m1card/mode makes every custom read or write fail with this message.
        if (string.IsNullOrEmpty(mode))
        {
            return new Tuple<bool, string, byte[], byte[], int, int,string>(false, "m1card-mode未配置",null,null,0,0,string.Empty);   
        }


        var key = new byte[]{0xff,0xff,0xff,0xff,0xff,0xff};
        //目标设置为OpenKey 过期后 使用key00
        var targetToOpenKey = new byte[]{0xff,0xff,0xff,0xff,0xff,0xff};
        // Default location is sector 1, block 0, used for any non-empty mode except 1000.
        var sector = 1;
        var block = 0;
        // Mode 1000 changes only the sector, to 2, and the mode string itself is returned as
        // Item7.
        if (mode=="1000")
        {
            //Do内存块模式,仅用来读取
                key = new byte[]{0xff,0xff,0xff,0xff,0xff,0xff};
                //目标设置为OpenKey 过期后 使用key00
                targetToOpenKey = new byte[]{0xff,0xff,0xff,0xff,0xff,0xff}; 
                sector = 2;
                block = 0;  
        }
        return new Tuple<bool, string, byte[], byte[], int, int,string>(true, string.Empty,key,targetToOpenKey,sector,block,mode);
    }
    
    #endregion
}
