/*
 * Splits a list into consecutive chunks of a fixed size, keeping element order, with the last
 * chunk holding any remainder.
 */
using System;
using System.Collections.Generic;

namespace ValsaVex.Linq
{
    public static class ListHelper
    {
        public static List<T>[] PartitionToSize<T>(this List<T> list, int size)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            // The chunk count is rounded up. For example, 10 items with size 4 gives Ceiling(2.5)
            // = 3 chunks of 4, 4 and 2 items. An empty list gives an empty array, and size must be
            // positive.
            var partitions = new List<T>[(int)Math.Ceiling((double)list.Count / (double)size)];
            int n = 0;

            for (int i = 0; i < partitions.Length; i++)
            {
                partitions[i] = new List<T>(size);

                for (int j = n; j < n + size; j++)
                {
                    if (j >= list.Count)
                        break;
                    partitions[i].Add(list[j]);
                }

                n += size;
            }

            return partitions;
        }
    }
}
