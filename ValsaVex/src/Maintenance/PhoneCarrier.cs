/*
 * Serializable record of a phone carrier: identifier, name, account name and reference, and
 * payment type, with a member-by-member copy method.
 */
using System;

namespace ValsaVex.Maintenance
{
    [Serializable]
    public class PhoneCarrier
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string AccountName { get; set; }
        public string AccountReference { get; set; }
        public Payment PaymentType { get; set; }

        /// <summary>
        /// Overwrites all five properties from source; a null source throws NullReferenceException
        /// before anything is changed.
        /// </summary>
        public void CopyFrom(PhoneCarrier source)
        {
            Id = source.Id;
            Name = source.Name;
            AccountName = source.AccountName;
            AccountReference = source.AccountReference;
            PaymentType = source.PaymentType;
        }
    }
}
