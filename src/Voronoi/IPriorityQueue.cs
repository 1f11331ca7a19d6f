using System;
using System.Collections;
using System.Collections.Generic;

namespace Voronoi
{
    /// <summary>
    /// A priority queue interface.
    /// </summary>
    public interface IPriorityQueue : ICollection, IEnumerable, IList, ICloneable
    {
        /// <summary>
        /// Inserts an object with the level of its priority.
        /// </summary>
        /// <param name="O">The object to push.</param>
        /// <returns>The priority.</returns>
        int Push(object O);

        /// <summary>
        /// Removes and returns the first (root) element.
        /// </summary>
        /// <returns>The element that had the most priority.</returns>
        object Pop();

        /// <summary>
        /// Checks the priority of the first element.
        /// </summary>
        /// <returns>The value of the element with the most priority.</returns>
        object Peek();

        /// <summary>
        /// Updates the element's priority.
        /// </summary>
        /// <param name="i">The element to update.</param>
        void Update(int i);
    }
}
