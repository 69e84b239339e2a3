/*
 * Event data for a change in the color pop confirm tool, carrying whether it is now active and the
 * related editing state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Nokia.CreativeStudio.Model;

namespace Nokia.CreativeStudio.Components.Controls
{
    public class ColorPopConfirmToolStateChangedArgs : EventArgs
    {
        public bool IsActive { get; set; }
        public ColorPopEditingState ColorPopEditingState { get; set; }
    }
}
