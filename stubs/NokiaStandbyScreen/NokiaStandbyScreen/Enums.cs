// Stands in for the enumerations of the phone's standby screen SDK (NokiaStandbyScreen): the values that 041 names.
namespace NokiaStandbyScreen
{
    public enum StandbyScreenMode { Disabled, Enabled, NightMode }

    public enum StandbyScreenReturnCode { OK, Failed, NotSupported, PermissionDenied }

    public enum APIFeature { SystemGraphics, AppGraphics, PanelProperties }

    public enum BitDepth { Colors1bpp, Colors32bppARGB }

    public enum GraphicPersistency { UntilConsumed, UntilCleared }

    public enum GraphicTransparency { None, UseAlphaChannel }

    public enum SystemGraphicRefreshOption { Immediate, NextRefresh }

    public enum VerticalAlignment { Top, Center, Bottom }

    public enum AppGraphicRefreshOption { UpdateNow, UpdateLater }
}
