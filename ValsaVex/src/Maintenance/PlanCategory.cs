/*
 * Serializable plan category with an identifier, a name and a PreExpiryDays count.
 */
using System;

namespace ValsaVex.Maintenance
{
    [Serializable]
    public class PlanCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int PreExpiryDays { get; set; }
    }
}
