/*
 * Picks a DataTemplate whenever a content control's content changes. TemplateSelector applies the
 * result of SelectTemplate as ContentTemplate, and SavedLoginsTS chooses between three templates
 * set as properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace telneLia.ViewsUtility
{
    public abstract class TemplateSelector : ContentControl
    {
        public abstract DataTemplate SelectTemplate(object item, DependencyObject container);
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // Runs after the base update, so the template is chosen for newContent; a null result
            // leaves no template.
            this.ContentTemplate = SelectTemplate(newContent, this);
        }
    }
    public class SavedLoginsTS : TemplateSelector
    {
        public DataTemplate DefaultLoginTmlpt { get; set; }
        public DataTemplate DefaultLoginEditTmplt { get; set; }
        public DataTemplate GoPhoneEditTmplt { get; set; }




        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // When the saved logins edit toggle is off, every item gets DefaultLoginTmlpt; when it
            // is on, a GoPhone login gets GoPhoneEditTmplt and any other login gets
            // DefaultLoginEditTmplt.
            if (((App)Application.Current).theMainPage.mainWrapperControl.LoginView.savedLoginCntrl.editToggle)
            {
                Model.Login savedLogin = item as Model.Login;
                // Compares with the first type returned for the name GoPhone.
                if (savedLogin.Type == App.LoginsVM.FindLoginTypeByName("GoPhone")[0])
                {
                    return GoPhoneEditTmplt;
                }
                else
                {
                    return DefaultLoginEditTmplt;
                }
            }
            else
            {
                return DefaultLoginTmlpt;
            }
        }
    }
}
