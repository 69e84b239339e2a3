using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using com.tortatra.sync.ViewModel;
using com.tortatra.utils;

namespace com.tortatra.basis
{
    /// <summary>
    /// In-process message bus: broadcasts go to every receiver for an action, request/response goes
    /// to the first responder only.
    /// </summary>
    public class Context
    {
        private const string TAG = "Context - ";

        /// <summary>Log tags of the application and of its services.</summary>
        public const string LOG_TAG = "PHONEBACKUP";
        public const string LOG_TAG_SRV = "PHONEBACKUP_SRV";

        private SyncViewModel _viewModel;
        /// <summary>
        /// list of all intent receiver associated to an intent
        /// </summary>
        private Dictionary<string, List<IIntentReceiver>> mRegisteredIntentReceiver;
        /// <summary>
        /// list of all intent responder associated to an intent
        /// </summary>
        private Dictionary<string, List<IIntentResponder>> mRegisteredIntentResponder;

        public SyncViewModel ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        public Context()
        {
            mRegisteredIntentReceiver = new Dictionary<string, List<IIntentReceiver>>();
            mRegisteredIntentResponder = new Dictionary<string, List<IIntentResponder>>();
        }

        public String getString(int a_ResId)
        {
            return null;
        }

        public String getText(int a_ResId)
        {
            return null;
        }

        public void registerIntentReceiver(IIntentReceiver a_Receiver, IntentFilter a_IntentFilter)
        {
            // All instances share one lock on the type object, so registration and dispatch are
            // serialised across every Context.
            lock (typeof(Context))
            {
                // foreach intent of the intent filter
                List<IIntentReceiver> a_RegisteredReceivers = null;
                foreach (string a_Action in a_IntentFilter.Actions)
                {
                    if (mRegisteredIntentReceiver.TryGetValue(a_Action, out a_RegisteredReceivers))
                    {
                        // if a list for this intent already exists, just add the receiver if not already here
                        if (!a_RegisteredReceivers.Contains(a_Receiver))
                        {
                            a_RegisteredReceivers.Add(a_Receiver);
                        }
                    }
                    else
                    {
                        // if no list already exist for this intent, create one
                        a_RegisteredReceivers = new List<IIntentReceiver>();
                        a_RegisteredReceivers.Add(a_Receiver);
                        mRegisteredIntentReceiver.Add(a_Action, a_RegisteredReceivers);
                    }
                }
            }
        }

        public void registerIntentReceiver(IIntentReceiver a_Receiver, String a_IntentName)
        {
            lock (typeof(Context))
            {
                // if a list for this intent already exists, just add the receiver if not already here
                List<IIntentReceiver> a_RegisteredReceivers = null;
                if (mRegisteredIntentReceiver.TryGetValue(a_IntentName, out a_RegisteredReceivers))
                {
                    if (!a_RegisteredReceivers.Contains(a_Receiver))
                    {
                        a_RegisteredReceivers.Add(a_Receiver);
                    }
                }
                else
                {
                    // if no list already exist for this intent, create one
                    a_RegisteredReceivers = new List<IIntentReceiver>();
                    a_RegisteredReceivers.Add(a_Receiver);
                    mRegisteredIntentReceiver.Add(a_IntentName, a_RegisteredReceivers);
                }
            }
        }

        /// <summary>
        /// unregister the receiver if ever registered on one of its intent
        /// </summary>
        /// <param name="a_Receiver"></param>
        public void unregisterIntentReceiver(IIntentReceiver a_Receiver)
        {
            lock (typeof(Context))
            {
                // foreach list of receiver registered on intents
                foreach (List<IIntentReceiver> a_RegisteredReceivers in mRegisteredIntentReceiver.Values)
                {
                    // try to remove the receiver from this intent set
                    a_RegisteredReceivers.Remove(a_Receiver);
                }
            }
        }

        /// <summary>
        /// unregister the given receiver for the given intent
        /// </summary>
        /// <param name="a_Receiver"></param>
        /// <param name="a_IntentFilter"></param>
        public void unregisterIntentReceiver(IIntentReceiver a_Receiver, IntentFilter a_IntentFilter)
        {
            lock (typeof(Context))
            {
                // foreach intent of the intent filter
                List<IIntentReceiver> a_RegisteredReceivers = null;
                foreach (string a_Action in a_IntentFilter.Actions)
                {
                    if (mRegisteredIntentReceiver.TryGetValue(a_Action, out a_RegisteredReceivers))
                    {
                        // try to remove the receiver from this intent set
                        a_RegisteredReceivers.Remove(a_Receiver);
                    }
                }
            }
        }

