using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Business.AISteelyard
{
    /// <summary>
    /// Stand-in for the AI camera scale engine (a native recognition library behind the scale's
    /// camera). No such device is here: the engine never reports "AISteelyard_Inited", so the cashier
    /// works as a plain scale.
    /// </summary>
    public static class AISteelyardUtil
    {
        /// <summary>
        /// 启动AI识别引擎
        /// </summary>
        public static void Start()
        {
            LogUtil.Info("AI识别引擎不可用");
        }

        /// <summary>
        /// 归档商品（降低其在候选列表中的概率）
        /// </summary>
        public static void MarkProduct(ProductExt product)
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
