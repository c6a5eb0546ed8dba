/*
 * Builds a filter that returns all ids stored in an EntityData under keys matching a name,
 * ignoring case and surrounding spaces.
 */
using System;
using System.Collections.Generic;

namespace ValsaVex
{
    public class EntityDataFunc
    {
        public static Func<EntityData, IEnumerable<int>> GetTableIds(string name)
        {
            if (!name.IsNullOrEmpty())
            {
                name = name.Trim().ToLower();
            }
            // Ids from every matching key are appended in the order d.Keys yields them; a null
            // name stays null and matches no key, giving an empty list.
            return (EntityData d) =>
            {
                List<int> result = new List<int>();
                foreach (string key in d.Keys)
                {
                    if (name == key.Trim().ToLower())
                    {
                        var entityIds = d[key];
                        result.AddRange(entityIds);
                    }
                }
                return result;
            };
        }
    }
}
