using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using com.prirovel.client.dotnet;
using com.prirovel.client.luaj;
using com.prirovel.client.sys;
using com.prirovel.client.sys.evnt;
using com.prirovel.client.sys.lbs;
using com.prirovel.client.sys.net;
using Microsoft.Phone.Controls;
using org.luaj.vm;
using winphone_csi_lib.com.prirovel.client.sys.util;
using Xunit;

namespace Tests.WinphoneCsiLib
{
    /// <summary>The VM's stack API as the runtime's bindings call it, with the script on the other side.</summary>
    [Collection("PhoneHost")]
    public class LuaBindingTests
    {
        /// <summary>A binding: adds its two number arguments and also returns the count of arguments.</summary>
        private sealed class Add : LFunction
        {
            public override int invoke(LuaState vm)
            {
                vm.pushnumber(vm.checknumber(1).toNativeDouble() + vm.checknumber(2).toNativeDouble());
                vm.pushinteger(vm.gettop() - 1);
                return 2;
            }
        }

        /// <summary>An __index binding: the key times ten, from the userdata's object.</summary>
        private sealed class Index : LFunction
        {
            public override int invoke(LuaState vm)
            {
                vm.checkudata(1, typeof(Uri));
                vm.pushinteger(vm.checkint(2) * 10);
                return 1;
            }
        }

        private static LValue Run(LuaState vm, string script)
        {
            vm.getglobal("load");
            vm.pushstring(script);
            vm.call(1, 1);
            vm.call(0, 1);
            return vm.poplvalue();
        }

        [Fact]
        public void Script_CallsABinding_AndABindingCallsTheScriptBack()
        {
            LuaState vm = org.luaj.vm.Platform.defaultLuaState();
            vm._G.put("add", new Add());
            Assert.Equal("7 2", Run(vm, "local s, n = add(3, 4) return s .. ' ' .. n").toNativeString());

            Run(vm, "function twice(x) return x * 2, 'twice' end");
            vm.getglobal("twice");
            vm.pushinteger(21);
            vm.call(1, 2);
            Assert.Equal("twice", vm.poplvalue().toNativeString());
            Assert.Equal(42, vm.poplvalue().toNativeInt());

            // A binding's argument error reaches the script as a Lua error.
            Assert.Equal("false", Run(vm, "return tostring(pcall(add, 'x'))").toNativeString());
        }

        [Fact]
        public void TablesAndUserdata_AreTheSameObjectsOnBothSides()
        {
            LuaState vm = org.luaj.vm.Platform.defaultLuaState();
            LTable shared = new LTable();
            shared.put("name", "tv");
            vm._G.put("shared", shared);
            Run(vm, "shared.count = #'\\xC3\\xA9t\\xC3\\xA9'");
            Assert.Equal(5, shared.getValu("count").toNativeInt());

            LTable meta = new LTable();
            meta.put(LValue.TM_INDEX, new Index());
            vm._G.put("box", new LUserData(new Uri("http://127.0.0.1/"), meta));
            Assert.Equal("userdata", Run(vm, "return type(box)").toNativeString());
            Assert.Equal(30, Run(vm, "return box[3]").toNativeInt());
            Assert.True(vm.luaV_gettable(shared, LString.valueOf("name")).toNativeString() == "tv");
        }

        [Fact]
        public void Pcall_LeavesTheErrorMessage_AndTheStackAsItWas()
        {
            LuaState vm = org.luaj.vm.Platform.defaultLuaState();
            int top = vm.gettop();
            vm.getglobal("error");
            vm.pushstring("no channel");
            Assert.NotEqual(0, vm.pcall(1, 0));
            Assert.Contains("no channel", vm.poplvalue().toNativeString());
            Assert.Equal(top, vm.gettop());
            Assert.Throws<LuaErrorException>(() => { vm.getglobal("error"); vm.pushstring("boom"); vm.call(1, 0); });
            vm.settop(top);
        }

        [Fact]
        public void JsonDecode_ANullProperty_LeavesTheNextPropertyItsOwnValue()
        {
            LTable t = Elranex_Json.Decode("{\"title\":null,\"channel\":7,\"name\":\"news\"}");
            Assert.True(t.getValu("title").Nil);
            Assert.Equal(7, t.getValu("channel").toNativeInt());
            Assert.Equal("news", t.getValu("name").toNativeString());
        }

