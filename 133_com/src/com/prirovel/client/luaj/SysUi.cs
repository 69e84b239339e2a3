// UI MANAGEMENT
//*********************************************************
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Resources;
using System.Resources;
using System.Collections;
using System.Threading;

using org.luaj.vm;
using org.luaj.platform;
using org.luaj.vm2.inlib;

using com.prirovel.client.sys;
using com.prirovel.client.luaj;

using dorledex;
using csilib.xlate;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using Microsoft.Phone.UserData;
using System.Linq;		// extension methods should not be used directly in Lua bindings

namespace com.prirovel.client.luaj {
public partial class SysUi: LFunction {
	private SysUiOp opcode;
	private static Dictionary<UIElement, bool> registeredButtons = new Dictionary<UIElement,bool>();
	private static Dictionary<UIElement, ClosureCallback> buttonHandlers = new Dictionary<UIElement, ClosureCallback>();
	public static org.luaj.vm.LString TEMPLATE = new LString ("template");
	public static org.luaj.vm.LString STYLE = new LString ("style");
	
	private enum SysUiOp {
		INSTALL,
		SHOW,
		LOAD,
		UIBUNDLE_INDEX,
		UIELEMENT_INDEX,
		UIELEMENT_NEWINDEX,
		SETDATA,
		ALERT,
		LOADSHOW,
		NOOP,
		ADDRBOOK,
		BACK,
		BACKENABLE,
		SMS,
		EMAIL
	}

	public static LTable uibundle_metatable;
	private static LTable uielement_metatable;
	private static LUserData noop_uielement;

	internal static Sys sys = null;
	
	/**
	 * Metatable index functions for SYS
	 * @param sys
	 */
	public SysUi(Sys sys) {
		this.opcode = SysUiOp.INSTALL;
		SysUi.sys = sys;
	}
	
	private SysUi(SysUiOp opcode) {
		this.opcode = opcode;
	}
	
	UIElement uielement;
	
