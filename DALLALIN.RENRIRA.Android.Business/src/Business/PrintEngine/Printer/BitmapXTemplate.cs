/*
 * Holds a data-source key, a condition and one variable, serialized under short keys. The
 * dictionary passed to the constructor is excluded from JSON, so it must be set again in code
 * after loading.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class BitmapXTemplate
    {
        private Dictionary<string, List<VariableItem>> _dataSource;
        [JsonIgnore]
        public Dictionary<string, List<VariableItem>> DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                _dataSource = value;
            }
        }

        /// <summary>
        /// Sets the key to a fixed default and creates fresh VariableItem instances, so Condition
        /// and Var1 start non-null. Values in the JSON overwrite them when present.
        /// </summary>
        public BitmapXTemplate(Dictionary<string, List<VariableItem>> dataSource)
        {
            _dataSource = dataSource;

            DataSourceKey = "默认数据源";

            Var1 = new VariableItem();
            Condition = new VariableItem();
        }

        [JsonProperty(PropertyName = "data")]
        public string DataSourceKey { get; set; }

        [JsonProperty(PropertyName = "condition")]
        public VariableItem Condition { get; set; }

        [JsonProperty(PropertyName = "var1")]
        public VariableItem Var1 { get; set; }
        public override string ToString()
        {
            return JSON.Serialize(this);
        }
    }
}
