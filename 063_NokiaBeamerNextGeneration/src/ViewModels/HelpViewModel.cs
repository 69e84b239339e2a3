/*
 * Runs a shake demonstration for the help pages. Starting the test attaches and starts an
 * accelerometer. The first reading above the trigger threshold on any axis stops the sensor and
 * hands off to a background task. That task plays a vibration sequence, raises the shake count,
 * raises OnShakeTestEvent on the UI dispatcher and restarts the sensor unless Dispose released it
 * meanwhile. The callback, the task and Dispose share the m_Demonstrating flag and the nullable
 * m_Accelerometer.
 */
using Microsoft.Devices;
using Microsoft.Devices.Sensors;
using Microsoft.Phone;
using Nokia.Beamer.NextGeneration.Commands;
using Nokia.Beamer.Native.RT;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Windows.Phone.Media.Capture;

namespace Nokia.Beamer.NextGeneration.ViewModels
{
    public sealed class HelpViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// TimeSpan reads this as ticks of 100 ns, so 2,000,000 is a 0.2 s pulse; the value below
        /// gives 0.1 s.
        /// </summary>
        private static int DEFAULT_VIBRATOR_VIBRATION_DURATION_1 = 2000000;

        private static int DEFAULT_VIBRATOR_VIBRATION_DURATION_2 = 1000000;

        private ShakeTestEventHandler m_ShakeTestEventHandler;

        private Accelerometer m_Accelerometer = null;

        /// <summary>
        /// Set by the sensor callback and cleared only at the end of the background task, so
        /// readings that arrive during a sequence do not start a second one.
        /// </summary>
        private bool m_Demonstrating = false;

        /// <summary>
        /// Counts completed vibration sequences since the last start or stop, and is sent to
        /// listeners in ShakeTestEventArgs.
        /// </summary>
        private int m_shakeTestNumber = 0;

        public event ShakeTestEventHandler OnShakeTestEvent
        {
            // Combines with a snapshot and publishes it with CompareExchange; if another thread
            // changed the field in between, the returned value differs from the snapshot and the
            // loop retries from it.
            add
            {
                ShakeTestEventHandler shakeTestEventHandler = this.m_ShakeTestEventHandler;
                ShakeTestEventHandler original;
                do
                {
                    original = shakeTestEventHandler;
                    ShakeTestEventHandler updated = (ShakeTestEventHandler)Delegate.Combine(original, value);
                    shakeTestEventHandler = Interlocked.CompareExchange<ShakeTestEventHandler>(ref this.m_ShakeTestEventHandler, updated, original);
                }
                while (shakeTestEventHandler != original);
            }
            remove
            {
                ShakeTestEventHandler shakeTestEventHandler = this.m_ShakeTestEventHandler;
                ShakeTestEventHandler original;
                do
                {
                    original = shakeTestEventHandler;
                    ShakeTestEventHandler updated = (ShakeTestEventHandler)Delegate.Remove(original, value);
                    shakeTestEventHandler = Interlocked.CompareExchange<ShakeTestEventHandler>(ref this.m_ShakeTestEventHandler, updated, original);
                }
                while (shakeTestEventHandler != original);
            }
        }

        public ICommand StartShakeTestCommand { get; private set; }

        public ICommand StopShakeTestCommand { get; private set; }

        public ICommand StartButtonCommand { get; private set; }

        public HelpViewModel()
        {
            this.StartShakeTestCommand = new DelegateCommand(new Action<object>(this.StartShakeTestAction));
            this.StopShakeTestCommand = new DelegateCommand(new Action<object>(this.StopShakeTestAction));
            this.StartButtonCommand = new DelegateCommand(new Action<object>(this.StartButtonAction));
        }

        private void StartShakeTestAction(object p)
        {
            this.m_shakeTestNumber = 0;
            // If a sensor already exists, only the count is reset; that sensor is not started
            // again here.
            if (this.m_Accelerometer == null)
            {
                this.m_Accelerometer = new Accelerometer();
                this.m_Accelerometer.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<AccelerometerReading>>(this.Accelerometer_CurrentValueChanged);
                this.m_Accelerometer.Start();
            }
        }

