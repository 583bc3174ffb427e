// ReSharper disable InconsistentNaming

namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     功能键枚举
/// </summary>
public enum ModuleKeyCode
{
    /// <summary>
    /// None = 0 is what an unassigned ModuleKeyCode holds. The first-level entries below count up
    /// from 收银模块 = 1 without explicit values, so 外卖模块 is 2 and 采购模块 is 11.
    /// </summary>
    None = 0,

    //一级菜单配置
    收银模块 = 1,
    /// <summary>
    /// 外卖模块 through 采购模块 get their numbers only from their position. Inserting, removing or
    /// reordering a member in this run changes the number each later name stands for, so an int
    /// stored under the old order would map to a different name.
    /// </summary>
    外卖模块,
    促销模块,
    会员模块,
    预约模块,
    库存模块,
    报表模块,
    设置模块,
    关于模块,
    帮助模块,
    /// <summary>
    /// 采购模块 = 11 closes the first-level run. The second-level block restarts at 101, so 12 to 100
    /// stay unused.
    /// </summary>
    采购模块,

    #region 二级菜单配置

    //收银功能模块

    //结账
    结账 = 101,

    //数量
    数量 = 104,

    //数量加
    数量加,

    //数量减
    数量减,

    //改价
    改价,

    //折扣
    折扣,

    //删除单品
    删除单品,

    //赠送
    赠送,

    //做法
    做法,

    //规格
    规格,

    //换菜
    换菜,

    //取消全单
    取消全单,

    //会员
    会员,

    //导购
    导购,

    //整单议价
    整单议价,

    //整单折扣
    整单折扣,

    //挂单
    挂单,

    //取单
    取单,

    //交班
    交班,

    //退货
    退货,

    //锁屏
    锁屏,

    //清零
    清零,

    //去皮
    去皮,

    //凑整
    凑整,

    //寄存
    寄存,

    //开钱箱
    开钱箱,
    /// <summary>
    /// 连续称重 has no explicit value. Counting from 数量 = 104 (102 and 103 are skipped after 结账 = 101),
    /// 数量加 is 105 and the run reaches 开钱箱 = 128, so this member is 129 and 会员卡开户 below it is 130.
    /// </summary>
    连续称重,

    //会员卡开户
    会员卡开户,

    //会员卡充值
    会员卡充值,

    //会员卡退卡
    会员卡退卡,

    //会员卡冻结
    会员卡冻结,

    //会员卡解冻
    会员卡解冻,

    //会员卡充值消费记录
    会员卡充值消费记录,

    //会员卡挂失
    会员卡挂失,

    //会员卡解挂
    会员卡解挂,

    //会员信息修改
    会员信息修改,

    //计次充值
    计次充值,

    //计次消费
    计次消费,

    //会员管理
    会员管理,

    //兑换礼品
    兑换礼品,

    //兑换储值
    兑换储值,

    //会员报表
    会员报表,

    //积分变动查询
    积分变动查询,

    //积分兑换查询
    积分兑换查询,

    //积分调整
    积分调整,

    //会员卡换卡
    会员卡换卡,

    //会员修改密码
    会员修改密码,

    //销售流水
    销售流水,

    //营业日报
    营业日报,

    //收款流水
    收款流水,

    //商品销售流水
    商品销售流水,

    //商品销售汇总
    商品销售汇总,

    //交班记录
    交班记录,

    //寄存报表
    寄存报表,

    //错充处理
    错充处理,
    /// <summary>
    /// 桌号 continues the same count and equals 158, one above 错充处理 = 157. 连续开关, 重新写卡, 会员折扣券 and
    /// 购买PLUS会员 follow as 159 to 162.
    /// </summary>
    桌号,
    连续开关,
    重新写卡,
    会员折扣券,
    购买PLUS会员,

    //删除挂单
    删除挂单,

    //业务菜单
    业务菜单,

    //会员卡小额充值
    会员卡小额充值,

    //异常支付
    异常支付,
    /// <summary>
    /// 礼品卡销售 = 167, after 删除挂单 163, 业务菜单 164, 会员卡小额充值 165 and 异常支付 166.
    /// </summary>
    礼品卡销售,

    //卡券核销
    卡券核销,

    //储值支付
    储值支付,

