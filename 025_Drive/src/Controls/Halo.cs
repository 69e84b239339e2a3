/*
 * Wraps a map icon whose SVG is a halo circle, redrawn from a template whenever the Radius
 * dependency property changes. The constructor sizes the icon from a resource scaled by the screen
 * factor, loads the SVG template once, draws it at scale zero and hides it. Each redraw copies the
 * template and replaces placeholder tokens for size, radius, pitch and scale. Setting MapPitch
 * only changes the pitch used by the next redraw. MaxScaleReached is raised when the computed
 * scale equals 1.
 */
using System;
using System.Windows;
using Nokia.NMAA;
using Nokia.Maps.OneWorld;
using System.IO;
using Drive.FrameworkExtensions;
using System.Text;
using System.Globalization;
using Size = Windows.Foundation.Size;
using Point = Windows.Foundation.Point;

namespace Drive.Controls
{
    public class Halo : DependencyObject
    {
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius",
                                        typeof(double),
                                        typeof(Halo),
                                        new PropertyMetadata((double)0, new PropertyChangedCallback(OnRadiusChanged)));


        private const double PITCH_3D = 70;
        private const string HALO_SCALE = "scale({0})";
        private const string HALO_SCALE_REPLACEABLE = "HALO_SCALE";
        private const string HALO_SIZE_REPLACEABLE = "HALO_SIZE";
        private const string HALO_PITCH_REPLACEABLE = "HALO_PITCH";
        private const string HALO_RADIUS_REPLACEABLE = "HALO_RADIUS";

        /// <summary>
        /// Pitch text written into the SVG, derived from MapPitch as a fraction of maxRadius.
        /// </summary>
        private double pitch = 0;
        private double mapPitch = 0;
        private IMapIcon mapIcon = null;
        private StringBuilder svgSrcBuilder = null;
        private Size mapIconSize;
        private double maxRadius;

        /// <summary>
        /// A fixed culture makes the numbers in UpdateHalo use a dot as the decimal separator,
        /// whatever the phone's culture.
        /// </summary>
        private CultureInfo defaultCulture = new CultureInfo("en-GB");

        public event EventHandler MaxScaleReached;

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public uint ZIndex
        {
            get { return mapIcon.ZIndex; }
            set { mapIcon.ZIndex = value; }
        }

        public IMapIcon Icon
        {
            get { return mapIcon; }
        }

        public double MaxSize { get; private set; }

        public double MapPitch
        {
            get { return mapPitch; }
            set
            {
                mapPitch = value != 100 ? value : 100;
                // MapPitch is read as a percentage: 50 with a maxRadius of 60 gives a pitch of 30.
                pitch = (MapPitch / 100) * maxRadius;
            }
        }

        public Halo()
        {
            double size = AppResources.Get<double>("UI_Halo_Size");
            // Example: a resource size of 80 with a scale factor of 1.5 gives 120, so MaxSize is
            // 120 and maxRadius is 60.
            size = Math.Round(size * ScreenResolutionHelper.ScaleFactor);

            mapIconSize = new Size(size, size);

            MaxSize = mapIconSize.Width;
            maxRadius = MaxSize / 2;

            mapIcon = MapIcon.CreateMapIcon();
            mapIcon.IconSize = mapIconSize;
            // Anchoring at the centre keeps the halo centred on the map position.
            mapIcon.AnchorPoint = new Point(mapIconSize.Width / 2, mapIconSize.Height / 2);
            mapIcon.ZIndex = (UInt32)AppResources.Get<int>("UI_ZIndex_PositionIcon");

            string halo_svg_path = AppResources.Get<string>("UI_Halo_Path");
            svgSrcBuilder = LoadSvg(halo_svg_path);

            // Draws a collapsed halo first; the icon then stays hidden until a caller shows it.
            Reset();

            mapIcon.Visible = false;
        }

        private static void OnRadiusChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            Halo halo = sender as Halo;
            if (halo != null)
            {
                halo.UpdateHalo((double)args.NewValue);
            }
        }

        public void UpdateHalo(double radius)
        {
            // Scale is the radius over MaxSize: with MaxSize 120, a radius of 60 gives 0.5 and a
            // radius of 120 gives 1.
            double scale = ((double)radius * 100 / MaxSize) / 100;

            // Works on a copy, so the stored template keeps its placeholders for later redraws.
            StringBuilder haloSvg = new StringBuilder(svgSrcBuilder.ToString());
            haloSvg.Replace(HALO_SIZE_REPLACEABLE, MaxSize.ToString(defaultCulture));
            haloSvg.Replace(HALO_RADIUS_REPLACEABLE, maxRadius.ToString(defaultCulture));
            haloSvg.Replace(HALO_PITCH_REPLACEABLE, pitch.ToString(defaultCulture));
            haloSvg.Replace(HALO_SCALE_REPLACEABLE, String.Format(defaultCulture, HALO_SCALE, scale));

            mapIcon.Svg = haloSvg.ToString();

            // Only an exact scale of 1 raises the event, so a radius larger than MaxSize does not
            // raise it.
            if (MaxScaleReached != null && scale == 1)
            {
                MaxScaleReached(mapIcon, new EventArgs());
            }
        }

        public void Reset()
        {
            StringBuilder haloSvg = new StringBuilder(svgSrcBuilder.ToString());
            haloSvg.Replace(HALO_SIZE_REPLACEABLE, MaxSize.ToString(defaultCulture));
            haloSvg.Replace(HALO_RADIUS_REPLACEABLE, maxRadius.ToString(defaultCulture));
            haloSvg.Replace(HALO_PITCH_REPLACEABLE, pitch.ToString(defaultCulture));
            // A scale of zero draws the halo collapsed.
            haloSvg.Replace(HALO_SCALE_REPLACEABLE, String.Format(HALO_SCALE, 0));
            mapIcon.Svg = haloSvg.ToString();
        }

        private StringBuilder LoadSvg(string path)
        {
            // Reads the SVG as an application resource from a relative path; the whole text is
            // read once and kept as the template.
            Stream haloSvgStream = Application.GetResourceStream(new Uri(path, UriKind.Relative)).Stream;
            string haloSvgSource = new StreamReader(haloSvgStream).ReadToEnd();
            return new StringBuilder(haloSvgSource);
        }
    }
}
