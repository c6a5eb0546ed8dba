/*
 * Plain customer record with only auto-properties and no mapping or behaviour, so any code can
 * fill it.
 */
using System;

namespace ValsaVex.CardFile.Entity
{
    public class CustomerEntity
    {
        public int Code { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CoEmail { get; set; }
        public string CoName { get; set; }
        public bool Inactive { get; set; }
        public bool OnAccount { get; set; }
        public string PCode { get; set; }
        public string TradingAs { get; set; }
        public string Add { get; set; }
        public string Add1 { get; set; }
        public string Add2 { get; set; }
        public string Suburb { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string CustMob { get; set; }
        public string PhHome { get; set; }
        public string PhWork { get; set; }
        public string ExternalCrmid { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Nullable, so a record can leave its created and modified dates unknown instead of
        /// holding DateTime.MinValue.
        /// </summary>
        public DateTime ? DateCreated { get; set; }
        public DateTime ? DateModified { get; set; }
    }
}
