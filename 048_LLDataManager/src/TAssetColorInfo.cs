/*
 * Pairs an asset id with its color type value.
 */
using CyvoTro;

namespace LLDataManager
{
    public class TAssetColorInfo
    {
        public long assetId;
        public Constants.ColorType colorBrush;
    }
}
