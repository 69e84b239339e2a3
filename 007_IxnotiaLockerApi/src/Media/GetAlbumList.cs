/*
 * Fetches album pages from the content endpoint. GetAllAlbums walks the pages in steps of 100 and
 * either returns the collected albums or throws on the first page that fails.
 */
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Content;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixnotia.Locker.Api.Media
{
    public class GetAlbumList : GetPagedList<AlbumList>
    {
        public GetAlbumList()
            : base(Endpoints.Content)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/albums"; }
        }

        public static async Task<List<Album>> GetAllAlbums()
        {
            var all = new List<Album>();
            for (int marker = 0; ; )
            {
                var iter = new GetAlbumList { Marker = marker, Limit = 100 };
                await iter.Execute(false);
                if (iter.Succeeded ?? false)
                {
                    all.AddRange(iter.Result.Albums);
                    // Moves past the rows just received. Marker 0 with Count 100 gives 100; with
                    // Total 250 the loop runs again at 100 and 200, then stops at 250.
                    marker = (iter.Marker ?? 0) + iter.Result.Count;
                    if ((iter.Succeeded ?? false) && iter.Result.Total > marker)
                    {
                        continue;
                    }
                }

                // Reached both on failure and after the last page; only the failure case throws,
                // with the error code and message added when an error is present.
                if (!(iter.Succeeded ?? false))
                {
                    string ex = "Error: GetAlbumList";
                    var error = iter.Error;
                    if (error != null)
                        ex += ": " + error.Code + ": " + error.Message;

                    throw new Exception(ex);
                }

                return all;
            }
        }
    }
}
