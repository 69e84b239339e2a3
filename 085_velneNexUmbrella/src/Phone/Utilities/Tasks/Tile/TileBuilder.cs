/*
 * Base for tile builders that render a front view and a back view for a data item. Each explicit
 * interface BuildFront or BuildBack runs inside Observable.Create, so every subscription makes a
 * fresh view. That view is laid out at 173 by 173 and handed to the derived class's abstract
 * builder. The action it returns is then paired with the view in a TileBuildResult.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using velneNex.Umbrella;
using velneNex.Umbrella.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Utilities.Tiles;
namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile
{
    public abstract class TileBuilder<TFrontView, TBackView, TItem> : Injectable, ITileModelBuilder<TItem>
        where TFrontView : FrameworkElement, new()
        where TBackView : FrameworkElement, new ()
    {
		public string FrontTitle { get; set; }
		public string BackTitle { get; set; }
		public string BackText { get; set; }

		/// <summary>
		/// Method implemented by derived classes to update the TView model.
		/// </summary>
		/// <param name="view">Unsized TFrontView instance, to be used as a view factory and model.</param>
		/// <param name="instance">Existing tile instance to base the model on.</param>
		protected abstract IAsyncValue<TileBuildAction> BuildFront(TFrontView view, TItem instance);
		/// <summary>
		/// Back-side counterpart of BuildFront; the view it receives is laid out the same way.
		/// </summary>
		protected abstract IAsyncValue<TileBuildAction> BuildBack(TBackView view, TItem instance);
		public abstract IAsyncValue<TItem> GetDataSource();

        IAsyncValue<TileBuildResult> ITileModelBuilder<TItem>.BuildFront(TItem item)
        {
            return Observable.Create<TileBuildResult>(
                observer =>
                {
                    TFrontView view = new TFrontView();
                    // Measure, Arrange and UpdateLayout run before the derived builder sees the
                    // view, so its content is sized to the 173-pixel square.
                    view.Measure(new Size(173, 173));
                    view.Arrange(new Rect(0, 0, 173, 173));
                    view.UpdateLayout();

                    // Returning this subscription means disposing the outer observable also
                    // disposes the derived builder's sequence.
                    return BuildFront(view, item)
						.Select(action => new TileBuildResult { Action = action, View = view })
						.Subscribe( observer );
                }).AsAsyncValue();
        }

        IAsyncValue<TileBuildResult> ITileModelBuilder<TItem>.BuildBack(TItem item)
        {
            return Observable.Create<TileBuildResult>(
                observer =>
                {
                    TBackView view = new TBackView();
                    view.Measure(new Size(173, 173));
                    view.Arrange(new Rect(0, 0, 173, 173));
                    view.UpdateLayout();

					return BuildBack(view, item)
                        .Select(action => new TileBuildResult { Action = action, View = view })
						.Subscribe(observer);
                }).AsAsyncValue();
        }
    }
}
