/*
 * Defines an abstract animation description (target, duration, delay, curve, repeat count and
 * auto-reverse) and one subclass per kind: fade, move, scale, rotate, transition and combo. The
 * types only carry values, and nothing here runs an animation. ComboAnimation nests other
 * animations, so one description can form a tree.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FenreVo.Util;

namespace FenreVo.Model.Library
{
    public abstract class Animation
    {
        public String Target { get; internal set; }

        public double Duration { get; internal set; }

        public double Delay { get; internal set; }

        public AnimationCurveType Curve { get; internal set; }

        public int Repeat { get; internal set; }

        public bool AutoReverses { get; internal set; }
    }

    public class FadeAnimation : Animation
    {
        public double FromAlpha { get; internal set; }

        public double ToAlpha { get; internal set; }
    }

    public class MoveAnimation : Animation
    {
        public Windows.Foundation.Point FromOrigin { get; internal set; }

        public Windows.Foundation.Point ToOrigin { get; internal set; }
    }

    public class ScaleAnimation : Animation
    {
        public double FromScale { get; internal set; }

        public double ToScale { get; internal set; }

        /// <summary>
        /// Alongside the from and to pair, ScaleAnimation carries a separate target scale and time.
        /// </summary>
        public double PopToScale { get; internal set; }

        public double PopToTime { get; internal set; }
    }

    public class RotateAnimation : Animation
    {
        public double FromAngle { get; internal set; }

        public double ToAnagle { get; internal set; }

        public AnimationRotateAxisType Axis { get; internal set; }
    }

    public class TransitionAnimation : Animation
    {
        public AnimationTransitionType Type { get; internal set; }

        public AnimationTransitionSubType Subtype { get; internal set; }
    }

    /// <summary>
    /// Can hold any Animation subclass, including another ComboAnimation. The list is not created
    /// by default, so it is null until set.
    /// </summary>
    public class ComboAnimation : Animation
    {
        public List<Animation> Animations { get; internal set; }
    }
}
