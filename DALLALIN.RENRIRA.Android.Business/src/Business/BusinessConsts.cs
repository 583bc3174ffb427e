/*
 * Holds the process-wide constants and static state that the point-of-sale business layer shares.
 * It defines config group and key names, colon-style message topics, payment mode codes, colour
 * strings, file paths and print template names. Session facts such as tenant, store, POS number
 * and app key are computed on each read from BusinessDataCache.Cache.Authc, and each falls back to
 * string.Empty. Worker, shift and member are plain static slots that other code sets. The small
 * helper methods read boolean or integer config from BusinessDataCache.Cache.
 * EnablePrintPackageLabel is a stored flag that only changes when RefreshEnablePrintPackageLabel
 * runs.
 */
using Microsoft.Maui;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using System;
using System.Collections.Generic; 
using System.IO; 
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// Being a static class, every member lives once per process, so a value set on one screen is
    /// seen by all others. Values marked const are compiled into each assembly that uses them, so
    /// changing one means rebuilding those assemblies. Values marked static are read at run time
    /// instead.
    /// </summary>
    public static class BusinessConsts
    {
        /// <summary>
        /// Declared static rather than const, so the limit can be reassigned while the app runs and
        /// readers always see the current value.
        /// </summary>
        public static int ShortcutMaxCount = 11 ;
        
        /// <summary>
        /// 显示商品规格库存
        /// </summary>
        public static string SHOW_PRODUCTSPEC_STOCK = "show_productspec_stock";
        public static string DEFAULT_EMPTY_CHAR = "-";//商品货号默认为“-”  
        public static int SalesType = 1;
        /// <summary>
        /// 优惠卷刷新
        /// </summary>
        public const string COUPON_REFRESH = "coupon:refresh";
        /// <summary>
        /// 菜单变更通知
        /// </summary>
        public const string MENU_CHANGED_NOTIFY = "menu:changed";
        /// <summary>
        /// These topic strings are matched by their exact text. Editing the text of one changes the
        /// identifier that every sender and receiver using this constant compares against.
        /// </summary>
        public const string PRODUCT_CHANGE = "product:change";
        public const string TAKE_OUT_PRODUCT_CHANGE = "takeoutProduct:change";
        public const string CASHIER_MENU_ACTION = "cashier:menuaction";

        /// <summary>
        /// Backing counter for NextPayNoSuffix. It holds the last suffix handed out, not the next
        /// one, and starts at 0 so the first read returns 1.
        /// </summary>
        private static int _lastPayNoSuffix = 0;
     
        /// <summary>
        /// Each read of this getter advances the shared counter, so even a log line or a debugger
        /// watch consumes a value. Trace from start: reads return 1, 2, …, 50, then 0, then 1
        /// again. Values stay in the range 0 to 50, which gives 51 distinct suffixes per cycle.
        /// </summary>
        public static int NextPayNoSuffix
        {
            get
            {
                // At exactly 50 the counter resets to 0 instead of incrementing, which keeps the
                // result from ever passing 50. A counter already at 50 therefore yields 0 on the
                // next read.
                if (_lastPayNoSuffix == 50)
                {
                    _lastPayNoSuffix = 0;
                }
                else
                {
                    _lastPayNoSuffix++;
                }
                return _lastPayNoSuffix;
            }
        }


        public static bool IsUseVelviNix { get; set; } = false;
        /// <summary>
        /// 后台接口地址（签名请求）；启动时可改
        /// </summary>
        public static string ApiUrl { get; set; } = "https://api.backend.example/router/rest";
        /// <summary>
        /// 后台扩展接口地址（registextend、ruok，不签名）
        /// </summary>
        public static string ApiUrlExtend { get; set; } = "https://api.backend.example/router/extend";
        /// <summary>
        /// 后台文件上传地址
        /// </summary>
        public static string ApiUploadUrl { get; set; } = "https://api.backend.example/router/upload";
        /// <summary>
        /// 班次状态：未交班
        /// </summary>
        public const int SHIFT_STATUS_0 = 0;
        public const string CARD_PAY_RSA_PUBLICKKEY = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCbDALFcsZ4HY4W6SFnMp54wSkI38bykero6P3wn+yypS7icSRxE1yFvXlhsU4GzQbRm6W+7xc9TVA7s9DA+3vkVrj7IKRsVxcL4rFVhWXt2XyYTYmWZKJI2zoVafQF1qeo6QO/CIkdt3zyyXYCggKSCX/65yFYD3gTYbN+QyiFBQIDAQAB";

        /*Aisteelyard有关*/
        public const string AISteelyard_Inited = "AISteelyard_Inited";
        public const string AISteelyard_RecognizeResult = "AISteelyard_RecognizeResult";
        /// <summary>
        /// 一步购物有关的常量定义
        /// </summary>
        public const string GUESTSHOW_GROUP = "guestshow";
        /// <summary>
        /// The GROUP name, an ENABLE key and a PARAMETER key form one triple. The same pattern
        /// repeats below for the vice screen, cash box, HID, scale, ticket printer, card reader,
        /// hot-selling and product style settings.
        /// </summary>
        public const string GUESTSHOW_ENABLE = "guestshowEnable";
        public const string GUESTSHOW_PARAMETER = "guestshowParameter";

        /// <summary>
        /// Topic names in the same colon form as the other notification constants. A receiver must
        /// use the same constant as the sender to match.
        /// </summary>
        public const string VICE_ORDER_NOTIFY = "vice:order";
        public const string SECONDARY_SETTING_NOTIFY = "secondary:setting";

        #region business
        /// <summary>
        /// 总店编号 
        /// </summary>
        public const string HQSTORE_NO = "0000";

        /// <summary>
        /// 应用键（PMS）
        /// </summary>
        public const string APP_SIGN = "estore";

        /// <summary>
        /// 终端类型
        /// </summary>
        public const string TERMINAL_TYPE_POS = "android_pos";
        /// <summary>
        /// 现金支付方式
        /// </summary>
        public const string PAYMODE_CODE_CASH = "01";
        /// <summary>
        /// 刷卡支付方式
        /// </summary>
        public const string PAYMODE_CODE_CARD = "02";
        /// <summary>
        /// 转账支付方式
        /// </summary>
        public const string PAYMODE_CODE_BANK = "03";
        /// <summary>
        /// 支付宝支付方式
        /// </summary>
        public const string PAYMODE_CODE_ALIPAY = "04";
        /// <summary>
        /// 微信支付方式
        /// </summary>
        public const string PAYMODE_CODE_WEIXIN = "05";

        /// <summary>
        /// 抹零支付方式
        /// </summary>
        public const string PAYMODE_CODE_MALING = "06";
        /// <summary>
        /// Unlike the numeric PAYMODE_CODE values around it, this is label text rather than a code.
        /// Comparing it against a pay mode code will never match.
        /// </summary>
        public const string PAYMODE_MALING_HAND = "手工抹零";

        /// <summary>
        /// 优惠券支付方式
        /// </summary>
        public const string PAYMODE_CODE_COUPON = "07";
      
        /// <summary>
        /// 积分支付方式
        /// </summary>
        public const string PAYMODE_CODE_POINTPAY = "08";
        /// <summary>
        /// 云闪付支付方式
        /// </summary>
        public const string PAYMODE_CODE_YUNSHANFU = "09";
        /// <summary>
        /// 扫码通用付
        /// </summary>
        public const string PAYMODE_CODE_SCANPAY = "0405";
       /// <summary>
       /// 礼品卡支付方式
       /// </summary>
        public const string PAYMODE_CODE_GIFTCARD = "10";
        /// <summary>
        /// 会员零钱支付方式
        /// </summary>
        public const string PAYMODE_CODE_MEMBER_SMALL_CHANGE = "11";
        /// <summary>
        /// 必须要收款的支付方式
        /// </summary>
        public static readonly List<string> NEED_PAY_MODE_NOS = new List<string> { BusinessConsts.PAYMODE_CODE_CARD, BusinessConsts.PAYMODE_CODE_ALIPAY, BusinessConsts.PAYMODE_CODE_WEIXIN, BusinessConsts.PAYMODE_CODE_YUNSHANFU, BusinessConsts.PAYMODE_CODE_SCANPAY };
        #endregion

        


        /// <summary>
        /// 系统配置-业务
        /// </summary>
        public const string GROUP_BUSINESS = "business";
        /// <summary>
        /// EnabledColorSize reads the colour/size key under this group through GetConfigIntValue
        /// and treats only the integer 1 as on. Any other number, such as 0 or 2, counts as off.
        /// </summary>
        public const string GROUP_SYSTEM_DEFAULT = "system_default";
        //商品集尺码 1是开启
        public const string GROUP_SYSTEM_DEFAULT_KEY_ENABLE_COLORANDSIZE = "system_default_enable_colorsize";
        /* --------------------------------主页参数配置 start-------------------------------*/
        /// <summary>
        /// 订单号,
        /// </summary>
        public const string ORDER_NO = "order_no";
        /// <summary>
        /// 流水号,
        /// </summary>
        public const string TRADE_NO = "trade_no";
        /// <summary>
        /// 支付单号,
        /// </summary>
        public const string PAY_NO = "pay_no";
        /// <summary>
        /// 批发单号,
        /// </summary>
        public const string BATCH_NO = "batch_no";
        /// <summary>
        /// 班次单号,
        /// </summary>
        public const string SHIFT_NO = "shift_no";
        /// <summary>
        /// 充值单号,
        /// </summary>
        public const string RECHARGE_NO = "recharge_no";
        /// <summary>
        /// 寄存单号,
        /// </summary>
        public const string DEPOSIT_NO = "deposit_no";
        /// <summary>
        /// 寄存批次流水号,
        /// </summary>
        public const string DEPOSIT_BATCBNO = "deposit_batch_no";
        /// <summary>
        /// 包装标签模板,
        /// </summary>
        public const string PACKAGE_LABEL_TEMPLATE = "package_label_template";
        /// <summary>
        /// 价格标签模板,
        /// </summary>
        public const string PRICE_LABEL_TEMPLATE = "price_label_template";
        /// <summary>
        /// 价签打印机配置,
        /// </summary>
        public const string PRICE_LABEL_PRINTER = "price_label_printer";
        /// <summary>
        /// 水果标签模板,
        /// </summary>
        public const string WATER_LABEL_TEMPLATE = "water_label_template";
        /// <summary>
        /// 処打单号,
        /// </summary>
        public const string CHUDA_LABEL_TEMPLATE = "chuda_label_template";
        /// <summary>
        /// "租户状态",
        /// </summary>
        public const string TENANT_STATUS = "tenant_status";
        /// <summary>
        /// "拣货单号",
        /// </summary>
        public const string PICKING_LABEL_TEMPLATE = "picking_label_template";
        /// <summary>
        /// "系统本地时间",
        /// </summary>
        public const string SYSTEM_DATETIME = "system_datetime";

        /// <summary>
        /// Key text shared with the other system parameter names in this block. Being const, its
        /// value is fixed into every caller at build time.
        /// </summary>
        public const string SYSTEM_PARAM = "system_param";

        /* ************主页静态参数配置 end ***********/


        /* --------------------------------主页布局配置 start-------------------------------*/
        /*************主页静态参数配置 start ************/
        /// <summary>
        /// 主页布局配置,
        /// select *from system_param where `group` ="layout_main";
        /// </summary>
        public const string GROUP_CASHIER_PARAMETER_HIGH = "cashier_parameter_high";//老系统单机
        /// <summary>
        /// Kept beside GROUP_CASHIER_PARAMETER_HIGH in the same key block, with the same trailing
        /// note as that group.
        /// </summary>
        public const string CHECKOUT_OPENTABLEFORM = "checkout_opentableform";//老系统单机
        public const string STEELYARD_UNIT_USE_JIN = "steelyard_unit_use_jin";
        public const string MEMBER_BUY_INFO_ENABLE = "member_buy_info_enable";
        /// <summary>
        /// 判别优惠券去掉万能会员
        /// </summary>
        public static string MEMBER_INFO_USED = "member:used";
        /// <summary>
        /// Boolean cashier switches. Where a helper method below reads one of these keys, it does
        /// so through GlobalConfigBoolValue.
        /// </summary>
        public const string CHECK_MEMBER_MESSAGE_ENABLE = "check_member_message_enable";
        public const string QUICK_INVENTORY_EDIT_QUANTIYT = "quick_inventory_edit_quanity";
        public const string QUICK_INVENTORY_PRINT_QUANTITY = "quick_inventory_print_quanity";
        /// <summary>
        /// These three, like MEMBER_INFO_USED, are static fields rather than const. They can be
        /// reassigned at run time, and callers read the current value instead of a copy taken at
        /// build time.
        /// </summary>
        public static string MEMBER_INFO_CHANGE = "member:change";
        public static string MEMBER_INFO_CHANGE2 = "member:change2";
        public static string SETTLE_ORDER_CHANGE = "orderPay:change";
        public const string MEMBER_AUTO_JUDGE_ENABLE = "member_auto_judge_enable";//member_judge_type,=1 时生效
        public const string JUDGE_MEMBER_NO_ENABLE = "judge_member_no_enable";//EDIT_MEMBER_NO_ENABLE 直接转为根据会员卡判别
        public const string JUDGE_MEMBER_MOBLIE_ENABLE = "judge_member_mobile_enable";

        /// <summary>
        /// Plain config key names. Their text values mix naming styles, so each one must be copied
        /// exactly wherever the stored key is compared.
        /// </summary>
        public const string ALLOW_LOWCASE_CHECK = "allow_lowercase_check";
        public const string ALLOW_TOUCH_SEARCH_CHECK = "allow_touch_search_check";
        public const string SHOW_PAYMODE_ENABLE = "show_paymode_enable";
        public const string ADD_PRODUCT_CHECK_STOCK = "add_product_check_stock";
        public const string QUICK_SCAN_PAY = "quick_scan_pay";

        public const string RESERVE_TASKBAR = "reserve_taskbar";
        public const string PRINT_BARCODE_13 = "print_barcode_13";
        public const string EAN13_LAST_NUM_CHECK = "EAN13_last_num_check";
        public const string DELETE_LOG_DAYS = "delete_log_days";
        /// <summary>
        /// Group name paired with GROUP_CASHIER_PARAMETER_HIGH above and carrying the same trailing
        /// note.
        /// </summary>
        public const string GROUP_CASHIER_PARAMETER_COMMON = "cashier_parameter_common";//老系统单机
        public const string TRAINING_MODE_ENABLE = "training_mode_enable";
        public const string CLOSE_PAYSUCCESS_VOICE = "close_paysuccess_voice";
        /// <summary>
        /// ShowBarcode reads this key with an explicit default of false, so an absent entry keeps
        /// barcodes hidden.
        /// </summary>
        public const string SHOW_BARCODE_ENABLE = "show_barcode_enable";

        public const string CHECKOUT_FULLPAY_ENABLE = "check_fullpay_enable";//快捷现金收款
        /// <summary>
        /// ShowOrderNo reads this key with an explicit default of false, so an absent entry keeps
        /// order numbers hidden.
        /// </summary>
        public const string SHOW_ORDERNO_ENABLE = "show_orderno_enable";
        /// <summary>
        /// The enable, digit and value keys for ticket numbering sit together so that related
        /// settings can be found by name.
        /// </summary>
        public const string TICKETS_NUMBER_ENABLE = "tickets_number_enable";
        public const string TICKETS_NUMBER_DIGIT = "tickets_number_digit";
        public const string TICKETS_NUMBER_VALUE = "tickets_number_value";
        public const string SHIFTOVER_OPTION_PARAMETER = "shiftover_option_parameter";
        /// <summary>
        /// The enable key and value key for checkout numbering sit together in the same way as the
        /// ticket-number keys above.
        /// </summary>
        public const string CHECKOUT_MODE_ENABLE = "checkout_mode_enable";
        public const string CHECKOUT_NUMBER_VALUE = "checkout_number_value";
        public const string CHECKOUT_ALLOW_CHANGE_AMOUNT_GT_100 = "checkout_allow_change_amount_gt_100";
        /// <summary>
        /// Group name for the print options. The show-kg, discount and gift keys that follow are
        /// read by the matching helper methods below.
        /// </summary>
        public const string GROUP_PRINT_OPTION_PARAMETER = "print_option_parameter";
        /// <summary>
        /// ShowKg, ShowDiscount and ShowGift read these three keys through GlobalConfigBoolValue
        /// without passing a default. ShowOrderNo and ShowBarcode, by contrast, pass false
        /// explicitly.
        /// </summary>
        public const string SHOW_KG_ENABLE = "show_kg_enable";
        public const string SHOW_DISCOUNT_ENABLE = "show_discount_enable";
        public const string SHOW_GIFT_ENABLE = "show_gift_enable";
        /// <summary>
        /// 散称商品打印时，不打印数量和金额
        /// </summary>
        public const string WEIGHT_NO_PRINT_QTY_AND_PRICE = "not_print_qty_price_enable";
        /// <summary>
        /// 散称商品打印时，打印零售价（如果没有零售价，则打印售价）而非会员价
        /// </summary>
        public const string WEIGHT_PRINT_SALE_PRICE = "print_product_price_enable";
        /// <summary>
        /// Group name for remembered operator choices. The text of the key is what is stored and
        /// looked up.
        /// </summary>
        public const string GROUP_OPERATE_REMEMBER = "operate_remember";
        public const string VIP_NEW_ENTITY_CARD = "vip_new_entity_card";
        /// <summary>
        /// 前台模式:云收银 RETAIL_INVENTORY{"零售库存模式" ; RETAIL_MONEY{"零售金额模式"}
        /// </summary>
        public const string CASHIER_SURFACE_TYPE = "cashier_surface_type";
        /// <summary>
        /// Theme, weight rounding and member judging are each a single key. The integer or text
        /// stored under the key carries the choice.
        /// </summary>
        public const string THEME_TYPE = "theme_type";
        public const string WEIGHT_ROUND_TYPE = "weight_round_type";
        public const string MEMBER_JUDGE_TYPE = "member_judge_type";
        public const string SHOW_ONLY_STORE_MEMBER = "show_only_store_member";
        public const string SHOW_ONLY_STORE_PLUS = "show_only_store_plus";
        public const string SEARCH_COUPON_CHECK = "search_coupon_check";
        /// <summary>
        /// RefreshEnablePrintPackageLabel reads this key with a default of true. An absent entry
        /// therefore still allows package-label printing, as long as a matching printer ticket
        /// exists.
        /// </summary>
        public const string PACKAGELABELTPRINT_ENABLE = "packageLabelPrintEnable";
        public const string DADA_TRANSPORT_PRODUCT_TYPE = "dada_transport_product_type";
        /* ************主页布局配置 end ***********/


        /* --------------------------------抹零相关 start-------------------------------*/
        /// <summary>
        /// 抹零相关
        /// </summary>
        public const string MALING_CHANGE = "malingChange";
        /// <summary>
        /// The rounding-off settings use the group, enable and rule keys. A parallel enable key and
        /// rule key cover single-item rounding separately.
        /// </summary>
        public const string MALING_GROUP = "maling";
        public const string MALING_ENABLE = "malingEnable";
        /// <summary>
        /// 单品抹零相关
        /// </summary>
        public const string MALING_SINGLE_ENABLE = "malingSignleEnable";
        public const string MALING_RULE = "malingRule";
        public const string MALING_SINGLE_RULE = "malingSingleRule";
        /// <summary>
        /// Config key stored as text, like the rounding keys around it.
        /// </summary>
        public const string PAY_REAL_AMOUNT_EXCEPT_CASH = "pay_real_amount_except_cash";
        /// <summary>
        /// 购物车列表是否显示明细抹零记录
        /// </summary>
        public const string CART_SHOW_SINGLE_MALING = "cart_show_single_maling";

        /* ************抹零相关 end ***********/

        /* --------------------------------商品销售小票打印配置 start-------------------------------*/
        /// <summary>
        /// 销售小票打印尺寸
        /// </summary>
        public const string SALE_TICK_PRINT_SIZE = "sale_tick_print_size";
        /// <summary>
        /// 销售小票打印配置
        /// </summary>
        public const string SALE_TICK_PRINT_SETTING_GROUP = "sale_tick_print_setting_group";
        /* ************商品销售小票打印配置 end ***********/

        /* --------------------------------客显 start-------------------------------*/
        /// <summary>
        /// 客显
        /// </summary>
        public const string VICESCREEN_GROUP = "vicescreen";
        /// <summary>
        /// EnableVice reads VICESCREEN_ENABLE from the cache on every access. The property
        /// therefore follows the cached config instead of keeping its own copy.
        /// </summary>
        public const string VICESCREEN_ENABLE = "vicescreenEnable";
        public const string VICESCREEN_PARAMETER = "vicescreenParameter";
        /* ************客显 end ***********/

        /* --------------------------------钱箱相关 start-------------------------------*/
        public const string CASHBOX_GROUP = "cashbox";
        /// <summary>
        /// Group, enable and parameter triple for the cash box, in the same form as the other
        /// device settings.
        /// </summary>
        public const string CASHBOX_ENABLE = "cashboxEnable";
        public const string CASHBOX_PARAMETER = "cashboxParameter";
        /* ************钱箱相关 end ***********/

        /* --------------------------------AI相关 start-------------------------------*/
        public const string AI_INDENTIFY_GROUP = "aiIndentifyGroup";
        /// <summary>
        /// Keys for the recognition settings. Their text values use mixed casing, so stored keys
        /// must be matched with the exact spelling given here.
        /// </summary>
        public const string AI_INDENTIFY_ENABLED = "aiIndentifyenabled";
        public const string AI_INDENTIFY_CROPRECT = "AI_INDENTIFY_CROPRECT";
        public const string AI_API_TYPE = "aiapitype";
        public const string AI_KEY_CODE = "aikeycode";
        public const string AI_REGIN_SETTING = "aireginsetting";
        /// <summary>
        /// 采集图片输入源
        /// </summary>
        public const string AI_IMAGE_SOURCE = "aiImageSource";
        /// <summary>
        /// 开启个数
        /// </summary>
        public const string AI_NUMBER_OUTPUTS = "aiNumberOutputs";
        public const string AIStudyOutput = "AIStudyOutput";
        /* ************AI相关 end ***********/

        /* --------------------------------HID相关 start-------------------------------*/
        /// <summary>
        /// HID
        /// </summary>
        public const string HID_GROUP = "HIDGroup";
        /// <summary>
        /// Enable key and parameter key under HID_GROUP, in the same triple pattern as the other
        /// devices.
        /// </summary>
        public const string HID_ENABLE = "HIDEnable";
        public const string HID_PARAMETER = "HIDParameter";
        /* ************HID相关 end ***********/

        /* --------------------------------称相关 start-------------------------------*/
        public const string STEELYARD_GROUP = "steelyard";
        /// <summary>
        /// Scale settings. Besides the usual enable and parameter keys, there is a separate key for
        /// continuous weighing.
        /// </summary>
        public const string STEELYARD_ENABLE = "SteelyardEnable";
        public const string STEELYARD_DEVICE_PARAMETER = "SteelyardDeviceParameter";
        public const string STEELYARD_ENABLE_WEIGHT_CONTINUE = "enableWeightContinue";
        /* ************秤相关 end ***********/

        /* --------------------------------拣货单 start-------------------------------*/
        public const string PICKING_COMMON_GROUP = "pickingCommon";
        /// <summary>
        /// Single parameter key under PICKING_COMMON_GROUP. This block has no enable key.
        /// </summary>
        public const string PICKING_COMMON_PARAMETER = "pickingCommonParameter";
        /* ************拣货单 end ***********/

        /* --------------------------------拣货单 start-------------------------------*/
        public const string BARCODE_STEELYARD_GROUP = "barcodeSteelyard";
        /// <summary>
        /// Enable key under BARCODE_STEELYARD_GROUP. This block has no parameter key.
        /// </summary>
        public const string BARCODE_STEELYARD_ENABLE = "BarcodeSteelyardEnable";
        /* ************拣货单 end ***********/

        /* --------------------------------打印设备相关 start-------------------------------*/
        /// <summary>
        /// 打印设备
        /// </summary>
        public const string TICKETPRINT_GROUP = "ticketPrint";
        /// <summary>
        /// Enable key and parameter key for ticket printing under TICKETPRINT_GROUP.
        /// </summary>
        public const string TICKETPRINT_ENABLE = "ticketPrintEnable";
        public const string TICKETPRINT_PARAMETER = "ticketPrintParameter";
        /* ************打印设备相关 end ***********/

        /* --------------------------------读卡器相关 start-------------------------------*/
        /// <summary>
        /// 读卡器
        /// </summary>
        public const string CARDREAD_GROUP = "cardread";
        /// <summary>
        /// Enable key and parameter key for the card reader under CARDREAD_GROUP.
        /// </summary>
        public const string CARDREAD_ENABLE = "cardreadEnable";
        public const string CARDREAD_PARAMETER = "cardreadParameter";
        /* ************读卡器相关 end ***********/

        /* --------------------------------热卖商品相关 start-------------------------------*/
        public const string HOTSELLING_PRODUCT_GROUP = "hotSellingProduct";
        /// <summary>
        /// Hot-selling settings add a days key to the usual enable and parameter pair.
        /// </summary>
        public const string HOTSELLING_PRODUCT_ENABLE = "hotSellingProductEnable";
        public const string HOTSELLING_PRODUCT_PARAMETER = "hotSellingProductParameter";
        public const string HOTSELLING_PRODUCT_DAYS = "hotSellingProductDays";
        /* ************热卖商品相关 end ***********/

        /* --------------------------------商品风格相关 start-------------------------------*/
        public const string PRODUCT_STYLE_GROUP = "productStyle";
        /// <summary>
        /// Product style settings. The text of these values starts with a capital letter, unlike
        /// most keys in this file.
        /// </summary>
        public const string PRODUCT_STYLE_ENABLE = "ProductStyleEnable";
        public const string PRODUCT_STYLE_PARAMETER = "ProductStyleParameter";
        /* ************商品风格相关 end ***********/


        /* --------------------------------商品排序 start-------------------------------*/
        public const string PRODUCT_SORT_TYPE = "product_sort_type";
        /* ************商品风格相关 end ***********/

        /* --------------------------------商品大类展示 start-------------------------------*/
        public const string CATEGORY_SETTING_GROUP = "CategorySettingGroup";
        /// <summary>
        /// Category display settings. These include a sales switch and a key holding the ids of the
        /// categories shown.
        /// </summary>
        public const string CATEGORY_SETTING_ENABLE = "CategorySettingEnable";
        public const string CATEGORY_SALES_ENABLE = "CategorySalesEnable";
        public const string CATEGORY_SETTING_PARAMETER = "CategorySettingParameter";
        public const string CATEGORY_SETTING_SHOW_IDS = "CategorySettingShowIds";
        /* ************商品大类展示 end ***********/

        /* --------------------------------规格零库存显示 start-------------------------------*/
        public const string SHOWZEROSTOCKSPEC_GROUP = "showZeroSpec";
        /// <summary>
        /// Single switch under SHOWZEROSTOCKSPEC_GROUP that controls whether specs with zero stock
        /// are shown.
        /// </summary>
        public const string SHOW_ZERO_STOCK_SPEC = "showZeroStockSpec";
        /* ************规格零库存显示 end ***********/

        /* --------------------------------营销接口 start-------------------------------*/
        public static string MARKETINTERFACE_GROUP = "markerInterface";
        /// <summary>
        /// Declared static rather than const, so these marketing keys can be reassigned at run
        /// time, unlike the device keys above.
        /// </summary>
        public static string MARKETINTERFACE_ENABLE = "markerInterfaceEnable";
        public static string MARKETINTERFACE_TYPE = "marketInterfaceType";
        public static string MARKETINTERFACE_PARAMETER = "markerInterfaceParameter";
        /* ************营销接口 end ***********/

        public const string DefaultBackColor= "#282B31";
        /// <summary>
        /// Colours are "#RRGGBB" hex strings, so any parser the caller uses must accept that
        /// six-digit form.
        /// </summary>
        public const string DefaultSelectColor = "#00BAB4";
        public const string ProductNameColor = "#444444";
        public const string ProductPriceColor = "#4AB3FD"; 
        /// <summary>
        /// Topic names for app-wide notifications. Most use a colon, but MSG_NOTIFY and
        /// MSGCENTER_NOTIFY below do not, so each must be copied exactly.
        /// </summary>
        public const string SYSTEM_CLOCK_NOTIFY = "system:clock";
        /// <summary>
        /// 网络事件
        /// </summary>
        public const string NETWORK_EVENT_NOTIFY = "system:network";
        /// <summary>
        /// Further notification topics. Each is matched by its full text.
        /// </summary>
        public const string TOPMAIN_NOTIFY = "topmain:notify";
        public const string STORE_NOTIFY = "store:notify";
        public const string STEELYARD_WEIGHT_NOTIFY = "steelyard_weight:notify";
        public const string STEELYARD_STATUS_NOTIFY = "steelyard_status:notify";
        public const string BARCODESCALE_STATUS_NOTIFY = "barcodescale_status:notify";
        public const string INVENTORYCHECK_STATUS_NOTIFY = "inventorycheck_status:notify";
        public const string MSG_NOTIFY = "msgNotify";
        public const string MSGCENTER_NOTIFY = "msgCenter";

        /// <summary>
        /// Reload topic for the takeout lists. Unlike the neighbouring topics it is written with
        /// underscores and no colon.
        /// </summary>
        public const string WAIMAI_RELOAD_DATA = "waimai_reload_data";
        public const string AUTO_PICKING_NOTIFY = "auto_picking:notify";
        public const string FRESH_SYSTEM_RESULT_NOTIFY = "freshSystemResult:notify";

        /// <summary>
        /// Fixed const text. Being const, its value is compiled into every caller.
        /// </summary>
        public const string PERMISSION_CODE = "__ASPOS__";
        /// <summary>
        /// 金额符号
        /// </summary>
        public const string CASH_SIGN = "￥";
        /// <summary>
        /// 网络异常提示
        /// </summary>
        public const string CHECK_NETWORK_INFO = "网络异常，请检查网络连接";
        /// <summary>
        /// Notification topic for setting changes, in the same colon form as the others.
        /// </summary>
        public const string SETTING_CHANGE = "setting:change";
        

        #region Globe
        /// <summary>
        /// 标记是否要重启
        /// </summary>
        public static bool Restart { get; set; } = false;
        /// <summary>
        /// 标记是否要重新登录
        /// </summary>
        public static bool IsNeedReLogin = false;
        /// <summary>
        /// Static text, not const, so it can be replaced at run time.
        /// </summary>
        public static string NOLOGIN = "未登录";
        /// <summary>
        /// 是否在线状态
        /// </summary>
        public static bool Online { get; set; } = false;

        /// <summary>
        /// POS机状态
        /// </summary>
        public static bool PosStatus { get; set; } = false;

        /// <summary>
        /// 校验时间是否一致
        /// </summary>
        public static bool IsSysTimeRight = false;
        //租户信息
        public static string TenantId
        {
            // Recomputed on every read, so it follows whatever Authc the cache holds at that
            // moment.
            get
            {
                // The null-conditional access followed by ?? returns string.Empty both when Authc
                // is null and when its TenantId is null. Callers never receive null from this
                // property.
                return BusinessDataCache.Cache.Authc?.TenantId ?? string.Empty;
            }
        }
        /// <summary>
        /// A plain settable slot. It stays null until some code assigns it.
        /// </summary>
        public static TenantInfo TenantInfo { get; set; } = null;
        //是否有副屏
        public static bool EnableVice
        {
            get
            {
                // Reads the vice-screen switch each time, with no default argument passed.
                return BusinessDataCache.Cache.GlobalConfigBoolValue(BusinessConsts.VICESCREEN_ENABLE);
            }
        }
        /// <summary>
        /// 门店信息
        /// </summary>
        public static string StoreId
        {
            get
            {
                // Uses the same Authc fallback as TenantId. StoreNo, StoreName, PosNo, AppSecret
                // and AppKey below follow the identical pattern.
                return BusinessDataCache.Cache.Authc?.StoreId ?? string.Empty;
            }
        }
        public static string StoreNo
        {
            get
            {
                return BusinessDataCache.Cache.Authc?.StoreNo ?? string.Empty;
            }
        }
        public static string StoreName
        {
            get
            {
                return BusinessDataCache.Cache.Authc?.StoreName ?? string.Empty;
            }
        }
        public static string PosNo
        {
            get
            {
                return BusinessDataCache.Cache.Authc?.PosNo ?? string.Empty;
            }
        }
        /// <summary>
        /// The matching store is searched for on every read rather than cached.
        /// </summary>
        public static StoreInfo Store
        {
            get
            {
                var stores = BusinessDataCache.Cache.Stores;
                // Returns null when Stores is null or when no entry's Code equals StoreNo. If
                // several entries share the code, the first one wins. When Authc is null, StoreNo
                // is empty, so only a store whose Code is empty could match.
                return stores?.FirstOrDefault(o => o.Code == StoreNo);
            }
        }
        /// <summary>
        /// 当前登录收银员信息
        /// </summary>
        private static Worker _currenWorker = null;
        /// <summary>
        /// Setting this replaces the worker that WorkerNo, WorkerName and HasPermission read from.
        /// Assigning null makes all three fall back to their empty or false results.
        /// </summary>
        public static Worker Worker
        {
            get { return _currenWorker; }
            set
            {
                _currenWorker = value;
            }
        }
        public static string WorkerNo
        {
            get
            {
                // Returns string.Empty when no worker is set or when the worker's No is null.
                return _currenWorker?.No ?? string.Empty;
            }
        }
        public static string WorkerName
        {
            get
            {
                return _currenWorker?.Name ?? string.Empty;
            }
        }
        public static string SaleWorkerName = null;//标识限制折扣了，执行成功后要销毁

        /// <summary>
        /// 记录当前的会员信息, 当没有会员的时候，为null
        /// </summary>
        public static Member CurrentMember = null;
        //是否是刚刚开班
        public static bool IsNewShift = false;
        /// <summary>
        /// The current shift. ShiftId, ShiftNo and ShiftName read from it and yield string.Empty
        /// while it is null.
        /// </summary>
        public static ShiftLog Shift = null;
        public static string ShiftId
        {
            get
            {
                // The ?? fallback means an unset shift and a shift with a null Id look the same to
                // callers.
                return Shift?.Id ?? string.Empty;
            }
        }
        public static string ShiftNo
        {
            get
            {
                return Shift?.No ?? string.Empty;
            }
        }
        public static string ShiftName
        {
            get
            {
                return Shift?.Name ?? string.Empty;
            }
        }
        public static string AppSecret
        {
            get
            {
                // Uses the same Authc fallback, so an empty string here means no auth data is
                // loaded.
                return BusinessDataCache.Cache.Authc?.AppSecret ?? string.Empty;
            }
        }
        public static string AppKey
        {
            get
            {
                return BusinessDataCache.Cache.Authc?.AppKey ?? string.Empty;
            }
        }
        /// <summary>
        /// 收银菜单项模式
        /// </summary>
        public static CashierMenuItemModeEnum CashierMenuItemMode { get; set; } = default;
        #endregion
        /// <summary>
        /// Built once when the class is first used. For a base directory of /app/ it becomes
        /// /app/data/fileData/order, with the separators chosen by Path.Combine.
        /// </summary>
        public static string OrderFileDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "fileData", "order");

        #region dll
        /// <summary>
        /// Mutable, and starts out as TERMINAL_TYPE_POS.
        /// </summary>
        public static string CurrentTerminalType = TERMINAL_TYPE_POS;
        /// <summary>
        /// Always returns TERMINAL_TYPE_POS, even after CurrentTerminalType has been reassigned.
        /// </summary>
        public static string UpgradeTerminalType
        {
            get { return TERMINAL_TYPE_POS; }
        }
        /// <summary>
        /// DateTime类型为Null时显示的数值
        /// </summary>
        public static DateTime NullDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// 是否上传未支付完成的订单数据到服务器
        /// </summary>
        public static bool UploadData4Order { get; set; } = true;

        /// <summary>
        /// 停电订单文件存储位置
        /// </summary>
        public static string PowerOffOrderFileDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "fileData", "powerofforder");

        /// <summary>
        /// 设置默认同步用的用户
        /// </summary>
        public static string DEFAULT_SYNC_USER = "sync";

        /// <summary>
        /// 是否上传班次交班单完整数据到服务器
        /// </summary>
        public static bool UploadData4ShiftOverTicket { get; set; } = true;

        /// <summary>
        /// 是否新增班次交班单时，要求上传充值、寄存数据
        /// 第一笔充值/寄存，且未交班，需要上传前置的充值/寄存 
        /// </summary>
        public static bool UploadDepositData4Order { get; internal set; }

        /// <summary>
        /// 称重刷新商品库存时间
        /// </summary>
        public static double STOCK_UPDATETIME = 2;//秒
        /// <summary>
        /// 称重单日最大数据
        /// </summary>
        public static decimal STOCK_MAX_DATA = 200;//千克
        /// <summary>
        /// 挂单号
        /// </summary>
        public static string CHECKOUT_NO = "-88";

        /// <summary>
        /// A plain settable slot. It is null until some code assigns it.
        /// </summary>
        public static MauiAppCompatActivity CurrentActivity { get; set; }

        /// <summary>
        /// Item1 holds the opening mark "(" and Item2 holds the closing mark ")". Because the
        /// property is settable, the whole pair can be swapped at run time.
        /// </summary>
        public static Tuple<string,string> Additional { get; set; } = new Tuple<string, string>("(",")"); 

        /// <summary>
        /// A relative path with a forward slash, not combined with BaseDirectory the way the order
        /// file paths above are.
        /// </summary>
        public static string PrintImgPath = "images/printImg";

        /// <summary>
        /// 快捷键
        /// </summary>
        public static string RESTORY_KEY = global::Android.Views.Keycode.R.ToString().ToLower();
        /// <summary>
        /// Keycode.Q.ToString() yields the enum member name "Q", which is lowercased to "q".
        /// RESTORY_KEY above becomes "r" the same way, and TAB_KEY is written directly in that
        /// lowercase form.
        /// </summary>
        public static string CLOSE_KEY = global::Android.Views.Keycode.Q.ToString().ToLower();
        public static string TAB_KEY = "t";

        #endregion

        #region 系统参数

        //显示订单号
        public static bool ShowOrderNo()
        {
            // Passes false as the default, so an absent or unset entry hides the order number.
            return BusinessDataCache.Cache.GlobalConfigBoolValue(BusinessConsts.SHOW_ORDERNO_ENABLE, false);
        }
        //是否显示条码开关
        public static bool ShowBarcode()
        {
            return BusinessDataCache.Cache.GlobalConfigBoolValue(BusinessConsts.SHOW_BARCODE_ENABLE, false);
        }

        /// <summary>
        /// Returns false when moduleNo is null or empty, when no worker is set, or when the
        /// worker's Permission is null. Otherwise the answer comes from
        /// Permission.Contains(moduleNo).
        /// </summary>
        public static bool HasPermission(string moduleNo)
        {
            if (string.IsNullOrEmpty(moduleNo))
            {
                return false;
            }
            if (Worker == null || Worker.Permission == null) return false;
            return Worker.Permission.Contains(moduleNo);
        }
        //是否启用颜色尺码
        public static bool EnabledColorSize()
        {
            // Only the exact integer 1 enables colour/size. A value of 0, 2 or anything else
            // returned by GetConfigIntValue counts as disabled.
            return BusinessDataCache.Cache.GetConfigIntValue(BusinessConsts.GROUP_SYSTEM_DEFAULT_KEY_ENABLE_COLORANDSIZE) == 1;
        }
        /// <summary>
        /// Const marker text. Its value is compiled into each assembly that uses it.
        /// </summary>
        public const string REPRINT_SIGN = ".";
        //条码称上打印公斤
        public static bool ShowKg()
        {
            // ShowKg, WeightNoPrintQtyAndPrice, WeightPrintSalePrice, ShowDiscount and ShowGift
            // each read one key on every call. None of them pass a default, so the result when a
            // key is absent depends on GlobalConfigBoolValue's own default.
            return BusinessDataCache.Cache.GlobalConfigBoolValue(BusinessConsts.SHOW_KG_ENABLE);
        }
        //是否称重时打印数量和单价
        public static bool WeightNoPrintQtyAndPrice()
        {
            return BusinessDataCache.Cache.GlobalConfigBoolValue(BusinessConsts.WEIGHT_NO_PRINT_QTY_AND_PRICE);
        }
        //是否打印销售价
        public static bool WeightPrintSalePrice()
        {
            return BusinessDataCache.Cache.GlobalConfigBoolValue(BusinessConsts.WEIGHT_PRINT_SALE_PRICE);
        }
        //条码称上打印折扣
        public static bool ShowDiscount()
        {
            return BusinessDataCache.Cache.GlobalConfigBoolValue(BusinessConsts.SHOW_DISCOUNT_ENABLE);
        }
        //条码称上打印礼品
        public static bool ShowGift()
        {
            return BusinessDataCache.Cache.GlobalConfigBoolValue(BusinessConsts.SHOW_GIFT_ENABLE);
        }
        #endregion

        #region utils
        /// <summary>
        /// Recomputes the cached EnablePrintPackageLabel flag. It must be called again after the
        /// printer tickets or the package-label config change, because the flag does not update by
        /// itself.
        /// </summary>
        public static void RefreshEnablePrintPackageLabel()
        {
            var printTicket = BusinessDataCache.Cache.PrinterTickets;
            if (printTicket == null)
            {
                // With no printer ticket list loaded, the flag is forced to false and the config
                // key is not read.
                BusinessConsts.EnablePrintPackageLabel = false;
                return;
            }
            var packageLabelEnabled = BusinessDataCache.Cache.GlobalConfigBoolValue(BusinessConsts.PACKAGELABELTPRINT_ENABLE, true);
            // The flag is true only when some ticket's PrintTicket text equals the enum member
            // name of 包装价签 and the config switch is on. For example, a list with that ticket plus
            // an absent config entry gives true, while the same list with the switch set false
            // gives false.
            BusinessConsts.EnablePrintPackageLabel = printTicket.Exists(x => x.PrintTicket == PrintTicketEnum.包装价签.ToString()) && packageLabelEnabled;
        }
        /// <summary>
        /// Starts out false and keeps its last computed value until RefreshEnablePrintPackageLabel
        /// runs.
        /// </summary>
        public static bool EnablePrintPackageLabel { get; set; } = false;
        #endregion

        /// <summary>
        /// 练习模式提示
        /// </summary>
        public const string TRAINING_MODE_INFO = "练习模式不能使用此功能！";

        //热卖商品
        public const string HOTSELLING_PRODUCT_CHANGE = "hotSellingProduct:change";
        /// <summary>
        /// Kept as a string constant, so it is compared as text rather than as a number.
        /// </summary>
        public const string HOTSELLING_PRODUCT_ID = "10000000000";

        //商品风格
        public const string PRODUCT_STYLE_CHANGE = "productStyle:change";

        /// <summary>
        /// Group name for takeout settings. The auto-confirm switch follows it.
        /// </summary>
        public const string GROUP_WAIMAI = "waimai";
        public const string WEIDIAN_CONFIRM_AUTO = "weidian_confirm_auto";


        /// <summary>
        /// Topic names for menu title changes and refund changes without an order, in the same
        /// colon form as the other topics.
        /// </summary>
        public const string MENU_TITLE_CHANGED_NOTIFY = "menutitle:notify";
        public const string NOTORDER_REFUND_CHANGE = "notOrderRefund:change";
        /// <summary>
        /// 标记练习模式下的打印前缀
        /// </summary>
        public const string STUDYMODE_PRINTSTR = "!练习!";
        /// <summary>
        /// 练习模式下，打印时订单号默认前缀
        /// </summary>
        public const string STUDYMODE_DEFAULT_ORDERNO = "999";

        /// <summary>
        /// Template names, mostly in _58 and _80 pairs. 结账单 alone adds a _76 variant. Each value
        /// repeats its identifier, so the constant name and its text stay the same word for word.
        /// </summary>
        public static class PrintTemplate
        {
            /// <summary>
            /// Group name under which the template entries are grouped.
            /// </summary>
            public const string GroupPrintTemplate = "GroupPrintTemplate";
            public const string 报损单_通用模版_58 = "报损单_通用模版_58";
            public const string 报损单_通用模版_80 = "报损单_通用模版_80";
            public const string 购买PLUS会员_通用模版_58 = "购买PLUS会员_通用模版_58";
            public const string 购买PLUS会员_通用模版_80 = "购买PLUS会员_通用模版_80";
            public const string 挂单_通用模版_58 = "挂单_通用模版_58";
            public const string 挂单_通用模版_80 = "挂单_通用模版_80";
            public const string 会员兑换储值_通用模版_58 = "会员兑换储值_通用模版_58";
            public const string 会员兑换储值_通用模版_80 = "会员兑换储值_通用模版_80";
            public const string 会员兑换礼品_通用模版_58 = "会员兑换礼品_通用模版_58";
            public const string 会员兑换礼品_通用模版_80 = "会员兑换礼品_通用模版_80";
            public const string 会员计次充值_通用模版_58 = "会员计次充值_通用模版_58";
            public const string 会员计次充值_通用模版_80 = "会员计次充值_通用模版_80";
            public const string 会员计次消费_通用模版_58 = "会员计次消费_通用模版_58";
            public const string 会员计次消费_通用模版_80 = "会员计次消费_通用模版_80";
            public const string 会员卡充值_通用模版_58 = "会员卡充值_通用模版_58";
            public const string 会员卡充值_通用模版_80 = "会员卡充值_通用模版_80";
            public const string 会员卡错冲小票_通用模版_58 = "会员卡错冲小票_通用模版_58";
            public const string 会员卡错冲小票_通用模版_80 = "会员卡错冲小票_通用模版_80";
            public const string 会员卡换卡_通用模版_58 = "会员卡换卡_通用模版_58";
            public const string 会员卡换卡_通用模版_80 = "会员卡换卡_通用模版_80";
            public const string 会员卡退卡_通用模版_58 = "会员卡退卡_通用模版_58";
            public const string 会员卡退卡_通用模版_80 = "会员卡退卡_通用模版_80";
            public const string 寄存单_通用模版_58 = "寄存单_通用模版_58";
            public const string 寄存单_通用模版_80 = "寄存单_通用模版_80";
            public const string 交班单_通用模版_58 = "交班单_通用模版_58";
            public const string 交班单_通用模版_80 = "交班单_通用模版_80";
            /// <summary>
            /// 结账单 is the only document type with three width variants here, so code that picks a
            /// template by suffix must allow for _76 as well.
            /// </summary>
            public const string 结账单_通用模版_58 = "结账单_通用模版_58";
            public const string 结账单_通用模版_76 = "结账单_通用模版_76";
            public const string 结账单_通用模版_80 = "结账单_通用模版_80";
            public const string 快速盘点单_通用模版_58 = "快速盘点单_通用模版_58";
            public const string 快速盘点单_通用模版_80 = "快速盘点单_通用模版_80";
            public const string 配送退货单_通用模版_58 = "配送退货单_通用模版_58";
            public const string 配送退货单_通用模版_80 = "配送退货单_通用模版_80";
            public const string 微信订单小票_通用模版_58 = "微信订单小票_通用模版_58";
            public const string 微信订单小票_通用模版_80 = "微信订单小票_通用模版_80";
            public const string 营业日报_通用模版_58 = "营业日报_通用模版_58";
            public const string 营业日报_通用模版_80 = "营业日报_通用模版_80";
        }
    }
}
