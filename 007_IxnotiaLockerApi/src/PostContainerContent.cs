/*
 * Adds items to a container by posting an XML list. Each entry is an id, followed by an index when
 * the slot has one. The constructor only stores the container id and the slots. The body is built
 * when GetDataStreamToSend runs, inside a wrapper element that the subclass names. Success in both
 * parse paths depends only on status 200.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Content;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api
{
    /// <summary>
    /// Class to post content to containers.
    /// </summary>
    public abstract class PostContainerContent : PostOperation
    {

        #region Attributes

        /// <summary>
        /// Protected so that subclasses can build the target path from it.
        /// </summary>
        protected long _containerId;

        /// <summary>
        /// The slots are not copied, so a lazy sequence is enumerated when the body is built, and a
        /// null sequence throws there.
        /// </summary>
        IEnumerable<ContainerItemSlot> _itemSlots;

        #endregion Attributes

        protected abstract string GetPostIdListWrapperName();
        
        #region Methods

        public PostContainerContent(long containerId, IEnumerable<ContainerItemSlot> itemSlots, ISession session = null)
            : base(Endpoints.Content, session)
        {
            _containerId = containerId;
            _itemSlots = itemSlots;
        }

        protected override Stream GetDataStreamToSend()
        {
            var sb = new StringBuilder(); // <fileIds> ...

            string postWrapperName = this.GetPostIdListWrapperName();

            sb.Append(string.Format("<{0}>", postWrapperName)); // <fileIds> ...

            // For slots (5, index 0) and (9, no index) with the wrapper "fileIds", the body is
            // "<fileIds><id>5</id><index>0</index><id>9</id></fileIds>".
            foreach(var itemSlot in _itemSlots)
            {
                sb.Append(string.Format("<id>{0}</id>", itemSlot.Id));

                // A slot with no index writes no index element, which leaves where it is placed to
                // the server.
                if (itemSlot.Index != null)
                {
                    sb.Append(string.Format("<index>{0}</index>", itemSlot.Index.Value)); 
                }
            }

            sb.Append(string.Format("</{0}>", postWrapperName)); // ... </fileIds>

            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(sb.ToString()));
        }

        protected override async Task ParseResult(XDocument xDocument, HttpStatusCode statusCode)
        {
            // Any status other than 200, even another success code, leaves Succeeded false.
            this.Succeeded = (int)statusCode == 200;
        }

        protected override async Task ParseResult(string text, HttpStatusCode statusCode)
        {
            this.Succeeded = (int)statusCode == 200;
        }
    }

    #endregion Methods
}
