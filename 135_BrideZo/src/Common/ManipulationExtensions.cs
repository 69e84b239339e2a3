using System.Windows.Input;

namespace BrideZo.Common
{
    public static class ManipulationExtensions
    {
        /// <summary>
        /// A manipulation that ended where it began is a tap.
        /// </summary>
        public static bool IsTapGesture(this ManipulationCompletedEventArgs e)
        {
            ManipulationDelta total = e.TotalManipulation;
            return total == null || (total.Translation.X == 0 && total.Translation.Y == 0);
        }
    }
}
