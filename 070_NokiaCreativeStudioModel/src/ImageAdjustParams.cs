/*
 * Holds a set of image adjustment settings and reports changes through INotifyPropertyChanged:
 * five float settings, an effect type, blur, depth-of-field and color pop effect info, and an
 * autofix flag. Float setters raise an event only when the change exceeds a per-setting
 * SmallChange from ItemsConfiguration, while the other setters raise one on any inequality. The
 * blur and depth-of-field setters keep the two apart by calling the Reset methods, which go back
 * through the setters and raise their own events. Clone and CopyTo duplicate settings, and
 * IsChanged compares against a freshly constructed instance.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Nokia.CreativeStudio.FiltersPipeline;

namespace Nokia.CreativeStudio.Model
{
    public class ImageAdjustParams : INotifyPropertyChanged
    {

        /// <summary>
        /// The three effect objects are created here because Equals, CopyTo and ResetColorPop
        /// dereference them without null checks. IsChanged treats the state built by this
        /// constructor as the unchanged baseline.
        /// </summary>
        public ImageAdjustParams()
        {
            BlurEffect = new BlurEffectInfo();
            DofEffect = new DepthOfFieldEffectInfo();
            ColorPopEffect = new ColorPopEffectInfo();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private float _brightness;

        public float Brightness
        {
            get { return _brightness; }
            set
            {
                // The new value is stored even when no event fires, and the test is strict. If
                // SmallChange were 0.01, a move from 0.5 to 0.505 would update the value silently,
                // and a series of such steps could drift without any notification.
                bool raiseEvent = Math.Abs(_brightness - value) >
                                  ItemsConfiguration.BrightnessItemConfiguration.SmallChange;
                _brightness = value;
                if (raiseEvent)
                {
                    OnPropertyChanged();
                }
            }
        }

        private float _shadows;

        public float Shadows
        {
            get { return _shadows; }
            set
            {
                // Uses the same thresholded rule as Brightness, with the Shadows threshold.
                bool raiseEvent = Math.Abs(_shadows - value) > ItemsConfiguration.ShadowsItemConfiguration.SmallChange;
                _shadows = value;
                if (raiseEvent)
                {
                    OnPropertyChanged();
                }
            }
        }

        private float _clarity;

        public float Clarity
        {
            get { return _clarity; }
            set
            {
                bool raiseEvent = Math.Abs(_clarity - value) > ItemsConfiguration.ClarityItemConfiguration.SmallChange;
                _clarity = value;
                if (raiseEvent)
                {
                    OnPropertyChanged();
                }
            }
        }

        private float _colorTone;

        public float ColorTone
        {
            get { return _colorTone; }
            set
            {
                bool raiseEvent = Math.Abs(_colorTone - value) >
                                  ItemsConfiguration.ColourToneItemConfiguration.SmallChange;
                _colorTone = value;
                if (raiseEvent)
                {
                    OnPropertyChanged();
                }
            }
        }

        private float _vibranceAndDesaturation;

        public float VibranceAndDesaturation
        {
            get { return _vibranceAndDesaturation; }
            set
            {
                bool raiseEvent = Math.Abs(_vibranceAndDesaturation - value) >
                                  ItemsConfiguration.VibranceAndDesaturationItemConfiguration.SmallChange;
                _vibranceAndDesaturation = value;
                if (raiseEvent)
                {
                    OnPropertyChanged();
                }
            }
        }

        private EffectType _effectType;
        public EffectType Effect
        {
            get { return _effectType; }
            set
            {
                // Enum values are compared directly, so any different value raises the event.
                bool raiseEvent = _effectType != value;
                _effectType = value;
                if (raiseEvent)
                {
                    OnPropertyChanged();
                }
            }
        }

        private BlurEffectInfo _blurEffect;
        public BlurEffectInfo BlurEffect
        {
            get { return _blurEffect; }
            set
            {
                // The event for BlurEffect is raised before any depth-of-field reset, so listeners
                // see BlurEffect change first and DofEffect second.
                bool raiseEvent = HasValueChanged(_blurEffect, value);
                _blurEffect = value;
                if (raiseEvent)
                {
                    OnPropertyChanged();
                }
                //dof can't coexist with blurs
                if (_blurEffect != null
                    && _blurEffect.BlurType != BlurEffectType.NoBlur
                    && _dofEffect != null
                    && _dofEffect.IsActive)
                {
                    // Replaces the depth-of-field info with a new default instance through the
                    // DofEffect setter, which raises its own event if that instance differs.
                    ResetDofEffect();
                }
            }
        }

        private DepthOfFieldEffectInfo _dofEffect;
        public DepthOfFieldEffectInfo DofEffect
        {
            get { return _dofEffect; }
            set
            {
                // The setters are symmetric: activating depth of field while a blur type other
                // than NoBlur is set clears the blur.
                bool raiseEvent = HasValueChanged(_dofEffect, value);
                _dofEffect = value;
                if (raiseEvent)
                {
                    OnPropertyChanged();
                }
                //blurs can't coexist with dof
                if (_dofEffect != null && _dofEffect.IsActive && _blurEffect != null && _blurEffect.BlurType != BlurEffectType.NoBlur)
                {
                    ResetBlur();
                }
            }
        }

        private ColorPopEffectInfo _colorPopEffect;
        public ColorPopEffectInfo ColorPopEffect
        {
            get { return _colorPopEffect; }
            set
            {
                bool raiseEvent = HasValueChanged(_colorPopEffect, value);
                _colorPopEffect = value;
                if (raiseEvent)
                {
                    OnPropertyChanged();
                }
            }
        }

        private bool _autofix;
        public bool AutoFix
        {
            get { return _autofix; }
            set
            {
                bool raiseEvent = _autofix != value;
                _autofix = value;
                if (raiseEvent)
                {
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Shares whatever CopyTo shares. BlurEffect is the same reference in both objects, so
        /// in-place edits to one's blur info show up in the other.
        /// </summary>
        public ImageAdjustParams Clone()
        {
            var clone = new ImageAdjustParams();
            CopyTo(clone);
            return clone;
        }
        /// <summary>
        /// Floats are compared exactly, not against SmallChange, so a sub-threshold change that
        /// raised no event still makes two instances unequal. BlurEffect, DofEffect and
        /// ColorPopEffect on this instance must be non-null.
        /// </summary>
        private bool Equals(ImageAdjustParams other)
        {
            return
                Brightness.Equals(other.Brightness) &&
                Shadows.Equals(other.Shadows) &&
                Clarity.Equals(other.Clarity) &&
                ColorTone.Equals(other.ColorTone) &&
                VibranceAndDesaturation.Equals(other.VibranceAndDesaturation) &&
                Effect == other.Effect &&
                BlurEffect.Equals(other.BlurEffect) &&
                AutoFix.Equals(other.AutoFix) &&
                DofEffect.Equals(other.DofEffect) &&
                ColorPopEffect.Equals(other.ColorPopEffect);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact runtime type match, so an instance of a derived type never equals
            // a base instance.
            return obj.GetType() == GetType() && Equals((ImageAdjustParams)obj);
        }

        public bool DofEffectIsActive
        {
            get { return DofEffect != null && DofEffect.IsActive; }
        }

        public bool IsChanged()
        {
            // Any field that differs from a default-constructed instance counts, including float
            // changes smaller than SmallChange.
            return !Equals(new ImageAdjustParams());
        }

        public void Reset()
        {
            // Each step goes through the public setters, so listeners get one event per property
            // that actually changes. The blur and depth-of-field resets run in sequence, so
            // neither is left active.
            ResetAdjustments();
            ResetBlur();
            ResetDofEffect();
            ResetColorPop();
            Effect = EffectType.NoEffect;
            AutoFix = false;
        }

        public void ResetDofEffect()
        {
            DofEffect = new DepthOfFieldEffectInfo();
        }

        public void ResetBlur()
        {
            BlurEffect = new BlurEffectInfo();
        }

        public void ResetColorPop()
        {
            // Resets the existing object in place instead of assigning a new one, so the
            // ColorPopEffect setter is not invoked and no ColorPopEffect event is raised here.
            ColorPopEffect.Reset();
        }

        public void ResetAdjustments()
        {
            Brightness = 0f;
            Clarity = 0f;
            ColorTone = 0f;
            VibranceAndDesaturation = 0f;
            Shadows = 0f;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local keeps the null check and the invocation on the same
            // handler list even if a subscriber detaches in between. CallerMemberName supplies the
            // calling property's name.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static bool HasValueChanged<T>(T currentValue, T newValue)
        {
            // Exactly one null counts as a change, and both null counts as no change. Otherwise
            // the type's own Equals decides.
            if ((currentValue == null && newValue != null) || (currentValue != null && newValue == null))
                return true;
            return currentValue != null && newValue != null && !currentValue.Equals(newValue);
        }

        public void CopyTo(ImageAdjustParams other)
        {
            // Assignments go through the target's setters, so the target raises events for what
            // differs. DofEffect is assigned after BlurEffect, so the setter's exclusion check
            // runs with the copied blur already in place.
            other.Brightness = Brightness;
            other.Clarity = Clarity;
            other.ColorTone = ColorTone;
            other.VibranceAndDesaturation = VibranceAndDesaturation;
            other.Shadows = Shadows;
            other.Effect = Effect;
            other.AutoFix = AutoFix;
            other.BlurEffect = BlurEffect;
            // Depth-of-field info is rebuilt from four of its fields rather than shared, unlike
            // BlurEffect.
            other.DofEffect = new DepthOfFieldEffectInfo
            {
                BlurLevel = DofEffect.BlurLevel,
                BlurMode = DofEffect.BlurMode,
                IsModifiedSegmentationMask = DofEffect.IsModifiedSegmentationMask,
                SegmentationMask = DofEffect.SegmentationMask
            };
            // Color pop state is copied only when the source has a mask. Otherwise the target
            // keeps its own ColorPopEffect unchanged, which Clone leaves at its constructor state.
            if (ColorPopEffect.HasMask)
            {
                other.ColorPopEffect.ButtonStates = ColorPopEffect.ButtonStates;
                other.ColorPopEffect.CopyToMaskData(ColorPopEffect.PixelMask);
            }
        }
    }
}
