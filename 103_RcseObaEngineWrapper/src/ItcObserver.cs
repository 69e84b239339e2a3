/*
 * Receives commands from the RCS-e engine through IRcseEngineNativeObserver and republishes each
 * one as an ItcEventHandler call carrying an ItcObserverArgs. ReceivedItc queues delivery onto the
 * UI dispatcher and marks the event non-silent. PendingItc delivers on the caller's thread, marks
 * the event silent and increments the shared RcseEngine.pendingMsgCount. Both paths skip empty
 * payloads, except that ReceivedItc still forwards the shutdown command when it carries no data.
 */
using System;
using System.Text;

namespace RcseObaEngineWrapper
{
    public class ItcObserver : IRcseEngineNativeObserver
    {
        #region Public Dynamic Members
        /// <summary>
        /// RcseEngine's constructor subscribes SessionAPI.RcsItcReceived here; while the field is
        /// null, both delivery paths drop the event without error.
        /// </summary>
        public ItcEventHandler ItcHandler;

        public class ItcObserverArgs : EventArgs
        {
            public Boolean silent = false;
            public String commandName = "";
            public String data = "";
        }

        public delegate void ItcEventHandler(object sender, ItcObserverArgs e);

        public ItcObserver()
        {

        }

        public void ReceivedItc(string commandName, string receivedData)
        {
            // ignore empty data
            if (receivedData.Length > 0 || commandName == RcseIpcData.KRcseObaShutdownCommandName)
            {
                try
                {
                    StringBuilder strB = new StringBuilder(receivedData);

                    // BeginInvoke queues the lambda onto the UI thread and returns at once, so
                    // handler exceptions are caught inside the lambda and never reach the engine's
                    // caller.
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        try
                        {
                            ItcReceivedFromEngine(commandName, strB.ToString());
                        }
                        catch (Exception)
                        {
                            RcseDebugger.Log("Failed to handle ipc!!");
                        }
                    });
                }
                catch (Exception)
                {

                }
            }
        }

        public void PendingItc(string commandName, string pendingData)
        {
            // ignore empty data
            if (pendingData.Length > 0)
            {
                // Counted before the handler runs; this static counter is shared with RcseEngine.
                RcseEngine.pendingMsgCount++;
                ItcReceivedPendingFromEngine(commandName, pendingData);
            }
        }
        #endregion

        #region Private Dynamic Members
        private void ItcReceivedFromEngine(string commandName, string data)
        {
            ItcObserverArgs itcObserverArgs = new ItcObserverArgs();
            itcObserverArgs.commandName = commandName;
            itcObserverArgs.data = data;
            itcObserverArgs.silent = false;

            if (ItcHandler != null)
            {
                ItcHandler(this, itcObserverArgs);
            }
        }

        private void ItcReceivedPendingFromEngine(string commandName, string data)
        {
            ItcObserverArgs itcObserverArgs = new ItcObserverArgs();
            itcObserverArgs.commandName = commandName;
            itcObserverArgs.data = data;
            itcObserverArgs.silent = true;

            if (ItcHandler != null)
            {
                ItcHandler(this, itcObserverArgs);
            }
        }
        #endregion
    }
}
