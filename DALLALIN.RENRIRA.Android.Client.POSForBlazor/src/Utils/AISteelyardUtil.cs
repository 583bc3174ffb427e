// Stand-in for the AI camera scale engine (a native recognition library behind the scale's camera; no package
// serves it). The engine only works once activated with a licence number (外设 -> AI识别); this stand-in's
// activation always refuses, so the module stays 未激活 and the cashier page works as a plain scale.
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business.AISteelyard
{
    /// <summary>
    /// AI识别秤的识别引擎
    /// </summary>
    public static class AISteelyardUtil
    {
        /// <summary>
        /// 加载AI识别模块，返回是否已激活
        /// </summary>
        public static bool InitSDK() => false;

        /// <summary>
        /// 启动AI识别引擎
        /// </summary>
        public static void Start()
        {
            LogUtil.Info("AI识别引擎未激活");
        }

        /// <summary>
        /// 归档商品（降低其在候选列表中的概率）
        /// </summary>
        public static void MarkProduct(ProductExt product)
        {
        }

        /// <summary>
        /// 清除学习数据：ids 为空时清除全部商品的
        /// </summary>
        public static void ClearLearnData(List<string> ids)
        {
        }

        /// <summary>
        /// 释放AI识别引擎
        /// </summary>
        public static void UnInitAIEngine()
        {
        }
    }
}
