/*
 * Carries one project and the number of uses a member still has on it, exchanged as JSON only. It
 * has no table attribute and no base class, so sqlite-net does not map it to a local table.
 */
using System;
using Newtonsoft.Json;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// 剩余次数项目
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MemberTimesCountProject
    {
        public MemberTimesCountProject()
        {
        }

        /// <summary>
        /// 项目ID
        /// </summary>
        [JsonProperty(PropertyName = "projectId")]
        public string ProjectId { get; set; }

        /// <summary>
        /// 项目编号
        /// </summary>
        [JsonProperty(PropertyName = "projectNo")]
        public string ProjectNo { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        [JsonProperty(PropertyName = "projectName")]
        public string ProjectName { get; set; }

        /// <summary>
        /// 剩余次数
        /// </summary>
        [JsonProperty(PropertyName = "remainCount")]
        public int RemainCount { get; set; }
    }
}
