using System;
using System.Collections.Generic;
using com.prirovel.client.sys;
using org.luaj.vm;

namespace com.prirovel.client.luaj
{
	/// <summary>
	/// Lua-facing builders for paint operations, fonts, animated vars and background image
	/// decoding.
	/// </summary>
	public static class PaintOpFuncs
	{
		public static List<PaintOp> toVarArgsPaintOps (LuaState vm, int starting, List<PaintOp> result)
		{
			// With an empty stack the loop still looks at index 1. Nil arguments are skipped, not
			// added.
			int n = Math.Max (1, vm.gettop ());
			for (int i = starting; i <= n; i++) {
				if (!vm.isnil (i)) {
					result.Add (toPaintOp (vm, i));
				}
			}
			return result;
		}

		public static PaintOp toPaintOp (LuaState vm, int i)
		{
			// Raises a Lua error when the argument is not userdata of the expected type.
			return (PaintOp)vm.checkudata (i, typeof(PaintOp));
		}
		
		public static ImageOp toImageOp (LuaState vm, int i)
		{
			return (ImageOp)vm.checkudata (i, typeof(ImageOp));
		}
		
		public static SysFont toSysFont (LuaState vm, int i)
		{
			return (SysFont)vm.checkudata (i, typeof(SysFont));
		}
		
		public static com.prirovel.client.sys.Buffer toPaintBuffer (LuaState vm, int i)
		{
			return (com.prirovel.client.sys.Buffer)vm.checkudata (i, typeof(com.prirovel.client.sys.Buffer));
		}


		/// <summary>
		/// A null op reaches Lua as nil.
		/// </summary>
		public static void pushPaintOp (LuaState vm, PaintOp p)
		{
			if (p != null) {
				vm.pushlvalue (new LUserData (p, SysBinding.PAINT_METATABLE));
			} else {
				vm.pushnil ();
			}
		}


		
		//   fill(coloror)
		public static PaintOp fill (LuaState vm)
		{
			return null;
		}
		
		//   trans(x,y,op)
		public static PaintOp trans (LuaState vm)
		{
			return null;
		}
		
		//   clip(x,y,w,h,op)
		public static PaintOp clip (LuaState vm)
		{
			return null;
		}
		
		//   list(op,op,op...)
		public static PaintOp list (LuaState vm)
		{
			return null;
		}
		
		//   glyph(font, 'x', coloror)   
		public static PaintOp glyph (LuaState vm)
		{
			return null;
		}
	              
		//   ninepatch(buf, x,y,w,h, top, bottom, left, right,stretchHoriz)
		public static PaintOp ninepatch (LuaState vm)
		{
			return null;
		}
		
		//   image(...)
		public static int image (LuaState vm, Sys sys)
		{
			return 0;
		}

		
		// decode (string, function done(imgop,width,height), x=0, y=0 )   
		//    Decodes the string asynchronously, calling a function when done.  
		//    Use the optional x,y parameters to decode the image at a given offset.
		//    So that a request to decode at x+3,y-5 will result in an image op
		//    with an x,y offset of 3,-5.
		private static PaintOpFuncs.DecodeCallback checkDecodeCallback(LuaState vm, Sys sys,int index, int x, int y)          
		{
			// The callback is type-checked before decoding starts, so a bad argument fails at once
			// rather than inside the background decode.
			return new PaintOpFuncs.DecodeCallback (vm, vm.checkfunction (index), sys.schedule, x, y);
		}
		public  static void decode (LuaState vm, Sys sys)          
		{
			LString data = vm.checklstring (1);
			int offx = vm.optint (3, 0);
			int offy = vm.optint (4, 0);                        
			PaintOpFuncs.DecodeCallback cb = checkDecodeCallback (vm,sys,2,offx,offy);
			// Passes the slice of the Lua string's byte array given by its offset and length.
			sys.paint.decode (data.m_bytes, data.m_offset, data.m_length, offx, offy, cb);
			return;
		}
	
		
		//video(x,y,w,h)
		//Return a VideoOp placed at x,y with the given width and height.
		public static PaintOp video (LuaState vm)
		{            
			int xoffset = vm.checkint (1);
			int yoffset = vm.checkint (2);                        
			// Width and height must pass checkNatural.
			int width = SysBinding.checkNatural (vm, 3);
			int height = SysBinding.checkNatural (vm, 4);                                          
			return new VideoOp (xoffset, yoffset, width, height);
		}
		
		
		//font(name, size, flags, baseline=0) -> font, height, ascent, descent
		public static int font (LuaState vm, Sys sys)
		{
			string name = vm.checkstring (1);
			int size = vm.checkint (2);
			int flags = vm.checkint (3);
			int baseline = vm.optint (4, 0);
			
			SysFont f = sys.paint.font (name, size, flags, baseline);
						
			LUserData m_font = new LUserData (f, SysBinding.FONT_METATABLE);
			
			vm.pushlvalue (m_font);
			
			vm.pushnumber (f.height ());
			vm.pushnumber (f.ascent ());
			vm.pushnumber (f.descent ());
			// Four results: the font userdata, then height, ascent and descent.
			return 4;
		}
		
		
		//font:text(str)
		//font:text(str,x,y)
		//font:text(str,varX,varY)
		//font:text(str,varX,y)
		//font:text(str,x,varY)
		public static PaintOp font_text (LuaState vm, Sys sys)
		{
			SysFont font = toSysFont (vm, 1);
			string str = vm.checkstring (2);
			// When neither coordinate is userdata, plain integers (default 0) build a static
			// TextOp; otherwise either coordinate may be a var.
			if (!vm.isuserdata (3) && !vm.isuserdata (4)) {
				return new TextOp (font, str, vm.optint (3, 0), vm.optint (4, 0));
			}
			Var varx = vm.optvar (3);
			Var vary = vm.optvar (4);
			
			
			int x = vm.optvarint (varx, 3, 0);
			int y = vm.optvarint (vary, 4, 0);
			return new TextVarsOp (font, str, x, y, varx, vary);
		}

		
		
