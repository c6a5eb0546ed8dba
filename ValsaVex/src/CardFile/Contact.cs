/*
 * A contact with a string Id and a Name, which together satisfy IUnique<string>, plus an email
 * address and lists of addresses and phones.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaVex.CardFile
{
    [Serializable]
    public class Contact : IUnique<string>
    {
        public const string PhoneTypeFax = "fax";

        public const string PhoneTypeMobile = "mobile";

        public const string PhoneTypeHome = "home";

        public const string PhoneTypeWork = "work";

        /// <summary>
        /// The parameterless constructor leaves Addresses and Phones null, so callers must assign
        /// lists before adding items to them.
        /// </summary>
        public Contact()
        {
        }

        public Contact(string name)
        {
            Name = name;
        }

        #region IUnique Members

        public string Id { get; set; }

        /// <summary>
        /// Name is virtual, so a derived contact type can override how the name is read or stored.
        /// </summary>
        public virtual string Name { get; set; }

        #endregion

        #region Public properties

        public string EmailAddress { get; set; }

        public IList<Address> Addresses { get; set; }

        public IList<Phone> Phones { get; set; }

        #endregion
    }
}