	/** Closure callback for the address book chooser */
	SysClosureCallback addrbookCallBack;
	
	
	public override int invoke(LuaState vm) {
		switch (opcode) {
		case SysUiOp.INSTALL:
			LTable t = new LTable();
			t.put ("load", new SysUi (SysUiOp.LOAD));
			t.put ("show", new SysUi (SysUiOp.SHOW));
			t.put ("alert", new SysUi (SysUiOp.ALERT));
			t.put ("loadshow", new SysUi (SysUiOp.LOADSHOW));
			t.put ("back", new SysUi (SysUiOp.BACK));
			t.put ("addrbook", new SysUi(SysUiOp.ADDRBOOK));
			t.put ("backenable", new SysUi(SysUiOp.BACKENABLE));
			t.put ("sms", new SysUi(SysUiOp.SMS));
			t.put ("email", new SysUi(SysUiOp.EMAIL));
		
			org.luaj.vm.LString index_str = new LString ("__index");
			org.luaj.vm.LString newindex_str = new LString ("__newindex");
			uibundle_metatable = new LTable ();
			uibundle_metatable.put (index_str, new SysUi (SysUiOp.UIBUNDLE_INDEX));
			uielement_metatable = new LTable ();
			uielement_metatable.put (index_str, new SysUi (SysUiOp.UIELEMENT_INDEX));
			uielement_metatable.put (newindex_str, new SysUi (SysUiOp.UIELEMENT_NEWINDEX));
			LTable noop_metatable = new LTable ();
			SysUi k = new SysUi(SysUiOp.NOOP);
			noop_metatable.put (index_str, k);
			noop_metatable.put (newindex_str, k);
			// Every property read and write on this placeholder element goes to NOOP, so scripts
			// can touch it without effect.
			noop_uielement = new LUserData (new Rectangle(), noop_metatable);
		
			// Registered as the global "ui" and also returned, so require-style and global use
			// both work.
			vm._G.put ("ui", t);
			vm.pushlvalue (t);
			return 1;

	    case SysUiOp.SMS:
			// ok = ui.sms(callback, text)
			SysClosureCallback smsCallback = new SysClosureCallback (vm, vm.checkfunction (1), sys.schedule);
			
			string smsBody = null;
			if (!vm.isnoneornil (2)) {
				LString lSmsBody = vm.checklstring (2);
				smsBody = lSmsBody.toNativeString ();
			}
			SmsComposeTask smsComposeTask = new SmsComposeTask();
			if (smsBody != null)
			{
				smsComposeTask.Body = smsBody;
			}
			// The callback is only stored on UIBundle; the compose task itself reports no result
			// here.
			UIBundle.smsCB = smsCallback;
			smsComposeTask.Show ();
			// Never actually gets a result, always true
			vm.pushboolean (true);
			return 1;
		case SysUiOp.EMAIL:
			// ok = ui.email(callback, subject, bodytext, isHTML)
			SysClosureCallback emailCallback = new SysClosureCallback (vm, vm.checkfunction (1), sys.schedule);
			
			string emailBody = null;
			string emailSubject = null;
			if (!vm.isnoneornil (2)) {
				LString lSubject = vm.checklstring (2);
				emailSubject = lSubject.toNativeString ();
			}
			if (!vm.isnoneornil (3)) {
				LString lBody = vm.checklstring (3);
				emailBody = lBody.toNativeString ();
			}
			if (vm.isboolean (4)) {
				
				LBoolean isHTML = (LBoolean)vm.topointer (4);
				bool bIsHTML = isHTML.toNativeBoolean ();
			} 
			EmailComposeTask emailComposeTask = new EmailComposeTask();
			if (emailSubject != null)
			{
				emailComposeTask.Subject = emailSubject;
			}
			if (emailBody != null)
			{
				emailComposeTask.Body = emailBody;
			}
			UIBundle.emailCB = emailCallback;
			emailComposeTask.Show ();
			// Never actually gets a result, always true
			vm.pushboolean (true);

			return 1;
			
		case SysUiOp.BACK:
			// Navigation must run on the UI thread. When there is no previous page the call does
			// nothing.
			UiInvoker.queueOnUiThread (delegate (object[] param) {
				// goes back one page
				PhoneApplicationPage p = (PhoneApplicationPage) ( ((PhoneApplicationFrame)Application.Current.RootVisual).Content);
				if (p.NavigationService.CanGoBack) {
					p.NavigationService.GoBack();
				}
			});
			return 0;
		case SysUiOp.BACKENABLE:
			// A non-boolean argument leaves the current setting unchanged.
			if (vm.isboolean (1)) {
				UIBundle.backEnable = vm.toboolean (1);
			}
			return 0;

		case SysUiOp.SHOW: {
			object objref = vm.checkudata (1, typeof(object));
			string errMsg = null;
			UIBundle bundle = null;
			UIElement element = null;
			if (objref is UIBundle) {
				// Showing the bundle that is already current counts as success and does nothing.
				if (objref == UIBundle.CurrentBundle) {
					vm.pushboolean (true);
					return 1;
				}
				bundle = (UIBundle)objref;
			}
			else if (objref is UIElement) {
				element = (UIElement)objref;
				bundle = UIBundle.Find (element);
			}
			
			if (bundle == null || !bundle.Show (element)) {
				vm.pushboolean (false);
				// errMsg is never assigned, so the message ends with an empty value.
				vm.pushlstring (LString.valueOf ("could not show " + errMsg));
				return 2;
			}
			vm.pushboolean (true);
			return 1;
				  }
				   
		case SysUiOp.LOADSHOW: {
			string name = vm.checkstring (1);

			// param 2 is a function closure to be called after loading is complete
			SysClosureCallback[] cb = new SysClosureCallback[3];
			cb [0] = new SysClosureCallback (vm, vm.checkfunction (2), sys.schedule);
			cb [1] = null;
			cb [2] = null;
			// param 3 , if present, is the load err closure
			if (!vm.isnoneornil (3)) {
				cb [1] = new SysClosureCallback (vm, vm.checkfunction (3), sys.schedule);
			}
			// param 4, if present, is the draw closure
			if (!vm.isnoneornil (4)) {
				cb [2] = new SysClosureCallback (vm, vm.checkfunction (4), sys.schedule);
			}
			// We call Navigate on the next cycle. What we need to do is mark the bundle so that Show is called on the first attempt
			UIBundle bundle = UIBundle.Navigate (name, cb);
			// Set after Navigate returns, so the bundle is marked before the next cycle in which
			// Navigate is actually carried out.
			bundle.CurrentBundleLoadShowed = true;
			
			return 0;
				  }
		case SysUiOp.LOAD: {
			string filename = vm.optstring (1, "MainPage");
			UIBundle bundle = null;
			// A page reload reuses the current bundle once after loadshow has marked it, and
			// clears the mark; otherwise the file is loaded.
			if (UIBundle.isCurrent (filename) && UIBundle.CurrentBundle.CurrentBundleLoadShowed) {
				bundle = UIBundle.CurrentBundle;
				// now that we've detected the page reload we can reset $page.onload
				bundle.CurrentBundleLoadShowed = false;
			}
			else {
				bundle = UIBundle.Load (filename);
			}
			if (bundle == null) {
				vm.pushnil ();
				vm.pushlstring (LString.valueOf ("could not load " + filename + ".xaml"));
				return 2;
			}

			vm.pushuserdata (bundle, uibundle_metatable);
			return 1;
				   }
				   
		case SysUiOp.ADDRBOOK:
			// Without an argument the callback from a previous call on this same instance is kept.
			// On the first call it stays null.
			if (!vm.isnoneornil (1)) {
				addrbookCallBack = new SysClosureCallback (vm, vm.checkfunction (1), sys.schedule);
			}
			
			// A new chooser and a new Contacts object, each with its handler, are created on every
			// call.
			emailAddressChooserTask = new EmailAddressChooserTask ();
			emailAddressChooserTask.Completed += new EventHandler<EmailResult> (emailAddressChooserTask_Completed);
			
			contacts = new Contacts ();
			contacts.SearchCompleted += new EventHandler<ContactsSearchEventArgs> (contacts_SearchCompleted);
			
			emailAddressChooserTask.Show ();

			return 0;

		case SysUiOp.UIBUNDLE_INDEX: {
			UIBundle bundle = vm.checkuibundle (1);
			string key = vm.checkstring (2);
			UIElement e;
			if (bundle.lookup (key, out e)) {
				vm.pushuserdata(e, uielement_metatable);
			} else if (key == "main" && bundle.lookup("LayoutRoot", out e)) {
				vm.pushuserdata(e, uielement_metatable);
			} else {
				vm.pushnil ();
				string logStr = string.Format("attempt to index field '{0}' (a nil value)", key);
				sys.log.log(logStr);
			}
			return 1;
			   }
			   
		case SysUiOp.UIELEMENT_INDEX: {
			// optUIElement returns null for a bundle. checkuibundle then raises a Lua error for
			// anything that is neither an element nor a bundle.
			UIElement e = vm.optUIElement (1);
			if (e == null) {
				vm.checkuibundle (1);
				// When the userdata is a bundle rather than an element, the call is handed to a
				// bundle index; this metatable entry stays an element index.
				return new SysUi (SysUiOp.UIBUNDLE_INDEX).invoke (vm);
			}
		
			SysUIAttribute attr = vm.optuiattribute (2);
			if (attr == SysUIAttribute.setdata) {
				// e.setdata(data, index, delta)
				SysUi f = new SysUi (SysUiOp.SETDATA);
				f.uielement = e;
				vm.pushfunction (f);
			}
			else {
				object v = uielement_index (e, attr);
				if (v is LValue) {
					vm.pushlvalue ((LValue)v);
				} else {
					vm.pushNativeValue (v);
				}
			}
			return 1;
			   	   }
			   
		case SysUiOp.UIELEMENT_NEWINDEX: {
			UIElement e = vm.checkuielement (1);
			SysUIAttribute attr = vm.optuiattribute (2);
			LValue val = vm.topointer (3);
			
			attributeCheck (attr, e, val, vm);
			
			// attributeCheck only logs; the value is applied even when its type was reported
			// invalid.
			uielement_newindex (e, attr, val, vm);
			return 0;
				 }
				 
		case SysUiOp.SETDATA: {
			/* Param 1 - the new row data
			 * Param 2 - the zero-based index of the position to splice in the new data.  a -1 indicates the end
			 * Param 3 - the delta. 0 will always be an insert. Positives are replaces, negatives deletes
			 */ 
			
			// use these to lift data out of the vm
			LValue data = vm.topointer (1);
			LValue index = vm.topointer (2);
			LValue del = vm.topointer (3);
			
			// The slice happens later on the UI thread, so the values are captured now. A
			// non-table data or a non-integer index or delta becomes null, which the setdata
			// helpers turn into null rows, index -1 (the end) and delta 0 (insert).
			if(uielement is  IElranexTable) {
				UiInvoker.queueOnUiThread (delegate {
					uitable_setdata ((IElranexTable)uielement, data is LTable ? (LTable)data : null, index is LInteger ? (LInteger)index : null, del is LInteger ? (LInteger)del : null);
				});
			} else if (uielement is ICustom) {
				UiInvoker.queueOnUiThread (delegate {
					uicustom_setdata ((ICustom)uielement, data is LTable ? (LTable)data : null, index is LInteger ? (LInteger)index : null, del is LInteger ? (LInteger)del : null);
				});
			}
			
			return 0;
				  }
		case SysUiOp.ALERT:	
			return UIAlert.SysOpAlert(vm, sys, uielement_metatable, uibundle_metatable);

		case SysUiOp.NOOP:
			return 0;

		default:
			return 0;
		}
	}
	String displayName; 
	
