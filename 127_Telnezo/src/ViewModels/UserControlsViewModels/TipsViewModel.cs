/*
 * Builds a fixed list of localized tip strings once, in the constructor, by looking up each key
 * through the resources service, and exposes the result as Tips.
 */
using System.Collections.Generic;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ViewModels.Base;

namespace Telnezo.ViewModels.UserControlsViewModels
{
    public class TipsViewModel : VMBase
    {
        private IResourcesService resService;
        private List<string> tips;

        public TipsViewModel(IResourcesService resService)
        {
            this.resService = resService;
            // Loading is synchronous, so Tips is filled before the constructor returns.
            this.InitializeData();

        }

        private void InitializeData()
        {

            // The keys run TelnezoTip1 to TelnezoTip18 in display order; adding a tip means
            // adding the resource and a line here, because the count is fixed in code.
            List<string> tempTips = new List<string>();
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip1"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip2"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip3"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip4"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip5"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip6"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip7"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip8"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip9"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip10"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip11"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip12"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip13"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip14"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip15"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip16"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip17"));
            tempTips.Add(resService.GetResourceKeyContent("TelnezoTip18"));         
                     

            // The list is built in a local variable and assigned once, so a single Tips change
            // notification is raised rather than one per tip.
            Tips = tempTips;
        }

        public List<string> Tips
        {
            get { return tips; }
            // The public setter lets a caller swap the whole list; items added to the current list
            // raise no notification, because List has no change events.
            set
            {
                tips = value;
                RaisePropertyChanged("Tips");
            }
        }
    }
}
