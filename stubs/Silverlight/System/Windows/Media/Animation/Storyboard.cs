// Stands in for the phone's System.Windows.Media.Animation.Storyboard (Silverlight): Begin sets each child animation's
// target property (Target, or TargetName looked up from the storyboard's owner element) to the animation's end value
// at once, and raises Completed on the host loop (never for a storyboard that repeats forever).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace System.Windows.Media.Animation
{
    public sealed class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), new PropertyMetadata(null));
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), new PropertyMetadata(null));
        private static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(Storyboard), new PropertyMetadata(null));

        private readonly TimelineCollection children = new TimelineCollection();
        private ClockState state = ClockState.Stopped;
        private int generation;

        public Storyboard() { }

        public TimelineCollection Children { get { return children; } }

        /// <summary>The element whose names TargetName is looked up in (the owner of the resources or visual state holding it).</summary>
        public FrameworkElement Owner { get; set; }

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.SetValue(TargetProperty, target); }
        public static DependencyObject GetTarget(Timeline timeline) { return (DependencyObject)timeline.GetValue(TargetProperty); }
        public static void SetTargetName(Timeline element, string name) { element.SetValue(TargetNameProperty, name); }
        public static string GetTargetName(Timeline element) { return (string)element.GetValue(TargetNameProperty); }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.SetValue(TargetPropertyProperty, path); }
        public static PropertyPath GetTargetProperty(Timeline element) { return (PropertyPath)element.GetValue(TargetPropertyProperty); }

        public void Begin()
        {
            state = RunsForever ? ClockState.Active : (FillBehavior == FillBehavior.HoldEnd ? ClockState.Filling : ClockState.Stopped);
            Apply(this, GetTarget(this), GetTargetName(this), GetTargetProperty(this));
            if (RunsForever) return;
            int started = ++generation;
            System.Windows.Threading.Dispatcher.Main.BeginInvoke(new Action(() =>
            {
                if (started != generation) return;
                foreach (Timeline child in children) child.RaiseCompleted();
                RaiseCompleted();
            }));
        }

        public void Stop() { generation++; state = ClockState.Stopped; }
        public void Pause() { }
        public void Resume() { }
        public void Seek(TimeSpan offset) { }
        public void SeekAlignedToLastTick(TimeSpan offset) { }
        public void SkipToFill() { if (state == ClockState.Active) state = ClockState.Filling; }
        public ClockState GetCurrentState() { return state; }
        public TimeSpan GetCurrentTime() { return Duration.HasTimeSpan ? Duration.TimeSpan : TimeSpan.Zero; }

        private void Apply(Storyboard board, DependencyObject target, string targetName, PropertyPath path)
        {
            foreach (Timeline child in board.children)
            {
                DependencyObject childTarget = GetTarget(child) ?? target;
                string childName = GetTargetName(child);
                if (childName != null) childTarget = null; else childName = targetName;
                PropertyPath childPath = GetTargetProperty(child) ?? path;
                Storyboard inner = child as Storyboard;
                if (inner != null) { inner.Owner = inner.Owner ?? Owner; Apply(inner, childTarget, childName, childPath); continue; }
                if (childTarget == null && childName != null && Owner != null) childTarget = Owner.FindName(childName) as DependencyObject;
                if (childTarget == null || childPath == null) continue;
                SetPath(childTarget, childPath.Path, child);
            }
        }

        private static void SetPath(DependencyObject target, string path, Timeline animation)
        {
            List<string> segments = Split(path);
            object current = target;
            for (int i = 0; i < segments.Count; i++)
            {
                string segment = segments[i];
                int index = -1;
                int bracket = segment.IndexOf('[');
                if (bracket >= 0 && segment.EndsWith("]"))
                {
                    index = int.Parse(segment.Substring(bracket + 1, segment.Length - bracket - 2));
                    segment = segment.Substring(0, bracket);
                }
                segment = segment.Trim('(', ')');
                DependencyObject d = current as DependencyObject;
                if (d == null) return;
                DependencyProperty dp = FindProperty(d.GetType(), segment);
                bool last = i == segments.Count - 1 && index < 0;
                if (dp == null)
                {
                    string name = segment.Substring(segment.LastIndexOf('.') + 1);
                    PropertyInfo clr = d.GetType().GetProperty(name);
                    if (clr == null || last) return;
                    current = clr.GetValue(d, null);
                }
                else if (last)
                {
                    object final = animation.FinalValue(d.GetValue(dp));
                    // A key frame's value written in XAML is text: an enum property (Visibility) takes it by name.
                    if (final is string && dp.PropertyType.IsEnum) final = Enum.Parse(dp.PropertyType, (string)final);
                    if (final != DependencyProperty.UnsetValue) d.SetValue(dp, final);
                    return;
                }
                else
                {
                    current = d.GetValue(dp);
                }
                if (index >= 0)
                {
                    System.Collections.IList list = current as System.Collections.IList;
                    if (list == null || index >= list.Count) return;
                    current = list[index];
                }
            }
        }

        private static List<string> Split(string path)
        {
            List<string> segments = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < path.Length; i++)
            {
                char c = path[i];
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == '.' && depth == 0)
                {
                    segments.Add(path.Substring(start, i - start));
                    start = i + 1;
                }
            }
            segments.Add(path.Substring(start));
            segments.RemoveAll(s => s.Length == 0);
            return segments;
        }

        private static readonly Dictionary<string, Type> ownerTypes = new Dictionary<string, Type>();

        private static DependencyProperty FindProperty(Type type, string segment)
        {
            int dot = segment.LastIndexOf('.');
            string name = dot >= 0 ? segment.Substring(dot + 1) : segment;
            DependencyProperty dp = FieldOn(type, name);
            if (dp != null || dot < 0) return dp;
            string owner = segment.Substring(0, dot);
            owner = owner.Substring(owner.IndexOf(':') + 1);
            Type ownerType;
            lock (ownerTypes)
            {
                if (!ownerTypes.TryGetValue(owner, out ownerType))
                {
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type[] types;
                        try { types = assembly.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types; }
                        foreach (Type t in types)
                        {
                            if (t != null && t.Name == owner && typeof(DependencyObject).IsAssignableFrom(t)) { ownerType = t; break; }
                        }
                        if (ownerType != null) break;
                    }
                    ownerTypes[owner] = ownerType;
                }
            }
            return ownerType != null ? FieldOn(ownerType, name) : null;
        }

        private static DependencyProperty FieldOn(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && f.FieldType == typeof(DependencyProperty)) return (DependencyProperty)f.GetValue(null);
            }
            return null;
        }
    }
}