	EmailAddressChooserTask emailAddressChooserTask;
	Contacts contacts;
	void emailAddressChooserTask_Completed(object sender, EmailResult e)
	{
		// A cancelled chooser names no contact, so nothing is searched or called back.
		if (e.TaskResult != TaskResult.OK) return;
		displayName = e.DisplayName;
	
		// Search for the contact
		contacts.SearchAsync(displayName, FilterKind.DisplayName, null);
	}
	void contacts_SearchCompleted(object sender, ContactsSearchEventArgs e)
	{
		// Get the first contact; when the search finds none, nothing is called back
		Contact contact = e.Results.FirstOrDefault();
		if (contact == null) return;

		object[] args = new object[3];
		args[0] = LString.valueOf (contact.DisplayName);
		LNil n = new LNil();
		args[1] = n;
		args[2] = n;
		// The loops only test whether any entry exists; the value taken is the first one. Name,
		// e-mail and phone are passed to the callback in that order, with nil for a missing e-mail
		// or phone.
		foreach(ContactEmailAddress addr in contact.EmailAddresses) {
			args[1] = LString.valueOf (contact.EmailAddresses.FirstOrDefault().EmailAddress);
			break;
		}
		
		foreach(ContactPhoneNumber num in contact.PhoneNumbers) {
			args[2] = LString.valueOf (contact.PhoneNumbers.FirstOrDefault().PhoneNumber);
			break;
		}
		
		sys.schedule.queue(addrbookCallBack, args);
	}


/** attributeCheck:
* check to ensure both the data type and the element type are correct LUA-> Element type
* relies on the type of the first char of the attribute to determine whether to check the value or not
* e:				      the element to be checked
* a:				      the attribute to be checked
* v:				      the value to be checked
* vm:				      an instance of currently executing vm
*
*/
private void attributeCheck(SysUIAttribute a, UIElement e, LValue v, LuaState vm) 
{	
	SysUiAttributeCheck.AttributeCheckType result;
	result = SysUiAttributeCheck.CheckAttributeType(a, v.GetType().Name);
	if ( result == SysUiAttributeCheck.AttributeCheckType.invalid) 
		UiInvoker.callOnUiThread (delegate (object[] param) {
			sys.log.log(string.Format("Invalid lua type \"{0}\" for attribute \"{1}\"", v.luaGetTypeName(), a.ToString().Trim(new Char[]{'_'})));
			return null;
		});
	else if (result == SysUiAttributeCheck.AttributeCheckType.not_found)
		UiInvoker.callOnUiThread (delegate (object[] param) {
			sys.log.log(string.Format("Unknown attribute \"{0}\"", a.ToString()));
			return null;
		});
		
	// Custom takes anything, so skip it
	if (!(e is ICustom)) {
		// Element-type problems end the check early. They are only logged, never thrown.
		result = SysUiAttributeCheck.CheckAttributeElement(a, e.GetType().Name);
		if (result == SysUiAttributeCheck.AttributeCheckType.invalid) {
			UiInvoker.callOnUiThread (delegate (object[] param) {
				sys.log.log(string.Format("Invalid attribute \"{0}\" for class \"{1}\"", a.ToString().Trim(new Char[]{'_'}), e.ToString()));
				return null;
			});
			return;
		}
		else if (result == SysUiAttributeCheck.AttributeCheckType.not_found) {
			UiInvoker.callOnUiThread (delegate (object[] param) {
				sys.log.log(string.Format("Unknown attribute \"{0}\"", a.ToString()));
				return null;
			});
		}
	}		

}

object uielement_index (UIElement e, SysUIAttribute attr) {
	
