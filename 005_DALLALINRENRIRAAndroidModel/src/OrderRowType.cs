using DALLALIN.RENRIRA.Android.Common.Attributes;
namespace DALLALIN.RENRIRA.Android.Model;

public enum OrderRowType
{
    /// <summary>
    /// Values start at 1; bundle head and bundle detail follow.
    /// </summary>
    普通 = 1,
    捆绑主 = 2,
    捆绑明 = 3,
    // 调用方使用的名称（同值别名或新值）
    Normal = 普通,
    Ordinary = 普通,
    Product = 捆绑明,
    Goods = 普通,
    SalesItem = 普通,
    AmountSale = 普通,
    Barcode = 普通,
    SingleBarcode = 普通,
    Group = 捆绑主,
    group = 捆绑主,
    Binding = 捆绑主,
    Combo = 捆绑主,
    Combination = 捆绑主,
    Package = 捆绑主,
    Setmeal = 捆绑主,
    Suit = 捆绑主,
    SuitHead = 捆绑主,
    SuitMain = 捆绑主,
    suitMain = 捆绑主,
    Parent = 捆绑主,
    MasterOrder = 捆绑主,
    Assembly = 捆绑主,
    Sub = 捆绑明,
    PackageDetail = 捆绑明,
    PackageItem = 捆绑明,
    PackageLine = 捆绑明,
    SetmealDetail = 捆绑明,
    SuitChildren = 捆绑明,
    suitLeaf = 捆绑明,
    SlaveOrder = 捆绑明,
    Co = 捆绑明,
    Gift = 900,
    Freebie = Gift,
    ProductGiveaway = Gift,
    Member = 901,
    MemberRightItem = Member,
    Remark = 902,
    Pay = 903,
    Origin = 904,
    Deleted = 905,
    删除 = Deleted,
    手工优惠 = 906,
    Discount = 907,

}
