/*
 * Keeps one shared MQTT connection alive for a point-of-sale device and turns pushed notifications
 * into local actions. Each Execute call checks connectivity and the tenant, store, POS and worker
 * settings. It then calls _start, which connects the static client, subscribes to three topics
 * from POS level up to tenant level, and records them in _topics for Stop. Incoming messages
 * arrive through the client's event handler, are decoded to text and passed to OnReceivedMessage,
 * which parses the JSON envelope and dispatches on its Type and SubType. The Weidian handlers
 * either alert staff or auto-accept orders through TakeoutApi before storing them locally.
 */
using Microsoft.Maui.Devices;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using DALLALIN.RENRIRA.Android.Business.Apis;
using DALLALIN.RENRIRA.Android.Business.EventsManager;
using DALLALIN.RENRIRA.Android.Business.Tasks;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// Connection state lives in static fields, so separate instances share one client and one
    /// connecting flag, while the topic list belongs to the instance that subscribed. BrokerHost
    /// and BrokerPort are read on each connect attempt, so a change takes effect at the next
    /// connect and does not move a session that is already open.
    /// </summary>
    public class MqttJob : BaseJob
    {
        /// <summary>
        /// MQTT服务器地址；启动时可改
        /// </summary>
        public static string BrokerHost { get; set; } = "mqtt.broker.example";
        /// <summary>
        /// MQTT服务器端口
        /// </summary>
        public static int BrokerPort { get; set; } = 1883;

        /// <summary>
        /// Created once and reused across reconnects, so the message handler is attached a single
        /// time. It is set back to null only after a connect or subscribe exception, which makes
        /// the next _start build and wire a fresh client.
        /// </summary>
        private static IMqttClient? _mqttClient;

        /// <summary>
        /// Filled during subscription with the exact topic strings so Stop can unsubscribe the same
        /// ones. It is cleared before each subscribe so a reconnect does not accumulate duplicates.
        /// </summary>
        private List<string> _topics = new List<string>();

        /// <summary>
        /// Prevents overlapping connect attempts: a second _start returns at once while one is
        /// running. The finally block in _start resets it even when connect or subscribe throws.
        /// </summary>
        private static bool _isConnecting = false;

        /// <summary>
        /// Counts Execute calls, only to tag the log lines of each run.
        /// </summary>
        private static int index = 0;

        public override async Task Execute()
        {
            index++;
            try
            {
                // Without network no connection is attempted; only a log line records the skipped
                // run.
                if (BusinessConsts.Online)
                {
                    // A connection is made only once all identity values exist, because they make
                    // up both the client id and the topic paths. When any of them is missing, the
                    // run only logs.
                    if (!string.IsNullOrWhiteSpace(BusinessConsts.TenantId)
                        && !string.IsNullOrWhiteSpace(BusinessConsts.StoreNo)
                        && !string.IsNullOrWhiteSpace(BusinessConsts.PosNo)
                        && BusinessConsts.Worker != null)
                    {
                        await _start();
                    }
                    LogUtil.Info($"[MqttTask-StartJob-{index}]{DateTimeExtend.ToDateTimeString(DateTime.Now)}");
                    Console.WriteLine($"[MqttTask-StartJob-{index}]{DateTimeExtend.ToDateTimeString(DateTime.Now)}");
                }
                else
                {
                    LogUtil.Info($"[MqttTask-StartJob-{index}]未连网");
                }

            }
            catch (Exception e)
            {
                // Any failure is logged and kept inside Execute, so a later call simply tries
                // again.
                LogUtil.Error(e, "Mqtt异常");
            }
        }

        private async Task _start()
        {
            if (_isConnecting)
            {
                return;
            }
            // 当前用户未退出情况下
            if (_mqttClient == null || !_mqttClient.IsConnected)
            {
                _isConnecting = true;
                var factory = new MqttClientFactory();
                // The handler is added only when the client object is created. Adding the same
                // delegate again on reconnect would invoke it twice per message.
                if (_mqttClient == null)
                {
                    _mqttClient = factory.CreateMqttClient();
                    // mqtt消息接收事件
                    _mqttClient.ApplicationMessageReceivedAsync += _mqttClient_ApplicationMessageReceivedAsync;
                }

                try //监听
                {
                    // Example: device id D, tenant T1, store S2 and POS P3 give
                    // renrira-aspos-D-T1-S2-P3, so each device and POS pairing gets its own id on
                    // the broker.
                    string clientId = $"renrira-aspos-{AndroidHelper.GetDeviceId()}-{BusinessConsts.TenantId}-{BusinessConsts.StoreNo}-{BusinessConsts.PosNo}";
                    var options = new MqttClientOptionsBuilder()
                        .WithTcpServer(BrokerHost, BrokerPort)
                        .WithClientId(clientId)
                        .Build();
                    // 连接
                    var result = await _mqttClient.ConnectAsync(options);
                    // A non-success result returns without disposing the client. The finally still
                    // clears _isConnecting, and the next Execute retries with the same object.
                    if (result.ResultCode != MqttClientConnectResultCode.Success)
                    {
                        return;
                    }
                    LogUtil.Info("mqtt 连接成功");

                    _topics.Clear();
                    // For tenant T1, store S2 and POS P3 the filters are notify/ls/T1/S2/P3 for
                    // this POS, notify/ls/T1/S2 for the store and notify/ls/T1 for the tenant,
                    // each at QoS ExactlyOnce.
                    MqttClientSubscribeOptions subOptions = factory.CreateSubscribeOptionsBuilder().WithTopicFilter(f =>
                        {
                            string topic = $"notify/ls/{BusinessConsts.TenantId}/{BusinessConsts.StoreNo}/{BusinessConsts.PosNo}";
                            _topics.Add(topic);
                            f.WithTopic(topic);
                            f.WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce);
                        }
                    ).WithTopicFilter(f =>
                        {
                            string topic = $"notify/ls/{BusinessConsts.TenantId}/{BusinessConsts.StoreNo}";
                            _topics.Add(topic);
                            f.WithTopic(topic);
                            f.WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce);
                        }
                    ).WithTopicFilter(f =>
                        {
                            string topic = $"notify/ls/{BusinessConsts.TenantId}";//租户级别消息主题
                            _topics.Add(topic);
                            f.WithTopic(topic);
                            f.WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce);
                        }
                    ).Build();
                    // 订阅
                    await _mqttClient.SubscribeAsync(subOptions);
                    LogUtil.Info("mqtt 订阅成功");
                }
                catch (Exception e)
                {
                    // On any connect or subscribe exception the client is disconnected if still
                    // connected, then disposed and nulled, so the next attempt starts from a new
                    // client. Errors during this cleanup are only logged.
                    LogUtil.Error($"连接mqtt失败！", e);
                    Console.WriteLine($"连接mqtt失败！{e}");
                    try
                    {
                        if (_mqttClient != null)
                        {
                            if (_mqttClient.IsConnected)
                            {
                                await _mqttClient.DisconnectAsync();
                            }
                            _mqttClient.Dispose();
                            _mqttClient = null;
                        }
                    }
                    catch (Exception re)
                    {
                        LogUtil.Error($"回收mqtt失败！", re);
                        Console.WriteLine($"回收mqtt失败！{re}");
                    }
                }
                finally
                {
                    _isConnecting = false;
                }
            }


        }

        //mqtt数据接收
        private Task _mqttClient_ApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs e)
        {
            // Moves the work onto the thread pool; the returned task is what the client receives
            // back from the handler.
            return Task.Run(async () =>
            {
                string topic = e.ApplicationMessage.Topic;

                // Decodes the payload bytes to text; OnReceivedMessage treats empty text as
                // nothing to do.
                string body = e.ApplicationMessage.ConvertPayloadToString();

                Console.WriteLine("接收Mqtt消息，topic:" + topic + "，body:" + body);
                await OnReceivedMessage(topic, body);
            });
        }

        private async Task OnReceivedMessage(string topic, string body)
        {
            if (body.IsNullOrEmpty())
            {
                return;
            }

            MqttData? msg;
            try
            {
                msg = JsonConvert.DeserializeObject<MqttData>(body);
                if (msg is not null)
                {
                    MqttNotifyTypeEnum type = MqttNotifyTypeEnum.Null;
                    // The return value is ignored. When Type does not parse, type is set to the
                    // enum's zero value rather than keeping Null, and numeric strings parse to
                    // their number.
                    Enum.TryParse(msg.Type, out type);
                    switch (type)
                    {
                        // An incremental data download is started, driven by the content of the
                        // message itself.
                        case MqttNotifyTypeEnum.P30Voice:
                            DownloadDataBusiness dataBusiness = new DownloadDataBusiness();
                            await dataBusiness.StartDownloadForIncrement(msg);
                            break;
                        // Recognised but intentionally does nothing.
                        case MqttNotifyTypeEnum.美团订单通知:
                            break;
                        case MqttNotifyTypeEnum.微店订单通知:
                            // Weidian messages branch on SubType: "1" runs acceptance of new
                            // orders, "11" raises a return alert, and any other value is ignored.
                            switch (msg.SubType)
                            {
                                case "1":
                                    await WeidianOrderAccept(msg);
                                    break;
                                case "11":
                                    WeidianOrderReturn(msg);
                                    break;
                            }
                            break;
                        case MqttNotifyTypeEnum.StoreNotifyMsg:
                            await SendNotifyMsg(msg);
                            break;

                    }

                }
            }
            catch (Exception e)
            {
                // Bad JSON, an unparsable SendDate or an exception from a handler ends processing
                // of this message with a warning. Later messages are not affected.
                LogUtil.Warn($"Mqtt消处处理异常，异常信息：{e}");
            }
        }

        // 外卖门店消息通知
        private static async Task SendNotifyMsg(MqttData msg)
        {
            string? data = msg.Data;
            try
            {
                // Only the presence of Data matters: its content is not forwarded, and the event
                // carries a null payload.
                if (!string.IsNullOrEmpty(data))
                {
                    MsgEvent.Send("store:notify", null);
                    LogUtil.Info("发送门店消息通知成功");
                }
            }
            catch (Exception e)
            {
                LogUtil.Error(e, "门店消息通知异常");
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// 微店订单消息通知
        /// </summary>
        /// <param name="msg"></param>
        private static async Task WeidianOrderAccept(MqttData msg)
        {
            // Messages whose SendDate differs from now by more than 10 minutes, as measured by
            // DateTimeUtil.TotalMinutesDiff, are dropped, so stale pushes neither alert nor accept
            // old orders. DateTime.Parse throws on an unreadable SendDate, and the caller's catch
            // handles that.
            if (DateTimeUtil.TotalMinutesDiff(DateTime.Now, DateTime.Parse(msg.SendDate)) > 10)
            {
                LogUtil.Info($"收到15分钟前发送的微店订单消息，放弃处理。消息内容:" + JsonConvert.SerializeObject(msg));
                return;
            }
            if (string.IsNullOrEmpty(msg.Data))
            {
                LogUtil.Info($"收到内容为空的微店订单消息，放弃处理。消息内容:" + JsonConvert.SerializeObject(msg));
                return;
            }
            // Data holds a JSON array of flat string maps; each entry is read below by its
            // "status" and "id" keys.
            List<Dictionary<string, string?>> list = JsonUtils.Deserialize<List<Dictionary<string, string?>>>(msg.Data)!;
            if (list.Count > 0)
            {
                // When the weidian_confirm_auto setting is off (the default here), staff get a
                // sound and a popup, and the method returns without touching any order.
                if (!BusinessDataCache.Cache.GlobalConfigBoolValue("weidian_confirm_auto", false))
                {
                    LogUtil.Info($"微店新订单播放语音...");
                    //门店端播放语音
                    _ = Task.Factory.StartNew(async () =>
                    {
                        if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                        {
                            await Utils.VoicePlayerUtils.PlayWaimaiSound(WaimaiSoundEnum.WeidianOrder);
                        }
                    });
                    //弹出提示框
                    _ = Task.Run(() => MsgEvent.Send("msgNotify", new MsgNotifyVModel
                    {
                        NotifyType = MsgNotifyType.WeidianOrderNew,
                        Data = $"有新的微店订单，请处理！"
                    }));
                    return;
                }

                LogUtil.Info($"微店订单自动接单...");
                // Starts at the number of entries and drops by one for each order the API accepts,
                // so the logged value shows how many remain unaccepted. Example: 3 entries with 2
                // accepted logs 1.
                int handOrderCount = list.Count;
                foreach (var item in list)
                {
                    //status为微店订单的状态：0所有订单,2待处理,3待财务处理,5待发货,7已发货,9已完成,10已取消,11拒绝取消,21强制完成
                    TakeoutOrderStatus status = TakeoutOrderStatus.Null;
                    // An entry without a "status" key makes the dictionary indexer throw, which
                    // ends the loop for the rest of the list through the caller's catch.
                    Enum.TryParse(item["status"], out status);
                    // Only orders still awaiting acceptance are handled; entries with other
                    // statuses are skipped.
                    if (status == TakeoutOrderStatus.NoAccept)
                    {
                        string? orderId = item["id"];
                        if (!string.IsNullOrEmpty(orderId))
                        {
                            string tips = ">>>>>>>>>>>>>>>>> 微店订单 自动接单 ";
                            //查询订单详情
                            BasePagerResponseData<TakeoutOrder>? response = await new TakeoutApi().TakeoutOrder(orderId);
                            if (response.ListData.Count > 0)
                            {
                                TakeoutOrder order = response.ListData[0];
                                // Another POS subscribed to the same store or tenant topic may
                                // already have accepted the order, and the fresh server status
                                // reveals that.
                                if(order.OrderStatus != TakeoutOrderStatus.NoAccept)
                                {
                                    LogUtil.Error($"微店订单[{order.TradeNo}]在其他POS已接单,无需重复处理");
                                    continue;
                                }
                                //确保订单是未入库的,如果本地订单已存在,不应该在继续处理了
                                List<OrderObject> orderListExists = await OrderBusiness.Instance.GetOrderByTradeNo(order.TradeNo);
                                if (orderListExists.Count > 0)
                                {
                                    LogUtil.Info($"微店订单[{order.TradeNo}]在本地已存在");
                                    continue;
                                }
                                //先接单再入库
                                Dictionary<string, object?> receiveRes = await new TakeoutApi().TakeoutOrderReceive(orderId);
                                // A "status" of "1" in the reply counts as accepted. Any other
                                // value logs the reply's "message" and skips storing.
                                if (receiveRes["status"].ToString().Equals("1"))
                                {
                                    handOrderCount -= 1;
                                    LogUtil.Info($"{tips} 成功  查询微店订单  准备入库");
                                    //订单入库
                                    Tuple<bool, string, OrderObject> insertRes = await TakeoutOrderBusiness.ConvertToOrder(order);
                                    if (insertRes.Item1)
                                    {
                                        OrderObject orderObject = insertRes.Item3;
                                        LogUtil.Info($"{tips}  成功  订单入库");
                                        //通知配送员（打印小票）
                                        Tuple<bool, string> flag = await new TakeoutOrderBusiness().TakeoutOrderFinished(orderObject, order);
                                        if (flag.Item1)
                                        {
                                            LogUtil.Info($"{tips}  成功  刷新数据和角标 handOrderCount:{handOrderCount.ToString()}");
                                            _ = Task.Run(() => MsgEvent.Send("msgNotify", new MsgNotifyVModel
                                            {
                                                NotifyType = MsgNotifyType.WeidianOrderAccept,
                                                Data = $"微店订单[{order.TradeNo}]已自动接单"
                                            }));

                                            LogUtil.Error($"{tips}成功 tradeNo:{orderObject.TradeNo}");
                                        }
                                        else
                                        {
                                            LogUtil.Error($"{tips}异常 tradeNo:{orderObject.TradeNo}  异常原因: {flag.Item2}");
                                        }
                                    }
                                    else
                                    {
                                        LogUtil.Error($"{tips}异常 订单入库失败 orderId:{orderId}  异常原因: {insertRes.Item2}");
                                    }
                                }
                                else
                                {
                                    LogUtil.Error($"{tips}异常 orderId:{orderId}  异常原因: {receiveRes["message"]}");
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 微店订单消息通知
        /// </summary>
        /// <param name="msg"></param>
        private static void WeidianOrderReturn(MqttData msg)
        {
            // Applies the same age and empty-data checks as WeidianOrderAccept before raising a
            // return alert.
            if (DateTimeUtil.TotalMinutesDiff(DateTime.Now, DateTime.Parse(msg.SendDate)) > 10)
            {
                LogUtil.Info($"收到15分钟前发送的微店订单消息，放弃处理。消息内容:" + JsonConvert.SerializeObject(msg));
                return;
            }
            if (string.IsNullOrEmpty(msg.Data))
            {
                LogUtil.Info($"收到内容为空的微店订单消息，放弃处理。消息内容:" + JsonConvert.SerializeObject(msg));
                return;
            }
            List<Dictionary<string, string?>> list = JsonUtils.Deserialize<List<Dictionary<string, string?>>>(msg.Data)!;
            // The alert is raised on the thread pool and not awaited, so the method returns at
            // once.
            _ = Task.Run(() => MsgEvent.Send("msgNotify", new MsgNotifyVModel
            {
                NotifyType = MsgNotifyType.WeidianOrderReturn,
                Data = $"有新的退货申请，请处理！"
            }));
        }

        public override void Stop()
        {
            // Unsubscribe and disconnect run only while _isConnecting is set. These calls are
            // started without being awaited, and base.Stop runs immediately after.
            if (_isConnecting)
            {
                foreach (var t in _topics)
                {
                    _mqttClient.UnsubscribeAsync(t);
                }
                _mqttClient.DisconnectAsync();
            }
            base.Stop();
        }
    }
}
