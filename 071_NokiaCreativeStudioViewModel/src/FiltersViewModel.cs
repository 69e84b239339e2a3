/*
 * Keeps one picker item for each of eleven photo filters and turns a tap on one into the shared
 * image effect. InitToolPaneliItems must run first: it fills the item properties from the
 * configured Filters tool set and marks the effect already stored in Ctx.ImageAdjust. A tap
 * arrives through FilterToolSelectedCommand, whose handler validates the parameter, remembers the
 * old effect, calls ApplyFilter and records history with that old effect. ApplyFilter raises the
 * busy indicator, writes the new effect to Ctx.ImageAdjust, updates the floating tool name and
 * hands the effect to FiltersPipeline.
 */
using System;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;


namespace Nokia.CreativeStudio.ViewModel
{
    public class FiltersViewModel : ViewModelBase
    {
        #region Private fields

        /// <summary>
        /// Each filter field stays null until InitToolPaneliItems assigns it;
        /// ResetFilterToolSelections, SelectEffect and ApplyFilter dereference these items, so they
        /// need that call first.
        /// </summary>
        private ToolPickerItem _originalFilter;
        private ToolPickerItem _vividFilter;
        private ToolPickerItem _retroToneFilter;
        private ToolPickerItem _sunsetFilter;
        private ToolPickerItem _indoorFilter;
        private ToolPickerItem _blackWhiteFilter;
        private ToolPickerItem _warmCaressFilter;
        private ToolPickerItem _retroCoolFilter;
        private ToolPickerItem _blackWhiteStrongFilter;
        private ToolPickerItem _blackWhiteAntiqueFilter;
        private ToolPickerItem _nightlifeFilter;

        private DelegateCommand _filterToolSelectedCommand;

        #endregion

        #region Public Properties

        /// <summary>
        /// Busy view model for click shields and indicators
        /// </summary>
        public IsBusyViewModel IsBusyViewModel { get; set; }

        /// <summary>
        /// FloatingText view model
        /// </summary>
        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        /// <summary>
        /// The view must pass the tapped ToolPickerItem as the command parameter; a null or any
        /// other type makes the handler throw.
        /// </summary>
        public DelegateCommand FilterToolSelectedCommand 
        { 
            get 
            { 
                return _filterToolSelectedCommand; 
            } 
            
            set 
            { 
                _filterToolSelectedCommand = value; 
                OnPropertyChanged("FilterToolSelectedCommand"); 
            }
        }

        public ToolPickerItem OriginalFilter
        {
            get { return _originalFilter; }
            set
            {
                _originalFilter = value;
                OnPropertyChanged("OriginalFilter");
            }
        }

        public ToolPickerItem VividFilter
        {
            get { return _vividFilter; }
            set
            {
                _vividFilter = value;
                OnPropertyChanged("VividFilter");
            }
        }

        public ToolPickerItem RetroToneFilter
        {
            get { return _retroToneFilter; }
            set
            {
                _retroToneFilter = value;
                OnPropertyChanged("RetroToneFilter");
            }
        }

        public ToolPickerItem SunsetFilter
        {
            get { return _sunsetFilter; }
            set
            {
                _sunsetFilter = value;
                OnPropertyChanged("SunsetFilter");
            }
        }

        public ToolPickerItem IndoorFilter
        {
            get { return _indoorFilter; }
            set
            {
                _indoorFilter = value;
                OnPropertyChanged("IndoorFilter");
            }
        }

        public ToolPickerItem BlackWhiteFilter
        {
            get { return _blackWhiteFilter; }
            set
            {
                _blackWhiteFilter = value;
                OnPropertyChanged("BlackWhiteFilter");
            }
        }

        public ToolPickerItem WarmCaressFilter
        {
            get { return _warmCaressFilter; }
            set
            {
                _warmCaressFilter = value;
                OnPropertyChanged("WarmCaressFilter");
            }
        }

        public ToolPickerItem RetroCoolFilter
        {
            get { return _retroCoolFilter; }
            set
            {
                _retroCoolFilter = value;
                OnPropertyChanged("RetroCoolFilter");
            }
        }

        public ToolPickerItem BlackWhiteStrongFilter
        {
            get { return _blackWhiteStrongFilter; }
            set
            {
                _blackWhiteStrongFilter = value;
                OnPropertyChanged("BlackWhiteStrongFilter");
            }
        }

        public ToolPickerItem BlackWhiteAntiqueFilter
        {
            get { return _blackWhiteAntiqueFilter; }
            set
            {
                _blackWhiteAntiqueFilter = value;
                OnPropertyChanged("BlackWhiteAntiqueFilter");
            }
        }

