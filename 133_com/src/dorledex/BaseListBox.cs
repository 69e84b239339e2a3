/*
 * Shows table rows in an inner ListBoxExt as cell objects built by reflection. setData and
 * spliceData keep a rows array and a collection of cells, and createCell fills each cell from its
 * row's template columns, caching property lookups per template. After every data change, each
 * generated item container is walked to hook buttons, check boxes, text boxes, sliders and radio
 * groups; their events write values back into the row and call the registered handlers. Instances
 * with SyncVerticalScroll set share a static list and copy each other's vertical offset. Selection
 * and long press map a cell's index back to its row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Collections;
using System.Windows.Input;
using com.prirovel.client.luaj;
using com.prirovel.client.sys;
using org.luaj.platform;

namespace dorledex
{
	public class BaseListBox : System.Windows.Controls.UserControl, IElranexTable
	{
		private IDictionary<string, IElranexTableTemplate> templates = null;
		/// <summary>
		/// Holds the rows as given; each cell in data carries an index that points back into this
		/// array.
		/// </summary>
		private IElranexTableRow[] rows = null;
		private ElranexTableSelectHandler rowSelectHandler = null;
		private ElranexTableRowClickHandler rowClickHandler = null;
		private ElranexTableRowChangedHandler rowChangedHandler = null;
		private ElranexTableRowLongPressHandler rowLongPressHandler = null;
		public bool MultipleTemplates { get; set; }

		//holds which list boxes the current list box should sync to
		static List<ListBox> SyncListBoxes = new List<ListBox>();
		/// <summary>
		/// Static, so these are shared by every instance: the scroll handler sets the first,
		/// setData clears it, and listbox_Hold sets the other two.
		/// </summary>
		public static bool scrollingHasOccurred = false;
		public static double currentVerticalHoldPosition = 0;
		public static bool listboxHoldEventOccurred = false;

		public System.Windows.DataTemplate ItemTemplate
		{
			get
			{
				if (listbox == null)
				{
					return null;
				}
				return listbox.ItemTemplate;
			}
			set
			{
				if (listbox != null)
				{
					listbox.ItemTemplate = value;
				}
			}
		}
			
		protected ListBoxExt listbox;
		private bool scrollPositionUpdateNeeded = false; //flag that signals the timer event to update the scroll position
		private bool _syncVerticalScroll;

		/// <summary>
		/// Cells in display order. After each splice, every cell's index is rewritten to match its
		/// position here.
		/// </summary>
		protected ObservableCollection<ElranexTableCellData> data = new ObservableCollection<ElranexTableCellData>();
		/// <summary>
		/// Maps a style name to the type found by scanning the entry assembly, so each style is
		/// searched for only once.
		/// </summary>
		private Dictionary<string, Type> types = new Dictionary<string, Type>();
		/// <summary>
		/// A per-template cache from a lookup key (a column name, an attribute name, or
		/// name_attribute) to the property it resolved to.
		/// </summary>
		private Dictionary<string, Dictionary<string, PropertyInfo>> properties = new Dictionary<string, Dictionary<string, PropertyInfo>>();

		public BaseListBox()
		{
			SizeChanged += new SizeChangedEventHandler(sizeChanged);
			Loaded += new RoutedEventHandler(controlLoaded);
		}

		/// <summary>
		/// When syncing, a stopped scroll pushes this list's offset to every other registered list
		/// and flags the next layout pass to repeat it. Any exception is swallowed.
		/// </summary>
		private void listbox_OnScrollEvent(bool stopped)
		{
			try
			{
				scrollingHasOccurred = true;
				if (_syncVerticalScroll)
				{
					if (stopped)
					{
						double newOffset = listbox.ScrollViewer.VerticalOffset;
						scrollPositionUpdateNeeded = true;
						foreach (ListBoxExt sync_lb in SyncListBoxes)
						{
							// Lists are told apart by their parent's Name, so the list that
							// scrolled is skipped.
							if (((VerticalListBox)sync_lb.Parent).Name != ((VerticalListBox)listbox.Parent).Name)
							{
								sync_lb.ScrollViewer.ScrollToVerticalOffset(newOffset);
							}
						}
					}
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Runs on every layout pass, but acts only once after the scroll handler sets the flag. It
		/// re-applies this list's offset to the others and leaves offsets that already match alone.
		/// </summary>
		private void listbox_LayoutUpdated(object sender, EventArgs e)
		{	
			try
			{
				if (listbox.ScrollViewer == null)
				{
					return;
				}
				double scrollingOffset = listbox.ScrollViewer.VerticalOffset;
				if (scrollPositionUpdateNeeded == true)
				{
					scrollPositionUpdateNeeded = false;
					foreach (ListBoxExt sync_lb in SyncListBoxes)
					{
						if (((VerticalListBox)sync_lb.Parent).Name != ((VerticalListBox)listbox.Parent).Name)
						{
							if (sync_lb.ScrollViewer.VerticalOffset != scrollingOffset)
							{
								sync_lb.ScrollViewer.ScrollToVerticalOffset(scrollingOffset);
							}
						}
					}
				}
			}
			catch(Exception)
			{
			}
		}

		private void sizeChanged(object sender, SizeChangedEventArgs e)
		{
			updateLayout();
		}

		/// <summary>
		/// The handler removes itself from Loaded, so loading the control again does not subscribe
		/// the inner list's events a second time.
		/// </summary>
		private void controlLoaded(object sender, RoutedEventArgs e)
		{
			updateLayout();
			listbox.SelectionChanged += new SelectionChangedEventHandler(onSelectionChanged);
			listbox.MultipleTemplates = MultipleTemplates;

			Loaded -= new RoutedEventHandler(controlLoaded);

			listbox.LayoutUpdated += new EventHandler(listbox_LayoutUpdated);
			listbox.OnScrollEvent += new ListBoxExt.ScrollingEventHandler(listbox_OnScrollEvent);

			listbox.Hold += new EventHandler<System.Windows.Input.GestureEventArgs>(listbox_Hold);

			if (_syncVerticalScroll)
			{
				//if the new list being constructed is replacing a listbox (i.e right panel is being replaced by setting list new focus)
				// then remove that old listbox reference from the SyncListBoxes list first
				int listBoxCount = SyncListBoxes.Count;
				for (int i=0; i<listBoxCount; ++i)
				{
					if (((VerticalListBox)SyncListBoxes[i].Parent).Name == ((VerticalListBox)listbox.Parent).Name)
					{
						SyncListBoxes.RemoveAt(i);
						break;
					}
				}

				// Only one list per parent name stays registered, because the loop above drops at
				// most one earlier entry.
				SyncListBoxes.Add(listbox);
			}
		}

		private void updateLayout()
		{
			if (listbox != null)
				listbox.Height = ActualHeight;

			if (listbox != null)
			{
				listbox.Width = ActualWidth;
			}
		}

		/// <summary>
		/// Finds the first type in CSharpPlatform.entry whose simple Name equals the style, caches
		/// it, and creates an instance with its parameterless constructor. An unknown style returns
		/// null; because misses are not cached, that style is searched again on the next call.
		/// </summary>
		ElranexTableCellData getCellData(string style)
		{
			ElranexTableCellData cell = null;

			Type type = types.ContainsKey(style) ? types[style] : null;
			if (type == null)
			{
				// This local array hides the field, which is why the cache is written through
				// this.types.
				Type[] types = CSharpPlatform.entry.GetTypes();
				foreach (Type x in types)
				{ 
					if (x.Name == style)
					{
						type = x;
						this.types[style] = type;
						break;
					}
				}
			}

			if (type != null)
			{
				object temp = Activator.CreateInstance(type);
				cell = (ElranexTableCellData)temp;
			}
			return cell;
		}

		/// <summary>
		/// Compares only like types: a string matches only a string luaIndex and a long only a long
		/// one, so 3L never matches "3". Null clears the selection; any other type, no rows or no
		/// match leaves the selection unchanged.
		/// </summary>
		public void setSelected(object index, bool lua = false)
		{
			if (index == null)
			{
				listbox.SelectedIndex = -1;
				return;
			}
			if (!(index is string) && !(index is long))
			{
				return;
			}
			if (rows == null)
			{
				return;
			}

			int idx = -1;
			for(int i=0; i<rows.Length; i++)
			{
				if (index is string && rows[i].luaIndex() is string)
				{
					if (((string)index).Equals((string)rows[i].luaIndex()))
					{
						idx = i;
						break;
					}
				}
				else if (index is long && rows[i].luaIndex() is long)
				{
					if ((long)index == (long)rows[i].luaIndex())
					{
						idx = i;
						break;
					}
				}
			}

			if (idx < 0)
			{
                return;
			}

            // Set before SelectedIndex so that onSelectionChanged, raised by that assignment,
            // keeps the selection when lua is true instead of clearing it.
            this.listbox.luaSelected = lua;
			this.listbox.SelectedIndex = idx;
			this.listbox.ScrollIntoView(this.data[idx]);
			// ContainerFromIndex returns null when no container has been generated for the row;
			// focus is then skipped.
			ListBoxItem selected = this.listbox.ItemContainerGenerator.ContainerFromIndex(idx) as ListBoxItem;
			if (selected != null)
			{
				selected.Focus();
			}
		}

		public void setTemplates(IDictionary<string, IElranexTableTemplate> templates)
		{
			this.templates = templates;
		}

		/// <summary>
		/// Replaces del rows starting at a 1-based index with the given rows. It updates rows and
		/// data together, then renumbers every cell and row and hooks events on new containers.
		/// </summary>
		public void spliceData(IElranexTableRow[] row, int index, int del)
		{
			// Converts to 0-based. An index of 0 or less becomes negative, which is treated as an
			// append below.
			index = index - 1;
			int old_len = rows != null ? rows.Length : 0;
			int new_len = row != null ? row.Length : 0;

			// Caps del at the rows that exist from index onward. For example, with 5 rows, 1-based
			// index 3 (2 here) and del 10, avail is 3, so del becomes 3.
			int avail = (index >= 0 && index < old_len) ? old_len - index : old_len;
			if (del > avail)
			{
				del = avail;
			}

			// Negative means append. With 5 old rows, del 0 and 2 new rows, index becomes 6 here
			// and then 5 below, so the new rows land at the end.
			if (index < 0)
			{
				index = (old_len - del + new_len) - 1;
			}

			// An index past the end moves to old_len - del. With 5 rows, index 10 and del 2, index
			// becomes 3, so the last two rows are the ones replaced.
			if (index >= old_len)
			{
				index = old_len - del;
			}

			// remove old cells
			for (int i=0; i<del; ++i)
			{
				if (index >= 0 && index < data.Count)
				{
					this.data.RemoveAt(index);
				}
			}

			// On the first fill the given array is adopted by reference, and old_len takes its
			// length.
			if (rows == null && row != null)
			{
				this.rows = row;
				old_len = this.rows.Length;
			}
			else
			{
				var old = this.rows;
				// The new length is old - removed + inserted, for example 5 - 2 + 3 = 6. The array
				// is built as old[0..index), then the new rows, then old from index+del onward.
				int new_res_len = old_len - del + new_len;

				if (index > new_res_len)
				{
					index = new_res_len;
				}

				this.rows = new IElranexTableRow[new_res_len];
		
				for (int i=0; i<index; ++i)
				{
					this.rows[i] = old[i];
				}
				for (int i=index; i<index+new_len; ++i)
				{
					this.rows[i] = row[i - index];
				} 

				// This is the tail count. With 5 old rows, index 1 and del 2, it is 2: old[3] and
				// old[4] move to positions 1 + new_len and after.
				int length = old.Length - index - del;
				for (int i=0; i<length; ++i)
				{
					this.rows[i + index + new_len] = old[index + del + i];
				}
			}

			for (int i=0; i<new_len; ++i)
			{
				// createCell reads this.rows, so the rebuilt array must already hold the new rows
				// at index + i.
				ElranexTableCellData cell = createCell(index + i);
				if (cell != null)
				{
					int pos = index + i;
					// The position is clamped because rows whose cell came back null are never in
					// data, so data can be shorter than rows.
					if (pos > data.Count)
					{
						pos = data.Count;
					}

	                this.data.Insert(pos, cell);
				}
			}

			// cell.index is 0-based and handlers use it to index rows; the row's m_index is set
			// 1-based.
			for (int i=0; i<this.data.Count; ++i)
			{
				ElranexTableCellData d = this.data[i];

				if (d != null)
				{
					d.index = i;					
				}

				if (i < rows.Length && rows[i] != null)
	            {
	                ((ElranexTableRowImpl)rows[i]).m_index = i + 1;
	            }
	        }

			AddEventHandlers();
		}

		/// <summary>
		/// Reads the cache only and never reflects. A null template is looked up under "default",
		/// and a miss returns null.
		/// </summary>
		private PropertyInfo getPropertyInfo(string template, string propertyname)
		{
			if (template == null)
			{
				template = "default";
			}

			Dictionary<string, PropertyInfo> lookup = null;
			PropertyInfo info = null;
			if (properties.TryGetValue(template, out lookup))
			{
				if (lookup != null && lookup.TryGetValue(propertyname, out info))
				{
					return info;
				}
			}
			return null;

		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key. Every caller stores a key only right after a
		/// cache miss for that same key.
		/// </summary>
		private void setPropertyInfo(string template, string different_key, PropertyInfo property)
		{
			Dictionary<string, PropertyInfo> lookup = null;
			if (!properties.TryGetValue(template, out lookup))
			{
				lookup = new Dictionary<string, PropertyInfo>();
				properties.Add(template, lookup);
			}

			lookup.Add(different_key, property);
		}

		/// <summary>
		/// Collapses a fresh cell. For each public property P, it sets P_visibility (or P itself if
		/// its name already contains _visibility) to Collapsed. createCell later shows the columns
		/// the template uses again.
		/// </summary>
		private void hideCellElements(ElranexTableCellData cell, Type type)
		{
			PropertyInfo[] infos = type.GetProperties();
			foreach(PropertyInfo info in infos)
			{
				string name = info.Name;
				if (name.IndexOf("_visibility") == -1)
				{
					name += "_visibility";
				}

				PropertyInfo prop = this.getPropertyInfo(cell.template, name);	
				if (prop == null)
				{
					prop = type.GetProperty(name);
					if (prop == null)
					{
						continue;
					}
					this.setPropertyInfo(cell.template, name, prop);
				}
				prop.SetValue(cell, Visibility.Collapsed, null);
			}
		}

		private PropertyInfo getProperty(string template, SysUINamedAttributeID attribute, Type type)
		{
			return getProperty(template, attribute.Name, attribute.Attribute, type);
		}

		/// <summary>
		/// The lookup goes in this order: the cached column key (with _visibility added for
		/// visible); a real property of that name; a cached or real property named after the
		/// attribute; then, unless attr is noop, name_attribute. Each reflective hit is cached
		/// under the key it matched. For example, column "title" with attribute text, on a type
		/// without "title", resolves to "text", and failing that to "title_text".
		/// </summary>
		private PropertyInfo getProperty(string template, string name, SysUIAttribute attr, Type type)
		{
			string attrStr = attr.ToString();
			if (attr == SysUIAttribute.visible)
			{
				name += "_visibility";
			}

			PropertyInfo prop = this.getPropertyInfo(template, name);	
			if (prop == null)
			{
				// A property of the name itself goes before a hit cached under the attribute name.
				PropertyInfo namedProp = type.GetProperty(name);
				prop = namedProp == null ? this.getPropertyInfo(template, attrStr) : null;
				if (prop == null)
				{
					prop = namedProp;
					if (prop != null)
					{
						this.setPropertyInfo(template, name, prop);
					}
					else
					{
						prop = type.GetProperty(attrStr);	
						if (prop != null)
						{
							this.setPropertyInfo(template, attrStr, prop);
						}
						else if (attr != SysUIAttribute.noop)
						{
							string special_name = name + "_" + attrStr;
							prop = this.getPropertyInfo(template, special_name);
							if (prop == null)
							{
								prop = type.GetProperty(special_name);	
								if (prop != null)
								{
									this.setPropertyInfo(template, special_name, prop);
								}
							}
						}
					}
				}
			}
	
			return prop;
		}

		/// <summary>
		/// Column i of the row's template pairs with rows[index].valueAt(i). The template's style
		/// names the cell type. Returns null when no templates are set or the style has no type.
		/// </summary>
		private ElranexTableCellData createCell(int index)
		{
			// Names whose visibility a visible column has set, so the end of the loop does not
			// force them back to Visible.
			Collection<string> visible_attributes = new Collection<string>();
			if (templates == null)
			{
				return null;
			}
			IElranexTableTemplate template = templates[rows[index].template()];

			SysUINamedAttributeID[] attrs = template.columns();
			string style = template != null ? template.style() : "default";
			ElranexTableCellData cell = getCellData(style);

			if (cell == null)
			{
				return null;
			}

			cell.template = rows[index].template();
			Type type = cell.GetType();
			this.hideCellElements(cell, type);

			for (int i = 0; i < attrs.Length; i++)
			{
				PropertyInfo info = this.getProperty(cell.template, attrs[i], type);
				if (info != null)
				{
					if (attrs[i].Attribute == SysUIAttribute.visible)
					{
						visible_attributes.Add(attrs[i].Name);
					}

					if (attrs[i].Attribute == SysUIAttribute.url && rows[index].valueAt(i) is string)
					{
						string url = (string)rows[index].valueAt(i);
						if (url != null)
						{
							string url_response = url;
							// Everything up to and including the first "res:" is dropped, so
							// "res:icon.png" becomes "icon.png"; other strings pass through
							// unchanged. Non-string url values fall to the general setter instead.
							if (url.Contains("res:"))
							{
								url_response = url.Substring(url.IndexOf("res:") + 4);
							}
							info.SetValue(cell, url_response, null);
						}
					}
					else if (attrs[i].Attribute == SysUIAttribute.visible)
					{
						object temp = rows[index].valueAt(i);

						// A null value leaves the element collapsed, as hideCellElements left it.
						if (temp != null)
						{
							Visibility visibility = ((bool)temp) ? Visibility.Visible : Visibility.Collapsed;
							info.SetValue(cell, visibility, null);
						}
					}
					else if (attrs[i].Attribute == SysUIAttribute.minvalue
							|| attrs[i].Attribute == SysUIAttribute.maxvalue
							|| attrs[i].Attribute == SysUIAttribute.position)
					{
						object temp = rows[index].valueAt(i);
						double temp_dbl;
						// The value is parsed from its string form, so numbers and numeric strings
						// both work. The slider steps follow it: 50 gives roughly 0.5 and 5, since
						// 0.01f is a float. Min, max and position all write the steps, so
						// whichever of these columns comes last sets them.
						if (temp != null && double.TryParse(temp.ToString(), out temp_dbl))
						{
							info.SetValue(cell, temp_dbl, null);

							PropertyInfo info_cell = this.getProperty(cell.template, "smallchange", SysUIAttribute.noop, type);
							if (info_cell != null)
							{
								info_cell.SetValue(cell, temp_dbl * 0.01f, null);
							}

							PropertyInfo info_cell1 = this.getProperty(cell.template, "largechange", SysUIAttribute.noop, type);
							if (info_cell1 != null)
							{
								info_cell1.SetValue(cell, temp_dbl * 0.1f, null);
							}
						}
					}
					else
					{
						object val = rows[index].valueAt(i);

						if (val != null)
						{
							info.SetValue(cell, val, null);
						}
					}
				}
				// Any column not governed by a visible column has its name_visibility set to
				// Visible, undoing the collapse from hideCellElements.
				if (!visible_attributes.Contains(attrs[i].Name))
				{
					info = type.GetProperty(attrs[i].Name + "_visibility");
					if (info != null)
					{
						info.SetValue(cell, Visibility.Visible, null);
					}
				}
			}

			cell.index = index;
			return cell;
		}

		/// <summary>
		/// Prefers the index of the cell currently bound to the element. It falls back to the
		/// container index captured when the handler was hooked, which can be stale after a splice.
		/// </summary>
		private int rowIndex(FrameworkElement fe, int index)
		{
			ElranexTableCellData cell = fe.DataContext as ElranexTableCellData;
			return cell != null ? cell.index : index;
		}

		/// <summary>
		/// Attaches handlers by control type. handlerSet comes from the cell's handlersSet flag and
		/// stops a second subscription when the same container is walked again.
		/// </summary>
		private void AddEventHandler(UIElement e, int index, bool handlerSet)
		{
			if (!(e is FrameworkElement))
			{
				return;
			}

			((FrameworkElement)e).Tag = true;

			if (handlerSet)
			{
				return;
			}

			if (e is Button)
			{
				Button b = (Button)e;
				b.Click += new RoutedEventHandler((object sender, RoutedEventArgs args) => {
					// The row index is read from the cell bound to the control when the event fires.
					if (rows == null)
					{
						return;
					}
					IElranexTableRow row = rows[rowIndex(b, index)];
					if (this.rowClickHandler != null)
					{
						String name = b.Name;
						rowClickHandler(this, row, name);
					}
				});
			}
			else if (e is CheckBox)
			{
				CheckBox c = (CheckBox)e;
				c.Click += new RoutedEventHandler((object sender, RoutedEventArgs args) => {
					IElranexTableRow row = rows[rowIndex(c, index)];
					if (this.rowChangedHandler != null)
					{
						String name = c.Name;
						bool b = c.IsChecked == true ? true : false;
						// The row is updated before the handler runs. Unlike the text box branch,
						// the handler fires even when the stored value was already equal.
						this.setAttributeValue(row, name, SysUIAttribute.checked_, b);
						this.rowChangedHandler(this, row, name, b);
					}
				});
			}
			else if (e is TextBox)
			{
				TextBox t = (TextBox)e;
				t.TextChanged += new TextChangedEventHandler((object obj, TextChangedEventArgs args) => 
				{
					// Text boxes with this name never report changes.
					if (t.Name == "DisabledOrReadonlyContent")
					{
						return;
					}

					IElranexTableRow row = rows[rowIndex(t, index)];
					if (this.rowChangedHandler != null)
					{
						String name = t.Name;
						String val = t.Text;
						//Assigning the value in new table structure and trigerring rowChangedHandler only if value is not equal to old value
						if(!this.setAttributeValue(row, name, SysUIAttribute.text, val))
						{
							this.rowChangedHandler(this, row, name, val);
						}
					}
				});
			}
			else if (e is Slider)
			{
				Slider s = (Slider)e;
				s.ValueChanged += new RoutedPropertyChangedEventHandler<double>((object sender, RoutedPropertyChangedEventArgs<double> arg) => {
					IElranexTableRow row = rows[rowIndex(s, index)];
					if (this.rowChangedHandler != null)
					{
						String name = s.Name;
						double position = s.Value;
						double min = s.Minimum;
						double max = s.Maximum;
						// All three values are written back into the row, and the handler receives
						// them together in one call.
						this.setAttributeValue(row, name, SysUIAttribute.position, position);
						this.setAttributeValue(row, name, SysUIAttribute.minvalue, min);
						this.setAttributeValue(row, name, SysUIAttribute.maxvalue, max);
						this.rowChangedHandler(this, row, name, position, min, max);
					}
				});
			}
			else if (e is RadioButtonGroupCSI)
			{
				RadioButtonGroupCSI r = (RadioButtonGroupCSI)e;
				// Checks inside a radio group are forwarded to the group itself, together with
				// this control and the row.
				r.SetCheckedHandler((object sender, RoutedEventArgs _e) => {
					if (sender is RadioButton)
					{
						RadioButton rb = (RadioButton)sender;
						if (rb.Parent is RadioButtonGroupCSI)
						{
							IElranexTableRow row = rows[rowIndex(r, index)];
							((RadioButtonGroupCSI)rb.Parent).OnCheckedEvent(this, rb, row);
						}
					}
				});
			}
		}

		/// <summary>
		/// Walks depth-first, reaching the items of an ItemsControl, the visual children, and the
		/// Content of a ContentControl that has no visual children yet. Everything found gets the
		/// same container index.
		/// </summary>
		private void AddEventHandlers(object obj, int index, bool handlerSet)
		{
			if (obj == null || !(obj is DependencyObject))
			{
				return;
			}

			if (obj is ItemsControl)
			{
				foreach (Object child in ((ItemsControl)obj).Items)
				{
					AddEventHandlers(child, index, handlerSet);
				}
			}

			if (obj is UIElement)
			{
				AddEventHandler((UIElement)obj, index, handlerSet);
			}

			int count = VisualTreeHelper.GetChildrenCount((DependencyObject)obj);
			for(int i=0; i<count; i++)
			{
				AddEventHandlers(VisualTreeHelper.GetChild((DependencyObject)obj, i), index, handlerSet);
			}

			if (count == 0 && obj is ContentControl)
			{
				AddEventHandlers(((ContentControl)obj).Content, index, handlerSet);
			}
		}

		/// <summary>
		/// Only containers that have been generated are hooked. Setting handlersSet after the walk
		/// makes the next call pass true, so nothing more is attached to that entry.
		/// </summary>
		private void AddEventHandlers()
		{
			for(int i=0; i<listbox.Items.Count; i++)
			{
				DependencyObject obj = listbox.ItemContainerGenerator.ContainerFromIndex(i);

				if (obj != null)
				{
					AddEventHandlers(obj, i, data[i].handlersSet);
					data[i].handlersSet = true;
				}
			}
		}

		/// <summary>
		/// Rebuilds all cells from scratch. Rows whose cell cannot be built are left out of data,
		/// so data can be shorter than rows.
		/// </summary>
		public virtual void setData(IElranexTableRow[] row)
		{
			scrollingHasOccurred = false;

			this.rows = row;
			this.data.Clear();

			for (int i = 0; i < row.Length; i++)
			{
				ElranexTableCellData cell = createCell(i);
				if (cell != null)
				{
					this.data.Add(cell);
				}
			}

			AddEventHandlers();
		}

		public void setOnRowSelect(ElranexTableSelectHandler handler)
		{
			this.rowSelectHandler = handler;
		}

		public void setOnRowClick(ElranexTableRowClickHandler handler)
		{
			this.rowClickHandler = handler;
		}

		public void setOnRowChanged(ElranexTableRowChangedHandler handler)
		{
			this.rowChangedHandler = handler;
		}

		public void setOnRowLongPress(ElranexTableRowLongPressHandler handler)
		{
			rowLongPressHandler = handler;
		}

		private void onTap(object sender, Microsoft.Phone.Controls.GestureEventArgs args)
		{
			throw new Exception("no longer supported!");
		}

		/// <summary>
		/// Reports each newly selected cell's row. It then clears the selection unless setSelected
		/// asked with lua true, so a tap does not leave a row selected. luaSelected is reset to
		/// false each time.
		/// </summary>
		private void onSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (rows == null)
			{
				return;
			}
			foreach (Object items in e.AddedItems)
			{
				if (items is ElranexTableCellData && this.rowSelectHandler != null)
				{
					ElranexTableCellData selectedCell = items as ElranexTableCellData;
					IElranexTableRow selectedRow = rows[selectedCell.index];
					this.rowSelectHandler(this, selectedRow);
					if (!listbox.luaSelected)
					{
						listbox.SelectedIndex = -1;
					}
					listbox.luaSelected = false;
				}
			}
		} 

		/// <summary>
		/// Walks up the visual tree to the nearest element whose Tag is an int and returns it, or
		/// -1 once no parent is left.
		/// </summary>
		private int tagindex_search(FrameworkElement fe)
		{
			if (fe == null)
			{
				return -1;
			}
			if (fe.Tag is int)
			{
				return (int)fe.Tag;
			}
			return tagindex_search(VisualTreeHelper.GetParent(fe) as FrameworkElement);
		}

		//long press handling
		void listbox_Hold(object sender, GestureEventArgs e)
		{
			ListBoxExt listBox = sender as ListBoxExt;

			if (listBox != null)
			{
				if (rows == null)
				{
					return;
				}

				object source = e.OriginalSource;
				ElranexTableCellData selectedCell = null;
				//For item template long press gesture.
				if (source.GetType() == typeof(Border))
				{
					selectedCell = (source as Border).DataContext as ElranexTableCellData;
				}
				else if (source is FrameworkElement)
				{
					selectedCell = (source as FrameworkElement).DataContext as ElranexTableCellData;
				}

				if (selectedCell == null)
				{
					return;
				}
				int dataIndex = selectedCell.index;
				IElranexTableRow selectedRow = rows[dataIndex];

				ListBoxItem listBoxItem = this.listbox.ItemContainerGenerator.ContainerFromIndex(dataIndex) as ListBoxItem;

				listBoxItem.Focus();

				//The following global variables are used to determine whether or not to send ra_key_ok, ra_key_enter, or ra_key_action on the
				// KeyUp Hold event in the main page.  After the KeyUp Hold event occurs, the key states are reset there, resetting
				// these 3 values.  Please refer to the method "detectKeyInput" for the KeyUp Hold logic.
				BaseListBox.listboxHoldEventOccurred = true;
				BaseListBox.currentVerticalHoldPosition = dataIndex; //in order to scroll back to this item after the event is fired

				if (rowLongPressHandler != null)
				{
					rowLongPressHandler.Invoke(listbox.Parent as UIElement, selectedRow, Name);
				}
			}
		}

		/// <summary>
		/// Writes into the first template column with this name and attribute. Returns true only
		/// when the stored value already equals the new one and nothing is written; returns false
		/// after a write or when no column matches.
		/// </summary>
		private bool setAttributeValue(IElranexTableRow row, string name, SysUIAttribute attr, object value)
		{
			IElranexTableTemplate template = templates[row.template()];
			SysUINamedAttributeID[] cells = template.columns(); 
			for (int i=0; i<cells.Length; ++i)
			{
				SysUINamedAttributeID id = cells[i];
				if(id.Name == name && id.Attribute == attr)
				{
					if (object.Equals(row.valueAt(i), value))
						return true;
					row.setValueAt(i, value);
					return false;
				}
			}
			return false;
		}

		//properties
		public bool SyncVerticalScroll
		{
			get { return _syncVerticalScroll; }
			set
            {
                _syncVerticalScroll = value; 
            }
		}
	}
}
