/*
 * Renders the settings form for a serial-port weighing scale, loads its saved values from
 * BusinessDataCache when the component starts, writes them back on Save and runs a live connection
 * check on Test. The form's state lives in private fields. BuildRenderTree reads them, and the
 * bound Switch and Select callbacks write them, so each change re-renders the form. Save and Test
 * turn the brand string back into SteelyardBrandEnum with Enum.Parse. This works because the
 * dropdown items and the loaded value both hold enum member names. Test pauses the shared
 * WeightUtils engine, probes its own port per brand, and restarts the engine afterwards.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Platforms.Android;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings.Peripheral
{
    /// <summary>
    /// 电子秤设置页面
    /// </summary>
    public class SteelyardConfig : BaseComponent
    {
        /// <summary>
        /// Scoped-style attribute name. Each element below gets it as a valueless attribute, and
        /// the raw markup strings carry the same attribute inline, so the page's scoped CSS rules
        /// match both kinds of element.
        /// </summary>
        private const string CssScope = "b-x7mwuc8u9c";

        /// <summary>
        /// Master switch for the scale. It starts false, so the first render, which happens while
        /// OnInitializedAsync is still awaiting the device list, shows only the switch. It also
        /// shows the Save button and, when the stored brand already equals that value, the setup
        /// hint.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Holds an enum member name, not a display label. Its default is the None name. The Test
        /// button is hidden while the field equals that name, and Enum.Parse in Save and Test
        /// depends on the value being a valid member name.
        /// </summary>
        private string steelyardBrand = SteelyardBrandEnum.None.ToString();

        /// <summary>
        /// Kept as a string so it can bind straight to the baud-rate Select, whose items are
        /// strings. It starts at the same value Save passes to ToInt when it converts the baud rate
        /// back.
        /// </summary>
        private string baudRate = "9600";

        /// <summary>
        /// One item per SteelyardBrandEnum member, with Text and Value both set to the member name.
        /// Whatever the user picks can therefore be parsed back with Enum.Parse. The sequence is
        /// built once per component instance.
        /// </summary>
        IEnumerable<SelectedItem>? brands = Enum.GetNames(typeof(SteelyardBrandEnum)).Select(t => new SelectedItem { Text = t, Value = t });

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The integer passed to each builder call is a fixed sequence number that Blazor uses
            // to diff renders. Each number must stay tied to its source position and must not be
            // computed or reused, or the diff can match the wrong nodes.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-tabs-content");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-set-main");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-set-main-left m-set-form");
            builder.AddAttribute(8, CssScope);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-set-form-item");
            builder.AddAttribute(11, CssScope);
            // Static label markup is emitted as one literal string. It carries the scope attribute
            // inline, because AddMarkupContent takes raw HTML rather than attribute calls.
            builder.AddMarkupContent(12, "<div class=\"m-set-form-label\" b-x7mwuc8u9c>电子秤</div>\r\n                ");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-set-form-control");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "m-set-form-sub-item");
            builder.AddAttribute(18, CssScope);
            // The master on/off switch. Its ValueChanged callback is created with this component
            // as receiver, so after enabled changes Blazor re-renders the component. The detail
            // rows below then appear or disappear.
            builder.OpenComponent<Switch>(19);
            builder.AddAttribute(20, "OnColor", Color.Primary);
            builder.AddAttribute(21, "ShowInnerText", true);
            builder.AddAttribute(22, "OffInnerText", "不启用");
            builder.AddAttribute(23, "OnInnerText", "启用");
            builder.AddAttribute(24, "Value", enabled);
            builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => enabled = value));
            // The ValueExpression lambda identifies the bound field, as `@bind-Value` would
            // generate. The component library can use it to find the field for validation.
            builder.AddAttribute(26, "ValueExpression", (Expression<Func<bool>>)(() => enabled));
            builder.CloseComponent();
            builder.CloseElement();
            // The detail rows are only rendered while the scale is enabled. Their fields keep
            // their values while hidden, and Save ignores all of them except the enable flag when
            // the switch is off.
            if (enabled)
            {
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "m-set-form-sub-item");
                builder.AddAttribute(29, CssScope);
                builder.AddMarkupContent(30, "<label b-x7mwuc8u9c>设备型号：</label>\r\n                            ");
                builder.OpenComponent<Select<string>>(31);
                // Brand dropdown filled from the brands sequence. Its selected value is written to
                // steelyardBrand, which in turn decides whether the Test button is shown.
                builder.AddAttribute(32, "Items", brands);
                builder.AddAttribute(33, "Value", steelyardBrand);
                builder.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => steelyardBrand = value));
                builder.AddAttribute(35, "ValueExpression", (Expression<Func<string>>)(() => steelyardBrand));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(36, "\r\n                        ");
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "m-set-form-sub-item");
                builder.AddAttribute(39, CssScope);
                builder.AddMarkupContent(40, "<label b-x7mwuc8u9c>设备地址：</label>\r\n                            ");
                builder.OpenComponent<Select<string>>(41);
                // Device paths come from OnInitializedAsync. This field is assigned before enabled
                // is loaded. So by the time enabled can become true and this row is rendered, the
                // list is already set.
                builder.AddAttribute(42, "Items", serialDeviceList);
                // devicePath starts unset and is filled only from a saved parameter or from this
                // dropdown. Test refuses to run while it is null or whitespace.
                builder.AddAttribute(43, "Value", devicePath);
                builder.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => devicePath = value));
                builder.AddAttribute(45, "ValueExpression", (Expression<Func<string>>)(() => devicePath));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(46, "\r\n                        ");
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "m-set-form-sub-item");
                builder.AddAttribute(49, CssScope);
                builder.AddMarkupContent(50, "<label b-x7mwuc8u9c>串口参数：</label>\r\n                            ");
                builder.OpenComponent<Select<string>>(51);
                // The baud-rate items are rebuilt on every render from a fixed list of string
                // values. A loaded value such as 19200 comes back as "19200" and so lines up with
                // one of these entries.
                builder.AddAttribute(52, "Items", new List<string> { "2400", "4800", "9600", "19200", "38400", "57600", "115200" }.Select(t => new SelectedItem { Text = t, Value = t }));
                builder.AddAttribute(53, "Value", baudRate);
                builder.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<string>(this, value => baudRate = value));
                builder.AddAttribute(55, "ValueExpression", (Expression<Func<string>>)(() => baudRate));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(56, "\r\n                        ");
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "m-set-form-sub-item");
                builder.AddAttribute(59, CssScope);
                builder.AddMarkupContent(60, "<label b-x7mwuc8u9c>启用连续称重：</label>\r\n                            ");
                builder.OpenComponent<Switch>(61);
                builder.AddAttribute(62, "OnColor", Color.Primary);
                builder.AddAttribute(63, "ShowInnerText", true);
                builder.AddAttribute(64, "OffInnerText", "不启用");
                builder.AddAttribute(65, "OnInnerText", "启用");
                // Second switch, stored under its own config key. Save writes it only while the
                // scale is enabled.
                builder.AddAttribute(66, "Value", weightContinue);
                builder.AddAttribute(67, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => weightContinue = value));
                builder.AddAttribute(68, "ValueExpression", (Expression<Func<bool>>)(() => weightContinue));
                builder.CloseComponent();
                builder.CloseElement();
            }
            // Closes the form-item div and then the left column div opened above. The hint block
            // that follows sits outside the form item but inside the outer main container.
            builder.CloseElement();
            builder.CloseElement();
            // The setup hint is tied only to the 大华ACS value. It shows even when the scale is
            // switched off.
            if (!steelyardBrand.IsNullOrWhiteSpace() && steelyardBrand == SteelyardBrandEnum.大华ACS.ToStr())
            {
                builder.AddMarkupContent(69, "<div class=\"m-set-form-item\" b-x7mwuc8u9c>\r\n                    提示：调整称串口通讯模式为RS232-2，具体操作如下<br b-x7mwuc8u9c>\r\n                    1、按【清除】+【6】 进入通讯设置<br b-x7mwuc8u9c>\r\n                    2、按【2】，点击【累计】完成设置\r\n                </div>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(70, "\r\n        ");
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "m-set-main-right");
            builder.AddAttribute(73, CssScope);
            builder.OpenComponent<Button>(74);
            // Save is wired as a MouseEventArgs callback. The method takes no arguments, and the
            // factory overload for a parameterless Task-returning delegate accepts it.
            builder.AddAttribute(75, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(76, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(77, "保存")));
            builder.CloseComponent();
            // The Test button needs two conditions: the scale is switched on, and a brand other
            // than the None name is chosen. With None, Test would fall through to the default
            // branch of its switch.
            if (enabled)
            {
                if (steelyardBrand != SteelyardBrandEnum.None.ToString())
                {
                    builder.OpenComponent<Button>(78);
                    builder.AddAttribute(79, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Test));
                    builder.AddAttribute(80, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(81, "测试")));
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The first await in initialization. Blazor renders the component once here with the
            // field defaults, and again after this method completes.
            var serialDevices = await DeviceManager.GetTtyDevicesPath();
            // Each device path becomes both the text and the value of a dropdown item, so the
            // chosen value is the path string itself.
            this.serialDeviceList = serialDevices.Select(t => new SelectedItem { Text = t, Value = t }); ;
            // These keys are the same ones Save writes. Save stores the flags as "1" or "0" under
            // them, so a round trip through the settings page restores both switches.
            enabled = BusinessDataCache.Cache.GlobalConfigBoolValue("SteelyardEnable");
            weightContinue = BusinessDataCache.Cache.GlobalConfigBoolValue("enableWeightContinue");
            // The device parameters are stored as one JSON string. Brand, baud rate and port are
            // only restored when the string is present and deserializes to a non-null object.
            // Otherwise the field defaults stay in place.
            var weigthParam = BusinessDataCache.Cache.GlobalConfigStringValue("SteelyardDeviceParameter");
            if (!weigthParam.IsNullOrWhiteSpace())
            {
                var param = JsonUtils.Deserialize<SteelyardParam>(weigthParam);
                if (param != null)
                {
                    // The enum's ToString yields the member name. That is the same form the brands
                    // items use as their Value, so the dropdown can show the saved brand.
                    steelyardBrand = param.Name.ToString();
                    // Turns the stored integer back into the dropdown's string form. For example,
                    // a saved Baud of 9600 becomes "9600" and matches the list entry.
                    baudRate = param.Baud.ToStr();
                    devicePath = param.Port;
                }
            }
            // The base initialization runs after the fields are loaded, so anything it triggers
            // sees the restored settings.
            await base.OnInitializedAsync();
        }


        /// <summary>
        /// Loaded from and saved under its own config key, apart from the JSON device parameters.
        /// </summary>
        private bool weightContinue;

        /// <summary>
        /// Serial device path chosen from the list returned by DeviceManager. Both Save and Test
        /// pass it on as the port.
        /// </summary>
        private string devicePath;

        /// <summary>
        /// Assigned once in OnInitializedAsync. It is read only by the device-path dropdown, which
        /// is rendered only after enabled has been loaded.
        /// </summary>
        private IEnumerable<SelectedItem> serialDeviceList;

        /// <summary>
        /// Always writes the enable flag. The brand, port, baud and continuous-weighing values are
        /// written only when the scale is enabled. Switching the scale off therefore leaves the
        /// previously saved device parameters in the store. The success message is shown in both
        /// cases.
        /// </summary>
        private async Task Save()
        {
            await BusinessDataCache.Cache.SaveConfig("steelyard", "SteelyardEnable", enabled ? "1" : "0");
            if (enabled)
            {
                await BusinessDataCache.Cache.SaveConfig("steelyard", "enableWeightContinue", weightContinue ? "1" : "0");
                SteelyardParam param = new SteelyardParam();
                // steelyardBrand must be a SteelyardBrandEnum member name, because Enum.Parse
                // throws otherwise. The dropdown and the loaded value only supply such names.
                param.Name = (SteelyardBrandEnum)Enum.Parse(typeof(SteelyardBrandEnum), steelyardBrand);
                param.Port = devicePath;
                // 9600 is passed to ToInt here, the same value baudRate starts at. A baud string
                // such as "38400" is stored as 38400.
                param.Baud = baudRate.ToInt(9600);
                // The Rate value is fixed at 200 on every save. It is not editable on this page.
                param.Rate = 200;
                // All device settings are serialized into one JSON value. OnInitializedAsync reads
                // the same key back with JsonUtils.Deserialize.
                await BusinessDataCache.Cache.SaveConfig("steelyard", "SteelyardDeviceParameter", JsonUtils.Serialize(param));
            }
            await AlertDialog.ShowInfoMessage("保存成功！");
        }

        /// <summary>
        /// 测试识别连接
        /// </summary>
        /// <returns></returns>
        private async Task Test()
        {
            // A device path is required before any probing starts. Without one the method shows an
            // error and returns before the loading overlay appears.
            if (devicePath.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("请选择设备地址");
                return;
            }

            // The whole probe runs inside InvokeInLoading with a waiting message. Most branches
            // take one to several seconds because of fixed delays.
            await InvokeInLoading(async () =>
             {
                 // Local copies of the port and baud strings taken at the start of the test. Most
                 // branches use param built from them. One branch opens the port from these copies
                 // directly.
                 string port = devicePath;
                 string baud = baudRate;
                 SteelyardParam param = new SteelyardParam();
                 param.Name = (SteelyardBrandEnum)Enum.Parse(typeof(SteelyardBrandEnum), steelyardBrand);
                 param.Port = port;
                 // Unlike Save, ToInt is called here without an argument.
                 param.Baud = baud.ToInt();
                 // Most brand branches follow one pattern. Each stops the shared weighing engine,
                 // waits, subscribes a handler that sets a success flag when a reply matches, and
                 // opens a fresh port with a brand-specific reader. Some send a probe byte, and
                 // each then waits a fixed time, checks the flag and shows the result. The finally
                 // block closes the port and restarts the engine even when the probe fails or
                 // throws.
                 switch (param.Name)
                 {
                     case SteelyardBrandEnum.Precia:
                         var serialPort1 = new SerialPortExtension();
                         try
                         {
                             // The shared weighing engine is stopped first, and the one-second
                             // wait that follows gives it time to let go of the serial device
                             // before this method opens the same port.
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             // The handler only records that a reply arrived. Any non-empty chunk
                             // counts as success in this branch. The flag is read once after the
                             // delays, so data arriving after that check does not change the
                             // result.
                             serialPort1.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                  if (receivedBytes.Length != 0)
                                  {
                                      isSucc = true;
                                  }
                              };
                             // Open's result decides between the connection check and the
                             // port-open failure message.
                             if (serialPort1.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PS1XReader))
                             {
                                 // This branch waits six seconds after opening before it sends its
                                 // single probe byte. It then allows 200 ms for a reply before it
                                 // reads the flag.
                                 await Task.Delay(6000);
                                 serialPort1.Send(new byte[] { 0x05 });
                                 await Task.Delay(200);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             // In this branch an exception is only logged, with no dialog. The
                             // finally block still closes the port and restarts the engine.
                             LogUtil.Error(ex, "顶尖PS1X测试异常");
                         }
                         finally
                         {
                             // Closing the port and restarting the engine sit in finally so the
                             // regular weighing engine comes back whichever way the test ends.
                             serialPort1.Close();
                             serialPort1 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     case SteelyardBrandEnum.顶尖PBX一秤主动发:
                         var serialPort14 = new SerialPortExtension();
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             serialPort14.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                             {
                                 byte[] receivedBytes = args.ReceivedBytes;
                                 LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                 if (receivedBytes.Length != 0)
                                 {
                                     // No probe is sent in this branch. Success depends on a
                                     // received chunk that contains byte value 1 or byte value 4
                                     // anywhere in it.
                                     if (receivedBytes.Contains<byte>(1) || receivedBytes.Contains<byte>(4))
                                     {
                                         isSucc = true;
                                     }
                                 }
                             };
                             if (serialPort14.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PBXReader))
                             {
                                 // The check only waits 400 ms after opening, so a reply has to
                                 // arrive within that window without any request.
                                 await Task.Delay(400);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             LogUtil.Error(ex, "顶尖PBX一秤主动发");
                         }
                         finally
                         {
                             serialPort14.Close();
                             serialPort14 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     case SteelyardBrandEnum.迪宝G系列:
                         var serialPort16 = new SerialPortExtension();
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             serialPort16.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                  // Success here needs a non-empty chunk containing byte value
                                  // 119. Nothing is sent, and the flag is checked 500 ms after
                                  // opening.
                                  if (receivedBytes.Length != 0 && receivedBytes.Contains<byte>(119))
                                  {
                                      isSucc = true;
                                  }
                              };
                             if (serialPort16.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHDBReader))
                             {
                                 await Task.Delay(500);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             LogUtil.Error(ex, "测试大华地磅系列连接异常");
                         }
                         finally
                         {
                             serialPort16.Close();
                             serialPort16 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     case SteelyardBrandEnum.DeBaoUIp67:
                         var serialPort23 = new SerialPortExtension();
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             serialPort23.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                  if (receivedBytes.Length != 0)
                                  {
                                      isSucc = true;
                                  }
                              };
                             // This branch opens the port with no reader argument, while the other
                             // branches pass a reader from SteelyardReadUtil.
                             if (serialPort23.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", null))
                             {
                                 await Task.Delay(6000);
                                 // After the six-second wait a single probe byte of value 36 is
                                 // sent. Any non-empty reply within 200 ms counts as success.
                                 serialPort23.Send(new byte[] { (byte)36 });
                                 await Task.Delay(200);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             LogUtil.Error(ex, "迪宝G系列测试异常");
                         }
                         finally
                         {
                             serialPort23.Close();
                             serialPort23 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     // Two enum members share this branch and probe in the same way.
                     case SteelyardBrandEnum.大华ACS一A系列:
                     case SteelyardBrandEnum.大华ACS一30Ab:
                         var serialPort15 = new SerialPortExtension();
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             serialPort15.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                  if (receivedBytes.Length != 0)
                                  {
                                      // A chunk counts only if it contains both byte 10 and byte
                                      // 13. The two values need not be adjacent or in order, and
                                      // they must arrive in the same event.
                                      if (receivedBytes.Contains<byte>(10) && receivedBytes.Contains<byte>(13))
                                      {
                                          isSucc = true;
                                      }
                                  }
                              };
                             if (serialPort15.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader))
                             {
                                 await Task.Delay(500);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             LogUtil.Error(ex, "测试大华ACS一A系列连接异常");
                         }
                         finally
                         {
                             serialPort15.Close();
                             serialPort15 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     case SteelyardBrandEnum.DHACS1A_A30Ab:
                         var serialPort17 = new SerialPortExtension();
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             serialPort17.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                  if (receivedBytes.Length != 0)
                                  {
                                      if (receivedBytes.Contains<byte>(10) && receivedBytes.Contains<byte>(13))
                                      {
                                          isSucc = true;
                                      }
                                  }
                              };
                             if (serialPort17.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader))
                             {
                                 // Same acceptance rule as the shared branch above, but the window
                                 // before the flag is checked is 800 ms instead of 500 ms.
                                 await Task.Delay(800);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             LogUtil.Error(ex, "测试大华ACS一30Ab连接异常");
                         }
                         finally
                         {
                             serialPort17.Close();
                             serialPort17 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     case SteelyardBrandEnum.大华TCS一300Ab:
                         var serialPort22 = new SerialPortExtension();
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             serialPort22.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                  if (receivedBytes.Length != 0)
                                  {
                                      if (receivedBytes.Contains<byte>(10) && receivedBytes.Contains<byte>(13))
                                      {
                                          isSucc = true;
                                      }
                                  }
                              };
                             if (serialPort22.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader))
                             {
                                 // Passive check with the same byte rule, waiting 800 ms for the
                                 // scale to send on its own.
                                 await Task.Delay(800);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             LogUtil.Error(ex, "测试大华TCS一300Ab连接异常");
                         }
                         finally
                         {
                             serialPort22.Close();
                             serialPort22 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     case SteelyardBrandEnum.顶尖PBX:
                     // Two enum members share this branch. A success here means the first byte of
                     // some received chunk is 1.
                     case SteelyardBrandEnum.DHKeHu:
                         var serialPort8 = new SerialPortExtension();
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             serialPort8.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                  if (receivedBytes.Length != 0 && receivedBytes[0] == 1)
                                  {
                                      isSucc = true;
                                  }
                              };
                             if (serialPort8.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PBXReader))
                             {
                                 // The probe byte is sent right after opening, with no settling
                                 // delay, and the flag is read 200 ms later.
                                 serialPort8.Send(new byte[] { 17 });
                                 await Task.Delay(200);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             LogUtil.Error(ex, $"{param.Name}测试异常");
                         }
                         finally
                         {
                             serialPort8.Close();
                             serialPort8 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     case SteelyardBrandEnum.大华ACS:
                         var serialPort13 = new SerialPortExtension();
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             serialPort13.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                  // The acceptance rule checks only the first byte of a chunk,
                                  // which must be 2. A reply split so that another byte arrives
                                  // first does not count.
                                  if (receivedBytes.Length != 0 && receivedBytes[0] == 2)
                                  {
                                      isSucc = true;
                                  }
                              };
                             if (serialPort13.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHACSReader))
                             {
                                 // One probe byte is sent right after opening, then a 200 ms
                                 // window before the check.
                                 serialPort13.Send(new byte[] { 0x50 });
                                 await Task.Delay(200);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             LogUtil.Error(ex, "大华ACS测试异常");
                         }
                         finally
                         {
                             serialPort13.Close();
                             serialPort13 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     case SteelyardBrandEnum.耐克斯ADSP:
                         var serialPort7 = new SerialPortExtension();
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             serialPort7.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                  // Success needs a chunk whose first byte is 1, sent in reply to
                                  // the probe written after Open.
                                  if (receivedBytes.Length != 0 && receivedBytes[0] == 1)
                                  {
                                      isSucc = true;
                                  }
                              };
                             if (serialPort7.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.ADSPReader))
                             {
                                 serialPort7.Send(new byte[] { 0x13 });
                                 await Task.Delay(200);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             LogUtil.Error(ex, "耐克斯ADSP测试异常");
                         }
                         finally
                         {
                             serialPort7.Close();
                             serialPort7 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     case SteelyardBrandEnum.凯士PRPLUS216:
                     case SteelyardBrandEnum.凯士PRPLUS404:
                         // This branch asks the user to clear the scale and confirm first, before
                         // the engine is stopped. Its success comes from whole weight frames
                         // rebuilt from chunks, not from a single reply byte.
                         await AlertDialog.ShowConfirm("请先移除秤上物品，然后点确定，2秒后，放置物品", "操作提示");
                         var serialPort2 = new SerialPortExtension();
                         // Declared outside the try so the handler and the later check share it.
                         // It is set only when a rebuilt frame reaches the expected length.
                         bool isSucc1 = false;
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             // Accumulates bytes across receive events, because one frame can
                             // arrive in several chunks.
                             byte[] bytes = new byte[0];
                             serialPort2.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  var serialPortDateStr = BitConverter.ToString(receivedBytes, 0).Replace("-", string.Empty);
                                  var serialPortDate = BitConverter.ToString(receivedBytes);
                                  if (receivedBytes.Length == 0)
                                  {
                                  }
                                  else
                                  {
                                      // A chunk that begins with bytes 0x0A then 0x0D starts a new
                                      // frame. The buffer is reset to just that chunk, and its
                                      // length is not checked in this path.
                                      if (receivedBytes.Length > 1 && receivedBytes[0] == 0x0A && receivedBytes[1] == 0x0D)
                                      {
                                          bytes = new byte[0];
                                          bytes = bytes.Concat(receivedBytes).ToArray();
                                      }
                                      else
                                      {
                                          // Any other chunk is appended, and only then is the
                                          // total length compared with the frame size for the
                                          // selected model. For example, a 10-byte chunk that
                                          // starts a frame plus a 15-byte follow-up chunk makes 25
                                          // and counts for the first model. An exact match is
                                          // required, so a buffer that grows past the size does
                                          // not count until a new frame starts.
                                          bytes = bytes.Concat(receivedBytes).ToArray();
                                          if (param.Name == SteelyardBrandEnum.凯士PRPLUS216)
                                          {
                                              if (bytes.Length == 25)
                                              {
                                                  // The weight text fields are decoded from fixed
                                                  // offsets within the 25-byte frame. Success is set
                                                  // once the length matches.
                                                  var weightTemp = System.Text.Encoding.Default.GetString(bytes.Skip(2).Take(6).ToArray());
                                                  var weightTemp1 = System.Text.Encoding.Default.GetString(bytes.Skip(10).Take(6).ToArray());
                                                  var weight = System.Text.Encoding.Default.GetString(bytes.Skip(18).ToArray());
                                                  isSucc1 = true;
                                              }
                                          }
                                          else if (param.Name == SteelyardBrandEnum.凯士PRPLUS404)
                                          {
                                              // The second model's frame is 7 bytes long, and its
                                              // weight text starts at offset 2.
                                              if (bytes.Length == 7)
                                              {
                                                  var weightTemp = System.Text.Encoding.Default.GetString(bytes.Skip(2).Take(6).ToArray());
                                                  isSucc1 = true;
                                              }
                                          }
                                      }
                                  }
                              };
                             serialPort2.Open(port, baud.ToString(), "8", "1", "0", "None", param.Name == SteelyardBrandEnum.凯士PRPLUS216 ? SteelyardReadUtil.CasPRPLUS404Reader : SteelyardReadUtil.CasPRPLUS216Reader);
                             // Frames are collected for a fixed five seconds. That gives the user
                             // time to place an item after confirming, and the flag is read once
                             // at the end.
                             await Task.Delay(5000);
                             if (isSucc1)
                             {
                                 await AlertDialog.ShowInfoMessage("连接成功");
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("连接失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             // Unlike the other branches, this catch also shows an error dialog
                             // before logging, so the user sees that the check failed with an
                             // exception.
                             await AlertDialog.ShowErrorMessage("凯士PRPLUS检测异常");
                             LogUtil.Error(ex, "测试凯士PRPLUS连接秤异常");
                         }
                         finally
                         {
                             serialPort2.Close();
                             serialPort2 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     case SteelyardBrandEnum.DHIP67:
                         var serialPort20 = new SerialPortExtension();
                         try
                         {
                             WeightUtils.Instance.CloseEngine();
                             await Task.Delay(1000);
                             bool isSucc = false;
                             serialPort20.ReceiveDataEvent += delegate (object o, SerialPortEventArgs args)
                              {
                                  byte[] receivedBytes = args.ReceivedBytes;
                                  LogUtil.Info("测试接收到的操作指令返回数据:" + BitConverter.ToString(receivedBytes));
                                  LogUtil.Info("测试接收到的操作指令返回数据----------------------:" + receivedBytes);
                                  if (receivedBytes.Length != 0)
                                  {
                                      // Passive check: success needs a chunk containing byte value
                                      // 85 within 400 ms of opening.
                                      if (receivedBytes.Contains<byte>(85))
                                      {
                                          isSucc = true;
                                      }
                                  }
                              };
                             if (serialPort20.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader))
                             {
                                 await Task.Delay(400);
                                 if (isSucc)
                                 {
                                     await AlertDialog.ShowInfoMessage("连接成功");
                                 }
                                 else
                                 {
                                     await AlertDialog.ShowErrorMessage("连接失败");
                                 }
                             }
                             else
                             {
                                 await AlertDialog.ShowErrorMessage("端口打开失败");
                             }
                         }
                         catch (Exception ex)
                         {
                             LogUtil.Error(ex, "映拓一秤主动发");
                         }
                         finally
                         {
                             serialPort20.Close();
                             serialPort20 = null;
                             await Task.Delay(200);
                             await WeightUtils.Instance.StartEngine();
                         }
                         break;
                     // Reached by any enum member without a branch above, including None if Test
                     // is ever called with it. The user is told the model cannot be tested, and
                     // the engine is left untouched.
                     default:
                         await AlertDialog.ShowErrorMessage("未支持测试的型号");
                         break;
                 }
             }, null, null, "正在测试中，请稍候...");
        }
    }
}
