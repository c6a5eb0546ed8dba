/*
 * Carries a resource header's code and name plus a resource's name and description, with no
 * behaviour.
 */
namespace ValsaVex.Sales.Entity
{
    public class SalesResourceEntity
    {
        public int ResourceHeaderCode { get; set; }
        public string ResourceName { get; set; }
        public string ResourceDescription { get; set; }
        public string ResourceHeaderName { get; set; }
    }
}
