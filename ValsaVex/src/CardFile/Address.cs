/*
 * A postal address held as seven independent, serializable string properties with no validation,
 * so any of them may be null.
 */
using System;
using System.Xml.Serialization;

namespace ValsaVex.CardFile
{
    [Serializable]
    public class Address
    {
        public string Line1 { get; set; }

        public string Line2 { get; set; }

        public string Line3 { get; set; }

        public string PostalCode { get; set; }

        public string Suburb { get; set; }

        public string State { get; set; }

        public string Country { get; set; }
    }
}
