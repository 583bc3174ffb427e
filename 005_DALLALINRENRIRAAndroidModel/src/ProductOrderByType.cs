namespace DALLALIN.RENRIRA.Android.Model;

public enum ProductOrderByType
{
    /// <summary>
    /// Zero sorts by barcode.
    /// </summary>
    条码 = 0,
    价格从低到高 = 1,
    价格从高到低 = 2
}
