/*
 * Holds a print item made of a data-source key, a condition, a label switch and two variables,
 * which Newtonsoft stores under the short keys shown below. The dictionary of variable lists
 * passed to the constructor is kept in memory only: it is neither written to JSON nor read back
 * from it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class BarCodeXTemplate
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
        /// Sets every JSON-marked member, so Condition, Var1 and Var2 start non-null. Values
        /// present in the JSON replace these defaults, and a missing key leaves them in place. The
        /// dictionary reference is stored as given, including null.
        /// </summary>
        public BarCodeXTemplate(Dictionary<string, List<VariableItem>> dataSource)
        {
            _dataSource = dataSource;

            DataSourceKey = "默认数据源";
            ShowLabel = false;

            Var1 = new VariableItem();
            Var2 = new VariableItem();
            Condition = new VariableItem();
        }

        [JsonProperty(PropertyName = "data")]
        public string DataSourceKey { get; set; }

        [JsonProperty(PropertyName = "condition")]
        public VariableItem Condition { get; set; }

        [JsonProperty(PropertyName = "label")]
        public bool ShowLabel { get; set; }

        [JsonProperty(PropertyName = "var1")]
        public VariableItem Var1 { get; set; }

        [JsonProperty(PropertyName = "var2")]
        public VariableItem Var2 { get; set; }
        public override string ToString()
        {
            return JSON.Serialize(this);
        }
    }
}
