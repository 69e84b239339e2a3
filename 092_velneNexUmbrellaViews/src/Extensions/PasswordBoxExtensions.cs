using System.Windows;
using System.Windows.Controls;

namespace velneNex.Umbrella.Views.Extensions
{
	/// <summary>
	/// Attached properties that let a PasswordBox password take part in two-way binding: set
	/// BindPassword to true, then bind BoundPassword.
	/// </summary>
	public static class PasswordBoxExtensions
	{
		public static readonly DependencyProperty BoundPasswordProperty = 
			DependencyProperty.RegisterAttached( "BoundPassword", typeof( string ), typeof( PasswordBoxExtensions ), new PropertyMetadata( string.Empty, OnBoundPasswordChanged ) );

		public static readonly DependencyProperty BindPasswordProperty = 
			DependencyProperty.RegisterAttached( "BindPassword", typeof( bool ), typeof( PasswordBoxExtensions ), new PropertyMetadata( false, OnBindPasswordChanged ) );

		/// <summary>
		/// Private flag set while a typed password is being pushed into BoundPassword, so the
		/// change callback does not write it back into the box.
		/// </summary>
		private static readonly DependencyProperty UpdatingPassword = 
			DependencyProperty.RegisterAttached( "UpdatingPassword", typeof( bool ), typeof( PasswordBoxExtensions ), new PropertyMetadata( false ) );          

		private static void OnBoundPasswordChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var box = d as PasswordBox;

			// only handle this event when the property is attached to a PasswordBox
			// and when the BindPassword attached property has been set to true
			if( box == null || !GetBindPassword( d ) )
			{
				return;
			}

			// avoid recursive updating by temporarily unsubscribing
			box.PasswordChanged -= HandlePasswordChanged;

			// A null value leaves the box unchanged; the default for BoundPassword is the empty
			// string.
			string newPassword = ( string )e.NewValue;

			// Skip when the change came from HandlePasswordChanged, otherwise writing Password
			// would reset the box while the user types.
			if( !GetUpdatingPassword( box ) && newPassword != null )
			{
				box.Password = newPassword;
			}

			// now, add the event handler back
			box.PasswordChanged += HandlePasswordChanged;
		}

		private static void OnBindPasswordChanged( DependencyObject dp, DependencyPropertyChangedEventArgs e )
		{
			// when the BindPassword attached property is set on a PasswordBox,
			// start listening to its PasswordChanged event

			var box = dp as PasswordBox;

			if( box == null )
			{
				return;
			}

			// Old and new values are both read so turning binding off, or setting it twice, leaves
			// at most one handler attached.
			var wasBound = ( bool )( e.OldValue );
			var needToBind = ( bool )( e.NewValue );

			if( wasBound )
			{
				box.PasswordChanged -= HandlePasswordChanged;
			}

			if( needToBind )
			{
				box.PasswordChanged += HandlePasswordChanged;
			}
		}

		/// <summary>
		/// Raised only for boxes where BindPassword is true, so the sender is always a PasswordBox
		/// here.
		/// </summary>
		private static void HandlePasswordChanged( object sender, RoutedEventArgs e )
		{
			var box = sender as PasswordBox;

			// set a flag to indicate that we're updating the password
			SetUpdatingPassword( box, true );
			// push the new password into the BoundPassword property
			SetBoundPassword( box, box.Password );
			// Clear the flag afterwards so later changes from the binding reach the box again.
			SetUpdatingPassword( box, false );
		}

		public static void SetBindPassword( DependencyObject dp, bool value )
		{
			dp.SetValue( BindPasswordProperty, value );
		}

		public static bool GetBindPassword( DependencyObject dp )
		{
			return ( bool )dp.GetValue( BindPasswordProperty );
		}

		public static string GetBoundPassword( DependencyObject dp )
		{
			return ( string )dp.GetValue( BoundPasswordProperty );
		}

		public static void SetBoundPassword( DependencyObject dp, string value )
		{
			dp.SetValue( BoundPasswordProperty, value );
		}

		private static bool GetUpdatingPassword( DependencyObject dp )
		{
			return ( bool )dp.GetValue( UpdatingPassword );
		}

		private static void SetUpdatingPassword( DependencyObject dp, bool value )
		{
			dp.SetValue( UpdatingPassword, value );
		}
	}
}
