// Stands in for the phone's Microsoft.Phone.Tasks.ChooserBase<T> (Microsoft.Phone.dll): Show() is recorded
// for the host to print; Completed follows on the host's loop with the host's answer, else Cancel.
using System;
using PhoneHostRuntime;

namespace Microsoft.Phone.Tasks
{
    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs, new()
    {
        public event EventHandler<TTaskEventArgs> Completed;

        public virtual void Show()
        {
            string kind = GetType().Name;
            HostRecords.Add("chooser", kind + Describe());
            Func<string, object> answer = HostRecords.Answer;
            TTaskEventArgs result = (answer != null ? answer(kind) : null) as TTaskEventArgs;
            if (result == null)
            {
                result = new TTaskEventArgs();
                result.TaskResult = TaskResult.Cancel;
            }
            HostLoop.Post(() => OnCompleted(result));
        }

        protected virtual string Describe()
        {
            return string.Empty;
        }

        private void OnCompleted(TTaskEventArgs e)
        {
            EventHandler<TTaskEventArgs> handler = Completed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