    //异常退出
    异常退出,
    /// <summary>
    /// 礼品卡支付 = 171, following 卡券核销 168, 储值支付 169 and 异常退出 170.
    /// </summary>
    礼品卡支付,
    更多,
    /// <summary>
    /// 其他更多 = 173 ends the implicit run that began at 数量 = 104. Because 新增商品 is explicitly 174,
    /// adding a member anywhere between 数量 and 其他更多 would push 其他更多 to 174. It would then equal
    /// 新增商品, and the two would compare as the same value.
    /// </summary>
    其他更多,

    #endregion

    #region 零售开单按钮

    /// <summary>
    /// 新增商品 = 174 and 商品查询 = 175 continue the 104 run with no gap; the dispatch block then jumps to
    /// 200.
    /// </summary>
    新增商品 = 174,
    商品查询 = 175,

    #endregion

    #region 调拨模块

    //--配送

    //要货单
    要货单 = 200,

    //统配收货
    总部统配收货,

    //统配收货差异
    统配收货差异,

    //调回总部
    商品调回总部,

    //店间直调申请
    店间直调申请,

    //店间直调发货
    店间直调发货,

    //店间直调收货
    店间直调收货,

    //店间直调差异
    店间直调差异,

    //店间退货
    店间直调退货,

    //其他出库
    其他出库,

    //其他入库
    其他入库,

    //要货汇总
    要货汇总,

    //配送明细
    配送明细,

    //配送汇总
    配送汇总,

    //调回申请
    商品调回申请,

    //店间退货申请
    店间退货申请,

    #endregion

    #region 采购模块

    //采购订单
    采购订单 = 230,

    //采购入库
    采购入库,

    //采购退货
    采购退货,

    //促销进价单
    促销进价单,

    //采购明细
    采购明细,

    //采购汇总
    采购汇总,

    //联营账款单
    联营账款单,

    //代销账款单
    代销账款单,

    //扣率代销账款单
    扣率代销账款单,

    //供应商费用单
    供应商费用单,

    //供应商预付款单
    供应商预付款单,

    //供应商结算单
    供应商结算单,

    //供应商往来账款
    供应商往来账款,

    //联营销售查询
    联营销售查询,

    //代销销售查询
    代销销售查询,

    //扣率代销销售查询
    扣率代销销售查询,

    //促销补差单
    促销补差单,

    #endregion

    #region 盘点模块

    //盘点号申请
    盘点号申请 = 260,

    //商品盘点
    商品盘点单,

    //盘点差异处理
    盘点差异处理,

    //盘点明细
    盘点明细,

    //漏盘商品
    漏盘商品,

    //盘点差异
    盘点差异,

    #endregion

    #region 库存模块

    //库存查询
    库存查询 = 290,

    //出入库明细
    出入库明细,

    //出入库汇总
    出入库汇总,

    #endregion

    #region 设置模块

    //菜单
    菜单 = 350,

    //外设
    外设,

    //抹零
    抹零,

    //热键
    热键,

    //打印机
    打印机管理,

    //收银模板
    收银模板,

    //商品档案
    商品档案,

    //清除数据
    清除数据,

    //修改密码
    修改密码,

    //移动支付
    移动支付,

    //条码秤
    条码秤,

    //新品申请
    新品申请,

    //条码价签
    条码价签,

    //商品调价
    商品调价,

    //包装签模板
    包装签模板,

    //收银参数
    收银参数,

    #endregion

    #region 外卖

    //门店外卖
    门店外卖 = 400,

    //网店订单
    网店订单,

    //网店管理
    网店管理,

    //网店商品
    网店商品,

    #endregion

    //商场接口
    商场接口 = 450,

    //关于我们
    关于我们 = 451,

    //新增寄存
    新建寄存 = 500,

    //寄存取货
    寄存取货,

    //跨店取货
    跨店取货,

    //储值余额变动查询
    储值余额变动查询 = 510,

    //个人储值详情汇总
    个人储值详情汇总,

    //门店储值详情汇总
    门店储值详情汇总,

    //储值卡充值查询
    储值卡充值查询,

    //储值卡消费查询
    储值卡消费查询,

    //计次充值明细
    计次充值明细,

    //计次充值汇总
    计次充值汇总,

    //计次消费明细
    计次消费明细,

    //计次消费汇总
    计次消费汇总,

