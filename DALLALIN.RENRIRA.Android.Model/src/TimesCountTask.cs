/*
 * Plain classes for a member's counted-service records and for the items consumed from them. They
 * carry no JSON or SQLite attributes, so any serializer matches their lowercase properties by
 * name.
 */
namespace DALLALIN.RENRIRA.Android.Model
{
    public class MemberTimesCountProjectItem
    {    
        public long recordId { get; set; }
        public int totalCount { get; set; }
        public int effectiveCount { get; set; }
        public string projectNo { get; set; }
        public string projectName { get; set; }
        public string endDate { get; set; }
        public int startUserFlag { get; set; }
        public bool isExpire { get; set; }
    }

    /// <summary>
    /// Extends a member project item with a Worker and a quantity, so one object carries the record
    /// together with these two values.
    /// </summary>
    public class MemberTimesCountProjectItemExtend : MemberTimesCountProjectItem
    {
        public Worker? worker { get; set; }
        public int quantity { get; set; }
    }

    /// <summary>
    /// Refers to a record by recordId and carries a quantity, plus an optional sales code and name.
    /// </summary>
    public class MemberTimesConsumeItem
    {
        public long recordId { get; set; }
        public int quantity { get; set; }
        public string? salesCode { get; set; }
        public string? salesName { get; set; }
    }
}
