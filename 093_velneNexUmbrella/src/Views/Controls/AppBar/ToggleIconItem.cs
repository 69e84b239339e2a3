/*
 * An application bar icon button that shows a second icon and label while selected and falls back
 * to the normal ones otherwise. BindIconUri and BindText each merge change streams for the
 * selection flag, the normal value and the selected value. On every change they recompute the
 * value to show and push it to the platform item, with the subscriptions held in Disposables.
 * OnClick can flip the selection after the base click handling runs.
 */
using Microsoft.Phone.Shell;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Patterns.Helpers;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;

namespace velneNex.Umbrella.Views.Controls.AppBar
{
    public class ToggleIconItem : IconItem
    {
        #region SelectedIconUriProperty

        protected static readonly DependencyPropertyObserver<Uri> SelectedIconUriObserver = new DependencyPropertyObserver<Uri>();
        public static readonly DependencyProperty SelectedIconUriProperty = DependencyPropertyFactory.Register<Uri>(() => SelectedIconUriProperty, null, SelectedIconUriObserver);

        public Uri SelectedIconUri
        {
            get { return GetValue(SelectedIconUriProperty) as Uri; }
            set { SetValue(SelectedIconUriProperty, value); }
        }

        #endregion

        #region SelectedTextProperty

        protected static readonly DependencyPropertyObserver<string> SelectedTextObserver = new DependencyPropertyObserver<string>();
        public static readonly DependencyProperty SelectedTextProperty = DependencyPropertyFactory.Register<string>(() => SelectedTextProperty, null, SelectedTextObserver);

        public string SelectedText
        {
            get { return GetValue(SelectedTextProperty) as string; }
            set { SetValue(SelectedTextProperty, value); }
        }

        #endregion

        #region IsSelectedProperty

        protected static readonly DependencyPropertyObserver<bool> IsSelectedObserver = new DependencyPropertyObserver<bool>();
        /// <summary>
        /// Defaults to false, so a new item starts out showing the normal icon and text.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyPropertyFactory.Register(() => IsSelectedProperty, false, IsSelectedObserver);
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        #endregion

        /// <summary>
        /// When true, each click flips IsSelected; otherwise the selection changes only when set
        /// from outside.
        /// </summary>
        public bool IsAutoToggleEnabled { get; set; }

        protected override void BindIconUri(IApplicationBarIconButton item)
        {
            var changes = IsSelectedObserver.NewValuesForObject(this).MergeAsObject(IconItem.IconUriObserver.NewValuesForObject(this)).MergeAsObject(SelectedIconUriObserver.ForObject(this));
            // StartWith forces one evaluation, so the item gets an icon before any property
            // changes. When not selected, the choice is IconUri; when selected, it is
            // SelectedIconUri, or IconUri if that is null. With SelectedIconUri null, toggling
            // yields the same URI twice, and DistinctUntilChanged skips the repeated write.
            changes
                .StartWith(new object())
                .Select(_ => IsSelected == false ? IconUri : SelectedIconUri ?? IconUri)
                .DistinctUntilChanged()
                .Subscribe(uri => item.IconUri = uri)
                .DisposeWith(Disposables)
                ;
        }

        protected override void BindText(IApplicationBarMenuItem item)
        {
            var changes = IsSelectedObserver.NewValuesForObject(this).MergeAsObject(TextObserver.NewValuesForObject(this)).MergeAsObject(SelectedTextObserver.ForObject(this));
            // Same choice as for the icon, but results failing HasValue are dropped, so the item
            // keeps its last text.
            changes
                .StartWith(new object())
                .Select(_ => IsSelected == false ? Text : SelectedText ?? Text)
                .Where(text => text.HasValue())
                .DistinctUntilChanged()
                .Subscribe(text => item.Text = text)
                .DisposeWith(Disposables)
                ;
        }

        protected override void OnClick(EventPattern<EventArgs> args)
        {
            base.OnClick(args);
            // The flip happens after base.OnClick, so base handling sees the selection as it was
            // before the click.
            if (IsAutoToggleEnabled) IsSelected = !IsSelected;
        }
    }
}
