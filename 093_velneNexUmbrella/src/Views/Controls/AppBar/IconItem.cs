/*
 * Backs a menu item with an application bar icon button rather than a plain menu entry, and keeps
 * the button's icon in step with the IconUri dependency property, whose changes are reported
 * through the shared static IconUriObserver.
 */
using System;
using System.Reactive.Linq;
using Microsoft.Phone.Shell;
using System.Windows;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Extensions;
using velneNex.Umbrella.Views;

namespace velneNex.Umbrella.Views.Controls.AppBar
{
    public class IconItem : MenuItem
    {
        protected static readonly DependencyPropertyObserver<Uri> IconUriObserver = new DependencyPropertyObserver<Uri>();
        public static readonly DependencyProperty IconUriProperty = DependencyPropertyFactory.Register(() => IconUriProperty, new Uri(string.Empty, UriKind.Relative), IconUriObserver);
        public Uri IconUri
        {
            get { return GetValue(IconUriProperty) as Uri; }
            set { SetValue(IconUriProperty, value); }
        }

        protected override IApplicationBarMenuItem CreateApplicationBarItem()
        {
            return new ApplicationBarIconButton();
        }

        protected override void OnCreated()
        {
            base.OnCreated();
            BindIconUri(ApplicationBarItem as ApplicationBarIconButton);
        }

        protected virtual void BindIconUri(IApplicationBarIconButton item)
        {
            // StartWith pushes the current IconUri first, so the button gets its icon at once and
            // then again on each later change; the subscription is added to Disposables.
            IconUriObserver.NewValuesForObject(this).StartWith(IconUri).Subscribe(uri => { item.IconUri = uri; }).DisposeWith(Disposables);
        }
    }
}
