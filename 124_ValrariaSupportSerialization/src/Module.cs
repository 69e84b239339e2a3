using System;
using velneNex.Umbrella.Patterns.Serialization;
using velneNex.Umbrella.Patterns.IoC;

namespace Valraria.Support.Serialization
{
    /// <summary>Module.</summary>
    public class Module
    {
        /// <summary>Initializes the specified service provider.</summary>
        /// <param name="container">The container.</param>
        public static void Initialize(Container container, ISerializer innerSerializer = null)
        {
            // The factory gets the innerSerializer parameter;
            // each resolve builds a new StaticSerializer.
            InitSerializer(factory => container.Register<ISerializer>(c => factory(innerSerializer)));
        }

        private static void InitSerializer(Action<Func<ISerializer, ISerializer>> serializerRegister)
        {
            // The registration callback picks the inner serializer handed to StaticSerializer.
            serializerRegister(innerSerializer => new StaticSerializer(innerSerializer));
        }
    }
}
