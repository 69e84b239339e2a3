#pragma warning disable 1591

namespace DraneNo.WindowsPhone8.Model {
    using DraneNo.WindowsPhone8.Model.PartialClasses;
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public partial class AppResources : global::System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Holds PropertyChanged subscribers for this instance.
        /// </summary>
        private global::System.ComponentModel.PropertyChangedEventHandler ce;
        
        /// <summary>
        /// Subscribes to the static LocalizationManager.CultureChanged event, so every instance
        /// stays referenced by that event and keeps receiving culture changes for as long as the
        /// event holds the handler.
        /// </summary>
        public AppResources()
        {
            LocalizationManager.CultureChanged += new EntityDelegate<object, System.Globalization.CultureInfo>(LocalizationManager_CultureChanged);
        }

        /// <summary>
        /// Runs on each culture switch and refreshes bound properties so screens re-read strings in
        /// the new culture.
        /// </summary>
        void LocalizationManager_CultureChanged(object sender, System.Globalization.CultureInfo entity)
        {
            this.UpdateBindings();
        }
    }
}