        public ToolPickerItem NightlifeFilter
        {
            get { return _nightlifeFilter; }
            set
            {
                _nightlifeFilter = value;
                OnPropertyChanged("NightlifeFilter");
            }
        }
        #endregion

        /// <summary>
        /// Only the command is created here, so IsBusyViewModel and FloatingTextViewModel must be
        /// assigned from outside before ApplyFilter runs, or it fails on its first line.
        /// </summary>
        public FiltersViewModel()
        {
            FilterToolSelectedCommand = new DelegateCommand(OnFilterToolSelectedCommand);
        }

        #region Public Methods

        /// <summary>
        /// Creates the filter tool items and selects the current effect.
        /// </summary>
        public void InitToolPaneliItems()
        {
            // The Filters group supplies the tool ids to build, and the lookups below expect all
            // eleven filter ids to be among them.
            ToolId[] filterItems = ItemsConfiguration.ToolsSet[ToolGroupId.Filters];
            var retVal = ItemsViewModelsFactory.CreateToolItemsDictionary<ToolPickerItem>(filterItems);

            OriginalFilter = retVal[ToolId.Original];
            VividFilter = retVal[ToolId.VividFilter];
            RetroToneFilter = retVal[ToolId.RetroToneFilter];
            SunsetFilter = retVal[ToolId.SunsetFilter];
            IndoorFilter = retVal[ToolId.IndoorFilter];
            BlackWhiteFilter = retVal[ToolId.BlackWhiteFilter];
            WarmCaressFilter = retVal[ToolId.WarmCaressFilter];
            RetroCoolFilter = retVal[ToolId.RetroCoolFilter];
            BlackWhiteStrongFilter = retVal[ToolId.BlackWhiteStrongFilter];
            BlackWhiteAntiqueFilter = retVal[ToolId.BlackWhiteAntiqueFilter];
            NightlifeFilter = retVal[ToolId.NightlifeFilter];

            // Marks the item matching the effect already in Ctx.ImageAdjust, so reopening the
            // panel shows the filter in use; nothing else is deselected here.
            SelectEffect(Ctx.ImageAdjust.Effect);
        }

        /// <summary>
        /// Reset all filter tools
        /// </summary>
        public void ResetFilterToolSelections()
        {
            // Clears all eleven flags; SelectEffect only ever sets a flag and never clears one, so
            // this is how a previous highlight is dropped before selecting another.
            OriginalFilter.IsSelected = false;
            VividFilter.IsSelected = false;
            RetroToneFilter.IsSelected = false;
            SunsetFilter.IsSelected = false;
            IndoorFilter.IsSelected = false;
            BlackWhiteFilter.IsSelected = false;
            WarmCaressFilter.IsSelected = false;
            RetroCoolFilter.IsSelected = false;
            BlackWhiteStrongFilter.IsSelected = false;
            BlackWhiteAntiqueFilter.IsSelected = false;
            NightlifeFilter.IsSelected = false;
        }

        public void SelectEffect(EffectType type)
        {

            // Reverse of the ToolId-to-EffectType mapping in ApplyFilter; an EffectType with no
            // case here selects nothing and leaves every flag as it was.
            switch (type)
            {
                case EffectType.NoEffect:
                    OriginalFilter.IsSelected = true;
                    break;
                case EffectType.RetrotoneEffect:
                    RetroToneFilter.IsSelected = true;
                    break;
                case EffectType.BlackAndWhiteEffect:
                    BlackWhiteFilter.IsSelected = true;
                    break;
                case EffectType.IndoorEffect:
                    IndoorFilter.IsSelected = true;
                    break;
                case EffectType.VividEffect:
                    VividFilter.IsSelected = true;
                    break;
                case EffectType.SunsetEffect:
                    SunsetFilter.IsSelected = true;
                    break;
                case EffectType.WarmCaressEffect:
                    WarmCaressFilter.IsSelected = true;
                    break;
                case EffectType.RetroCoolEffect:
                    RetroCoolFilter.IsSelected = true;
                    break;
                case EffectType.BlackWhiteStrongEffect:
                    BlackWhiteStrongFilter.IsSelected = true;
                    break;
                case EffectType.BlackWhiteAntiqueEffect:
                    BlackWhiteAntiqueFilter.IsSelected = true;
                    break;
                case EffectType.NightlifeEffect:
                    NightlifeFilter.IsSelected = true;
                    break;
            }
        }

        #endregion

        #region Event Handlers

