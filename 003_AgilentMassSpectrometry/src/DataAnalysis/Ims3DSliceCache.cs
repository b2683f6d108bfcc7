using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.MIDAC;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A most-recently-used list of 3D slices keyed by bookmark equality. The newest entry is at
    /// the end and the oldest at index 0, which is evicted first.
    /// </summary>
    internal class Ims3DSliceCache
    {
        private int m_maxSlices;
        private List<IIms3DSlice> m_recentSliceList;

        /// <summary>
        /// Creates a cache that holds up to 5 slices
        /// </summary>
        public Ims3DSliceCache()
        {
            // 5 is the default capacity; the list is presized to avoid growing.
            m_maxSlices = 5;
            m_recentSliceList = new List<IIms3DSlice>(m_maxSlices);
        }

        /// <summary>
        /// Creates a cache whose maximum size is as specified.
        /// </summary>
        /// <param name="capacity">Number of slices to cache.</param>
        public Ims3DSliceCache(int capacity)
        {
            // A capacity below 1 would make every Add evict the slice it had just stored.
            if (capacity < 1)
            {
                throw new ArgumentException("Capacity must be at least 1");
            }
            m_maxSlices = capacity;
            m_recentSliceList = new List<IIms3DSlice>(m_maxSlices);
        }

        /// <summary>
        /// Adds a new slice to the cache.
        /// </summary>
        /// <param name="slice">The slice to add.  Only one instance of a given bookmark may 
        /// be in the cache.  If you add a new version of a bookmark that was in the cache
        /// previously, the old version will be discarded.
        /// Slices are automatically added at the least recently used time.  If the cache
        /// is already full, this means that adding a new slice will cause the least recently
        /// used slice to be removed.</param>
        public void Add(IIms3DSlice slice)
        {
            // A slice whose bookmark is already cached replaces that entry and moves to the end,
            // so the count does not grow and nothing is evicted.
            int currentIndex = CurrentIndex(slice.Bookmark);
            if (currentIndex >= 0)
            {
                if (currentIndex == m_recentSliceList.Count - 1)
                {
                    m_recentSliceList[(m_recentSliceList.Count - 1)] = slice;
                }
                else
                {
                    m_recentSliceList.RemoveAt(currentIndex);
                    m_recentSliceList.Add(slice);
                }
            }
            else
            {
                // Eviction happens only for a new bookmark once the cache is full, and it removes
                // the least recently added entry.
                if (m_recentSliceList.Count >= m_maxSlices)
                {
                    m_recentSliceList.RemoveAt(0);
                }
                m_recentSliceList.Add(slice);
            }
        }

        /// <summary>
        /// Returns the slice containing the given bookmark, if one is found in the cache.
        /// </summary>
        /// <param name="bookmark">Bookmark for the slice of interest</param>
        /// <returns>The slice for the indicated bookmark, or Null if none is found.</returns>
        public IIms3DSlice Retrieve(IIms3DSliceBookmark bookmark)
        {
            // Retrieve does not move the slice to the end, so the order reflects when slices were
            // added, not when they were read.
            int currentIndex = CurrentIndex(bookmark);
            if (currentIndex >= 0)
            {
                return m_recentSliceList[currentIndex];
            }
            return null;
        }

        /// <summary>
        /// Returns index of the slice with the given bookmark, or -1 if that slice isn't present.
        /// </summary>
        /// <param name="bookmark">The bookmark of interest.</param>
        /// <returns>Index of the indicated slice, or -1 if it's not found.</returns>
        private int CurrentIndex(IIms3DSliceBookmark bookmark)
        {
            for (int i = 0; i < m_recentSliceList.Count; ++i)
            {
                // The lookup uses the bookmark's Equals and is a linear scan, which is cheap for a
                // few entries. Slice bookmarks must not be null.
                if (bookmark.Equals(m_recentSliceList[i].Bookmark))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