    //积分调整查询
    积分调整查询,

    //会员个人积分详情
    会员个人积分详情,

    //商品积分详情
    商品积分详情,

    //促销档期
    促销档期,

    //促销方案
    促销方案,

    //促销查询
    促销查询,

    //界面设置
    界面设置,

    //登录
    登录,

    //退出登录
    退出登录,

    //操作日志
    操作日志,

    //热卖商品
    热卖商品,

    //数据下载
    数据下载,

    //分拣参数
    分拣参数,

    //技师管理
    技师管理 = 550,

    //班次管理
    班次管理,

    //技师排班
    技师排班,

    //预约记录
    预约记录,

    //补打
    补打,

    //打印开关
    打印开关,

    //挂账单模板
    挂账单模板,

    //备用金
    备用金,

    //快速调价
    快速调价,

    //调价模式
    调价模式,

    //退出调价模式
    退出调价模式,

    //支付方式
    支付方式,

    //备注
    备注,

    //预包装打印开关
    预包装打印开关,

    //礼品卡
    礼品卡,

    //新建预约
    新建预约,

    //取消预约
    取消预约,

    //预约服务
    预约服务,

    //预约叫号
    预约叫号,

    //预约过号
    预约过号,

    //快速盘点
    生成快速盘点单 = 600,
    /// <summary>
    /// 快速盘点单暂存 is 601, counting from 生成快速盘点单 = 600. The count runs without a break through 进入后台 =
    /// 608, then 缴款单 = 609, 离线会员 = 610 and 升级 = 611.
    /// </summary>
    快速盘点单暂存,
    快速盘点单编辑,
    快速盘点单删除明细,
    快速盘点单打印,
    加载快速盘点商品,
    快速盘点,
    退出快速盘点,
    /// <summary>
    /// 进入后台 = 608; the comment line below does not restart the count, so 缴款单 is 609.
    /// </summary>
    进入后台,

    //扩展菜单
    缴款单,
    /// <summary>
    /// 离线会员 = 610 and 升级 = 611. 退出无单退货 is explicitly 612, so a member inserted anywhere from 600
    /// onward would make 升级 equal 退出无单退货.
    /// </summary>
    离线会员,
    升级,

    //报损
    生成报损单 = 700,
    /// <summary>
    /// 报损暂存 = 701, counting from 生成报损单 = 700 up to 退出报损 = 707.
    /// </summary>
    报损暂存,
    报损单编辑,
    报损单删除明细,
    报损单打印,
    加载报损商品,
    报损,
    /// <summary>
    /// 退出报损 = 707. 换货 is explicitly 708 and 报表 709, so one more member in the 700 run would make
    /// 退出报损 share 708 with 换货.
    /// </summary>
    退出报损, //统一的菜单

    #region 二级菜单配置

    /// <summary>
    /// 退出无单退货 is set to 612, the first number after 升级 = 611 from the 600 run, even though it is
    /// declared after the 700 run.
    /// </summary>
    退出无单退货 = 612,

    #endregion

    #region 补充的其他菜单
    /// <summary>
    /// 换货 = 708 and 报表 = 709 take the numbers right after 退出报损 = 707. 设置备份还原, declared between
    /// them, goes back to 613.
    /// </summary>
    换货 = 708,
    /// <summary>
    /// 设置备份还原 = 613 resets the implicit counter, so 储值错冲 on the next line is 614, directly after
    /// 退出无单退货 = 612.
    /// </summary>
    设置备份还原 = 613,
    储值错冲,
    报表 = 709,

