using System.Collections.Generic;

namespace DorlaVia.View.Window.DataStructures
{
    /// <summary>
    /// Reuses WindowDetail records: a detail given back is recycled (every field and callback
    /// cleared) and handed out again by the next request.
    /// </summary>
    public class WindowDetailPool
    {
        private readonly Stack<WindowDetail> _pool = new Stack<WindowDetail>();

        public void InitWindowDetailsPool(int count)
        {
            for (int i = 0; i < count; i++)
            {
                _pool.Push(new WindowDetail());
            }
        }

        /// <summary>
        /// Makes a new detail when the pool is empty.
        /// </summary>
        public WindowDetail GetWindowDetailFromPool()
        {
            return _pool.Count > 0 ? _pool.Pop() : new WindowDetail();
        }

        public void AddWindowDetailToPool(WindowDetail windowDetail)
        {
            if (windowDetail != null && !_pool.Contains(windowDetail))
            {
                _pool.Push(windowDetail.Recycle());
            }
        }
    }
}