        [Fact]
        public void ElementIndex_GivenABundle_StillReadsElementsAfterwards()
        {
            LuaState vm = org.luaj.vm.Platform.defaultLuaState();
            // The ui table over the runtime's own Sys, so an app already running in this process keeps it.
            vm._G.put("installui", new SysUi((Sys)typeof(SysUi).GetField("sys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)));
            Run(vm, "installui()");
            UIBundle bundle = (UIBundle)RuntimeHelpers.GetUninitializedObject(typeof(UIBundle));
            typeof(UIBundle).GetField("uielements", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(bundle, new Dictionary<string, UIElement> { { "news_list", new ListBox() } });
            vm._G.put("bundle", new LUserData(bundle, SysUi.uibundle_metatable));
            LUserData list = (LUserData)Run(vm, "list = bundle.news_list return list");
            // The same bundle, carrying the elements' metatable.
            vm._G.put("held", new LUserData(bundle, list.luaGetMetatable()));
            Assert.Equal("userdata function", Run(vm, "return type(held.news_list) .. ' ' .. type(list.setdata)").toNativeString());
        }

        [Fact]
        public void Load_OfThePageLoadshowMarked_ReusesItsBundle_Once()
        {
            LuaState vm = org.luaj.vm.Platform.defaultLuaState();
            vm._G.put("installui", new SysUi((Sys)typeof(SysUi).GetField("sys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)));
            Run(vm, "installui()");
            // An earlier load of the page is registered; loadshow has since shown it again, marked.
            UIBundle earlier = (UIBundle)RuntimeHelpers.GetUninitializedObject(typeof(UIBundle));
            UIBundle shown = (UIBundle)RuntimeHelpers.GetUninitializedObject(typeof(UIBundle));
            shown.filename = "HomePage";
            shown.CurrentBundleLoadShowed = true;
            Dictionary<string, UIBundle> bundles = (Dictionary<string, UIBundle>)typeof(UIBundle).GetField("bundles", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            UIBundle current = UIBundle.CurrentBundle;
            bundles["HomePage"] = earlier;
            UIBundle.CurrentBundle = shown;
            try
            {
                Assert.Same(shown, ((LUserData)Run(vm, "return ui.load('HomePage')")).toNativeInstance());
                Assert.False(shown.CurrentBundleLoadShowed);
            }
            finally
            {
                bundles.Remove("HomePage");
                UIBundle.CurrentBundle = current;
            }
        }

        /// <summary>Runs what is posted to it at once, on the poster's thread.</summary>
        private sealed class AtOnce : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { d(state); }
        }

        [Fact]
        public void AddressBook_Cancelled_CallsNothingBack()
        {
            FieldInfo sys = typeof(SysUi).GetField("sys", BindingFlags.NonPublic | BindingFlags.Static);
            object before = sys.GetValue(null);
            SynchronizationContext context = SynchronizationContext.Current;
            try
            {
                LuaState vm = org.luaj.vm.Platform.defaultLuaState();
                // No schedule: a callback queued for the script would throw.
                vm._G.put("installui", new SysUi(new Sys(null, null, null, null, null, null, null, null, null, null, null)));
                Run(vm, "installui()");
                SynchronizationContext.SetSynchronizationContext(new AtOnce());
                Run(vm, "ui.addrbook(function(name, email, phone) end)");   // the chooser answers Cancel
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                sys.SetValue(null, before);
            }
        }

        [Fact]
        public void ReplacingARunningCurve_StartsTheNewOneAtTheOldOnesSpeed()
        {
            SysSpline line = new SysSpline(1);
            line.addSegment(1000, 1000);    // 0 to 1000 in a second: 1000 a second
            VarOp var = new VarOp(0);
            var.setValueAtTime(0, line);
            var.onscreenTime = 1000;
            SysSpline next = new SysSpline(1);
            next.setConstantVelocity(true);
            next.addSegment(1000, 0, 2000, 2000);
            var.setValueAtTime(1500, next);  // halfway along the line
            int speed;
            Assert.Equal(500, next.eval(0, out speed));
            Assert.InRange(speed, 990, 1010);
        }

        [Fact]
        public void TurningFromOneLandscapeSideToTheOther_KeepsTheLandscapeSize()
        {
            WinmoLuaJControl window = (WinmoLuaJControl)RuntimeHelpers.GetUninitializedObject(typeof(WinmoLuaJControl));
            window.sys = new Sys(null, null, new PaintScreen(null), null, null, null, null, null, null, null, null);
            window.sys.screen.setSize(800, 480, false);
            WinmoEvent evnt = (WinmoEvent)RuntimeHelpers.GetUninitializedObject(typeof(WinmoEvent));
            typeof(WinmoEvent).GetField("window", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(evnt, window);
            evnt.orientationChanged(null, new OrientationChangedEventArgs(PageOrientation.LandscapeRight));
            Assert.Equal("800x480", window.sys.screen.getWidth() + "x" + window.sys.screen.getHeight());
        }

        /// <summary>What a file operation or socket reports: that it opened or was written, and each packet's text.</summary>
        private sealed class NetReports : NetNotification
        {
            public readonly ManualResetEvent Written = new ManualResetEvent(false);
            public readonly ManualResetEvent Opened = new ManualResetEvent(false);
            public readonly BlockingCollection<string> Packets = new BlockingCollection<string>();
            public void onCreated(CSISocket s) { }
            public void onOpened(CSISocket s) { Opened.Set(); }
            public void onHeaders(CSISocket s, int httpStatusCode, string[][] headers) { }
            public void onPacket(CSISocket s, byte[] data, int offset, int length) { Packets.Add(Encoding.UTF8.GetString(data, offset, length)); }
            public void onEndOfData(CSISocket s) { }
            public void onFile(CSISocket s, string filename) { }
            public void onDirectory(CSISocket s, string subdir) { }
            public void onWritten(CSISocket s) { Written.Set(); }
            public void onSmsSent(CSISocket s) { }
            public void onError(CSISocket s, int code, string description) { }
            public void onClosed(CSISocket s) { }
            public void onRemoved(CSISocket s) { }
            public void onSize(CSISocket s, long length) { }
            public void onSeeked(CSISocket s, long position) { }
        }

        [Fact]
        public void FileWrite_OverALongerFile_LeavesOnlyTheNewContent()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "channels: news, sports, kids");
                NetReports reports = new NetReports();
                WinmoFileOp op = new WinmoFileOp(2, path, CSI.WRITE, reports);   // a file operation
                op.write(new ByteSegment(Encoding.UTF8.GetBytes("channels: news")), 0);
                Assert.True(reports.Written.WaitOne(10000));
                op.close();
                Assert.Equal("channels: news", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TcpSocket_WritingAgainBeforeTheReply_SendsBoth_AndGetsTheReply()
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            NetReports reports = new NetReports();
            WinmoNetSocket socket = new WinmoNetSocket("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, reports, 0, null, WinmoSocketType.TCP);
            using (TcpClient peer = server.AcceptTcpClient())
            {
                peer.Client.ReceiveTimeout = 10000;
                Assert.True(reports.Opened.WaitOne(10000));
                socket.write(new ByteSegment(Encoding.UTF8.GetBytes("list")), 0);
                socket.write(new ByteSegment(Encoding.UTF8.GetBytes("news")), 0);   // the reply to the first is still awaited
                byte[] got = new byte[8];
                for (int n = 0, r = 1; n < 8 && r > 0; n += r) r = peer.GetStream().Read(got, n, 8 - n);
                Assert.Equal("listnews", Encoding.UTF8.GetString(got));
                peer.GetStream().Write(Encoding.UTF8.GetBytes("ok"), 0, 2);
                string packet;
                Assert.True(reports.Packets.TryTake(out packet, 10000));
                Assert.Equal("ok", packet);
            }
            socket.close();
            server.Stop();
        }

        /// <summary>What a location task reports, in order.</summary>
        private sealed class Reports : GpsNotification
        {
            public readonly List<string> Got = new List<string>();
            public void onLocation(double lat, double lon, double accuracy, long timestamp) { lock (Got) Got.Add("location " + lat + " " + lon); }
            public void onLocationError(int error) { lock (Got) Got.Add("error " + error); }
            public int Count { get { lock (Got) return Got.Count; } }
        }

        [Fact]
        public void LocationTask_WithAFix_ReportsTheCoordinates_AndFinishes()
        {
            GeoCoordinateWatcher.DevicePosition = new GeoCoordinate(60.5, 24.25);
            try
            {
                Reports reports = new Reports();
                BaseLocation.GpsTask task = new BaseLocation.GpsTask(reports, 0, 60000, 1);
                // The phone raises the fix while the task's timer thread waits for it, as this loop does once the watcher's start is queued.
                for (DateTime start = DateTime.UtcNow.AddSeconds(10); DispatcherLoop.Current.PendingCount == 0 && DateTime.UtcNow < start; ) Thread.Sleep(10);
                Thread.Sleep(200);
                for (DateTime end = DateTime.UtcNow.AddSeconds(10); reports.Count == 0 && DateTime.UtcNow < end; Thread.Sleep(10))
                    DispatcherLoop.Current.Pump();
                Assert.Equal(new[] { "location 60.5 24.25" }, reports.Got);
                Assert.True(task.isFinished());
            }
            finally
            {
                GeoCoordinateWatcher.DevicePosition = null;
            }
        }
    }
}
