namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderItemJoinType
{
    /// <summary>
    /// NONE is -1 so that zero can mean a touch click.
    /// </summary>
    NONE = -1,
    触摸点击 = 0,
    扫描条码 = 1,
    扫描金额码 = 2,
    扫描数量码 = 3,
    系统自动添加 = 4
}