        private void Accelerometer_CurrentValueChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
        {
            bool shaken = e.SensorReading.Acceleration.X > ServiceCommunication.DEFAULT_ACCELEROMETER_TRIGGER_THRESHOLD
                || e.SensorReading.Acceleration.Y > ServiceCommunication.DEFAULT_ACCELEROMETER_TRIGGER_THRESHOLD
                || e.SensorReading.Acceleration.Z > ServiceCommunication.DEFAULT_ACCELEROMETER_TRIGGER_THRESHOLD;
            if (!shaken)
            {
                return;
            }
            if (!this.m_Demonstrating)
            {
                this.m_Demonstrating = true;
                // The sensor stays stopped until HandleShake restarts it.
                this.m_Accelerometer.Stop();
                this.HandleShake();
            }
        }

        private void StopShakeTestAction(object p)
        {
            this.m_shakeTestNumber = 0;
            // Dispose detaches and nulls the sensor, which also makes a running HandleShake task
            // skip its restart.
            this.Dispose();
        }

        private void StartButtonAction(object p)
        {
            // The flag is written and saved only the first time.
            if (!AppSettings.HelpSequenceCompleted)
            {
                AppSettings.HelpSequenceCompleted = true;
                AppSettings.Save();
            }
            if (App.ServiceCommunication.CurrentServiceMode == BeamerServiceMode.BEAMER_SERVICE_MODE_STOP)
            {
                BeamerNavigator.NavigateToHome();
                return;
            }
            BeamerNavigator.NavigateToConnected();
        }

        private void HandleShake()
        {
            // Runs on a worker thread because PlayVibrateSequence blocks in Thread.Sleep for about
            // 1.25 s.
            Task.Factory.StartNew(delegate
            {
                this.PlayVibrateSequence();
                this.m_shakeTestNumber++;
                // The closure reads m_shakeTestNumber when the dispatcher runs it, not when it is
                // queued.
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    if (this.m_ShakeTestEventHandler != null)
                    {
                        this.m_ShakeTestEventHandler(this, new ShakeTestEventArgs(this.m_shakeTestNumber));
                    }
                });
                // Restart only if Dispose has not released the accelerometer during the
                // vibration sequence.
                Accelerometer accelerometer = this.m_Accelerometer;
                if (accelerometer != null)
                {
                    accelerometer.Start();
                }
                // Cleared last, after the restart, so the next above-threshold reading can begin
                // another sequence.
                this.m_Demonstrating = false;
            });
        }

        private void PlayVibrateSequence()
        {
            // Start returns at once, so the sleeps space the 0.2 s, 0.1 s and 0.1 s pulses 1000 ms
            // and 150 ms apart, followed by a final 100 ms wait.
            VibrateController.Default.Start(new TimeSpan((long)HelpViewModel.DEFAULT_VIBRATOR_VIBRATION_DURATION_1));
            Thread.Sleep(1000);
            VibrateController.Default.Start(new TimeSpan((long)HelpViewModel.DEFAULT_VIBRATOR_VIBRATION_DURATION_2));
            Thread.Sleep(150);
            VibrateController.Default.Start(new TimeSpan((long)HelpViewModel.DEFAULT_VIBRATOR_VIBRATION_DURATION_2));
            Thread.Sleep(100);
        }

        public void Dispose()
        {
            // The null check makes a repeated call, or a call before any start, do nothing.
            if (this.m_Accelerometer != null)
            {
                this.m_Accelerometer.CurrentValueChanged -= new EventHandler<SensorReadingEventArgs<AccelerometerReading>>(this.Accelerometer_CurrentValueChanged);
                this.m_Accelerometer.Stop();
                this.m_Accelerometer.Dispose();
                this.m_Accelerometer = null;
            }
        }
    }
}
