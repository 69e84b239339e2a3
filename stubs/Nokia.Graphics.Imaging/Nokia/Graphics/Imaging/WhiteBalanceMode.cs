// Replaces the Nokia Imaging SDK's WhiteBalanceMode (not served): how the automatic enhancement balances white.
namespace Nokia.Graphics.Imaging
{
    public enum WhiteBalanceMode
    {
        GrayWorld
    }
}
