/*
 * Runs the sale-time promotion purchase-limit query for one member, promotion and spec, and
 * returns the parsed QueryPromotionSaleQuantityResponse, or whatever null the post helper yields,
 * without catching errors.
 */
using DALLALIN.RENRIRA.Android.Business.Caches;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    public class PromotionApi : BaseApi
    {
        /// <summary>
        /// 即时销促销限购查询
        /// </summary>
        /// <param name="memberId">会员id</param>
        /// <param name="promotionId">促销id</param>
        /// <param name="specId">商品id</param>
        /// <returns></returns>
        public Task<QueryPromotionSaleQuantityResponse?> QueryPromotionSaleQuantity(string memberId, string promotionId, string specId)
        {
            // Property names come from the parameter names through anonymous-type projection, so
            // renaming a parameter renames the field sent. No store id is included.
            var request = new
            {
                memberId,
                promotionId,
                specId
            };
            return Post<QueryPromotionSaleQuantityResponse?>("sale.promotion.quanty.query", request, false, true);
        }



    }
}
