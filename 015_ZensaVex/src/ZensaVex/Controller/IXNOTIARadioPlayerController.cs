/*
 * Starts and stops the trial countdown for playback. Starting reads the trial length from
 * properties, seeds the launch-data controller's remaining time only if it has not been set yet,
 * and then starts its timer. When media stops, the trial timer is stopped before the base player
 * is stopped.
 */
using System;
using BaseRadioControllers.Controller;
using Logger;
using Mirovia.Radio;
using Platform;

namespace ZensaVex.Controller
{
    public class IXNOTIARadioPlayerController : BasePlayerController
    {
        protected override void CheckStartTrialTimer()
        {
            int timeLeft;
            try
            {
                // A missing property passes null to Int32.Parse, which throws. That, like any
                // non-numeric text, is caught and becomes 0, and 0 means no timer is started at
                // all.
                timeLeft = Int32.Parse(PropertiesManager.GetProperty("trial_period") as string);
            }
            catch
            {
                timeLeft = 0;
            }
            if (timeLeft > 0) //if time left is defined through the file
            {
                IXNOTIARadioLaunchDataController controller = (IXNOTIARadioLaunchDataController)BaseRadioApplication.GetLaunchDataController();
                // A TrialOverDueTime of -1 marks the value as not yet set. A saved TrialTimeLeft
                // property, when present, replaces the full trial_period, so a trial resumes where
                // it left off instead of restarting.
                if (controller.IsTrial() && controller.TrialOverDueTime == -1)
                {
                    controller.TrialOverDueTime = timeLeft;
                    if (PropertiesManager.ContainsProperty("TrialTimeLeft"))
                    {
                        controller.TrialOverDueTime = (int)PropertiesManager.GetProperty("TrialTimeLeft");
                    }
                }
                // The timer is started whenever trial_period is positive, whether or not the
                // seeding above ran.
                controller.StartTrialTimer();
            }
        }

        protected override void CurrentMediaHandler_StopOfMedia(object sender, EventArgs e)
        {
            IXNOTIARadioLaunchDataController controller = BaseRadioApplication.GetLaunchDataController() as IXNOTIARadioLaunchDataController;
            controller.StopTrialTimer();
            base.Stop();
        }
    }
}
