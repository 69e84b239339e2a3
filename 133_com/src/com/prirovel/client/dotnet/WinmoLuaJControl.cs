/*
 * Phone control that starts a lua application. The base constructor builds the Sys. The script
 * name is then stored, and the lua state receives the system bindings, the OS library and extra
 * key mappings. Finally, main queues the init script and the given script.
 */
using System;
using System.Windows.Controls;
using com.prirovel.client.luaj;
using com.prirovel.client.sys;
using Microsoft.Phone.Controls;
using com.prirovel.client.sys.evnt;

using winphone_csi_lib.com.prirovel.lib.mobidrm;


namespace com.prirovel.client.dotnet
{
    public class WinmoLuaJControl : CsiControl
    {
        private LuaJApp app;

        public PhoneApplicationPage page;

        private const int DEFAULT_WIDTH = 480;
        private const int DEFAULT_HEIGHT = 600;

        public WinmoLuaJControl(PhoneApplicationPage page, String script, int width, int height) : base(width, height)
        {
            this.page = page;

            ElranexDrmBinding.setSys(this.sys);
            WinmoEvent evnt = (WinmoEvent) sys.evnt;

            app = new LuaJApp();
            // SCRIPT is static, so this name is used by any LuaJApp whose main runs afterwards.
            LuaJApp.SCRIPT = script;
            app.setup(this.sys);

            WinmoOsLib.install(app.vm._G);

            SysBinding.addKeyMapEntry(112, -6);
            SysBinding.addKeyMapEntry(113, -5);
            SysBinding.addKeyMapEntry(114, -7);

            this.CaptureMouse();

            app.main(this.sys);
        }
    }
}
