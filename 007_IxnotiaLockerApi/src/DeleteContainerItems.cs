/*
 * Removes the listed items from a container by posting an XML list of ids. A subclass names the
 * wrapper element, and the body is built by hand from ItemIds. Both parse paths judge success by
 * status 200 alone, whatever the response body holds.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.InvalidatableItems;


namespace Ixnotia.Locker.Api
{
    public abstract class DeleteContainerItems : PostDeleteOperation
    {
        /// <summary>
        /// The tag that wraps the id list, for example "fileIds".
        /// </summary>
        protected abstract string GetPostIdListWrapperName();

        public DeleteContainerItems(ISession session = null)
            : base(Endpoints.Content, session)
        {
        }

        public long ContainerId { get; set; }

		public List<long> ItemIds { get; set; }

        protected override Stream GetDataStreamToSend()
        {
            var sb = new StringBuilder();

            string postWrapperName = this.GetPostIdListWrapperName();

            // Given ItemIds {4, 7} and the wrapper "fileIds", the body is
            // "<fileIds><id>4</id><id>7</id></fileIds>".
            sb.Append(string.Format("<{0}>", postWrapperName)); 

			// An empty list gives just the wrapper pair, and a null ItemIds throws
			// NullReferenceException here.
			foreach (var id in this.ItemIds)
			{
                sb.Append(string.Format("<id>{0}</id>", id));
			}

            sb.Append(string.Format("</{0}>", postWrapperName));

            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(sb.ToString()));
        }


        protected override async Task ParseResult(XDocument xDocument, System.Net.HttpStatusCode statusCode)
        {
            // Other success codes such as 204 leave Succeeded false.
            this.Succeeded = (int)statusCode == 200;
        }

        protected override async Task ParseResult(string text, System.Net.HttpStatusCode statusCode)
        {
            this.Succeeded = (int)statusCode == 200;
        }
    }

}
