/*
 * Backs a settings page that shows and edits cashier options in three groups: general checkout
 * settings, advanced cashier settings and receipt printing options. Before the first render, the
 * page copies each option from the global config cache into a private field that the markup binds
 * to. Save turns every field back into a config entry, with true and false written as "1" and "0".
 * It then stores the entries group by group under "cashier_parameter_common",
 * "cashier_parameter_high" and "print_option_parameter". Two event handlers keep UI choices
 * consistent: one makes the user confirm the jin weighing unit, and one stops both member-lookup
 * defaults from staying on together.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages.Settings;

[Route("/setting-caishierparameter")]
public partial class CashierParameterSetting: Shared.BasePage
{
    /// <summary>
    /// 结账后自动关闭结账信息界面-开关
    /// </summary>
    public bool checkout_mode_enable;

    #region 常规设置

    /// <summary>
    /// 练习模式-开关
    /// </summary>
    private bool training_mode_enable;

    /// <summary>
    /// 关闭支付成功提示语音
    /// </summary>
    private bool close_paysuccess_voice;

    /// <summary>
    /// 点单列表显示商品条码
    /// </summary>
    private bool show_barcode_enable;

    /// <summary>
    /// 点单列表显示商品序号
    /// </summary>
    private bool show_orderno_enable;

    /// <summary>
    /// 结账后自动关闭结账信息界面-秒数
    /// </summary>
    private int checkout_number_value;

    /// <summary>
    /// 结账界面默认付全款
    /// </summary>
    private bool check_fullpay_enable;

    /// <summary>
    /// 允许找零金额大于100元
    /// </summary>
    private bool checkout_allow_change_amount_gt_100;

    /// <summary>
    /// These seven flags mirror the properties of ShiftOverTicket. They are not stored as separate
    /// keys: they are read from and written to one JSON string under the
    /// "shiftover_option_parameter" key. If that JSON does not deserialize to an object, all seven
    /// stay false.
    /// </summary>
    private bool saleProductPayEnable;
    private bool productCategoryPayEnable;
    private bool saleStylePayEnable;
    private bool linePayEnable;
    private bool cardPayEnable;
    private bool orderDiscountPayEnable;
    private bool smallChangeAmountEnable;

    /// <summary>
    /// 序号是否开启
    /// </summary>
    private bool tickets_number_enable;

    /// <summary>
    /// 小票序号打印位数
    /// </summary>
    private int tickets_number_digit;

    /// <summary>
    /// 序号从
    /// </summary>
    private int tickets_number_value = 1;

    #endregion

    #region 收银高级

    /// <summary>
    /// 电子秤商品数量单位
    /// </summary>
    private bool steelyard_unit_use_jin;

    /// <summary>
    /// 会员自动识别（系统自动识别手机号、扫码、卡号、卡面号、会员编号）
    /// </summary>
    private bool member_auto_judge_enable;

    /// <summary>
    /// 快捷盘点支持编辑数量
    /// </summary>
    private bool quick_inventory_edit_quanity;

    /// <summary>
    /// 默认为会员编号
    /// </summary>
    private bool judge_member_no_enable;

    /// <summary>
    /// 快捷盘点后重量自动打印标签
    /// </summary>
    private bool quick_inventory_print_quanity;

    /// <summary>
    /// 默认为手机号
    /// </summary>
    private bool judge_member_mobile_enable;

    /// <summary>
    /// 会员识别时，发送短信验证码，用于提醒会员核余额等信息
    /// </summary>
    private bool check_member_message_enable;

    /// <summary>
    /// 启用收银界面扫码支付
    /// </summary>
    private bool quick_scan_pay;

    /// <summary>
    /// 前台点击商品检测库存，不足则不允许添加到点单列表
    /// </summary>
    private bool add_product_check_stock;

    /// <summary>
    /// 包装签打印条码使用EAN13码
    /// </summary>
    private bool print_barcode_13;

    /// <summary>
    /// 前台选择商品时显示其它规格库存信息
    /// </summary>
    private bool show_productspec_stock;

    /// <summary>
    /// 称重商品扫码启用EAN13码校验
    /// </summary>
    private bool EAN13_last_num_check;

    /// <summary>
    /// 商品单独显示会员购买信息
    /// </summary>
    private bool member_buy_info_enable;

    /// <summary>
    /// 允许触屏开启搜索框
    /// </summary>
    private bool allow_touch_search_check;

    /// <summary>
    /// 允许小写字母助记码搜索商品
    /// </summary>
    private bool allow_lowercase_check;

    #endregion

    /// <summary>
    /// 商品信息
    /// </summary>
    [Inject]
    private BusinessDataService businessDataService { get; set; }

    #region 打印选项

    /// <summary>
    /// Print options, loaded by InitPrintParam and saved by SavePrintParam under the
    /// "print_option_parameter" group.
    /// </summary>
    private bool show_kg_enable;
    private bool show_discount_enable;
    private bool show_gift_enable;
    private bool not_print_qty_price_enable;
    private bool print_product_price_enable;
    private bool print_product_unit_enable;

    #endregion

    #region 构造函数、生命周期

    /// <summary>
    /// Loads all three groups synchronously from the cache, so the bound fields hold stored values
    /// before the first render. The return value comes from the base page's own initialization.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        // Only the general group is wrapped in a try/catch that reports errors. An exception
        // thrown in the advanced or print loaders goes straight out of initialization.
        InitCashierCommonParam();

        InitCashierHightParam();

        InitPrintParam();

        return base.OnInitializedAsync();
    }

    #endregion

    #region 用户事件处理

    /// <summary>
    /// 确认是否设置使用斤为称重单位
    /// </summary>
    /// <param name="isChecked"></param>
    /// <returns></returns>
    private async Task ConfirmSelectSteelyardUnitUseJin(bool isChecked)
    {
        // The confirmation appears only when the switch is turned on. Turning it off needs no
        // confirmation.
        if (isChecked)
        {
            var alertContent = "1、商品档案价格必须是市斤\n2、秤或条码单位必须是公斤\n3、仓库库存单位是市斤\n请确认是否勾选?";
            // The prompt lists three unit requirements: product prices and warehouse stock in jin,
            // and the scale or barcode unit in kilograms. The user must accept them before the
            // option stays on.
            var result = await AlertDialog.ShowConfirm(alertContent);
            // Any result other than Yes, including closing the dialog, sets the bound field back
            // to false.
            if (result != DialogResult.Yes)
            {
                steelyard_unit_use_jin = false;
                // A re-render is needed so the switch shows the reverted value. The field was
                // changed after an await in an event handler.
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Makes the member-number and mobile defaults exclusive when the user changes one of them.
    /// Example: with value 1 and both flags true, judge_member_no_enable becomes false. With value
    /// 2 and both true, judge_member_mobile_enable becomes false. If value is 1 but mobile is off,
    /// the else branch runs and clears mobile only when member-number is on.
    /// </summary>
    private async Task SetMemberJudgeType(int value)
    {
        if (value == 1 && judge_member_mobile_enable)
        {
            judge_member_no_enable = false;
        }
        else if (judge_member_no_enable)
        {
            judge_member_mobile_enable = false;
        }

        // The method has no real asynchronous work. Awaiting a completed task just returns at
        // once.
        await Task.CompletedTask;
    }

    #endregion

    #region 页面初始加载

    /// <summary>
    /// 初始化打印相关参数
    /// </summary>
    private void InitPrintParam()
    {
        // Each print flag is read by the same key that SavePrintParam writes, so each pair of load
        // and save calls must keep the same key string.
        show_kg_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("show_kg_enable");
        show_discount_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("show_discount_enable");
        show_gift_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("show_gift_enable");
        not_print_qty_price_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("not_print_qty_price_enable");
        print_product_price_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("print_product_price_enable");
        print_product_unit_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("print_product_unit_enable");
    }

    /// <summary>
    /// 高级参数显示
    /// </summary>
    private void InitCashierHightParam()
    {
        steelyard_unit_use_jin = BusinessDataCache.Cache.GlobalConfigBoolValue("steelyard_unit_use_jin");
        // Unlike the other advanced keys, member auto-judge passes true as a second argument to
        // the cache lookup.
        member_auto_judge_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("member_auto_judge_enable", true);
        quick_inventory_edit_quanity = BusinessDataCache.Cache.GlobalConfigBoolValue("quick_inventory_edit_quanity");
        judge_member_no_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("judge_member_no_enable");
        quick_inventory_print_quanity = BusinessDataCache.Cache.GlobalConfigBoolValue("quick_inventory_print_quanity");
        judge_member_mobile_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("judge_member_mobile_enable");
        check_member_message_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("check_member_message_enable");
        quick_scan_pay = BusinessDataCache.Cache.GlobalConfigBoolValue("quick_scan_pay");
        print_barcode_13 = BusinessDataCache.Cache.GlobalConfigBoolValue("print_barcode_13");
        add_product_check_stock = BusinessDataCache.Cache.GlobalConfigBoolValue("add_product_check_stock");
        show_productspec_stock = BusinessDataCache.Cache.GlobalConfigBoolValue("show_productspec_stock");
        EAN13_last_num_check = BusinessDataCache.Cache.GlobalConfigBoolValue("EAN13_last_num_check");
        member_buy_info_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("member_buy_info_enable");
        allow_touch_search_check = BusinessDataCache.Cache.GlobalConfigBoolValue("allow_touch_search_check");
        allow_lowercase_check = BusinessDataCache.Cache.GlobalConfigBoolValue("allow_lowercase_check");
    }

    /// <summary>
    /// 常规参数显示
    /// </summary>
    private void InitCashierCommonParam()
    {
        // If any read here throws, fields already assigned keep their loaded values. The rest keep
        // their field defaults, and an error message is shown instead of failing the page.
        try
        {
            close_paysuccess_voice = BusinessDataCache.Cache.GlobalConfigBoolValue("close_paysuccess_voice");
            training_mode_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("training_mode_enable");
            show_barcode_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("show_barcode_enable");
            // Full-pay-by-default also passes true as a second argument, like
            // member_auto_judge_enable.
            check_fullpay_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("check_fullpay_enable", true);
            tickets_number_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("tickets_number_enable");
            show_orderno_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("show_orderno_enable");
            // Digit count and start number are loaded only when ticket numbering is on. Otherwise
            // they stay at 0 and 1, from the field initializers.
            if (tickets_number_enable)
            {
                tickets_number_digit = BusinessDataCache.Cache.GlobalConfigStringValue("tickets_number_digit").ToInt();
                tickets_number_value = BusinessDataCache.Cache.GlobalConfigStringValue("tickets_number_value").ToInt();
            }

            // The auto-close seconds value is read only when the auto-close switch is on. If the
            // switch is off, checkout_number_value keeps its default of 0.
            checkout_mode_enable = BusinessDataCache.Cache.GlobalConfigBoolValue("checkout_mode_enable");
            if (checkout_mode_enable)
            {
                checkout_number_value = BusinessDataCache.Cache.GlobalConfigIntValue("checkout_number_value");
            }

            checkout_allow_change_amount_gt_100 = BusinessDataCache.Cache.GlobalConfigBoolValue("checkout_allow_change_amount_gt_100");

            // The shift-over options are kept as one JSON string. It is deserialized into a
            // ShiftOverTicket, and its flags are copied into the seven matching fields.
            var optionStr = BusinessDataCache.Cache.GlobalConfigStringValue("shiftover_option_parameter");
            var overTicket = JsonUtils.Deserialize<ShiftOverTicket>(optionStr);
            if (overTicket is not null)
            {
                saleProductPayEnable = overTicket.SaleProductPayEnable;
                productCategoryPayEnable = overTicket.ProductCategoryPayEnable;
                saleStylePayEnable = overTicket.SaleStylePayEnable;
                linePayEnable = overTicket.LinePayEnable;
                cardPayEnable = overTicket.CardPayEnable;
                orderDiscountPayEnable = overTicket.OrderDiscountPayEnable;
                smallChangeAmountEnable = overTicket.SmallChangeAmountEnable;
            }
        }
        catch (Exception ex)
        {
            // Shows the exception message after a fixed prefix. The call is not awaited, so
            // initialization continues without waiting for the dialog.
            AlertDialog.ShowErrorMessage("常规收银参数显示发生异常:" + ex.Message);
        }
    }

    #endregion

    #region 保存设置

    /// <summary>
    /// Saves the groups in a fixed order: general, advanced, print. Each step is awaited, so an
    /// exception in one step skips the later groups and the success message.
    /// </summary>
    public async Task Save()
    {
        await SaveCashierCommonParam();

        await SaveCashierHightParam();

        await SavePrintParam();

        // Reached only after all three SaveConfig calls have completed without throwing.
        await AlertDialog.ShowInfoMessage("保存成功");
    }

    /// <summary>
    /// 保存常规选项卡
    /// </summary>
    /// <returns></returns>
    private async Task SaveCashierCommonParam()
    {
        var configs = new List<Config>();
        // Every entry in this method uses the "cashier_parameter_common" group, and the same group
        // name is passed to SaveConfig. A new key added here should use the same group so it is
        // saved with the others.
        var configCloseVoice = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "close_paysuccess_voice", close_paysuccess_voice ? "1" : "0");
        configs.Add(configCloseVoice);
        var configTraining = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "training_mode_enable", training_mode_enable ? "1" : "0");
        configs.Add(configTraining);
        var configBarcode = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "show_barcode_enable", show_barcode_enable ? "1" : "0");
        configs.Add(configBarcode);
        var configCheck = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "check_fullpay_enable", check_fullpay_enable ? "1" : "0");
        configs.Add(configCheck);
        var configTicketsNumberEnable = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "tickets_number_enable", tickets_number_enable ? "1" : "0");
        configs.Add(configTicketsNumberEnable);

        var configOrderNoEnable = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "show_orderno_enable", show_orderno_enable ? "1" : "0");
        configs.Add(configOrderNoEnable);

        var configCheckoutEnable = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "checkout_mode_enable", checkout_mode_enable ? "1" : "0");
        configs.Add(configCheckoutEnable);

        // The auto-close seconds are added on every save, whatever the auto-close switch is set
        // to. The ticket-number values below are treated differently.
        var checkoutNumberValue = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "checkout_number_value", checkout_number_value.ToStr());
        configs.Add(checkoutNumberValue);

        var configCleckoutAmountGt100 = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "checkout_allow_change_amount_gt_100", checkout_allow_change_amount_gt_100 ? "1" : "0");
        configs.Add(configCleckoutAmountGt100);


        // Digit count and start number go into the list only when numbering is on. When it is off,
        // the list passed to SaveConfig has no entries for those two keys.
        if (tickets_number_enable)
        {
            var configNumberDigit = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "tickets_number_digit", tickets_number_digit.ToStr());
            configs.Add(configNumberDigit);

            var configNumberValue = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "tickets_number_value", tickets_number_value.ToStr());
            configs.Add(configNumberValue);
        }

        // Packs the seven shift-over flags back into the same object shape InitCashierCommonParam
        // deserializes. Its JSON becomes one config value.
        var shiftOverTicket = new ShiftOverTicket
        {
            SaleProductPayEnable = this.saleProductPayEnable,
            ProductCategoryPayEnable = this.productCategoryPayEnable,
            SaleStylePayEnable = this.saleStylePayEnable,
            LinePayEnable = this.linePayEnable,
            CardPayEnable = this.cardPayEnable,
            OrderDiscountPayEnable = this.orderDiscountPayEnable,
            SmallChangeAmountEnable = this.smallChangeAmountEnable,
        };
        // The key must match the one InitCashierCommonParam reads, or the shift-over options will
        // not load back.
        var shiftOverTicket_config = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_common", "shiftover_option_parameter", JsonUtils.Serialize(shiftOverTicket));
        configs.Add(shiftOverTicket_config);

        // The training-mode check below runs after this await. That way it reads the global config
        // cache after SaveConfig has returned, not the local field.
        await SettingBusiness.Instance.SaveConfig(configs, "cashier_parameter_common");

        //是否开启练习模式
        if (BusinessDataCache.Cache.GlobalConfigBoolValue("training_mode_enable"))
        {
            // Sets the shared cashier menu mode for the rest of the app. Each branch also writes a
            // log line recording the new state.
            BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.练习模式;
            LogUtil.Info("练习模式已开启！");
        }
        else
        {
            BusinessConsts.CashierMenuItemMode = CashierMenuItemModeEnum.CashierMode;
            LogUtil.Info("练习模式已关闭！");
        }
    }

    /// <summary>
    /// 高级选项卡--保存
    /// </summary>
    /// <returns></returns>
    private async Task SaveCashierHightParam()
    {
        var configs = new List<Config>();

        // Every advanced flag is written as "1" or "0" under "cashier_parameter_high". Each key
        // name matches the one InitCashierHightParam reads.
        var steelyardUseJinconfig = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "steelyard_unit_use_jin", steelyard_unit_use_jin ? "1" : "0");
        configs.Add(steelyardUseJinconfig);
        var memberAudoConfig = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "member_auto_judge_enable", member_auto_judge_enable ? "1" : "0");
        configs.Add(memberAudoConfig);
        var quickInventoryEditQuanity = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "quick_inventory_edit_quanity", quick_inventory_edit_quanity ? "1" : "0");
        configs.Add(quickInventoryEditQuanity);
        var judgeMemberNoConfig = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "judge_member_no_enable", judge_member_no_enable ? "1" : "0");
        configs.Add(judgeMemberNoConfig);
        var quickInventoryQuanityPrint = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "quick_inventory_print_quanity", quick_inventory_print_quanity ? "1" : "0");
        configs.Add(quickInventoryQuanityPrint);
        var judgeMemberMobileConfig = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "judge_member_mobile_enable", judge_member_mobile_enable ? "1" : "0");
        configs.Add(judgeMemberMobileConfig);
        var checkMemberMessageConfig = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "check_member_message_enable", check_member_message_enable ? "1" : "0");
        configs.Add(checkMemberMessageConfig);
        var quickScanPayConfig = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "quick_scan_pay", quick_scan_pay ? "1" : "0");
        configs.Add(quickScanPayConfig);
        var addCheckStockConfig = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "add_product_check_stock", add_product_check_stock ? "1" : "0");
        configs.Add(addCheckStockConfig);
        var printBarCode13 = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "print_barcode_13", print_barcode_13 ? "1" : "0");
        configs.Add(printBarCode13);
        var showProductSpecStock = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "show_productspec_stock", show_productspec_stock ? "1" : "0");
        configs.Add(showProductSpecStock);
        var EAN13LastNumCheck = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "EAN13_last_num_check", EAN13_last_num_check ? "1" : "0");
        configs.Add(EAN13LastNumCheck);
        var memberBuyInfoEnable = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "member_buy_info_enable", member_buy_info_enable ? "1" : "0");
        configs.Add(memberBuyInfoEnable);
        var allowTouchSearchCheck = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "allow_touch_search_check", allow_touch_search_check ? "1" : "0");
        configs.Add(allowTouchSearchCheck);
        var allowLowercaseCheck = BusinessDataCache.Cache.BuildConfigValue("cashier_parameter_high", "allow_lowercase_check", allow_lowercase_check ? "1" : "0");
        configs.Add(allowLowercaseCheck);

        // The whole advanced group is stored in one call after all fifteen flags have been
        // collected.
        await SettingBusiness.Instance.SaveConfig(configs, "cashier_parameter_high");
    }

    /// <summary>
    /// 保存打印选项卡
    /// </summary>
    /// <returns></returns>
    private async Task SavePrintParam()
    {
        var configs = new List<Config>();

        // Print flags are collected under "print_option_parameter", using the same keys
        // InitPrintParam reads.
        var cfgKgEnable = BusinessDataCache.Cache.BuildConfigValue("print_option_parameter", "show_kg_enable", show_kg_enable ? "1" : "0");
        configs.Add(cfgKgEnable);

        var cfgDiscountEnable = BusinessDataCache.Cache.BuildConfigValue("print_option_parameter", "show_discount_enable", show_discount_enable ? "1" : "0");
        configs.Add(cfgDiscountEnable);

        var cfgGiftEnable = BusinessDataCache.Cache.BuildConfigValue("print_option_parameter", "show_gift_enable", show_gift_enable ? "1" : "0");
        configs.Add(cfgGiftEnable);

        var cfgNotPrintQtyPriceEnable = BusinessDataCache.Cache.BuildConfigValue("print_option_parameter", "not_print_qty_price_enable", not_print_qty_price_enable ? "1" : "0");
        configs.Add(cfgNotPrintQtyPriceEnable);

        var cfgPriceEnable = BusinessDataCache.Cache.BuildConfigValue("print_option_parameter", "print_product_price_enable", print_product_price_enable ? "1" : "0");
        configs.Add(cfgPriceEnable);

        var cfgUnitEnable = BusinessDataCache.Cache.BuildConfigValue("print_option_parameter", "print_product_unit_enable", print_product_unit_enable ? "1" : "0");
        configs.Add(cfgUnitEnable);

        // Last of the three group saves. When it returns, Save shows its success message.
        await SettingBusiness.Instance.SaveConfig(configs, "print_option_parameter");
    }

    #endregion
}
