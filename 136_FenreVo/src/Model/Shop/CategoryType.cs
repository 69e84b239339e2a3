/*
 * Kinds of shop category, numbered from Parent (0) to INTERMEDIATE (4).
 */
namespace FenreVo.Model.Shop
{
    public enum CategoryType : int
    {
        Parent,
        Sub,
        Promo,
        MainCategoryList,
        INTERMEDIATE
    }

}