    #endregion
    // 调用方使用的名称（同值别名或新值）
    MOBILE_PAY = 1000,
    POSLOGIN_CREATE_PRODUCT_IN_POS = 1001,
    /// <summary>
    /// OpenMoneyBoxButton = 1002 is not equal to 开钱箱 (128), OpenBox (1265), OpenCashBox (1271) or
    /// CASH_BOX (1342). Each is its own value, so a switch case on one of them does not catch the
    /// others.
    /// </summary>
    OpenMoneyBoxButton = 1002,
    PRINT_CLOSE = 1003,
    elec_coupon_chargeoff = 1004,
    elec_coupon = 1005,
    /// <summary>
    /// UserLogin (1006), ModuleLogin (1011), Login (1200), MODULE_USER_LOGIN (1347) and 登录 (526)
    /// are five separate values; comparing a code against one of them does not match the others.
    /// </summary>
    UserLogin = 1006,
    SHIFT_CENTER = 1007,
    ModuleSystem = 1008,
    ModuleWelcome = 1009,
    ModulePromotion = 1010,
    ModuleLogin = 1011,
    ModuleBespeak = 1012,
    ModuleMember = 1013,
    ModuleWarehouse = 1014,
    ModuleAccount = 1015,
    ModuleVisit = 1016,
    ModuleCash = 1017,
    ModuleDebug = 1018,
    ModuleAdmin = 1019,
    ModuleSale = 1020,
    ModulePos = 1021,
    ModuleSaleBack = 1022,
    ModulePos_Detail = 1023,
    ModulePos_Clear_All = 1024,
    ModulePos_Discount = 1025,
    ModulePos_Discount_Assbill = 1026,
    ModulePos_Discount_Detail = 1027,
    ModulePos_Pay = 1028,
    ModulePos_Present = 1029,
    ModulePos_SellBackOrder = 1030,
    ModulePos_BackBill = 1031,
    ModulePos_BackBill2POS = 1032,
    ModulePos_Reset_Price = 1033,
    ModulePos_Cancel_Present = 1034,
    ModulePos_Exchange = 1035,
    ModulePos_Update_Count = 1036,
    ModulePos_Coupon = 1037,
    ModulePos_Coupon2Li = 1038,
    ModulePos_Coupon2Price = 1039,
    ModuleSale_Points = 1040,
    ModuleSale_Points_Coupon = 1041,
    ModulePos_Other = 1042,
    ModulePos_Deposit = 1043,
    ModulePos_Deposit_other = 1044,
    ModulePos_Deposit_Out = 1045,
    ModuleSale_Multiple = 1046,
    ModulePos_Deposit_In = 1047,
    ModulePos_Deposit_List = 1048,
    ModuleSale_Refund = 1049,
    ModuleStock_OnlinePurchase = 1050,
    ModulePos_Reton_S = 1051,
    ModulePos_Retion_D = 1052,
    ModulePos_Bill_Detail = 1053,
    ModulePos_Discount_Limit_Sale = 1054,
    ModulePos_Bill_HandOrder = 1055,
    ModuleBespeak_IndentAccept = 1056,
    ModuleBespeak_IANDENTLIST = 1057,
    ModuleBespeak_IANDENTDEAL = 1058,
    ModuleSale_Extend1 = 1059,
    ModuleSale_Extend2 = 1060,
    ModuleRecharge = 1061,
    ModuleRetail_Manage2 = 1062,
    ModuleRetail_Manage3 = 1063,
    ModuleRetail_Manage4 = 1064,
    ModuleRetail_Manage5 = 1065,
    ModuleRetail_Manage6 = 1066,
    ModuleRetail_Manage7 = 1067,
    ModuleRetail_Manage8 = 1068,
    ModuleRetail_Manage9 = 1069,
    ModuleRetail_Manage10 = 1070,
    ModuleRetail_Manage11 = 1071,
    ModuleRetail_Manage12 = 1072,
    ModuleRetail_Manage13 = 1073,
    ModuleRetail_Manage14 = 1074,
    ModuleCard_MemberCardManage = 1075,
    ModuleCard_MemberCardManage_Integral = 1076,
    ModuleRetail_Exchange = 1077,
    ModuleRetail_Points = 1078,
    ModuleRetail_ChargeBack = 1079,
    ModuleRetail_ChargeBack_OnlinePurchase = 1080,
    ModuleRetail_MemberCard_Extend1 = 1081,
    ModuleRetail_MemberCard_Extend2 = 1082,
    ModuleRetail_MemberCard_Extend3 = 1083,
    ModuleRetail_MemberIntegralAdjustment = 1084,
    MemberIntegralExchangeGift = 1085,
    ReportForms_AcquisitionPoints = 1086,
    ModuleRetail_MemberReport_MemberCardChanges = 1087,
    ModuleRetail_MemberReport_MemberCardAnalysis = 1088,
    ModuleRetail_MemberReport_CardAnalysis = 1089,
    ModuleRetail_MemberReport_MemberCardRecharge = 1090,
    ModuleRetail_MemberReport_MemberCardConsume = 1091,
    ModuleRetail_MemberReport_MemberTimesCardRecharge = 1092,
    ModuleRetail_MemberReport_MemberTimesCardRechargeDetail = 1093,
    ModuleRetail_MemberReport_MemberTimesCardConsume = 1094,
    ModuleRetail_MemberReport_MemberTimesCardConsumeDetail = 1095,
    ModuleMaterial_Commodity_Edit = 1096,
    ModuleMaterial_Commodity_Price = 1097,
    ModuleMaterial_Commodity_Cost_Price = 1098,
    ModuleMaterial_Type_Edit = 1099,
    ModuleMaterial_Cost_Price_Edit = 1100,
    ModuleMaterial_Price_Aollow_More = 1101,
    ModuleMaterial_ProductBatch = 1102,
    ModuleMaterial_StockWarning = 1103,
    ModuleMaterial_CrossPickStore = 1104,
    ModuleMaterial_ProductPriceRpt = 1105,
    ModuleMaterial_ImeiNumber = 1106,
    ModuleMaterial_ProductStock = 1107,
    ModuleMaterial_ProductFlow = 1108,
    ModuleMaterial_Report3 = 1109,
    ModuleMaterial_Report4 = 1110,
    ModuleMaterial_Report5 = 1111,
    ModuleMaterial_Report6 = 1112,
    ModuleMaterial_Report7 = 1113,
    ModuleMaterial_Report8 = 1114,
    ModuleMaterial_Report9 = 1115,
    ModuleMaterial_Report10 = 1116,
    ModuleMaterial_Report11 = 1117,
    ModuleMaterial_Report12 = 1118,
    ModuleMaterial_Report13 = 1119,
    ModuleMaterial_Report14 = 1120,
    ModuleMaterial_Report15 = 1121,
    ModuleMaterial_Report16 = 1122,
    ModuleMaterial_Report17 = 1123,
    ModuleMaterial_Report18 = 1124,
    ModuleMaterial_Report19 = 1125,
    ModuleMaterial_ProductIn = 1126,
    ModuleMaterial_ProductAllocation = 1127,
    ModuleMaterial_ProductStocktaking = 1128,
    ModuleMaterial_DispatchMaterial = 1129,
    ModuleMaterial_Otherin = 1130,
    ModuleMaterial_Otherout = 1131,
    ModuleMaterial_Query_Is_Exsit = 1132,
    ModuleMaterial_Storage8 = 1133,
    ModuleMaterial_Storage9 = 1134,
    ModuleMaterial_Storage10 = 1135,
    ModuleMaterial_Storage11 = 1136,
    ModuleMaterial_Storage12 = 1137,
    ModuleMaterial_Storage13 = 1138,
    ModuleMaterial_Storage14 = 1139,
    ModuleMaterial_Storage15 = 1140,
    ModuleMaterial_Storage16 = 1141,
    ModuleMaterial_Storage17 = 1142,
    ModuleMaterial_Storage18 = 1143,
    ModuleMaterial_Storage19 = 1144,
    ModuleMaterial_Storage20 = 1145,
    ModuleMaterial_Storage21 = 1146,
    ModuleMaterial_Storage22 = 1147,
    ModuleTem_Out_Stock = 1148,
    ModuleTem_Out_In_Stock = 1149,
    ModuleMaterial_Storage25 = 1150,
    ModuleMaterial_Storage26 = 1151,
    ModuleMaterial_NewProduct = 1152,
    ModuleMaterial_Price1 = 1153,
    ModuleMaterial_Price2 = 1154,
    ModuleMaterial_ProductAdjustPrice = 1155,
    ModuleBuying_Purchase = 1156,
    ModuleBuying_Entry = 1157,
    ModuleBuying_Succe = 1158,
    ModuleBuying_Purchase_Promotion = 1159,
    ModuleReports_PurchasingAgent = 1160,
    ModuleReports_Supplier = 1161,
    ModuleReports_ConductSupplier = 1162,
    ModuleReports_ExpenseProvider = 1163,
    ModuleReports_ReceivablesProvider = 1164,
    ModuleReports_ePaymentSupplier = 1165,
    ModuleReports_CompleteceSupplier = 1166,
    ModuleReports_Compensatory_Data = 1167,
    ModuleReports_PurchaseBill = 1168,
    ModuleReports_PurchaseSummary = 1169,
    ModuleReports_PurchasingAgentQuery = 1170,
    ModuleReports_SupplierQuery = 1171,
    ModuleReports_ConductSupplierQuery = 1172,
    ModulePromotion_StrategyManagement = 1173,
    ModuleRetail_Member_Coupon_Management = 1174,
    ModuleRetail_Member_Coupon_Query = 1175,
    ModuleBespeak_ManageWork = 1176,
    ModuleBespeak_ManageFixTime = 1177,
    ModuleBespeak_ManagePaiban = 1178,
    ModuleBespeak_ManagePaiban_Manager = 1179,
    ModuleBespeak_ManagePaiban_BillBoard = 1180,
    ModuleBespeak_ManagePaiban_Cashier = 1181,
    ModuleBespeak_ManagePaiban_Card1 = 1182,
    ModuleBespeak_ManagePaiban_Card2 = 1183,
    ModuleBespeak_ManagePaiban_Card3 = 1184,
    ModuleSystemSetting = 1185,
    POS_ReprintBill = 1186,
    POS_SalesReturn = 1187,
    SalesReportPage = 1188,
    /// <summary>
    /// 未知 (1189), Unknow (1199) and UNKONW (1276) are three separate values, and none of them is
    /// None (0).
    /// </summary>
    未知 = 1189,
    开票 = 1190,
    /// <summary>
    /// 收银 = 1191 is a different value from 收银模块 = 1.
    /// </summary>
    收银 = 1191,
    盘点 = 1192,
    转仓库 = 1193,
    转门店 = 1194,
    仓库收货 = 1195,
    门店收货 = 1196,
    零售出库 = 1197,
    零售退货 = 1198,
    Unknow = 1199,
    Login = 1200,
    Activite = 1201,
    Main = 1202,
    ShoppingList = 1203,
    Member = 1204,
    PointConvertCoupon = 1205,
    SelectPayMode = 1206,
    TradeDetail = 1207,
    WiaterFinish = 1208,
    PayQrCode = 1209,
    PayResult = 1210,
    WeightRound = 1211,
    P013 = 1212,
    P011 = 1213,
    P008 = 1214,
    UPDATE_SALES = 1215,
    DESTORY_ORDER = 1216,
    HANG_SINGLE = 1217,
    /// <summary>
    /// GET_SINGLE = 1218 is separate from 取单 (120).
    /// </summary>
    GET_SINGLE = 1218,
    pay = 1219,
    plus = 1220,
    minus = 1221,
    quantity = 1222,
    packageChange = 1223,
    weightContinue = 1224,
    deletProduct = 1225,
    order = 1226,
    /// <summary>
    /// discount = 1227 and Discount = 1262 differ only in letter case. They are separate members
    /// with separate values, because C# names are case-sensitive.
    /// </summary>
    discount = 1227,
    bargain = 1228,
    gift = 1229,
    vip = 1230,
    trainingMode = 1231,
    unPublished = 1232,
    takeOrder = 1233,
    getOneself = 1234,
    description = 1235,
    productMode = 1236,
    checkOut = 1237,
    electronicScale = 1238,
    electronicScaleLogin = 1239,
    weightContinueIncrease = 1240,
    practice = 1241,
    otherFunction = 1242,
    more = 1243,
    setMeal = 1244,
    salesInfo = 1245,
    议价 = 1246,
    Cashier_PosMenuBar2_612 = 1247,
    EditOrderItemQuantity = 1248,
    EntryVip = 1249,
    Cashier_OrderSpecialDiscount = 1250,
    GD_HYK = 1251,
    GD_JXS = 1252,
    Settle_DYSJXX = 1253,
    Settle_ZD = 1254,
    Settle_ZKYH = 1255,
    Settle_ZHJEGT = 1256,
    Settle_GT = 1257,
    GD_DZQ = 1258,
    OrderDelete = 1259,
    /// <summary>
    /// OrderSuspend (1260), HANG_SINGLE (1217), BtnPendingOrderWait (1283) and 挂单 (119) are four
    /// distinct values.
    /// </summary>
    OrderSuspend = 1260,
    PriceBargain = 1261,
    Discount = 1262,
    IntelliAmount = 1263,
    NumberEvent = 1264,
    OpenBox = 1265,
    BlockList = 1266,
    OrderRefund = 1267,
    WeightPeelSkin = 1268,
    QuantityPlus = 1269,
    QuantityMinus = 1270,
    OpenCashBox = 1271,
    DeleteItemForOrder = 1272,
    BargainForService = 1273,
    AddProduct = 1274,
    SKU_COL_CLEAR = 1275,
    UNKONW = 1276,
    WEIGHT_CLEAR = 1277,
    B27_08 = 1278,
    B27_12 = 1279,
    PwdAuthority_Discount = 1280,
    KS0073 = 1281,
    BtnOrderClear = 1282,
    BtnPendingOrderWait = 1283,
    BtnInputDiscount = 1284,
    BtnOrderBargain = 1285,
    V016 = 1286,
    POSReverseOrder = 1287,
    None_561 = 1288,
    PromotionItemUpdate = 1289,
    SetFixedFunctionKey = 1290,
    SetQDFunctionKey = 1291,
    SetPauseKey = 1292,
    SetCollectKey = 1293,
    MK114 = 1294,
    MK101 = 1295,
    KC000360 = 1296,
    MemberCardExchange = 1297,
    XXSCM179 = 1298,
    Key116 = 1299,
    MemberPlusRecharge = 1300,
    MemberCardLoss = 1301,
    MemberCardUnLoss = 1302,
    MemberCardFreeze = 1303,
    MemberCardUnFreeze = 1304,
    MemberConsumeTimesEditWorker = 1305,
    MemberTimesConsume = 1306,
    M_E139 = 1307,
    M_E116 = 1308,
    member_table = 1309,
    Member_MemberQuery = 1310,
    CM_002_03 = 1311,
    CM_002_01 = 1312,
    CM_002_04 = 1313,
    MemberCardRechargeSelectWorker = 1314,
    /// <summary>
    /// MemberCardRecharge = 1315, member_recharge = 1328 and 会员卡充值 = 131 are three unrelated
    /// values.
    /// </summary>
    MemberCardRecharge = 1315,
    member_freeze = 1316,
    member_unfreeze = 1317,
    member_report_loss = 1318,
    member_cancel_loss = 1319,
    member_exchange_gift = 1320,
    member_invest = 1321,
    member_retail = 1322,
    member_exchange = 1323,
    member_cancel = 1324,
    member_point_adjust = 1325,
    member_point_change = 1326,
    member_edit = 1327,
    member_recharge = 1328,
    member_plus = 1329,
    member_cipher = 1330,
    member_invest_back = 1331,
    VipSmallAmount = 1332,
    /// <summary>
    /// ADD_DEPOSIT = 1333 and TAKE_DEPOSIT = 1334 are separate from 新建寄存 (500) and 寄存取货 (501).
    /// </summary>
    ADD_DEPOSIT = 1333,
    TAKE_DEPOSIT = 1334,
    SCRABBLE_SALE_OUT_CARD = 1335,
    SCRABBLE_RECHARGE_OUT_CARD = 1336,
    SCRABBLE_DEDUCT_OUT_CARD = 1337,
    SALES_SUMMARY = 1338,
    PACKAGE_LABLE_PRINT = 1339,
    /// <summary>
    /// WEIGHT_CONTINUE = 1340 differs from weightContinue (1224) and 连续称重 (129).
    /// </summary>
    WEIGHT_CONTINUE = 1340,
    OPEN_TICKET = 1341,
    CASH_BOX = 1342,
    RE_PRINT = 1343,
    LOCK_SYSTEM = 1344,
    LOGOUT = 1345,
    RESERVE_FUND = 1346,
    MODULE_USER_LOGIN = 1347,
    /// <summary>
    /// CashierSettle = 1348, checkOut = 1237 and 结账 = 101 are unrelated numbers, so code that
    /// treats them as one action must test each.
    /// </summary>
    CashierSettle = 1348,
    /// <summary>
    /// CashierPlusQty (1349), QuantityPlus (1269), plus (1220) and 数量加 (105) are four distinct
    /// values.
    /// </summary>
    CashierPlusQty = 1349,
    CashierMinusQty = 1350,
    CashierDelItem = 1351,
    /// <summary>
    /// 商品标签 = 1352 is the highest value in the enum; values above it are unused.
    /// </summary>
    商品标签 = 1352,

}
