using System.Collections.Generic;
using System.Linq;

namespace BaseLibS.Util
{
    public static class ArrayUtils
    {
        /// <summary>The indices at which <paramref name="value"/> stands in the list, in order.</summary>
        public static int[] IndicesOf<T>(IList<T> list, T value)
        {
            return Enumerable.Range(0, list.Count).Where(i => Equals(list[i], value)).ToArray();
        }
    }
}
