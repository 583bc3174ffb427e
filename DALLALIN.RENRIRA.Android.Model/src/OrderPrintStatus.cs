/*
 * Order print state. The default 0 is 等待打印, while 不打印 is -1.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderPrintStatus
{
    不打印 = -1,
    等待打印 = 0,
    打印完成 = 1
}