        private void OnFilterToolSelectedCommand(object commandParameter)
        {
            // Both checks run before any state changes, so a bad parameter throws without touching
            // the effect, the busy indicator or history.
            if (commandParameter == null)
            {
                throw new ArgumentNullException("commandParameter",
                    "ToolPickerItem command parameter must be given to OnReframeToolSelectedCommand");
            }
            if (!(commandParameter is ToolPickerItem))
            {
                throw new ArgumentException("command parameter must be type of ToolPickerItem for OnReframeToolSelectedCommand",
                    "commandParameter");
            }

            ToolPickerItem item = commandParameter as ToolPickerItem;
            // Read before ApplyFilter overwrites Ctx.ImageAdjust.Effect, so history stores the
            // effect being replaced: going from Vivid to Sunset records the VividEffect mapping,
            // and tapping Sunset again then records SunsetEffect, the effect being switched off.
            EffectType prevType = Ctx.ImageAdjust.Effect;
            ApplyFilter(item);

            AddHistory(item, 0, 0, OperationMapper.ToEditHistoryEffect(prevType));
        }

        #endregion

        public void ApplyFilter(IPickerItem item)
        {
            // Order matters: showing the top indicator first hides the full-screen overlay and
            // stops IsBusy from raising OnButtonStateChanged, and IsBusyMode must be set before
            // IsBusy because the IsBusy setter picks the pipeline event to wait for from the mode.
            // With BusyUntilProsessingReady, busy ends when FiltersPipeline raises
            // ProcessingIsReady. If IsBusy is already true, its setter returns early and
            // subscribes nothing new.
            IsBusyViewModel.TopScreenIndicatorIsVisible = true;
            IsBusyViewModel.IsBusyMode = IsBusyMode.BusyUntilProsessingReady;
            IsBusyViewModel.IsBusy = true;

            // Kept to detect a second tap on the filter that is already applied.
            var prevEffect = Ctx.ImageAdjust.Effect;
            // Each filter tool id maps to exactly one EffectType; any id without a case falls back
            // to NoEffect.
            switch (item.Id)
            {
                case ToolId.Original:
                    Ctx.ImageAdjust.Effect = EffectType.NoEffect;
                    break;
                case ToolId.VividFilter:
                    Ctx.ImageAdjust.Effect = EffectType.VividEffect;
                    break;
                case ToolId.RetroToneFilter:
                    Ctx.ImageAdjust.Effect = EffectType.RetrotoneEffect;
                    break;
                case ToolId.BlackWhiteFilter:
                    Ctx.ImageAdjust.Effect = EffectType.BlackAndWhiteEffect;
                    break;
                case ToolId.IndoorFilter:
                    Ctx.ImageAdjust.Effect = EffectType.IndoorEffect;
                    break;
                case ToolId.SunsetFilter:
                    Ctx.ImageAdjust.Effect = EffectType.SunsetEffect;
                    break;
                case ToolId.WarmCaressFilter:
                    Ctx.ImageAdjust.Effect = EffectType.WarmCaressEffect;
                    break;
                case ToolId.RetroCoolFilter:
                    Ctx.ImageAdjust.Effect = EffectType.RetroCoolEffect;
                    break;
                case ToolId.BlackWhiteStrongFilter:
                    Ctx.ImageAdjust.Effect = EffectType.BlackWhiteStrongEffect;
                    break;
                case ToolId.BlackWhiteAntiqueFilter:
                    Ctx.ImageAdjust.Effect = EffectType.BlackWhiteAntiqueEffect;
                    break;
                case ToolId.NightlifeFilter:
                    Ctx.ImageAdjust.Effect = EffectType.NightlifeEffect;
                    break;
                default:
                    Ctx.ImageAdjust.Effect = EffectType.NoEffect;
                    break;
            }

            var itemName = item.ItemName;

            // A tap on the active filter switches it off: with SunsetEffect applied, tapping
            // Sunset maps to SunsetEffect again, equals prevEffect, so the effect becomes
            // NoEffect, Original is marked selected and its name is shown. Tapping Original while
            // NoEffect is active also lands here and stays on NoEffect.
            if (prevEffect == Ctx.ImageAdjust.Effect)
            {
                OriginalFilter.IsSelected = true;
                Ctx.ImageAdjust.Effect = EffectType.NoEffect;
                itemName = OriginalFilter.ItemName;
            }

            // The floating text blanks a name it has just shown, so a repeated name is not shown
            // twice; the pipeline then gets the effect as it stands after the toggle check.
            FloatingTextViewModel.SelectedToolName = itemName;
            // Its ProcessingIsReady event is what later clears the busy state raised at the top of
            // this method.
            FiltersPipeline.SetEffect(Ctx.ImageAdjust.Effect);
        }
    }
}
