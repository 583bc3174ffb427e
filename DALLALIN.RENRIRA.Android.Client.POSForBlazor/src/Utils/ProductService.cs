/*
 * Looks up sellable products in memory through a shared singleton. One method matches free text
 * against several code fields and names to get product IDs. The other turns IDs back into product
 * objects. Both work synchronously and wrap their results in completed tasks.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
    /// <summary>
    /// 商品查询服务
    /// </summary>
    public class ProductService
    {
        public static ProductService Instance { get; } = new ProductService();

        /// <summary>
        /// 按条码、自编码、附加码、助记码或名称查可售商品的ID
        /// </summary>
        public Task<List<string>> GetEntityIdsCodeByText(string text)
        {
            // Codes must match exactly, ShortName matches as a case-insensitive substring, and
            // Name as a case-sensitive one. E.g. "ab" finds AllCode "12,ab". Distinct drops
            // repeated IDs.
            var ids = ProductBusiness.Instance.GetPosCanSaleProduct()
                .Where(p => p.BarCode == text || p.SubNo == text || p.OtherNo == text
                    || (p.AllCode ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Contains(text)
                    || (p.ShortName ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)
                    || (p.Name ?? "").Contains(text))
                .Select(p => p.Id).Distinct().ToList();
            return Task.FromResult(ids);
        }

        /// <summary>
        /// 按商品ID取可售商品（保持传入ID的顺序，找不到的跳过）
        /// </summary>
        public Task<List<ProductExt>> GetListById(params string[] ids)
        {
            var products = ProductBusiness.Instance.GetPosCanSaleProduct();
            // Each ID is found by a linear search. IDs with no match give null and are removed, so
            // the result can be shorter than ids.
            var result = ids.Select(id => products.Find(p => p.Id == id)).Where(p => p != null).ToList();
            return Task.FromResult(result);
        }
    }
}
