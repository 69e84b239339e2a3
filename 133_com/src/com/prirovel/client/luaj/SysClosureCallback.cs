/*
 * Turns native system notifications into Lua values and queues them on a Schedule, so that the Lua
 * closure held by the base ClosureCallback can handle them. The notifications cover socket and
 * file I/O, the cache, input and app events, GPS and media playback. Most callbacks build an
 * LValue array and pass it to schedule.queue. Some calls add a leading integer: 2 for key and
 * swipe events, 3 for UI bundle events, 4 for media and 5 for socket I/O. Others pass none. Socket
 * and media arrays share one layout: a new LUserData wrapping the source object with a metatable,
 * an integer event code, then extra arguments. The private box overloads build that layout.
 * Pointer events are the exception and are passed to PointerEventCallback.
 */
namespace com.prirovel.client.luaj {
    using System;
    using LFunction = org.luaj.vm.LFunction;
    using LState = org.luaj.vm.LuaState;
    using LTable = org.luaj.vm.LTable;
    using LValue = org.luaj.vm.LValue;
    using LInteger = org.luaj.vm.LInteger;
    using LDouble = org.luaj.vm.LDouble;
    using LNumber = org.luaj.vm.LNumber;
    using LString = org.luaj.vm.LString;
    using LBoolean = org.luaj.vm.LBoolean;
    using LNil = org.luaj.vm.LNil;

    public class SysClosureCallback:ClosureCallback, com.prirovel.client.sys.NetNotification, com.prirovel.client.sys.CacheNotification, com.prirovel.client.sys.Handler, com.prirovel.client.sys.GpsNotification, com.prirovel.client.sys.MediaNotification {
        /// <summary>
        /// The single Schedule that every callback in this class queues onto. It is set only by the
        /// constructor.
        /// </summary>
        private com.prirovel.client.sys.Schedule schedule;

        /// <summary>
        /// The vm and closure go to the base class. onPointerEvent later reads them back as vm and
        /// c.
        /// </summary>
        public SysClosureCallback(LState vm, LFunction c, com.prirovel.client.sys.Schedule s): base(vm, c) {
            schedule = s;
        }

        /// <summary>
        /// Queues three values: status as a Lua boolean, the bundle wrapped with the
        /// caller-supplied metatable mt, and errmsg converted by LValue.fromNativeValue.
        /// </summary>
        public void onLoaded(bool status, UIBundle bundle, org.luaj.vm.LTable mt, string errmsg) {
            schedule.queue(3, this, new Object[] { org.luaj.vm.LBoolean.valueOf(status), new org.luaj.vm.LUserData(bundle, mt), org.luaj.vm.LValue.fromNativeValue(errmsg) });
        }

        public void onChange(int index) {
            schedule.queue(3, this, new Object[] { org.luaj.vm.LInteger.valueOf(index) });
        }

        /// <summary>
        /// Without the cast, a bare null could match more than one queue overload. The cast binds
        /// it to the Object[] parameter.
        /// </summary>
        public void onBack() {
            schedule.queue(3, this, (Object[]) null);
        }


