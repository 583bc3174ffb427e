/*
 * Declares the enums the model layer uses for device brands, cashier actions and modes, check
 * results and API kinds. Members without an explicit value count up from the one before. Several
 * enums add aliases set to an existing member; an alias shares that member's number, so either
 * name compares, stores and parses to the same value.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
	public enum ADUQEnum
	{
		增,
		删,
		改,
		查
	}

	public enum AIApiType
	{
		None,
		YoToo,
		ShiFang,
	}

	public enum AISourceType
	{
		None,
		Local,
		Cloud
	}

	public enum AISteelyardBrandEnum
	{
		None,
		动力引航 = 1
	}

	public enum ApiType
	{
		Business = 1,
		Card = 2,
		WaiMai = 3,
		Transport = 4
	}

	public enum AskGoodsTypeEnum
	{
		总部直配, 店间调拨,
	}

	public enum BarCodeScaleBrandEnum
	{
		None,
		大华TM系列 = 3,
		// 调用方使用的名称（同值别名或新值）
		MT = 900,

	}

	public enum BarCodeTypeEnum
	{
		金额码, 重量码,
		// 调用方使用的名称（同值别名或新值）
		the13_bit_barcode = 900,
		the18_bit_barcode = 901,

	}

	public enum BarcodeScaleStatus
	{
		未检测, 在线, 离线,
		// 调用方使用的名称（同值别名或新值）
		INIT = 未检测,
		NORMAL = 在线,
		Normal = 在线,
		LINK_FAIL = 离线,
		Offline = 离线,

	}

	public enum BargainSource
	{
		/// <summary>
		/// Price (912) and Subtotal (911) are separate values from 改价 (1) and 改小计 (2), so they
		/// compare unequal to them.
		/// </summary>
		零价商品, 改价, 改小计,
		// 调用方使用的名称（同值别名或新值）
		Price = 912,
		INPUT = 改价,
		FromCommonPrice = 零价商品,
		AddGridRow = 零价商品,
		Subtotal = 911,

	}

	public enum CardReadBrandEnum
	{
		None,
		/// <summary>
		/// Numbering continues from 1, so 龙飞 is 2 and 明泰URFR330 is 3, and LFR60 and LvFei both
		/// equal 2.
		/// </summary>
		明华RFEYEU010 = 1,
		龙飞,
		明泰URFR330,
		// 调用方使用的名称（同值别名或新值）
		MHDraw51 = 明华RFEYEU010,
		LFR60 = 龙飞,
		LvFei = 龙飞,
		Braodcard06 = 明泰URFR330,
		MiaoHong1 = 900,
		MiaoHong2 = 901,

	}

	public enum CashBoxConnectTypeEnum
	{
		通过收银打印机连接 = 1,
		通过收银秤连接,
		// 调用方使用的名称（同值别名或新值）
		Printer = 通过收银打印机连接,
		Cashbox = 通过收银秤连接,

	}

	public enum CashierAction
	{
		收银 = 1,
		退货,
		// 调用方使用的名称（同值别名或新值）
		SELL = 收银,
		Sale = 收银,
		SALE = 收银,
		Sales = 收银,
		Collect = 收银,
		Increment = 收银,
		Create = 收银,
		SALEBACK = 退货,
		ReverseCollect = 900,
		Cancel = 901,
		CancelSell = Cancel,
		Cut = 902,
		Gift = 903,
		Stockout = 904,
		StockIn = 收银,
		existing = 906,

	}

	public enum CashierMenuItemModeEnum
	{
		正常收银, 练习模式, 调价模式, 快速盘点, 无单退货, 报损,
		// 调用方使用的名称（同值别名或新值）
		Normal = 正常收银,
		Default = 正常收银,
		CashierMode = 正常收银,
		CashierView = 正常收银,
		SingleItem = 900,
		Weight = 901,
		Last = 902,
		Amount = 903,
		RowTotalPrice = 904,
		CostPrice = 905,
		Discount = 906,
		Gift = 907,
		Spetial = 908,
		CartsMode = 909,
		ProductMode = 910,

	}

	public enum CashierSurfaceTypeEnum
	{
		触摸版, 扫码版,
	}

	public enum CornerType
	{
		/// <summary>
		/// 默认 starts at 1, so a zero value of this type matches no named member.
		/// </summary>
		默认 = 1, 圆角, 棱角,
	}

	public enum CouponSourceSignEnum
	{
		plus, weixin,
		// 调用方使用的名称（同值别名或新值）
		XUS = 900,

	}

	public enum DBCheckResEnum
	{
		None,

		/// <summary>
		/// None stays 0, and the following members count up to 未知错误 = 11.
		/// </summary>
		正常 = 1,
		终止检测,

		未配置,
		配置错误,
		配置异常,
		连接失败,

		数据库文件不存在,

		服务文件不存在,
		服务不存在,
		服务未运行,

		未知错误,
	}
}
