/*
 * Flags passed to SubscribeToElement. ObservableBinding sends StartLoaded when its own resubscribe
 * option is off and Default otherwise.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Concurrency;

namespace velneNex.Umbrella.Views.Extensions
{
    [Flags]
    public enum SubscribeToElementOptions : byte
    {
        None                               = 0x00,
        /// <summary>
        /// Default is 0x03, both bits set.
        /// </summary>
        Default                            = StartLoaded | ResubscribeOnLoadEvenIfCompleted,
        StartLoaded                        = 0x01 << 0,
        ResubscribeOnLoadEvenIfCompleted   = 0x01 << 1,
        // The same two flags under the names that SubscribeToElement reads.
        SubscribeWhileUnloaded             = StartLoaded,
        /// <summary>
        /// Each alias has the same bit value as the flag it names, so a test against either name
        /// checks the same bit.
        /// </summary>
        DisposeOnCompletedOrError          = ResubscribeOnLoadEvenIfCompleted,
    }
}