        // CSISocket call back
        public virtual void onOpened(com.prirovel.client.sys.CSISocket s) {
            // Every socket callback wraps the socket with AIO_METATABLE and sends an integer code
            // as the second value. In this class the codes are: opened 6, closed 0, error -1,
            // packet 1, file 2, directory 3, SMS sent 4, written 7, end of data 8, HTTP status 10,
            // headers 11, size 15, seeked 19, removed 20, created 21.
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, 6));
        }

        public virtual void onClosed(com.prirovel.client.sys.CSISocket s) {
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, 0));
        }

        public virtual void onError(com.prirovel.client.sys.CSISocket s, int code, String description) {
            // Picks the box overload taking (int, string), so Lua receives the socket, -1, the
            // numeric code and the description, in that order.
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, -1, code, description));
        }

        /// <summary>
        /// Builds the array directly instead of using box, so that the Lua string covers only
        /// length bytes of data, starting at offset.
        /// </summary>
        public virtual void onPacket(com.prirovel.client.sys.CSISocket s, byte[] data, int offset, int length) {
            // sck, 1, str
            schedule.queue(5,this,
                    new org.luaj.vm.LValue[] {
                            new org.luaj.vm.LUserData(s, SysBinding.AIO_METATABLE),
                            LInteger.valueOf(1),
                            new org.luaj.vm.LString(data, offset,length)});;
        }

        public virtual void onEndOfData(com.prirovel.client.sys.CSISocket s) {
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, 8));
        }

        public virtual void onWritten(com.prirovel.client.sys.CSISocket s) {
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, 7));
        }

        public virtual void onHeaders(com.prirovel.client.sys.CSISocket s, int httpStatusCode, String[][] headers) {
            // One userdata instance is shared by both queued entries. The status entry (code 10)
            // is queued before the headers entry (code 11), and SysBinding.toTable converts the
            // header pairs to a table.
            org.luaj.vm.LUserData ls = new org.luaj.vm.LUserData(s,SysBinding.AIO_METATABLE);
            schedule.queue(5, this,
                    new org.luaj.vm.LValue[] {
                            ls,
                            LInteger.valueOf(10), // AIOC.HTTP_STATUS
                            LInteger.valueOf(httpStatusCode) });
            schedule.queue(5, this,
                    new org.luaj.vm.LValue[] {
                            ls,
                            LInteger.valueOf(11), // AIOC.HEADERS
                            SysBinding.toTable(headers) });
        }

        public virtual void onDirectory(com.prirovel.client.sys.CSISocket s, String subdir) {
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, 3, subdir));
        }

        public virtual void onFile(com.prirovel.client.sys.CSISocket s, String filename) {
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, 2, filename));
        }

        public virtual void onRemoved(com.prirovel.client.sys.CSISocket s) {
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, 20));
        }

        public virtual void onSmsSent(com.prirovel.client.sys.CSISocket s) {
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, 4));
        }

        public virtual void onSeeked(com.prirovel.client.sys.CSISocket s, long position) {
            // position is a long, so the long overload of box is chosen. It sends an integer when
            // the value fits in 32 bits and a double otherwise.
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, 19, position));
        }

        public virtual void onSize(com.prirovel.client.sys.CSISocket s, long length) {
            // Unlike onSeeked, this sends the length through LDouble.numberOf directly instead of
            // going through box.
            schedule.queue(5, this,
                    new org.luaj.vm.LValue[] {
                            new org.luaj.vm.LUserData(s, SysBinding.AIO_METATABLE),
                            LInteger.valueOf(15), // AIOC.SIZE
                            LDouble.numberOf(length) });
        }

        public void onCreated(com.prirovel.client.sys.CSISocket s) {
            schedule.queue(5, this, box(s, SysBinding.AIO_METATABLE, 21));
        }

        /// <summary>
        /// Basic box form: the wrapped instance and the event code only. The other overloads add
        /// arguments after these two.
        /// </summary>
        private org.luaj.vm.LValue[] box(Object instance, org.luaj.vm.LTable mt, int type) {
            return new org.luaj.vm.LValue[] {
                    new org.luaj.vm.LUserData(instance, mt),
                    LInteger.valueOf(type) };
        }

        private org.luaj.vm.LValue[] box(Object instance, org.luaj.vm.LTable mt, int type, int intArg) {
            return new org.luaj.vm.LValue[] {
                    new org.luaj.vm.LUserData(instance, mt),
                    LInteger.valueOf(type),
                    LInteger.valueOf(intArg) };
        }

        /// <summary>
        /// Narrows longArg to an LInteger when it lies in the int range; otherwise it becomes an
        /// LDouble. For example, 1024 becomes LInteger 1024, while 5000000000 is above int.MaxValue
        /// (2147483647) and becomes LDouble. Doubles hold integers exactly only up to 2^53 in
        /// magnitude.
        /// </summary>
        private org.luaj.vm.LValue[] box(Object instance, org.luaj.vm.LTable mt,
                int type, long longArg) {

            LNumber intArg;
            if (longArg >= int.MinValue && longArg <= int.MaxValue) {
                intArg = LInteger.valueOf((int) longArg);
            } else {
                intArg = LDouble.valueOf(longArg);
            }

            return new org.luaj.vm.LValue[] {
                    new org.luaj.vm.LUserData(instance, mt), LInteger.valueOf(type),
                    intArg };
        }

        /// <summary>
        /// Sends two integer arguments after the code, in parameter order.
        /// </summary>
        private org.luaj.vm.LValue[] box(Object instance, org.luaj.vm.LTable mt,
                int type, int intArg1, int intArg2) {
            return new org.luaj.vm.LValue[] {
                    new org.luaj.vm.LUserData(instance, mt),
                    LInteger.valueOf(type),
                    LInteger.valueOf(intArg1),
                    LInteger.valueOf(intArg2) };
        }

        private org.luaj.vm.LValue[] box(Object instance, org.luaj.vm.LTable mt,
                int type, string stringArg) {
            return new org.luaj.vm.LValue[] {
                    new org.luaj.vm.LUserData(instance, mt),
                    LInteger.valueOf(type),
                    LString.valueOf(stringArg) };
        }

        /// <summary>
        /// This overload and the next differ only in argument order: here the int comes before the
        /// string.
        /// </summary>
        private org.luaj.vm.LValue[] box(Object instance, org.luaj.vm.LTable mt,
                int type, int intArg, string stringArg) {
            return new org.luaj.vm.LValue[] {
                    new org.luaj.vm.LUserData(instance, mt),
                    LInteger.valueOf(type), LInteger.valueOf(intArg),
                    LString.valueOf(stringArg) };
        }

        /// <summary>
        /// The string comes before the int here, so which overload a caller picks decides the order
        /// Lua sees.
        /// </summary>
        private org.luaj.vm.LValue[] box(Object instance, org.luaj.vm.LTable mt,
                int type, string stringArg, int intArg) {
            return new org.luaj.vm.LValue[] {
                    new org.luaj.vm.LUserData(instance, mt),
                    LInteger.valueOf(type), LString.valueOf(stringArg),
                    LInteger.valueOf(intArg) };
        }

        /// <summary>
        /// Cache callbacks queue with no leading integer. Their first value is -1 on error and 0 on
        /// success. On error, the description follows as a string.
        /// </summary>
        public void onCacheError(string description) {
            schedule.queue(this,
                    new LValue[] {
                            LInteger.valueOf(-1),
                            new LString(description) });
        }

        public void onCachePersist() {
            schedule.queue(this, new LValue[] { LInteger.valueOf(0) });
        }

        /// <summary>
        /// A null value becomes nil. A missing entry therefore arrives as 0, nil, key, and a found
        /// entry as 0, string, key. The value comes before the key.
        /// </summary>
        public void onCacheGet(string key, com.prirovel.client.sys.ByteSegment value) {
            schedule.queue(this,
                    new LValue[] {
                            LInteger.valueOf(0),
                            value != null ? (LValue) SysBinding.toLString(value) : LNil.NIL,
                            new LString(key)});
        }

        /// <summary>
        /// SysBinding.toStringList converts the keys array into a single Lua value.
        /// </summary>
        public void onCacheKeys(string[] keys) {
            schedule.queue(this,
                    new LValue[] {
                            LInteger.valueOf(0),
                            SysBinding.toStringList(keys) });
        }


        // Handler
        public virtual void onKeyEvent(int code, int sysKey, int rawKey, int modKeys, int screenId, int time, String modChars) {
            // Builds a table keyed by SysConstants fields. CODE, RAWKEY, SCREENID and T are always
            // present; the remaining fields depend on the inputs.
            LTable keyEvent = new LTable(0, 5);
            keyEvent.put(SysConstants.CODE, LInteger.valueOf(code));
            keyEvent.put(SysConstants.RAWKEY, LInteger.valueOf(rawKey));
            keyEvent.put(SysConstants.SCREENID, LInteger.valueOf(screenId));
            keyEvent.put(SysConstants.T, LInteger.valueOf(time));

            // When KEYMAP has an entry for rawKey, that entry replaces the sysKey passed in.
            // Otherwise the caller's sysKey is kept.
            LValue sysKeyValue = SysBinding.KEYMAP.getValu(rawKey);
            if(!sysKeyValue.Nil) {
                sysKey = sysKeyValue.toNativeInt();
            }
            // A sysKey of 0 means no KEY field, so Lua sees the field as absent rather than 0.
            if (sysKey != 0) {
                keyEvent.put(SysConstants.KEY, LInteger.valueOf(sysKey));
            }
            // modKeys is a bit set: 1 is shift, 2 is alt and 4 is ctrl. For example, modKeys 5
            // sets SHIFT and CTRL to true and leaves ALT absent. Flags are never set to false.
            if ((modKeys & 1) != 0) {
                keyEvent.put(SysConstants.SHIFT, LBoolean.TRUE);
            }
            if ((modKeys & 2) != 0) {
                keyEvent.put(SysConstants.ALT, LBoolean.TRUE);
            }
            if ((modKeys & 4) != 0) {
                keyEvent.put(SysConstants.CTRL, LBoolean.TRUE);
            }
            // ALTCHARS is added only when modChars is non-null.
            if (modChars != null) {
                keyEvent.put(SysConstants.ALTCHARS, LString.valueOf(modChars));
            }

            // Key events use leading integer 2, as swipe gestures do. Other Handler events queue
            // without one.
            schedule.queue(2, this, new LValue[] { keyEvent });
        }

        public virtual void onPointerEvent(int code, double x, double y, int screenId, int time) {
            // Only this event is not built here. The schedule, vm and closure are handed to
            // PointerEventCallback, which does the conversion.
            PointerEventCallback.onPointerEvent(schedule, vm, c, code, x,y,screenId, time);
        }

        /// <summary>
        /// The url field is added only when url is non-null. CODE and T are always set.
        /// </summary>
        public virtual void onAppEvent(int code, string url, int time) {
            LTable eventTable = new LTable(0, 3);
            eventTable.put(SysConstants.CODE, LInteger.valueOf(code));
            eventTable.put(SysConstants.T, LInteger.valueOf(time));
            if(url != null){
                eventTable.put("url", LString.valueOf(url));
            }

            schedule.queue(this, new LValue[] { eventTable });
        }

        /// <summary>
        /// Extra fields depend on the code. Code 19 adds SCREENID, w and h; code 41 adds
        /// orientation; any other code carries only CODE and T. The parameter is spelled orienation
        /// and is read only for code 41.
        /// </summary>
        public virtual void onScreenEvent(int code, int width, int height, String orienation, int screenId, int time) {
            LTable screenEvent = new LTable(0, 3);
            screenEvent.put(SysConstants.CODE, LInteger.valueOf(code));

            if(code == 19) {
                screenEvent.put(SysConstants.SCREENID, LInteger.valueOf(screenId));
                screenEvent.put("w", LInteger.valueOf(width));
                screenEvent.put("h", LInteger.valueOf(height));
            } else if(code == 41) {
                screenEvent.put("orientation", LString.valueOf(orienation));
            }

            screenEvent.put(SysConstants.T, LInteger.valueOf(time));

            schedule.queue(this, new LValue[] { screenEvent });
        }

        /// <summary>
        /// Always uses code 42 and always puts all four fields, whatever the status values are.
        /// </summary>
        public virtual void onPushRegisterEvent(String errorMessage, bool state, bool status, String token) {
            LTable eventTable = new LTable(0, 5);
            eventTable.put(SysConstants.CODE, LInteger.valueOf(42));
            eventTable.put(LString.valueOf("error"), LString.valueOf(errorMessage));
            eventTable.put(LString.valueOf("state"), LBoolean.valueOf(state));
            eventTable.put(LString.valueOf("status"), LBoolean.valueOf(status));
            eventTable.put(LString.valueOf("token"), LString.valueOf(token));

            schedule.queue(this, new LValue[] { eventTable });
        }

        /// <summary>
        /// Uses code 38. The body table is placed into the event as given, without conversion.
        /// </summary>
        public virtual void onPushReceivedEvent(String header, LTable body) {
            LTable eventTable = new LTable(0, 3);
            eventTable.put(SysConstants.CODE, LInteger.valueOf(38));
            eventTable.put(LString.valueOf("header"), LString.valueOf(header));
            eventTable.put(LString.valueOf("body"), body);

            schedule.queue(this, new LValue[] { eventTable });
        }

        /// <summary>
        /// Queues a bare boolean rather than an event table; onEMailCompleteEvent below does the
        /// same. The local name eventTable holds an LBoolean.
        /// </summary>
        public virtual void onSMSCompleteEvent(bool status) {
            LBoolean eventTable = LBoolean.valueOf(status);

            schedule.queue(this, new LValue[] { eventTable });
        }

        public virtual void onEMailCompleteEvent(bool status) {
            LBoolean eventTable = LBoolean.valueOf(status);

            schedule.queue(this, new LValue[] { eventTable });
        }

        /// <summary>
        /// Uses code 64 and is queued with leading integer 2, like key events.
        /// </summary>
        public virtual void onSwipeGesture(int angle, int magnitude, int screenId, int time)
        {
    	    LTable eventTable = new LTable(0, 5);
		    eventTable.put(SysConstants.CODE, LInteger.valueOf(64));
		    eventTable.put(SysConstants.ANGLE, LInteger.valueOf(angle));
		    eventTable.put(SysConstants.MAGNITUDE, LInteger.valueOf(magnitude));
		    eventTable.put(SysConstants.SCREENID, LInteger.valueOf(screenId));
            eventTable.put(SysConstants.T, LInteger.valueOf(time));

            schedule.queue(2, this, new LValue[] { eventTable });
        }

        /// <summary>
        /// Uses code 35 with the level. onNetworkEvent uses code 36 with only a time.
        /// </summary>
        public virtual void onBatteryEvent(int level, int time)
        {
            LTable eventTable = new LTable(0, 3);
            eventTable.put(SysConstants.CODE, LInteger.valueOf(35));
            eventTable.put(SysConstants.LEVEL, LInteger.valueOf(level));
            eventTable.put(SysConstants.T, LInteger.valueOf(time));

            schedule.queue(this, new LValue[] { eventTable });
        }

        public virtual void onNetworkEvent(int time)
        {
            LTable eventTable = new LTable(0, 2);
            eventTable.put(SysConstants.CODE, LInteger.valueOf(36));
            eventTable.put(SysConstants.T, LInteger.valueOf(time));

            schedule.queue(this, new LValue[] { eventTable });
        }

        /// <summary>
        /// Uses code 6 with the device path in DEVPATH. onSDRemovedEvent uses the same layout with
        /// code 7.
        /// </summary>
        public virtual void onSDInsertedEvent(string path, int time)
        {
            LTable eventTable = new LTable(0, 3);
            eventTable.put(SysConstants.CODE, LInteger.valueOf(6));
            eventTable.put(SysConstants.DEVPATH, LString.valueOf(path));
            eventTable.put(SysConstants.T, LInteger.valueOf(time));

            schedule.queue(this, new LValue[] { eventTable });
        }

        public virtual void onSDRemovedEvent(string path, int time)
        {
            LTable eventTable = new LTable(0, 3);
            eventTable.put(SysConstants.CODE, LInteger.valueOf(7));
            eventTable.put(SysConstants.DEVPATH, LString.valueOf(path));
            eventTable.put(SysConstants.T, LInteger.valueOf(time));

            schedule.queue(this, new LValue[] { eventTable });
        }

        // GpsNotification
        public virtual void onLocationError(int error) {
            // Both GPS callbacks queue three values in the same slots: a success flag, a location
            // table or nil, then an error code or nil. Lua can test the first value to tell them
            // apart.
            schedule.queue(this, new LValue[] { LBoolean.FALSE, LNil.NIL,
                    LInteger.valueOf(error) });
        }

        public virtual void onLocation(double lat, double lon, double accuracy, long time) {
            // Latitude and longitude go through LDouble.numberOf, while accuracy and time go
            // through LDouble.valueOf. The long time is converted to a double.
            LTable tbl = new LTable(0, 4);
            tbl.put(SysConstants.LAT, LDouble.numberOf(lat));
            tbl.put(SysConstants.LONG, LDouble.numberOf(lon));
            tbl.put(SysConstants.ACCURACY, LDouble.valueOf(accuracy));
            tbl.put(SysConstants.TIME, LDouble.valueOf(time));

            schedule.queue(this, new LValue[] { LBoolean.TRUE, tbl, LNil.NIL });
        }

        // Media Notification
        public virtual void onDuration(com.prirovel.client.sys.Playback playback, int duration) {
            // Every media callback wraps the playback with MEDIA_METATABLE and is queued with
            // leading integer 4. The codes are: closed 0, started 1, stopped 2, buffering 3,
            // playing 4, completed 5, size 6, status 7, preempted 8, resumable 9, URL changed 10,
            // progress 11, paused 12, duration 13, stats 14, error -1.
            schedule.queue(4, this,
                    new LValue[] {
                            new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(13), // MediaListener.ON_DURATION.
                            LInteger.valueOf(duration) });
        }

        public virtual void onStarted(com.prirovel.client.sys.Playback playback) {
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(1) });
        }

        public virtual void onStopped(com.prirovel.client.sys.Playback playback) {
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(2) });
        }

        public virtual void onPaused(com.prirovel.client.sys.Playback playback) {
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(12) });
        }

        public virtual void onCompleted(com.prirovel.client.sys.Playback playback) {
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(5) });
        }

        public virtual void onClosed(com.prirovel.client.sys.Playback playback) {
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(0) });
        }

        public virtual void onError(com.prirovel.client.sys.Playback playback, string description, int code) {
            // This local c hides the inherited closure field c within this method. A code of -1
            // becomes nil; any other code is sent as an integer, so code 3 arrives as 3.
            LValue c = null;
            if (code == -1) {
                c = new LNil();
            } else {
                c = LInteger.valueOf(code);
            }
            // The order is playback, -1, description, then the code or nil. This matches the
            // -1-then-details layout of the socket error.
            schedule.queue(4, this,
                    new LValue[] {
                            new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(-1),
                            LString.valueOf(description),c});
        }

        public virtual void onBuffering(com.prirovel.client.sys.Playback playback, int duration) {
            schedule.queue(4, this,
                    new LValue[] {
                            new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE),
                            LInteger.valueOf(3) ,LInteger.valueOf(duration)});
        }

        public virtual void onPlaying(com.prirovel.client.sys.Playback playback) {
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(4) });
        }

        public virtual void onPreempted(com.prirovel.client.sys.Playback playback) {
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(8) });
        }

        public virtual void onResumable(com.prirovel.client.sys.Playback playback) {
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(9) });
        }

        /// <summary>
        /// endPercent is sent before startPercent, which is the reverse of the usual start-end
        /// order.
        /// </summary>
        public virtual void onProgress(com.prirovel.client.sys.Playback playback, int endPercent, int startPercent) {
            schedule.queue(4, this,
                    new LValue[] {
                            new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE),
                            LInteger.valueOf(11), // MediaListener.ON_PROGRESS.
                            LInteger.valueOf(endPercent),
                            LInteger.valueOf(startPercent) });
        }

        public virtual void onSize(com.prirovel.client.sys.Playback playback, int width, int height) {
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE),  LInteger.valueOf(6),
                            LInteger.valueOf(width), LInteger.valueOf(height) });
        }

        public virtual void onStatus(com.prirovel.client.sys.Playback playback, string desc) {
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(7),
                            LString.valueOf(desc) });
        }

        public virtual void onURLChanged(com.prirovel.client.sys.Playback playback, System.Uri url) {
            // The Uri is turned into a Lua string with ToString.
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(10),
                            LString.valueOf(url.ToString()) });
        }

        public virtual void onMediaStats(com.prirovel.client.sys.Playback playback, com.prirovel.client.sys.media.MediaStatisticsData data) {
            // The statistics object converts itself with toLuaTable and is sent as the third
            // value.
            schedule.queue(4, this,
                    new LValue[] { new org.luaj.vm.LUserData(playback,SysBinding.MEDIA_METATABLE), LInteger.valueOf(14), data.toLuaTable() });
        }
    }
}
