/*
 * Mutable description of one dynamic property: its name, its behaviour flags, and a function that
 * works on a PropertyChangedMessage subject and returns an IDisposable.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties
{
    using System;
    using System.ComponentModel;
    using System.Reactive.Subjects;

    public interface IDynamicPropertyBuilder
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        Func<ISubject<PropertyChangedMessage>, IDisposable> SubjectBuilder { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        string PropertyName { get; set; }

        /// <summary>
        /// May hold a combination of DynamicPropertyBehavior flags.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        DynamicPropertyBehavior PropertyBehavior { get; set; }
    }
}
