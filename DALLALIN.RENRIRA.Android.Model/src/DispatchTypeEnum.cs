namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
/// Numbers are fixed; the trailing comments give the ticket name for each code.
/// </summary>
public enum DispatchTypeEnum
{
    DTY = 0, //要货单
    DTD = 1, //直调单
    DTDR = 2, //直调退货单
    DTR = 3, //商品调回申请单
    DTDA = 4 //店间退货申请单
}
