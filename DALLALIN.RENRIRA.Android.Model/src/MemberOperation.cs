/*
 * Member screen actions. View aliases None (0), and NewMemberCard aliases 新增会员 (1), not 会员开卡 (3).
 */
namespace DALLALIN.RENRIRA.Android.Model;

public enum MemberOperation
{
    None = 0,
    新增会员 = 1,
    修改会员信息 = 2,
    会员开卡 = 3,
    // 调用方使用的名称（同值别名或新值）
    Add = 新增会员,
    View = None,
    EditMember = 修改会员信息,
    NewCard = 会员开卡,
    NewMemberCard = 新增会员,
    AddCard = 会员开卡,

}
