using System;
using System.Collections.Generic;
using System.Linq;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// Manads Undo and Redo operations using a stack
    /// of <code>IEditOperation</code>
    /// </summary>
    public sealed class EditHistoryManager
    {
        /// <summary>
        /// Index 0 is the newest operation. Entries before _currentHistoryIndex have been undone
        /// and can be redone.
        /// </summary>
        private readonly List<IEditOperation> _opList = new List<IEditOperation>();

        /// <summary>
        /// The count of undone operations at the head of the list. Its range is from 0 to
        /// _opList.Count.
        /// </summary>
        private int _currentHistoryIndex;

        /// <summary>
        /// Gets or sets the context factory.
        /// </summary>
        /// <value>
        /// The context factory.
        /// </value>
        public EditingContextFactory ContextFactory { get; set; }
        
        /// <summary>
        /// Gets or sets the operation factory.
        /// </summary>
        /// <value>
        /// The operation factory.
        /// </value>
        public EditOperationFactory OperationFactory { get; set; }
        
        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            get { return _opList.Count == 0; }
        }

        /// <summary>
        /// Pushes the specified operation to the head of the operation list.
        /// </summary>
        /// <param name="imageOperation">The image operation.</param>
        public void Push(IEditOperation imageOperation)
        {
            // A new edit drops the redo branch. For example, with index 2, the two undone entries
            // at 0 and 1 are removed before the insert.
            if (_currentHistoryIndex != 0)
            {
                _opList.RemoveRange(0, _currentHistoryIndex);
            }

            _opList.Insert(0, imageOperation);
            _currentHistoryIndex = 0;
        }

        /// <summary>
        /// Undoes the most recent edit operation.
        /// </summary>
        /// <returns>
        /// True if the most recent operation is undone successfully, false otherwise.
        /// </returns>
        public bool Undo()
        {
            bool undoSuccessfully = false;
            // When every entry has been undone, the index equals the count and nothing is left to
            // undo.
            if (_opList.Count > _currentHistoryIndex)
            {
                IEditOperation edOp = _opList[_currentHistoryIndex];
                undoSuccessfully = edOp.CanUndo() && edOp.Undo(ContextFactory.CurrentContext);
                if (undoSuccessfully)
                {
                    // The index only moves when the operation succeeds, so a failed undo can be
                    // tried again.
                    _currentHistoryIndex++;
                }
            }

            return undoSuccessfully;
        }

        /// <summary>
        /// Redoes the last undone edit operation
        /// </summary>
        /// <returns>
        /// True if the last operation is undone successfully, false otherwise.
        /// </returns>
        public bool Redo()
        {
            bool redoSuccessfully = false;
            if (_currentHistoryIndex > 0)
            {
                // The most recently undone operation sits just before the current index.
                IEditOperation edOp = _opList[_currentHistoryIndex - 1];
                redoSuccessfully = edOp.CanRedo() && edOp.Redo(ContextFactory.CurrentContext);
                if (redoSuccessfully)
                {
                    _currentHistoryIndex--;
                }
            }

            return redoSuccessfully;
        }

        /// <summary>
        /// Clears the holded operations instances.
        /// </summary>
        public void Clear()
        {
            _opList.Clear();
            _currentHistoryIndex = 0;
        }

        /// <summary>
        /// Provides a string representation of the stored operations.
        /// </summary>
        /// <remarks>
        /// Useful for persistence models.
        /// </remarks>
        /// <returns>The string representation of the operations.</returns>
        public string Serialize()
        {
            var res = "";

            foreach (var edOp in _opList)
            {
                res += edOp.Serialize();
                res += ";";
            }

            // The format is "op;op;...;index". The index is last even when the list is empty, for
            // example "0".
            res += _currentHistoryIndex;            
            return res;
        }

        /// <summary>
        /// Fills the collection of stored operations from a <code>string</code> representation.
        /// </summary>
        /// <remarks>
        /// Useful for persistence models.
        /// </remarks>
        /// <param name="content">The string representation of the stored operations.</param>
        public void Deserialize(string content)
        {
            Clear();
            var ops = content.Split(';').ToList();
            // Without a trailing index, int.Parse throws. The history has already been cleared by
            // that point.
            _currentHistoryIndex = int.Parse(ops[ops.Count - 1]);
            ops.RemoveAt(ops.Count - 1);
            ops.ForEach(item =>
                {
                    // Whatever TryDeserialize returns is added as it is, in stored order, so index
                    // 0 is still the newest.
                    _opList.Add(OperationFactory.TryDeserialize(item));
                });
        }
    }
}
