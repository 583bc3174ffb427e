/*
 * Dispatch document kinds 0–4; the default value 0 is 店间直调发货单.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum DispatchTicketTypeEnum
{
    店间直调发货单 = 0,
    商品调回总部 = 1,
    店间直调退货 = 2,
    商品调回申请 = 3,
    店间退货申请 = 4
}
