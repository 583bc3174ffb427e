namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     达达配送状态
/// </summary>
public enum TakeoutDadaPostTypeEnum
{
    /// <summary>
    /// Members without a value count on, so 待取货 to 已取消 are 2 to 5 and 指派单 to 妥投异常之物品返回完成 are 8 to
    /// 10; 6 is skipped.
    /// </summary>
    待接单 = 1, //待接单＝1,
    待取货, //待取货＝2,
    配送中, //配送中－3,
    已完成, //已完成＝4,
    已取消, //已取消＝5,
    已过期 = 7, //已过期＝7,
    指派单, //指派单=8,
    妥投异常之物品返回中, // 妥投异常之物品返回中=9,
    妥投异常之物品返回完成, // 妥投异常之物品返回完成=10,
    骑士到店 = 100, //骑士到店=100,
    系统故障订单发布失败 = 1000 //系统故障订单发布失败＝1000
}