	// The read blocks until the UI thread has returned the property value.
	return UiInvoker.callOnUiThread (delegate (object[] param) {
		return getUIElementProperty (e, attr);
	});
}


void uicustom_setdata(ICustom e, LTable data, LInteger index, LInteger del)
{		
	// called on UiThread only
	e.SetData (data != null ? toTableData (data) : null,
			  index != null ? index.toNativeInt () : -1,
			  del != null ? del.toNativeInt () : 0);
}

void uitable_setdata(IElranexTable t, LTable data, LInteger index, LInteger del)
{		
	// called on UiThread only
	t.spliceData (data != null ? toTableData (data) : null,
			  index != null ? index.toNativeInt () : -1,
			  del != null ? del.toNativeInt () : 0);        
}




void uielement_newindex(UIElement e, SysUIAttribute attr, LValue value, LuaState vm)
{
	switch (attr) {
		case SysUIAttribute.noop:
			break;

		/* Send IElranexTable's properties element to it's ICustom inner
		   widget to split the types of properties being passed around. */
		case SysUIAttribute.properties:
			if(e is ICustom) {
				UiInvoker.queueOnUiThread (delegate {
					setUIElementProperty(e, attr, toCustomData ((LTable)value), vm);
				});
			}
		break;

		case SysUIAttribute.templates:
			if (e is IElranexTable || e is ICustom) {
				UiInvoker.queueOnUiThread (delegate {
					setUIElementProperty(e, attr, toTableTemplates ((LTable)value), vm);
				});
			}
		break;
		
		
		case SysUIAttribute.data:
			if (e is IElranexTable || e is ICustom) {
				UiInvoker.queueOnUiThread (delegate {
					setUIElementProperty(e, attr, toTableData ((LTable)value), vm);
				});
			} else if (e is ListPicker) {
				UiInvoker.queueOnUiThread (delegate {
					setUIElementProperty(e, attr, toListPickerData((LTable)value), vm);
				});
			}
		break;
			
		case SysUIAttribute.player: 
			// Player can only be TordaBexType. TAKE NOTE!
			if (e is TordaBexType) {
			    UiInvoker.queueOnUiThread (delegate {
				    setUIElementProperty(e, attr, value, vm);
			    });
			}
		break;

		case SysUIAttribute.pages:
			if (e is PageView) {
			    UiInvoker.queueOnUiThread (delegate {
				    setUIElementProperty(e, attr, value, vm);
			    });
			}
		break;

		/* Events are processed here */
		case SysUIAttribute.onselect:
		case SysUIAttribute.onclick:
		case SysUIAttribute.onchange:
		case SysUIAttribute.onrowclick:
		case SysUIAttribute.onrowchange:
		case SysUIAttribute.onrowselect:
		case SysUIAttribute.onloaded:
		case SysUIAttribute.onswipe:
		case SysUIAttribute.onlongpress:
		case SysUIAttribute.onrowlongpress:
		case SysUIAttribute.onscroll:
			SysUIEventManager.setElementEventClosureCallback(e, attr, value, vm);
		break;


		/* Properties are processed here */
		default:
			UiInvoker.queueOnUiThread (delegate {
				setUIElementProperty (e, attr, value, vm);
			});
		break;
	}
 }

private class UIQueueElement {
	public UIElement e;
	public SysUIAttribute attr;
	public Object val;

