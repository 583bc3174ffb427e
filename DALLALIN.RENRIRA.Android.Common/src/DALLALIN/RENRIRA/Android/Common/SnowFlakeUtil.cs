/*
 * Generates 64-bit IDs from one shared Snowflake.Core IdWorker, created with IDs 1 and 1 until
 * InitIdWorker swaps in a worker built from other machine and datacenter IDs; GetId and GetIdStr
 * both draw from whichever worker is current at the call.
 */
using Snowflake.Core;

namespace DALLALIN.RENRIRA.Android.Common
{
    public static class SnowFlakeUtil
    {
        private static IdWorker _idWorker = new IdWorker(1, 1);

        /// <summary>
        /// 初始化Id生成器
        /// </summary>
        /// <param name="machineId">机器ID</param>
        /// <param name="datacenterId">中心ID</param>
        public static void InitIdWorker(long machineId, long datacenterId)
        {
            // The new instance replaces the old one and its sequence state, so call this before
            // IDs are handed out.
            _idWorker = new IdWorker(machineId, datacenterId);
        }

        /// <summary>
        /// 获取id
        /// </summary>
        /// <returns></returns>
        public static long GetId()
        {
            return _idWorker.NextId();
        }

        /// <summary>
        /// 获取Id字符串
        /// </summary>
        /// <returns></returns>
        public static string GetIdStr()
        {
            return _idWorker.NextId().ToStr();

        }

    }
}
