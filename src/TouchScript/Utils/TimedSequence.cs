using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Utils
{
    /// <summary>
    /// Implements a collection of timed objects which allows to quickly remove all but last N of them.
    /// Assumes that Time.time is strictly increasing.
    /// </summary>
    internal sealed class TimedSequence<T>
    {
        #region Private variables

        /// <summary>
        /// Parallel lists: timestamps[i] belongs to points[i]. Add and Clear keep both the same
        /// length.
        /// </summary>
        private List<T> points = new List<T>();

        private List<float> timestamps = new List<float>();

        #endregion
        #region Public methods

        /// <summary>
        /// Adds an object at the current Time.time.
        /// </summary>
        public void Add(T element)
        {
            Add(element, Time.time);
        }

        /// <summary>
        /// Adds an object with timestamp.
        /// </summary>
        public void Add(T element, float time)
        {
            points.Add(element);
            timestamps.Add(time);
        }

        /// <summary>
        /// Clears all data.
        /// </summary>
        public void Clear()
        {
            points.Clear();
            timestamps.Clear();
        }

        /// <summary>
        /// Finds and copies elements in the same order as added which are newer than the time param.
        /// </summary>
        public IList<T> FindElementsLaterThan(float time)
        {
            var elements = new List<T>();

            //binary search is possible but who cares...
            for (var i = points.Count - 1; i >= 0; i--)
            {
                // Scans newest first and stops at the first entry not later than time. Times must
                // be added in non-decreasing order, or later entries sitting behind an older one
                // are missed.
                if (timestamps[i] > time) elements.Add(points[i]);
                else break;
            }

            // Entries were collected newest first; reversing restores the order they were added
            // in.
            elements.Reverse();
            return elements;
        }

        /// <summary>
        /// Finds and copies elements in the same order as added which are newer than the time param.
        /// </summary>
        public IList<T> FindElementsLaterThan(float time, out float lastTime)
        {
            var elements = new List<T>();

            var i = points.Count - 1;
            //binary search is possible but who cares...
            for (; i >= 0; i--)
            {
                if (timestamps[i] > time) elements.Add(points[i]);
                else break;
            }

            elements.Reverse();

            // lastTime is the oldest returned timestamp, or time itself when nothing matched.
            // Timestamps 1, 2, 3 with time 1.5 return the entries at 2 and 3, and lastTime 2.
            if (i < points.Count - 1) lastTime = timestamps[i + 1];
            else lastTime = time;

            return elements;
        }

        /// <summary>
        /// Finds and copies elements in the same order as added which are newer than the time param.
        /// </summary>
        public IList<T> FindElementsLaterThan(float time, System.Predicate<T> predicate)
        {
            var elements = new List<T>();

            //binary search is possible but who cares...
            for (var i = points.Count - 1; i >= 0; i--)
            {
                if (timestamps[i] > time)
                {
                    // The predicate only filters; a rejected entry does not end the scan.
                    if (predicate(points[i])) elements.Add(points[i]);
                }
                else
                {
                    break;
                }
            }

            elements.Reverse();
            return elements;
        }

        #endregion
    }
}