	public UIQueueElement(UIElement _e, SysUIAttribute _attr, Object obj) {
		e = _e;
		attr = _attr;
		val = obj;
	}
}
private static Queue<UIQueueElement> uiQueuer = new Queue<UIQueueElement> ();
private Thread UIQueueThread;
private static UIQueueDelegate cr;

public static System.Windows.Media.Imaging.BitmapImage getBitmap(String url) {
		System.Windows.Media.Imaging.BitmapImage bmpImage = new System.Windows.Media.Imaging.BitmapImage ();
		String murl = null;
		if (url != null && url.IndexOf ("res:") != -1) {
			murl = url.Substring (url.IndexOf ("res:") + 4);
		}
		else {
			if (url != null && url.IndexOf ("http://") != -1) {
				murl = url;
			}
		}
		if (murl == null) {
			return null;
		}
		bmpImage.UriSource = new Uri (murl, UriKind.RelativeOrAbsolute);
		return bmpImage;
}
// Find the bitmap from the package or http url
public static System.Windows.Media.Imaging.BitmapImage findBitmap (String name) {
	System.Windows.Media.Imaging.BitmapImage bmpImage = null;
	
	// check for a local resource
	String resourcePath = findResource(name);
	if (resourcePath == null)
	{	
		// Used when no packaged resource path matches; it may still return null.
		bmpImage = findImageResource (name);
	}
	else
	{
		bmpImage = new System.Windows.Media.Imaging.BitmapImage ();
		bmpImage.UriSource = new Uri (resourcePath, UriKind.RelativeOrAbsolute);
	}
	
	return bmpImage;
}

