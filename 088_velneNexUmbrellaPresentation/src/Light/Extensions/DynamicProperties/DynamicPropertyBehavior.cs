/*
 * Bit flags for dynamic property behaviour; each member is a separate bit, and Default equals
 * SubscribeOnViewLoaded (2).
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties
{
    using System;

    [Flags]
    public enum DynamicPropertyBehavior
    {
        SubscribeOnViewLoaded = 2,

        KeepAlive = 4,

        ReSubscribeOnCompleted = 8,

        Default = 2
    }
}
