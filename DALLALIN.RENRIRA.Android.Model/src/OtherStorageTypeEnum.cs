/*
 * Other stock movement: 其他入库 inbound (0) or 其他出库 outbound (1).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum OtherStorageTypeEnum
{
    其他入库 = 0,
    其他出库 = 1
}
