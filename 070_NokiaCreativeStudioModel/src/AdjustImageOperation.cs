using System;
using Nokia.CreativeStudio.Model.Contracts;
using Nokia.CreativeStudio.FiltersPipeline;
using System.Reflection;

namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// Represents an edit operation that changes the <code>ImageAdjustParams</code>
    /// of the edited image.
    /// </summary>
    internal sealed class AdjustImageOperation : IEditOperation
    {
        private readonly ImageEditingHistoryOperationType opType;
        private readonly string propName;

        /// <summary>
        /// Gets or sets the old value of the adjusted value
        /// </summary>
        public float OldValue { get; set; }

        /// <summary>
        /// Gets or sets the new value of the adjusted value
        /// </summary>
        public float NewValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdjustImageOperation"/> class,
        /// sets the type of the operation and the property name
        /// </summary>
        /// <param name="opType">The type of the adjust image operation.</param>
        /// <param name="propName">The name of the property that should be updated in the editing context image parameters.</param>
        public AdjustImageOperation(ImageEditingHistoryOperationType opType, string propName)
        {
            // The operation type is kept only for Serialize; DoValueSet never reads it.
            this.opType = opType;
            // This must be the exact name of a public writable property of ImageAdjustParams,
            // which FindPropertyIn checks.
            this.propName = propName;
        }

        /// <summary>
        /// Indicates whether this edit operation can be undone.
        /// </summary>
        /// <returns>
        /// True, if the operation supports undo, false otherwise.
        /// </returns>
        public bool CanUndo()
        {
            // this operation supports undo/redo
            return true;
        }

        /// <summary>
        /// Performs an undo
        /// </summary>
        /// <param name="context">The editing context in which the edit operation is performed.</param>
        /// <returns>
        /// True, if the operation is successfully executed, false otherwise.
        /// </returns>
        public bool Undo(IEditingContext context)
        {
            // Undo and redo apply stored values and never compute a delta, so repeating either is
            // harmless and gives the same result.
            return DoValueSet(context, OldValue);
        }


        /// <summary>
        /// Specifies whether the operations supports redo
        /// </summary>
        /// <returns>true if the operation supports redo</returns>
        public bool CanRedo()
        {
            return true;
        }

        /// <summary>
        /// Performs a redo
        /// </summary>
        /// <param name="context">The context in wich the edit operation is performed.</param>
        /// <returns>True if redo was completed succesfully, false otherwise.</returns>
        public bool Redo(IEditingContext context)
        {
            return DoValueSet(context, NewValue);
        }

        /// <summary>
        /// Provides a string representation of the operation.
        /// </summary>
        /// <remarks>
        /// Useful for persistence models.
        /// </remarks>
        /// <returns>The string representation of the operation.</returns>
        public string Serialize()
        {
            // Fields are joined with underscores and the floats use the current culture's format,
            // so the deserializer must split and parse them the same way.
            return string.Format("{0}_{1}_{2}", opType, OldValue, NewValue);
        }

        /// <summary>
        /// Sets the value of the <paramref name="context"/>.ImageAdjust to the <paramref name="value"/> parameter
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if hte value was set succesfully, false otherwise</returns>
        public bool DoValueSet(IEditingContext context, float value)
        {
            // The property is looked up by name on every call, so a renamed property in
            // ImageAdjustParams fails only at undo or redo time, not at construction.
            PropertyInfo adjustProperty = FindPropertyIn(context.ImageAdjust);
            // The boxed float must match the property type exactly; reflection will not convert it
            // to double or int.
            adjustProperty.SetValue(context.ImageAdjust, value);
            return true;
        }

        /// <summary>
        /// Finds the <paramref name="propName"/> property in the <paramref name="adjustParams"/>.
        /// </summary>
        /// <param name="adjustParams">The adjust params.</param>
        /// <returns>The writable property.</returns>
        /// <exception cref="System.Exception">Thrown if the property cannot be found or is not writable.</exception>
        private PropertyInfo FindPropertyIn(ImageAdjustParams adjustParams)
        {
            // Lookup uses the runtime type, so a property declared only on a subclass is still
            // found.
            PropertyInfo prop = adjustParams.GetType().GetProperty(this.propName);
            if (prop == null)
            {
                throw new Exception("Can't find propery " + this.propName + " in ImageAdjustParams");
            }

            // A get-only property would otherwise fail inside SetValue with a less clear error.
            if (!prop.CanWrite)
            {
                throw new Exception("Can't write to " + this.propName + " in ImageAdjustParams");
            }
            
            return prop;
        }
    }
}
