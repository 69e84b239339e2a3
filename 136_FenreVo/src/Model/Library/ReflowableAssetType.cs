/*
 * Tags reflowable assets as Toc (0), Javascript (1) or Article (2).
 */
namespace FenreVo.Model.Library
{
    public enum ReflowableAssetType : int
    {
        Toc,
        Javascript,
        Article
    } 
}
