/*
 * Sends usage analytics through the analytics library's asynchronous handle proxy. The constructor
 * starts asynchronous creation of the handle, and when the library reports success the completion
 * handler sets batching limits, consent and language. Start, Activate, Deactivate and Stop forward
 * the screen name given at construction. Every call to the handle is guarded by a null check on
 * the proxy, so if construction threw early all calls do nothing. LogSaveActionToNac turns the
 * editing context's adjustments into custom parameters on the slider scale users see and logs them
 * as one save event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Nokia.Analytics;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// Implementation of the analytics service.
    /// </summary>
    public class NAC : INac
    {
        /// <summary>
        /// Batching limits applied to the handle's configuration only once asynchronous
        /// construction succeeds.
        /// </summary>
        private const int _minimumBundleSize = 20;
        private const int _maximumBundlesInCache = 10;

        /// <summary>
        /// Screen name given at construction and passed to every lifecycle call.
        /// </summary>
        private string _firstScreen;
        /// <summary>
        /// Stays null if the constructor throws before assignment, in which case every public
        /// method skips its analytics call.
        /// </summary>
        private AnalyticsHandleAsyncProxy _analyticsHandle;

        public NAC(string applicationName, string firstScreen, string appkey, string version)
        {
            // Any exception while creating the proxy or starting the request is swallowed, so the
            // constructor never throws.
            try
            {
                _firstScreen = firstScreen;

                _analyticsHandle = new AnalyticsHandleAsyncProxy();
                // The completion handler is attached before the request starts, so it is
                // subscribed whenever the notification is raised.
                _analyticsHandle.HandleConstructionNotification += AsyncAnalyticConstructionCompleted;
                AnalyticsHandle.BeginGetInstanceAsync(appkey, applicationName, version, _analyticsHandle);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The first function that should be called when application is start.
        /// </summary>
        public void Start()
        {
            if (_analyticsHandle != null)
            {
                _analyticsHandle.Start(_firstScreen);
            }
        }
        /// <summary>
        /// Will be called when application will be started after some time after it was closed.
        /// </summary>
        public void Activate()
        {
            if (_analyticsHandle != null)
            {
                AnalyticsHandle.Activate(_firstScreen);
                // Consent is granted again on each activation, in addition to the grant made when
                // construction completed.
                _analyticsHandle.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Granted;
            }
        }
        /// <summary>
        /// Will be called when application will be close, but will not be totally closed (if backbutton back to previous application).
        /// </summary>
        public void Deactivate()
        {
            if (_analyticsHandle != null)
            {
                AnalyticsHandle.Deactivate(_firstScreen);
            }
        }
        /// <summary>
        /// Close app.
        /// </summary>
        public void Stop()
        {
            if (_analyticsHandle != null)
            {
                _analyticsHandle.Stop(_firstScreen);
            }
        }

        /// <param name="screenName">Name of the page shown in NAC (will be displayed in all actions)</param>
        /// <param name="eventIdentifier">Name of the event</param>
        /// <param name="parameters">Custom parameters. If null, no custom parameters are sent.</param>
        public void LogUserActivity(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null)
        {
            if (_analyticsHandle != null)
            {
                // A null dictionary becomes a null parameter set, so the event is sent without
                // custom data.
                var customParams = FormCustomParameters(parameters);
                _analyticsHandle.LogUserActivity(screenName, eventIdentifier, customParams);
            }
        }

        public void LogSaveActionToNac(string description,string mode, IEditingContext context)
        {
            // Requires a non-null context with a Photo. The proxy check happens later, inside
            // LogUserActivity.
            var imageConf = context.ImageAdjust;
            Dictionary<string, object> customParams = new Dictionary<string, object>
                    {
                        {"SaveMethod",description},
                        {"SavingMode",mode},
                        {"AspectRatio",AspectRatioHelper.GetAspectRatio(context.Photo.AspectRatio).ToString()}
                    };

            // Only settings that differ from their neutral value are added, so a save with no
            // edits reports just the method, the mode and the aspect ratio.
            if (imageConf.AutoFix)
                customParams.Add("Autofix", "True");
            // Values are reported on the scale the slider shows the user, using that adjuster's
            // slider configuration, not the internal value.
            if (imageConf.Brightness != 0)
                customParams.Add("Brightness", ConvertAdjustmentValueToText(imageConf.Brightness, ItemsConfiguration.BrightnessItemConfiguration));
            if (imageConf.Shadows != 0)
                customParams.Add("Shadows", ConvertAdjustmentValueToText(imageConf.Shadows, ItemsConfiguration.ShadowsItemConfiguration));
            if (imageConf.VibranceAndDesaturation != 0)
                customParams.Add("VibranceAdnDesaturation", ConvertAdjustmentValueToText(imageConf.VibranceAndDesaturation, ItemsConfiguration.VibranceAndDesaturationItemConfiguration));
            // Colour tone is reported under the key Temperature. These key strings are what the
            // analytics service receives, so renaming one changes the reported data.
            if (imageConf.ColorTone != 0)
                customParams.Add("Temperature", ConvertAdjustmentValueToText(imageConf.ColorTone, ItemsConfiguration.ColourToneItemConfiguration));
            if (imageConf.Clarity != 0)
                customParams.Add("Clarity", ConvertAdjustmentValueToText(imageConf.Clarity, ItemsConfiguration.ClarityItemConfiguration));
            if (imageConf.Effect != EffectType.NoEffect)
                customParams.Add("Effect", imageConf.Effect.ToString());

            // The blur level is reported only together with a blur type other than NoBlur.
            if (imageConf.BlurEffect.BlurType != BlurEffectType.NoBlur)
            {
                customParams.Add("BlurType", imageConf.BlurEffect.BlurType.ToString());
                customParams.Add("BlurLevel",
                    ConvertAdjustmentValueToText(imageConf.BlurEffect.BlurLevel, ItemsConfiguration.BlurTiltToolSliderItemConfiguration));
            }
            // Depth-of-field mode and level are reported only when a mask exists.
            if (imageConf.DofEffect.HasMask)
            {
                customParams.Add("DepthOfFielBlurdMode", imageConf.DofEffect.BlurMode.ToString());
                customParams.Add("DepthOfFieldBlurLevel",
                    ConvertAdjustmentValueToText(imageConf.DofEffect.BlurLevel, ItemsConfiguration.DepthOfFieldSliderItemConfiguration));
            }

            // Every save event uses the same screen and event names, and the details travel in the
            // custom parameters.
            LogUserActivity("ImageEditorPage", "ImageSaved", customParams);
        }

        public void LogPrimaryData(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null)
        {
            if (_analyticsHandle != null)
            {
                // Uses the same proxy call as LogUserActivity, so both produce the same kind of
                // record.
                var customParams = FormCustomParameters(parameters);
                _analyticsHandle.LogUserActivity(screenName, eventIdentifier, customParams);
            }
        }

        private string ConvertAdjustmentValueToText(double value, SliderItemConfiguration conf)
        {
            // Linearly maps value from [MinValue, MaxValue] onto [UiMinValue, UiMaxValue].
            // Example: a range of -1..1 shown as -100..100 with value 0.25 gives 1.25 * 200 / 2 -
            // 100 = 25. If MaxValue equals MinValue, the double division yields infinity or NaN
            // instead of throwing.
            double displayValue = (value - conf.MinValue) * (conf.UiMaxValue - conf.UiMinValue) / (conf.MaxValue - conf.MinValue) + conf.UiMinValue;
            // Anything in [-0.5, 0.5) is reported as exactly "0". In the example range, 0.004 maps
            // to 0.4 and returns "0".
            if (displayValue >= -0.5 && displayValue < 0.5)
            {
                return "0";
            }

            // Math.Round defaults to banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
            // ToString uses the current culture.
            return (Math.Round(displayValue)).ToString();
        }

        private void AsyncAnalyticConstructionCompleted(AnalyticsHandleAsyncInstanceArgs e)
        {
            // On failure or a null handle, nothing is configured here.
            if (e.ConstructionResult == AnalyticsHandleAsyncInstanceArgs.Result.Success && e.Handle != null)
            {
                e.Handle.Configuration.MinimumBundleSize = _minimumBundleSize;
                e.Handle.Configuration.MaximumBundlesInCache = _maximumBundlesInCache;
                e.Handle.PrivacyInfo.ApplicationSpecificConsent = AnalyticsConsentStatus.Granted;
                // The language is the current culture's name, for example en-US.
                e.Handle.Configuration.ApplicationLanguage = CultureInfo.CurrentCulture.Name;
            }
        }

        private AnalyticsCustomParameters FormCustomParameters(Dictionary<string, object> parameters)
        {
            // Null input yields null rather than an empty set.
            if (parameters == null)
            {
                return null;
            }
            var customParameters = new AnalyticsCustomParameters();

            // Each pair is copied as is; the keys come from a dictionary, so they are already
            // unique.
            foreach (var keyValuePair in parameters)
            {
                customParameters.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return customParameters;
        }

        private AnalyticsCustomParameters FormCustomParameters(string key, object value)
        {
            // Rejects a null or empty key and a null value with ArgumentException, then builds a
            // one-entry set.
            if (String.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Key can't be null");
            }
            if (value == null)
            {
                throw new ArgumentException("Value can't be null");
            }
            var customParameters = new AnalyticsCustomParameters();
            customParameters.Add(key, value);
            return customParameters;
        }
    }
}
