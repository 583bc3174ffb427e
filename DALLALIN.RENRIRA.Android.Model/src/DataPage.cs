/*
 * Carries one page of results along with total item and page counts.
 */
namespace DALLALIN.RENRIRA.Android.Model;

/// <summary>
/// 分页查询结果
/// </summary>
public class DataPage<T>
{
    public long TotalItems { get; set; }
    public long TotalPages { get; set; }
    public List<T> Items { get; set; }
}
