using System;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Media
{
    /// <summary>
    /// Class to create a new container: folder, playlist or album. This class is abstract because it "defers" to any child class to 
    /// report ontospecificresult
    /// </summary>
    /// <typeparam name="TContainer">Type of the object returned in a success by the container: folder, playlist or album</typeparam>
    public abstract class PostContainer<TContainer> : PostOperation<TContainer>, IPostContainer<TContainer> where TContainer : Container, new()
    {
        /// <summary>
        /// Always targets the content endpoint, with no session argument.
        /// </summary>
        public PostContainer()
            : base(Endpoints.Content)
        {
        }

        /// <summary>
        /// Name and Description are plain settable values; nothing here checks them.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The body is the new container itself, holding only its name and description.
        /// </summary>
        protected override System.IO.Stream GetDataStreamToSend()
        {
            return new TContainer { Name = Name, Description = Description }.GetSerializedStream();
        }
    }
}