        /// <summary>
        /// unregister the receiver for the given intent
        /// </summary>
        /// <param name="a_Receiver"></param>
        /// <param name="a_IntentName"></param>
        public void unregisterIntentReceiver(IIntentReceiver a_Receiver, String a_IntentName)
        {
            lock (typeof(Context))
            {
                List<IIntentReceiver> a_RegisteredReceivers = null;
                if (mRegisteredIntentReceiver.TryGetValue(a_IntentName, out a_RegisteredReceivers))
                {
                    a_RegisteredReceivers.Remove(a_Receiver);
                }
            }
        }

        public void registerIntentResponder(IIntentResponder a_Responder, String a_IntentName)
        {
            lock (typeof(Context))
            {
                // if a list for this intent already exists, just add the responder if not already here
                List<IIntentResponder> a_RegisteredResponders = null;
                if (mRegisteredIntentResponder.TryGetValue(a_IntentName, out a_RegisteredResponders))
                {
                    if (!a_RegisteredResponders.Contains(a_Responder))
                    {
                        a_RegisteredResponders.Add(a_Responder);
                    }
                }
                else
                {
                    // if no list already exist for this intent, create one
                    a_RegisteredResponders = new List<IIntentResponder>();
                    a_RegisteredResponders.Add(a_Responder);
                    mRegisteredIntentResponder.Add(a_IntentName, a_RegisteredResponders);
                }
            }
        }

        /// <summary>
        /// unregister the responder for the given intent
        /// </summary>
        /// <param name="a_Responder"></param>
        /// <param name="a_IntentName"></param>
        public void unregisterIntentResponder(IIntentResponder a_Responder, String a_IntentName)
        {
            lock (typeof(Context))
            {
                List<IIntentResponder> a_RegisteredResponder = null;
                if (mRegisteredIntentResponder.TryGetValue(a_IntentName, out a_RegisteredResponder))
                {
                    a_RegisteredResponder.Remove(a_Responder);
                }
            }
        }


        /// <summary>
        /// Broadcast the given intent to all its registered receivers
        /// </summary>
        /// <param name="a_Intent"></param>
        /// <returns>Return true if intent was successfully sent</returns>
        public bool sendBroadcast(Intent a_Intent)
        {
            bool Res = false;
            // Receivers run while the lock is held, on the caller's thread; they are called from a
            // copy of the list, so a receiver may register or unregister for the same action.
            lock (typeof(Context))
            {
                // find if a broadcast receiver exists for this intent
                string lIntentName = a_Intent.getAction();
                List<IIntentReceiver> lReceivers = null;
                if (mRegisteredIntentReceiver.TryGetValue(lIntentName, out lReceivers))
                {
                    // Notify the broadcast receiver
                    foreach (IIntentReceiver receiver in lReceivers.ToList())
                    {
                        receiver.onReceiveIntent(a_Intent);
                        // True only if at least one receiver was called; an empty or absent list
                        // returns false.
                        Res = true;
                    }
                }
            }
            return (Res);
        }


        /// <summary>
        /// Broadcast the given intent to all its registered receivers
        /// </summary>
        /// <param name="a_Intent"></param>
        /// <returns>Return true if intent was successfully sent</returns>
        public bool sendBroadcastToService(Intent a_Intent)
        {
            return sendBroadcast(a_Intent);
        }

        /// <summary>
        /// Broadcast the given intent - use the first responder of this intent
        /// </summary>
        /// <param name="a_InIntent"></param>
        /// <param name="a_OutIntent"></param>
        /// <returns>Return the result code of the intent if sent, - 1 otherwise</returns>
        public int SendAndReceiveBroadcast(Intent a_InIntent, Intent a_OutIntent)
        {
            int res = -1;
            lock (typeof(Context))
            {
                // find if an intent responder exists for this intent
                string lInIntentName = a_InIntent.getAction();
                List<IIntentResponder> lResponders = null;
                // Even if there are more than one responder, the result of the first one is returned
                if (mRegisteredIntentResponder.TryGetValue(lInIntentName, out lResponders))
                {
                    // get first registered receiver
                    if (lResponders.Count > 0)
                    {
                        IIntentResponder first = lResponders.First();

                        res = first.onRespondIntent(a_InIntent, a_OutIntent);
                    }
                }
            }
            return (res);
        }
    }
}
