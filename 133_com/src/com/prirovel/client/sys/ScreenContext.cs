using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace com.prirovel.client.sys
{
    /// <summary>
    /// What a paint tree's elements are tied to while they are on screen: each Var drives a property
    /// of an element (position, size) or which child of a panel is shown. update() applies the
    /// current values.
    /// </summary>
    public class ScreenContext
    {
        private readonly List<KeyValuePair<Var, KeyValuePair<UIElement, PropertyPath>>> activeVars = new List<KeyValuePair<Var, KeyValuePair<UIElement, PropertyPath>>>();
        private readonly List<KeyValuePair<Var, UIElementCollection>> indexVars = new List<KeyValuePair<Var, UIElementCollection>>();

        public void addActiveVar(Var var, UIElement element, PropertyPath path)
        {
            activeVars.Add(new KeyValuePair<Var, KeyValuePair<UIElement, PropertyPath>>(var, new KeyValuePair<UIElement, PropertyPath>(element, path)));
        }

        public void addActiveIndexVar(Var var, UIElementCollection children)
        {
            indexVars.Add(new KeyValuePair<Var, UIElementCollection>(var, children));
        }

        public void update()
        {
            foreach (var a in activeVars)
            {
                UIElement e = a.Value.Key;
                double v = a.Key.getValue();
                string path = a.Value.Value.Path;
                if (path == PaintOp.CANVAS_LEFT.Path) Canvas.SetLeft(e, v);
                else if (path == PaintOp.CANVAS_TOP.Path) Canvas.SetTop(e, v);
                else if (path == PaintOp.CANVAS_WIDTH.Path && e is FrameworkElement) ((FrameworkElement)e).Width = v;
                else if (path == PaintOp.CANVAS_HEIGHT.Path && e is FrameworkElement) ((FrameworkElement)e).Height = v;
            }
            foreach (var i in indexVars)
            {
                int shown = i.Key.getValue();
                for (int c = 0; c < i.Value.Count; c++) i.Value[c].Visibility = c == shown ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
