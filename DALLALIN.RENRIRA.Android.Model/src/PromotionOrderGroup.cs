/*
 * Groups PromotionOrder items under one promotion id with a reason string and a Pager number; it
 * has no JSON attributes.
 */
using System.Collections.Generic;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.DataModels;

namespace DALLALIN.RENRIRA.Android.Model
{
    public class PromotionOrderGroup
    {
        public string PromotionId { get; set; }
        public string Reason { get; set; }
        public List<PromotionOrder> Promotions { get; set; }
        public int Pager { get; set; }
    }
}
