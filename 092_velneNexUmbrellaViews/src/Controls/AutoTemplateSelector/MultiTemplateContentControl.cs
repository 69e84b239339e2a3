/*
 * This ContentControl picks the template for its content presenter from Selectors according to its
 * current size. On every size change the first selector whose IsValid accepts the control is
 * chosen, and only when that choice differs from the previous one is its Template assigned to the
 * presenter taken from the control template. New Selectors values for this instance trigger a
 * re-measure.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views.Controls.AutoTemplateSelector
{
    [TemplatePart(Name = contentPresenterPartName, Type = typeof (ContentPresenter))]
    public class MultiTemplateContentControl : ContentControl
    {
        /// <summary>
        /// The name for the content presenter template child.
        /// </summary>
        private const string contentPresenterPartName = "PART_ContentPresenter";
        /// <summary>
        /// Falls back to a detached new presenter when the template has no PART_ContentPresenter,
        /// so template assignments still have a target.
        /// </summary>
        private ContentPresenter presenter;

        private static readonly DependencyPropertyObserver<TemplateSelectorCollection> SelectorsObserver =
            new DependencyPropertyObserver<TemplateSelectorCollection>();

        /// <summary>
        /// Each control sets its own collection in its constructor, so the default instance is
        /// not shared.
        /// </summary>
        public static DependencyProperty SelectorsProperty = DependencyPropertyFactory.Register(() => SelectorsProperty,
            new TemplateSelectorCollection(), SelectorsObserver);

        public TemplateSelectorCollection Selectors
        {
            get { return GetValue(SelectorsProperty) as TemplateSelectorCollection; }
            set { SetValue(SelectorsProperty, value); }
        }

        public MultiTemplateContentControl()
        {
            DefaultStyleKey = typeof (MultiTemplateContentControl);

            SelectorsObserver
                .NewValuesForObject(this)
                .Select(collection => collection)
                .ObserveEnumerable()
                .Subscribe(__ => InvalidateMeasure());

            Selectors = new TemplateSelectorCollection();


            // The first match wins, so order matters: with A (MinWidth 600) listed before B (no
            // limits), a width of 800 picks A and 400 picks B, and resizing from 800 to 700 keeps
            // A without reassigning its template.
            this
                .ObserveSizeChanged()
                .Select(_ => Selectors.FirstOrDefault(selector => selector.IsValid(this)))
                .Trim()
                .DistinctUntilChanged()
                .Subscribe(selector => presenter.ContentTemplate = selector.Template);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            presenter = GetTemplateChild(contentPresenterPartName) as ContentPresenter ?? new ContentPresenter();
        }
    }
}