	// Find an embedded image resource
	public static System.Windows.Media.Imaging.BitmapImage findImageResource (String imgname) {
		if (CSharpPlatform.entry == null) return null;
		string[] resourceNames = CSharpPlatform.entry.GetManifestResourceNames ();
		foreach (string res in resourceNames) {
			// The first .png or .jpg manifest resource whose name contains imgname is used, so a
			// short name can match a longer one.
			if (res.Contains(".png") || res.Contains(".jpg")) {
				if (res.Contains (imgname))
				{
					System.IO.Stream streamInfo = CSharpPlatform.entry.GetManifestResourceStream (res);
					System.Windows.Media.Imaging.BitmapImage src = new System.Windows.Media.Imaging.BitmapImage();
					src.SetSource(streamInfo);
					return src;
				}
			}
		}
		return null;
	}
	
	// Find a resource (PackageURI)
	// Used because LUA code can complete URL's for resources to be used with the <image> element
	public static string findResource (string name) {
		// CSharpPlatform.entry is stored from Main.App on init.  This is the same assembly as we
		//  need - avoids the call to the static GetExecutingAssembly because methods need context.
		if (CSharpPlatform.entry == null) return null;
		string[] resourceNames = CSharpPlatform.entry.GetManifestResourceNames();

		// enumerate the manifest resources and pick the .resource ( our resource manager file ) so that we can
		// lift the lists out of that internal resource manager.
		foreach (string resourceName in resourceNames) {
			// Each .resources manifest entry is opened as a resource set, and each path segment of
			// every key is compared with name.
			if(resourceName.IndexOf(".resources") != -1) {
				ResourceManager rm = new ResourceManager(resourceName.Replace(".resources", ""), CSharpPlatform.entry);
				var res = rm.GetStream("app.xaml");
				var rs = rm.GetResourceSet(System.Threading.Thread.CurrentThread.CurrentUICulture, false, true);
				IDictionaryEnumerator dictionaryKeys = rs.GetEnumerator();
				while (dictionaryKeys.MoveNext()) {
					String[] strs = ((string)dictionaryKeys.Key).Split(new char[] {'/'});
					foreach(String str in strs) {
						if (str == name) {
							String[] bn = rm.BaseName.Split (new char[] {'.'});
							// The pack URI is built from the first dot-separated part of the base
							// name, giving "/<part>;component/<key>".
							String result = "/" + bn[0] + ";component/" + (String)dictionaryKeys.Key;
							return result;
						}
					}
				}
			}
		}
		return null;
	}
	
	
/* Utility - Inverse type conversion functions */
private static String toStringOrNull (Object value) {
	if (value == null || value == LNil.NIL) {
		return null;
	}
	return value.ToString ();
}

private static bool valueAsBool (Object value) {
	if (value is LValue)
		return ((LValue)value).toNativeBoolean ();
	if (value is Boolean)
		return (bool)value;

	// Anything that is not an LValue or a bool counts as true unless it is null.
	return value == null ? false : true;
}
private static double valueAsDouble (Object value) {
	if (value is LValue) {
		return ((LValue)value).toNativeDouble ();
	}
	if (value is Double) {
		return (double)value;
	}
	if (value is Int32) {
		return (double)(int)value;
	}
	// Values that are not strings make the cast throw, and unparsable strings also end up here;
	// both give 0.0.
	try {
		double result = Double.Parse((string)value);
		return result;
	}
	catch (Exception) {
		return 0.0;
	}
}

private static Int32 valueAsInt (Object value) {
	// Truncates toward zero, e.g. 2.9 becomes 2 and -2.9 becomes -2.
	return (Int32)valueAsDouble (value);
}

private IDictionary<String, IElranexTableTemplate> toTableTemplates(LTable t)
{
	Dictionary<String, IElranexTableTemplate> ret = new Dictionary<String, IElranexTableTemplate>();

	LValue[] keys = t.Keys;
	const int start = 1;
	for (int i = 0, n = keys.Length; i < n; ++i)
	{
		String template_name = keys[i].toNativeString();
		LValue v = t.getValu(keys[i]);
		LTable template = v as LTable;
		if(template != null)
		{
			// Only the array part, from Lua index 1, gives the lines of a template. Each line is
			// "name" or "name.attribute".
			int lineCount = template.luaLength();

			SysUINamedAttributeID[] attribs = new SysUINamedAttributeID[lineCount];

			for(int j = 0; j < lineCount; ++j)
			{
				String tableentry = template.getValu(j + start).toNativeString();
				String[] arr = tableentry.Split('.');
				
				// Default value is _EMPTY
				attribs[j] = new SysUINamedAttributeID(arr[0], arr.Length > 1 ? SysUiVmExtensions.toAttr(arr[1]) : SysUIAttribute._EMPTY) ;
			}
			LValue v2 = template.getValu(STYLE);
			// When the template has no "style" key, the template's own name is used as the style.
			String style = (v2 != LNil.NIL ? v2.ToString() : template_name);
			
			ret[template_name] = new ElranexTableTemplateImpl(attribs, style);
		}
	}

	return ret;
}
	
private IElranexTableRow[] toTableData (LTable t)
{
	const int start = 1;
	int count = t.luaLength ();
	IElranexTableRow[] ret = new IElranexTableRow[count];
	for (int i = 0, n = count; i < n; ++i)
	{
		// Rows keep their 1-based Lua position. A non-table entry gives a row built from null.
		ret[i] = new ElranexTableRowImpl (t.getValu (i + start) as LTable, i+1);
	}
	
	return ret;
}
// Generic ICustom widget properties
public static LTable fromCustomData (Dictionary<String, object> d) {
	// Null check
	if (d == null) return null;
	
	LTable ret = new LTable();
	foreach (string str in d.Keys) {
		object value = d[str];
		LValue v = LValue.fromNativeValue (value);
		if (str.StartsWith ("**index**")) {
			// Keys with these appended sytax pushed the given indexed value into the underlying table at index
			// "**index**[0-9+]"
			int index = -1;
			// The 9 characters of "**index**" are skipped. If the rest is not an integer, TryParse
			// sets index to 0 and the value is stored at key 0.
			Int32.TryParse(str.Substring(9), out index);
			ret.put (index, v);
		}
		else {
			ret.put(str, v);
		}
	}
	return ret;
}

private IDictionary<String, Object> toCustomData (LTable t) {
	Dictionary<String, Object> ret = new Dictionary<String, Object> ();

	int array_size;
	Object[] kv_pairs;
	t.toNativePackedArray (out array_size, out kv_pairs);
	
	// Pack native list with key per index __index:[0-9]+
	for (int i = 0; i < array_size; i++) {
		// Each of the first array_size entries gets the key "**index**" plus its zero-based
		// position, e.g. array_size 2 gives "**index**0" and "**index**1". fromCustomData reads
		// that prefix back to rebuild the table.
		ret.Add ("**index**"+i.ToString(), kv_pairs[i]);
	}
	// adjust kv_pair value to drop missing index values
	int kv_size = (kv_pairs.Length - array_size) / 2;
	for (int i = 0; i < kv_size; i++) {
		int idx = (i * 2) + array_size;
		ret.Add ((string)kv_pairs[idx], kv_pairs[idx + 1]);
	}
	return ret;
}

private static String[] toStringArray(LTable t)
{
	String[] ret = new String[t.array.Length];
	int i = 0;
	foreach (LValue e in t.array)
	{
		if (e != null)
		{
			if(e is LTable)
			ret[i++] = ((LString)((LTable)e).array[0]).toNativeString();
			else if(e is LString)
			{
				ret[i++] = ((LString)e).toNativeString();
			} else {
				throw new Exception("unknown type");
			}
		}
	}

	return ret;
}

private String[] toListPickerData(LTable t)
{
	// Nil slots are skipped, so the tail of the result stays null.
	String[] ret = new String[t.array.Length];
	int i = 0;
	foreach (LValue e in t.array)
	{
		if (e != null)
		{
			// Each entry must be a table. Its second array slot is the text that is shown.
			ret[i++] = ((LString)((LTable)e).array[1]).toNativeString();
		}
	}
	return ret;
}

internal static bool onBackKeyPress ()
{
	// The device back key is delivered as onclick on this placeholder element.
	return SysUIEventManager.queueElementEventClosureCallback(SysUi.device_btn_back, SysUIAttribute.onclick, null);
}

internal static UIElement device_btn_back = new Rectangle();
}
}
