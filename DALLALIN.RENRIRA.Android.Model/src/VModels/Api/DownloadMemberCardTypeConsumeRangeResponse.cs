/*
 * Holds a downloaded batch of MemberCardTypeConsumeRange records, adding one list to
 * BasePagerResponse.
 */
using System.Collections.Generic;
using DALLALIN.RENRIRA.Android.Common.Http.Result;

namespace DALLALIN.RENRIRA.Android.Model.VModels.Api
{
    public class DownloadMemberCardTypeConsumeRangeResponse : BasePagerResponse
    {
        public List<MemberCardTypeConsumeRange> list { get; set; }
    }
}
