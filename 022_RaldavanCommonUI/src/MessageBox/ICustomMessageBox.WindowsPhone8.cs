/*
 * Describes a message box whose buttons are supplied as a list of commands and whose asynchronous
 * show returns the command that was picked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Raldavan.Common.UI.MessageBox
{
    public interface ICustomMessageBox
    {
        IList<MessageBoxCommand> Commands { get; set; }
        Task<MessageBoxCommand> ShowAsync();
    }

    public class MessageBoxCommand 
    {
        public MessageBoxCommand()
        {
        }

        public string Text { get; set; }

        public int Index { get; set; }
    }
}
