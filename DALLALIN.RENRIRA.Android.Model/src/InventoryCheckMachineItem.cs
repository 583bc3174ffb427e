/*
 * Holds the connection settings for one stock-count machine (brand, serial port name and baud
 * rate) as a JSON-only object with no table mapping.
 */
using System;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 库存盘点机明细
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class InventoryCheckMachineItem
    {
        /// <summary>
        /// US-中文名, Supermax, XXX
        /// </summary>
        [JsonProperty(PropertyName = "brandName")]
        public InventoryCheckBrandEnum BrandName
        {
            get; set;
        }

        /// <summary>
        /// COM口
        /// </summary>
        [JsonProperty(PropertyName = "port")]
        public String Port
        {
            get; set;
        }

        /// <summary>
        /// 波特率
        /// </summary>
        [JsonProperty(PropertyName = "baudRate")]
        public Int32 BaudRate
        {
            // A plain Int32; nothing here limits it to standard baud rates, and a new object
            // starts at 0.
            get; set;
        }
    }
}
