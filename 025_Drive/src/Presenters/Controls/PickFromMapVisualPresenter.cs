using System;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.Presenters.Controls.Interfaces;

namespace Drive.Presenters.Controls
{
    /// <summary>
    /// Lets the user pick a place by holding the map: the held point is reported as picked, and a
    /// marker shows it until it is reset.
    /// </summary>
    public class PickFromMapVisualPresenter : IPickFromMapVisualPresenter
    {
        private readonly IRichMap map;
        private bool listening;

        public event EventHandler<PickFromMapEventArgs> PickedFromMap;

        public PickFromMapVisualPresenter(IRichMap map)
        {
            this.map = map;
        }

        /// <summary>Whether the picked point's marker stays until ResetPoi (else it goes with the next pick).</summary>
        public bool HidePoiManually { get; set; }

        public void Start()
        {
            if (listening) return;
            listening = true;
            map.MapHold += OnMapHold;
        }

        public void Stop()
        {
            listening = false;
            map.MapHold -= OnMapHold;
        }

        public void ResetPoi()
        {
            map.ShowPickedPoint(null);
        }

        public void Terminate()
        {
            Stop();
            ResetPoi();
            PickedFromMap = null;
        }

        private void OnMapHold(object sender, PickFromMapEventArgs e)
        {
            map.ShowPickedPoint(e.Position);
            if (PickedFromMap != null)
                PickedFromMap(this, e);
        }
    }
}
