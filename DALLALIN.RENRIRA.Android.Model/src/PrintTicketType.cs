/*
 * Ticket kinds 0, 1 and 4; the later names take separate values 900–905.
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum PrintTicketType
{
    None = 0,

    前台小票 = 1,

    标签 = 4,
    // 调用方使用的名称（同值别名或新值）
    普通小票 = 904,
    结账单 = 905,
    Ticket_Receipt = 900,
    Receipt = 902,
    GPrint = 903,
    Ticket_Label = 901,

}
