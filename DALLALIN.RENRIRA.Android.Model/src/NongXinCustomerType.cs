/*
 * Customer identifier kinds 0–4: amount QR code, phone, bank card and ID number.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum NongXinCustomerType
{
    未知 = 0,

    金额二维码 = 1,

    手机号 = 2,

    银行卡号 = 3,

    身份证号 = 4
}
