/*
 * Notification message kinds numbered 0 to 26 in one unbroken run, so the default value 0 is None.
 * Null and StoreNotifyMsg are aliases of None (0) and 门店消息通知 (6). P30Voice is a separate value,
 * 900, outside that run.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;

namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
///     消息类型枚举值
/// </summary>
public enum MqttNotifyTypeEnum
{
    None = 0,
    上传日志 = 1,
    上传指定文件 = 2,
    获取目录结构 = 3,
    升级检测 = 4,
    运维发送提示消息 = 5,
    门店消息通知 = 6,
    数据更新 = 7,
    饿了么外卖通知 = 8,
    微店订单通知 = 9,
    拼团订单通知 = 10,
    微店积分兑换通知 = 11,
    美团订单通知 = 12,
    数据运维 = 13,
    pos资源监控 = 14,
    查询错误订单信息 = 15,
    恢复错误订单信息 = 16,
    删除文件 = 17,
    获取系统进程 = 18,
    屏幕快照 = 19,
    结束服务 = 20,
    mysql数据上送 = 21,
    复制上传指定文件 = 22,
    点餐通知 = 23,
    企迈订单通知 = 24,
    企迈堂食订单通知 = 25,
    有效期通知 = 26,
    // 调用方使用的名称（同值别名或新值）
    Null = None,
    StoreNotifyMsg = 门店消息通知,
    P30Voice = 900,

}
