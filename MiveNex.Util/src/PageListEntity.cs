/*
 * Carries an enumerable of T items alongside a long count named total.
 */
using System.Collections.Generic;

namespace MiveNex.Util
{
    public class PageListEntity<T>
    {
        public IEnumerable<T> list { get; set; }
        public long total { get; set; }

        public PageListEntity()
        {
        }
    }
}
