using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.prirovel.client.luaj;
using dorledex;
using dorledex.CustomControls;
using org.luaj.vm;
using Xunit;

namespace Tests.WinphoneCsiLib
{
    /// <summary>The runtime's own controls, as a script's page fills and touches them.</summary>
    [Collection("PhoneHost")]
    public class ControlsTests
    {
        private static T First<T>(DependencyObject parent, int skip = 0) where T : DependencyObject
        {
            List<DependencyObject> open = new List<DependencyObject> { parent };
            for (int n = 0; n < open.Count; n++)
            {
                if (open[n] is T && skip-- == 0) return (T)open[n];
                for (int c = 0; c < VisualTreeHelper.GetChildrenCount(open[n]); c++) open.Add(VisualTreeHelper.GetChild(open[n], c));
            }
            return null;
        }

        [Fact]
        public void StaticTiles_TappingTheFirstOfTwoAlikeTiles_ReportsTheFirstRow()
        {
            if (Application.Current == null) new Application();
            ElranexStaticTiles tiles = new ElranexStaticTiles();
            IElranexTableRow[] rows = new IElranexTableRow[2];
            for (int r = 0; r < 2; r++)
            {
                LTable row = new LTable();
                row.put(1, "News");
                row.put(2, "/skins/news.png");
                rows[r] = new ElranexTableRowImpl(row, r);
            }
            tiles.Data = rows;

            // The events go to the runtime's one shared handler: this test's for the tap.
            FieldInfo shared = typeof(CustomEvents).GetField("OnEvent", BindingFlags.NonPublic | BindingFlags.Static);
            object before = shared.GetValue(null);
            List<object> clicked = new List<object>();
            shared.SetValue(null, (CustomEventDelegate)((sender, evnt, args) => { if (evnt == SysUIAttribute.onclick) clicked.Add(args[0]); }));
            try
            {
                First<ElranexStaticTile>(tiles).RaiseTap();
                First<ElranexStaticTile>(tiles, 1).RaiseTap();
            }
            finally
            {
                shared.SetValue(null, before);
            }
            Assert.Equal(new object[] { 0, 1 }, clicked.ToArray());
        }

        [Fact]
        public void RadioButtonGroup_SelectedIndexReadAndSetBack_KeepsTheSameButton()
        {
            if (Application.Current == null) new Application();
            RadioButtonGroupCSI group = new RadioButtonGroupCSI { Name = "quality" };
            RadioButton[] buttons = { new RadioButton(), new RadioButton(), new RadioButton() };
            foreach (RadioButton b in buttons) group.Children.Add(b);
            group.RaiseLoaded();

            group.SelectedIndex = 1;
            group.SelectedIndex = group.SelectedIndex;
            Assert.Equal(new bool?[] { false, true, false }, Array.ConvertAll(buttons, b => b.IsChecked));
        }
    }
}
