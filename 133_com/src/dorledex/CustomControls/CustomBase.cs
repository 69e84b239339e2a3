/*
 * Supplies a WPF UserControl base that satisfies ICustom by making every member virtual with
 * accessors that throw. A caller holding an ICustom can touch any member of any control, but only
 * members a subclass overrides work; the rest raise NotImplementedException at the call. No state
 * is kept here, so each override owns its own backing storage. Several members have only a setter,
 * which makes them write-only for every subclass.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace dorledex.CustomControls
{
	/// <summary>
	/// Default for every ICustom member. Each accessor throws NotImplementedException naming the
	/// member and accessor, so a subclass overrides only what its control supports. Any other use
	/// fails at the call instead of silently doing nothing.
	/// </summary>
	public class CustomBase : UserControl, ICustom
	{
		
		/// <summary>
		/// Virtual rather than abstract, so the class stays concrete and a control that never uses
		/// Visible need not override it; using it on such a control throws.
		/// </summary>
		public virtual bool Visible
        {
			get{ throw new NotImplementedException( "Visible get" ); }
			set{ throw new NotImplementedException( "Visible set" ); }
        }
        
        /// <summary>
        /// An override that replaces only one accessor keeps the other inherited, so the missing
        /// side still throws; a member meant to be both read and written needs both overridden.
        /// </summary>
        public virtual bool Checked
        {
			get{ throw new NotImplementedException( "Checked get" ); }
			set{ throw new NotImplementedException( "Checked set" ); }
        }
        
        /// <summary>
        /// Write-only here, and C# forbids an override from adding an accessor the base lacks. A
        /// subclass therefore cannot make this readable through this base.
        /// </summary>
        public virtual string URL{ set { throw new NotImplementedException( "URL set" ); } }
        
        public virtual string Text
        {
			get{ throw new NotImplementedException( "Text get" ); }
			set{ throw new NotImplementedException( "Text set" ); }
        }
        
        /// <summary>
        /// Setter only, like URL, so an override can replace the setter but cannot add a getter.
        /// </summary>
        public virtual string Placeholder
        {
			set{ throw new NotImplementedException( "Placeholder set" ); }
        }
        
        public virtual DateTime Date
        {
			get{ throw new NotImplementedException( "Date get" ); }
			set{ throw new NotImplementedException( "Date set" ); }
        }
        
        public virtual int Page
        {
			get{ throw new NotImplementedException( "Page get" ); }
			set{ throw new NotImplementedException( "Page set" ); }
        }
        
        public virtual int Pages
        {
        	get{ throw new NotImplementedException( "Pages get" ); }
			set{ throw new NotImplementedException( "Pages set" ); }
        }
        
        /// <summary>
        /// Position and the four bounds below are independent virtuals, and nothing here checks any
        /// order among them, so any range check belongs to the override.
        /// </summary>
        public virtual double Position
        {
			get{ throw new NotImplementedException( "Position get" ); }
			set{ throw new NotImplementedException( "Position set" ); }
        }
        
        public virtual double MinValue
        {
        	get{ throw new NotImplementedException( "MinValue get" ); }
			set{ throw new NotImplementedException( "MinValue set" ); }
        }
        
        public virtual double MaxValue
        {
        	get{ throw new NotImplementedException( "MaxValue get" ); }
			set{ throw new NotImplementedException( "MaxValue set" ); }
        }
        
        public virtual double MinWindow
        {
        	get{ throw new NotImplementedException( "MinWindow get" ); }
			set{ throw new NotImplementedException( "MinWindow set" ); }
        }
        
        public virtual double MaxWindow
        {
        	get{ throw new NotImplementedException( "MaxWindow get" ); }
			set{ throw new NotImplementedException( "MaxWindow set" ); }
        }
        

        /// <summary>
        /// Labels and URLs are separate arrays, and nothing here ties their lengths together.
        /// </summary>
        public virtual string[] Labels{ set { throw new NotImplementedException( "Labels set" ); } }
        
        public virtual string[] URLs{ set { throw new NotImplementedException( "URLs set" ); } }

        public virtual int Selected
        {
			get{ throw new NotImplementedException( "Selected get" ); }
			set{ throw new NotImplementedException( "Selected set" ); }
        }

        public virtual IDictionary<string,object> Properties
        {
			get{ throw new NotImplementedException( "Properties set" ); }
			set{ throw new NotImplementedException( "Properties set" ); }
        }

        
        /// <summary>
        /// Templates and Data are write-only, so an override must store what it receives if it
        /// needs it later.
        /// </summary>
        public virtual IDictionary<string,IElranexTableTemplate> Templates
        {
			set{ throw new NotImplementedException( "Templates set" ); }
        }

        
        public virtual IElranexTableRow[] Data
        {
			set{ throw new NotImplementedException( "Data set" ); }
        }

        
        /// <summary>
        /// Throws like the properties until a subclass overrides it.
        /// </summary>
        public virtual void SetData( IElranexTableRow[] rows, int index, int delcount )
        {
			// The arguments are not checked before the throw, so null rows or a negative index or
			// delcount give this same exception.
			throw new NotImplementedException( "SetData" );
        }
	}
}