		/// <summary>
		/// Every argument must be a var. Returns their current values in argument order, replacing
		/// the whole stack.
		/// </summary>
		public static int getVars (LuaState vm, Sys sys)
		{
			int n = vm.gettop ();
			Var[] vars = new Var[n];
			int[] out_vals = new int[n];
			for (int i = 0; i < n; i++) {
				vars [i] = vm.checkvar (i + 1);
			}
			sys.paint.getvars (vars, out_vals);

			vm.settop (0);
			for (int i = 0; i < n; i++) {
				vm.pushinteger (out_vals [i]);
			}
			return n;
		}
							
		public static int setVars (LuaState vm, Sys sys)
		{
			// Arguments come in var/value pairs; an odd trailing argument is ignored, e.g. 5
			// arguments give 2 pairs.
			int n = vm.gettop () / 2;
			sys.schedule.apptime ();	// cache time for appearance 
			Var[] vars = new Var[n];
			object[] out_vals = new object[n];
			
			for (int i = 0; i < n; i++) {
				vars [i] = vm.checkvar (i * 2 + 1);
				out_vals [i] = tovarvalue (vm, i * 2 + 2);
			}
			sys.paint.setvars (vars, out_vals);
			return 0;
		}

		//process a value that can be turned into a var value:
		//a table is turned into a spline, anything else must be an integer.
		//
		//The table is either a list of segment tables, or a single segment
		//of two endpoints and optional further values:
		//{ -100, 300, 500 }
		public static object tovarvalue (LuaState vm, int index)
		{
			// Any non-table value must be an integer.
			if (!vm.istable (index)) {   
				return vm.checkint (index);  
			}
			return PaintOpFuncs.tosysspline (vm.totable (index));
		}

		public static SysSpline tosysspline (LTable table)
		{
			LValue fst = table.getValu (1);
			// The first element decides the shape: a number means the table itself is one segment;
			// a table means a list of segments.
			if (fst.luaGetType () != 5 /* table */) {
				// if the first value isn't another table,
				// we only have one row in the table, a single segment.
				SysSpline rv = new SysSpline (1);
				PaintOpFuncs.addsplinesegment (rv, table);
				// The loop and constant-velocity flags are read from the outer table in both
				// shapes.
				rv.setLoops (table.getValu (SysConstants.LOOP).toNativeBoolean ());
				rv.setConstantVelocity (table.getValu (SysConstants.CVEL).toNativeBoolean ());
				return rv;
			} else {
				int length = table.luaLength ();
				SysSpline rv = new SysSpline (table.luaLength ());
				for (int i = 0; i < length; i++) {
					LValue value = table.getValu (i + 1);
					if (value.luaGetType () != 5 /* table */) {
						throw new LuaErrorException ("spline segments must be tables");  
					}
					PaintOpFuncs.addsplinesegment (rv, (LTable)value);
				}
				rv.setLoops (table.getValu (SysConstants.LOOP).toNativeBoolean ());
				rv.setConstantVelocity (table.getValu (SysConstants.CVEL).toNativeBoolean ());                         
				return rv;
			}
		}

		/// <summary>
		/// Only lengths 3 and 4 pass the extra values. Any other length, including more than 4,
		/// uses just the two endpoints, while {-100, 300, 500} passes 500 as the third value.
		/// </summary>
		public static void addsplinesegment (SysSpline s, LTable table)
		{
			int a = table.getValu (1).toNativeInt ();  
			int b = table.getValu (2).toNativeInt ();
			switch (table.luaLength ()) {
			default:
				s.addSegment (a, b);   
				break;
			case 3:
				s.addSegment (a, b, table.getValu (3).toNativeInt ());   
				break;
			case 4:
				s.addSegment (a, b, table.getValu (3).toNativeInt (), table.getValu (4).toNativeInt ());   
				break; 
			}
		}
 
		/// <summary>
		/// Stores the decode result and queues itself on the schedule, so the Lua function is
		/// called from the schedule rather than from the decoder.
		/// </summary>
		class DecodeCallback:DecodeCb, Callback
		{
			LuaState vm;
			LFunction c;
			
			Schedule schedule;
			int x;
			int y;
			PaintOp imageOp;
			int w;
			int h;
			
			public DecodeCallback (LuaState vm, LFunction c, Schedule s, int x, int y)
			{
				this.vm = vm;
				this.c = c;
				this.schedule = s;
				this.x = x;
				this.y = y;
			}
			
			public void onDecode (PaintOp imageOp, int width, int height)
			{
				this.imageOp = imageOp;
				this.w = width;
				this.h = height;
				// The queued arguments are empty; call reads the stored op and size instead.
				schedule.queue (this, new LValue[0]); 
			}
			
			public virtual void call (object[] args)
			{ 
				vm.pushlvalue (c);
				PaintOpFuncs.pushPaintOp (vm, imageOp);
				vm.pushinteger (w);
				vm.pushinteger (h);
				// Calls with three arguments (op or nil, width, height) and discards any results.
				vm.call (3, 0);
			}
		}
	}
}
