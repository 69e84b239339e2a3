using System.Windows.Media;

namespace DALVERO
{
    /// <summary>
    /// Wraps a SolidColorBrush. Color holds the brush itself, not a Color value.
    /// </summary>
    public class LLColorBrush
    {
        /// <summary>
        /// Set or get the SolidColorBrush.
        /// </summary>
        public SolidColorBrush Color { get; set; }

        /// <summary>
        /// Initialize the LLColorBrush with a SolidColorBrush.
        /// </summary>
        /// <param name="color"></param>
        public LLColorBrush(SolidColorBrush color)
        {
            this.Color = color;
        }
        
        /// <summary>
        /// Initialize the LLColorBrush with a Color.
        /// </summary>
        /// <param name="color"></param>
        public LLColorBrush(Color color)
        {
            // Creates a new SolidColorBrush on each call, so two wrappers built from one Color do
            // not share a brush.
            this.Color = new SolidColorBrush(color);
        }
    }
}
