using System.Collections.Generic;

namespace QuareVia
{
    /// <summary>
    /// Open list of a path search: a binary min-heap on PathList.totalCost, so Remove always
    /// returns the cheapest path added so far.
    /// </summary>
    public class PathHeap
    {
        List<PathList> m_heap;

        public PathHeap(int initialSize)
        {
            m_heap = new List<PathList>(initialSize);
        }

        public bool isEmpty { get { return m_heap.Count == 0; } }

        /// <summary>
        /// Adds the path made of previous extended by step.
        /// </summary>
        public void Add(PathList previous, PathStep step)
        {
            PathList path = new PathList(previous, step);
            int index = m_heap.Count;
            m_heap.Add(path);
            // Sift up: swap with the parent while cheaper than it.
            while (index > 0)
            {
                int parent = (index - 1) / 2;
                if (m_heap[parent].totalCost <= path.totalCost)
                {
                    break;
                }
                m_heap[index] = m_heap[parent];
                index = parent;
            }
            m_heap[index] = path;
        }

        /// <summary>
        /// Removes and returns the cheapest path; the heap must not be empty.
        /// </summary>
        public PathList Remove()
        {
            PathList top = m_heap[0];
            int last = m_heap.Count - 1;
            PathList path = m_heap[last];
            m_heap.RemoveAt(last);
            if (last > 0)
            {
                // Sift down the former last path from the root: swap with the cheaper child while
                // that child is cheaper.
                int index = 0;
                while (true)
                {
                    int child = index * 2 + 1;
                    if (child >= last)
                    {
                        break;
                    }
                    if (child + 1 < last && m_heap[child + 1].totalCost < m_heap[child].totalCost)
                    {
                        ++child;
                    }
                    if (path.totalCost <= m_heap[child].totalCost)
                    {
                        break;
                    }
                    m_heap[index] = m_heap[child];
                    index = child;
                }
                m_heap[index] = path;
            }
            return top;
        }
    }
}
