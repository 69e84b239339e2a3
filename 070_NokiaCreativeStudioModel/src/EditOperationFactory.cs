/*
 * Builds undoable edit operations for image adjustments and effect switches, and rebuilds them
 * from their serialized text. TryDeserialize splits the text on '_' and parses the first part as
 * the operation type. It then asks OperationMapper whether that type is an adjustment or an effect
 * and checks the part count. The matching Create method builds the object.
 */
using System;
using System.Collections.Generic;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    public sealed class EditOperationFactory
    {
        private static readonly Dictionary<ImageEditingHistoryOperationType, String> TypeToPropName = new Dictionary<ImageEditingHistoryOperationType, String>
        {
            {ImageEditingHistoryOperationType.Brightness, "Brightness"},
            {ImageEditingHistoryOperationType.Shadows, "Shadows"},
            {ImageEditingHistoryOperationType.Clarity, "Clarity"},
            {ImageEditingHistoryOperationType.Colortone, "ColorTone"},
            {ImageEditingHistoryOperationType.VibranceAndDesaturation, "VibranceAndDesaturation"}
        };

        public IEditOperation CreateImageAdjustEditingOp(ImageEditingHistoryOperationType opType, float oldValue, float newValue)
        {
            return new AdjustImageOperation(opType, TypeToPropName[opType]) { OldValue = oldValue, NewValue = newValue };
        }

        public IEditOperation CreateImageEffectEditingOp(ImageEditingHistoryOperationType newType, ImageEditingHistoryOperationType oldType)
        {
            return new EffectOperation(newType, oldType);
        }

        /// <summary>
        /// For example "Colortone_0.2_0.5" gives an adjust operation with old 0.2 and new 0.5, and
        /// "X_Y" for an effect type X gives new X, old Y. Input that matches neither shape ends in
        /// an exception, never a null result.
        /// </summary>
        public IEditOperation TryDeserialize(string content)
        {
            var parts = content.Split('_');
            ImageEditingHistoryOperationType opType;
            if(Enum.TryParse(parts[0], out opType))
            {
                if (OperationMapper.IsAdjustOperation(opType) && parts.Length == 3)
                {
                    var oldValue = float.Parse(parts[1]);
                    var newValue = float.Parse(parts[2]);
                    return CreateImageAdjustEditingOp(opType, oldValue, newValue);
                }
                else if (OperationMapper.IsEffectOperation(opType) && parts.Length == 2)
                {
                    // The second part must be an enum member name, or Enum.Parse throws. New comes
                    // first and old second, matching EffectOperation.Serialize.
                    var oldType = (ImageEditingHistoryOperationType)Enum.Parse(typeof(ImageEditingHistoryOperationType), parts[1]);
                    return CreateImageEffectEditingOp(opType, oldType);
                }
            }
            throw new Exception("Can't deserialize " + content);
        }
    }
}
