// Stands in for the phone's accessory framework (Nokia.AccessoryFramework): the accessories app that its tiles and
// toasts open.
using System;

namespace Nokia.AccessoryFramework
{
    public static class AccessoryFrameworkUI
    {
        public static readonly Guid AppGuid = new Guid("2fa58039-a6ea-4421-b5c6-9ffac0c3ec3d");
    }
}
