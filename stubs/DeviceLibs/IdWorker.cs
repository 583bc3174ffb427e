// Stands in for the Snowflake.Core package (IdWorker), which no registry serves here:
// a working 64-bit snowflake id generator.
namespace Snowflake.Core
{
    /// <summary>
    /// 64 位 id：1 位符号 0 | 41 位毫秒时间戳（自 Twepoch 起）| 5 位数据中心 | 5 位机器 | 12 位序列
    /// </summary>
    public class IdWorker
    {
        public const long Twepoch = 1288834974657L;
        private const int WorkerIdBits = 5, DatacenterIdBits = 5, SequenceBits = 12;
        public const long MaxWorkerId = -1L ^ (-1L << WorkerIdBits);
        public const long MaxDatacenterId = -1L ^ (-1L << DatacenterIdBits);
        private const long SequenceMask = -1L ^ (-1L << SequenceBits);

        private readonly object _lock = new object();
        private long _sequence;
        private long _lastTimestamp = -1L;

        public IdWorker(long workerId, long datacenterId, long sequence = 0L)
        {
            if (workerId > MaxWorkerId || workerId < 0)
                throw new ArgumentException($"worker Id must be between 0 and {MaxWorkerId}");
            if (datacenterId > MaxDatacenterId || datacenterId < 0)
                throw new ArgumentException($"datacenter Id must be between 0 and {MaxDatacenterId}");
            WorkerId = workerId;
            DatacenterId = datacenterId;
            _sequence = sequence;
        }

        public long WorkerId { get; }
        public long DatacenterId { get; }

        public long NextId()
        {
            lock (_lock)
            {
                var timestamp = TimeGen();
                // When the clock moves back, this stub keeps issuing ids from the last timestamp,
                // whereas the IdWorker of the Snowflake.Core package throws instead of generating
                // an id.
                if (timestamp < _lastTimestamp)
                {
                    // 时钟回拨：沿用上次时间戳继续递增，保证 id 不重复且递增
                    timestamp = _lastTimestamp;
                }
                if (timestamp == _lastTimestamp)
                {
                    _sequence = (_sequence + 1) & SequenceMask;
                    if (_sequence == 0)
                    {
                        timestamp = TilNextMillis(_lastTimestamp);
                    }
                }
                else
                {
                    _sequence = 0;
                }
                _lastTimestamp = timestamp;
                return ((timestamp - Twepoch) << (SequenceBits + WorkerIdBits + DatacenterIdBits))
                    | (DatacenterId << (SequenceBits + WorkerIdBits))
                    | (WorkerId << SequenceBits)
                    | _sequence;
            }
        }

        private static long TilNextMillis(long lastTimestamp)
        {
            var timestamp = TimeGen();
            while (timestamp <= lastTimestamp)
            {
                Thread.Yield();
                timestamp = TimeGen();
            }
            return timestamp;
        }

        private static long TimeGen() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
