/*
 * Records a switch from one effect to another so that it can be undone and redone. It keeps both
 * operation types. Undo and Redo map the relevant one through OperationMapper.ToEffectType and
 * write it, by reflection, to the "Effect" property of the context's ImageAdjust.
 */
using System;
using System.Reflection;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    sealed class EffectOperation : IEditOperation
    {
        private readonly ImageEditingHistoryOperationType oldEffect;
        private readonly ImageEditingHistoryOperationType newEffect;

        public EffectOperation(ImageEditingHistoryOperationType newType, ImageEditingHistoryOperationType oldType)
        {
            this.oldEffect = oldType;
            newEffect = newType;
        }

        public bool CanUndo()
        {
            return true;
        }

        public bool Undo(IEditingContext context)
        {
            return DoValueSet(context, oldEffect);
        }

        public bool CanRedo()
        {
            return true;
        }

        public bool Redo(IEditingContext context)
        {
            return DoValueSet(context, newEffect);
        }

        /// <summary>
        /// Writes new then old, joined by '_', which is the shape
        /// EditOperationFactory.TryDeserialize expects for effect operations.
        /// </summary>
        public String Serialize()
        {
            return String.Format("{0}_{1}", newEffect, oldEffect);
        }

        /// <summary>
        /// Always returns true when it completes. A missing or read-only property throws from
        /// FindPropertyIn instead of returning false.
        /// </summary>
        public bool DoValueSet(IEditingContext context, ImageEditingHistoryOperationType value)
        {
            var adjustPropertyInfo = FindPropertyIn(context.ImageAdjust);
            var effectType = OperationMapper.ToEffectType(value);
            adjustPropertyInfo.SetValue(context.ImageAdjust, effectType);

            return true;
        }

        /// <summary>
        /// Looks the property up on the runtime type of the parameters object, so a property
        /// declared on a derived type is also found.
        /// </summary>
        private PropertyInfo FindPropertyIn(ImageAdjustParams adjustParams)
        {
            var property = adjustParams.GetType().GetProperty("Effect");
            if (property == null)
            {
                throw new Exception("Can't find property EFFECT_KEY in ImageAdjustParams");
            }
            if (!property.CanWrite)
            {
                throw new Exception("Can't write to EFFECT_KEY in ImageAdjustParams");
            }
            return property;
        }
    }
}
