namespace GlancePinBoardApps.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings: the glance apps' names.
    /// </summary>
    public class AppResources {
        private static global::System.Resources.ResourceManager resourceMan;

        internal AppResources() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GlancePinBoardApps.Resources.AppResources", typeof(AppResources).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
