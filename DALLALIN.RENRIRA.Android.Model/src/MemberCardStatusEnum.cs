/*
 * Member card status codes 0–6; the default value 0 is 新建.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;

namespace DALLALIN.RENRIRA.Android.Model;

//状态：新建=0，正常=1，预售=2，挂失=3，冻结=4，销户=5，转赠中=6'
public enum MemberCardStatusEnum
{
    新建 = 0,
    正常 = 1,
    预售 = 2,
    挂失 = 3,
    冻结 = 4,
    销户 = 5,
    转赠中 = 6
}
