namespace DALLALIN.RENRIRA.Android.Model
{
	/// <summary>
	/// The member order sets the numeric values 0 to 3. Reordering changes any stored or compared
	/// value.
	/// </summary>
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

	/// <summary>
	/// An explicit value of 1 keeps the brand number stable if members are inserted before it.
	/// </summary>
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

	/// <summary>
	/// Values are explicit, so 3 is the stored number of this brand. The numbers 1 and 2 have no
	/// member.
	/// </summary>
	public enum BarCodeScaleBrandEnum
	{
		None,
		大华TM系列 = 3
	}

	public enum BarCodeTypeEnum
	{
		金额码, 重量码,
	}

	public enum BarcodeScaleStatus
	{
		未检测, 在线, 离线,
	}

	public enum BargainSource
	{
		零价商品, 改价, 改小计,
	}

	public enum CardReadBrandEnum
	{
		None,
		明华RFEYEU010 = 1,
		龙飞,
		明泰URFR330,
	}

	public enum CashBoxConnectTypeEnum
	{
		通过收银打印机连接 = 1,
		通过收银秤连接,
	}

	public enum CashierAction
	{
		收银 = 1,
		退货,
	}

	public enum CashierMenuItemModeEnum
	{
		正常收银, 练习模式, 调价模式, 快速盘点, 无单退货, 报损,
	}

	public enum CashierSurfaceTypeEnum
	{
		触摸版, 扫码版,
	}

	public enum CornerType
	{
		默认 = 1, 圆角, 棱角,
	}

	public enum CouponSourceSignEnum
	{
		plus, weixin,
	}

	/// <summary>
	/// Declaration order fixes the numbers. 正常 is 1 and each later result counts up from it, so
	/// inserting a member shifts every value after it.
	/// </summary>
	public enum DBCheckResEnum
	{
		None,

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
