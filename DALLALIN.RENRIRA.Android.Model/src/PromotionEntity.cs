/*
 * Groups one promotion's ticket with its brand, category, gift, mix-rule, product and blacklist
 * rows into a single serializable object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RENRIRA.Android.Model
{
    /// <summary>
    /// Without JsonObject or JsonProperty attributes, its JSON keys are the property names as
    /// written, for example "Categorys". A list absent from the input stays null, since no property
    /// is initialized.
    /// </summary>
    [Serializable]
    public class PromotionEntity
    {
        public PromotionTicket Ticket { get; set; }

        public List<PromotionBrand> Brands { get; set; }

        
        public List<PromotionCategory> Categorys { get; set; }

        public List<PromotionGiftProduct> GiftProducts { get; set; }

        public List<PromotionMixRule> MixRules { get; set; }

        public List<PromotionProduct> Products { get; set; }

        public List<PromotionProductBlack> ProductBlacks { get; set; }

    }
}
