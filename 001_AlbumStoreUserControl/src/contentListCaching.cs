/*
 * Wraps a media content list so that recently fetched items are reused instead of being fetched
 * again. CachingContentList keeps its last three non-null fetched items, keyed by index, in a
 * small locked queue. GetAtAsync checks that queue first; on a miss it fetches from the wrapped
 * list, wraps the result in a CachingContentItem and records it. Each CachingContentItem forwards
 * plain properties to its wrapped item but fetches each kind of source once, on first request, and
 * keeps it until DisposeSources clears them. Removing an item or calling InvalidateCache drops the
 * whole cache, because the indexes of later items shift.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using AlbumUserControlInterface;
using Windows.Storage;
using System.Runtime.InteropServices.WindowsRuntime;

/// <summary>
/// IMediaContentItem wrapper that caches the different sources upon request.
/// </summary>
class CachingContentItem : IMediaContentItem
{
    /// <summary>
    /// The wrapped item; every property read and every uncached source request ends up here.
    /// </summary>
    IMediaContentItem m_item;

    /// <summary>
    /// Cached results of the Get methods. Null means not fetched yet, so a source that returns null
    /// is requested again on each call.
    /// </summary>
    IMediaContentSource m_source;
    IMediaContentSource m_richSource;
    IRelatedVideoItem m_relatedVideoSource;
    IMediaContentSource m_previewSource;
    IMediaContentPlayableSource m_playableContentSource;

    public CachingContentItem(IMediaContentItem item)
    {
        m_item = item;
    }

    public bool CaptionEditingAllowed
    {
        get { return m_item.CaptionEditingAllowed; }
    }

    public string CaptionText
    {
        get { return m_item.CaptionText; }
    }

    public DateTimeOffset CaptureTime
    {
        get { return m_item.CaptureTime; }
    }

    /// <summary>
    /// Allow the backing source to release source data.
    /// </summary>
    public void DisposeSources()
    {
        // Clearing the cached references first means the next Get call fetches afresh from the
        // wrapped item after it has released its data.
        m_source = null;
        m_richSource = null;
        m_relatedVideoSource = null;
        m_previewSource = null;
        m_playableContentSource = null;

        m_item.DisposeSources();
    }

    public DominantColorData DominantColor
    {
        get
        {
            return m_item.DominantColor;
        }
        set
        {
            m_item.DominantColor = value;
        }
    }

    /// <summary>
    /// Gets video item source.
    /// </summary>
    /// <returns></returns>
    public IMediaContentPlayableSource GetMediaContentPlayableSource()
    {
        if (m_playableContentSource == null)
        {
            m_playableContentSource = m_item.GetMediaContentPlayableSource();
        }

        return m_playableContentSource;
    }

    /// <summary>
    /// Gets preview source.
    /// </summary>
    /// <returns></returns>
    public IMediaContentSource GetPreviewSource()
    {
        if (m_previewSource == null)
        {
            m_previewSource = m_item.GetPreviewSource();
        }

        return m_previewSource;
    }

    /// <summary>
    /// Gets related video source.
    /// </summary>
    /// <returns></returns>
    public IRelatedVideoItem GetRelatedVideoItem()
    {
        if (m_relatedVideoSource == null)
        {
            m_relatedVideoSource = m_item.GetRelatedVideoItem();
        }

        return m_relatedVideoSource;
    }

    /// <summary>
    /// Gets full res source.
    /// </summary>
    /// <returns></returns>
    public IMediaContentSource GetRichContentSource()
    {
        if (m_richSource == null)
        {
            m_richSource = m_item.GetRichContentSource();
        }

        return m_richSource;
    }

    /// <summary>
    /// Gets default source.
    /// </summary>
    /// <returns></returns>
    public IMediaContentSource GetSource()
    {
        if (m_source == null)
        {
            m_source = m_item.GetSource();
        }

        return m_source;
    }

    public bool LoopVideoPlayback
    {
        get { return m_item.LoopVideoPlayback; }
    }

    public bool ShowPlayButton
    {
        get { return m_item.ShowPlayButton; }
    }

    public bool IsProcessing
    {
        get { return m_item.IsProcessing; }
    }
}

/// <summary>
/// A mediacontentlist that keeps only a few cached item objects in order to optimize memory use.
/// </summary>
class CachingContentList : IMediaContentList
{
    private IMediaContentList m_list;

    private class ItemCache
    {
        /// <summary>
        /// At most three index-item pairs are kept, and the oldest is evicted first.
        /// </summary>
        private const int MAX_COUNT = 3;
        /// <summary>
        /// A queue rather than a dictionary: lookups scan at most three entries and insertion order
        /// gives first-in-first-out eviction. Entries for the same index are not checked for
        /// duplicates.
        /// </summary>
        private Queue<KeyValuePair<int, IMediaContentItem>> m_cachedItems;
        /// <summary>
        /// Every access takes this lock because several GetAtAsync operations can be running at
        /// once.
        /// </summary>
        private object m_lock = new object();

        public ItemCache()
        {
            m_cachedItems = new Queue<KeyValuePair<int, IMediaContentItem>>(MAX_COUNT);
        }

        public bool TryGetItem(int index, out IMediaContentItem item)
        {
            lock (m_lock)
            {
                // Linear scan over at most three pairs; the first match wins.
                foreach (var pair in m_cachedItems)
                {
                    if (pair.Key == index)
                    {
                        item = pair.Value;

                        return true;
                    }
                }
            }

            item = null;

            return false;
        }

        public void AddItem(int index, IMediaContentItem item)
        {
            lock (m_lock)
            {
                // Eviction example: with entries for indexes 4, 5 and 6, adding 7 dequeues 4 and
                // leaves 5, 6 and 7. A cache hit does not move an entry, so eviction follows
                // insertion order, not use.
                if (m_cachedItems.Count >= MAX_COUNT)
                {
                    m_cachedItems.Dequeue();
                }

                m_cachedItems.Enqueue(new KeyValuePair<int, IMediaContentItem>(index, item));
            }
        }

        public void Clear()
        {
            lock (m_lock)
            {
                m_cachedItems.Clear();
            }
        }
    }

    ItemCache m_cache;

    public CachingContentList(IMediaContentList list)
    {
        m_list = list;
        m_cache = new ItemCache();
    }

    public IAsyncOperation<int> CountAsync()
    {
        if (m_list != null)
        {
            return m_list.CountAsync();
        }
        else
        {
            // Without a wrapped list, the count is reported as 0 through an already completed
            // operation.
            return Task<int>.FromResult<int>(0).AsAsyncOperation();
        }
    }

    public IAsyncOperation<IMediaContentItem> GetAtAsync(int index)
    {
        return AsyncInfo.Run<IMediaContentItem>(async (token) =>
        {
            IMediaContentItem item;
            // Lookup and add are separate locked steps, so two overlapping requests for the same
            // uncached index can both fetch it and both add it.
            if (!m_cache.TryGetItem(index, out item))
            {
                var newItem = await m_list.GetAtAsync(index);
                // A null from the wrapped list is returned as null and not cached, so the next
                // request for that index asks again.
                if (newItem != null)
                {
                    item = new CachingContentItem(newItem);
                    m_cache.AddItem(index, item);
                }
            }

            return item;
        });
    }

    /// <summary>
    /// Removes the element at speciied index.
    /// </summary>
    public void RemoveAt(int index)
    {
        m_list.RemoveAt(index);
        // Removal shifts later indexes down by one, so any cached index could now point to a
        // different item; clearing the whole cache keeps stale entries from being returned.
        InvalidateCache();
    }

    /// <summary>
    /// Tells the cache to invalidate items.
    /// </summary>
    public void InvalidateCache()
    {
        m_cache.Clear();
    }
}
