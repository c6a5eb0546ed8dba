using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.CardFile.Data;
using System.Data.Linq;
namespace ValsaVex.CardFile
{
    using Db;

    /// <summary>
    /// Customer and supplier lookups and customer writes. Some calls go through
    /// CustomerDataManager; others go through a repository on a client data context that is created
    /// on first use and kept for the life of this object.
    /// </summary>
    public class ContactList
    {
        private CustomerDataManager dataManager;

        public ContactList()
        {
            dataManager = new CustomerDataManager();
        }

        #region GetCustomerContactByFullName Operation

        /// <summary>
        /// Gets the contact belongs to the given full name.
        /// </summary>
        /// <param name="fullName">The full name of the customer.</param>
        /// <returns>The contact how has the given name.</returns>
        /// <exception cref="System.ArgumentNullException">If the given fullName is null</exception>
        /// <exception cref="System.ArgumentException">If the length of fullName is zero</exception>
        public Contact GetCustomerContactByFullName(string fullName)
        {
            fullName.ThrowIfNullOrEmpty<ArgumentException>("fullName is null or empty");

            // The using scope ends the transaction on every return and on every throw.
            using (DataManager.CreateNoLockTransaction())
            {
                try
                {
                    var dbCustomer = dataManager.GetCustomerByFullName(fullName);
                    if (dbCustomer == null)
                        return null;
                    else
                        return Customer.Parse(dbCustomer);
                }
                catch (Exception ex)
                {
                    // A lookup that matches two rows is recognised by this exact message text and
                    // rethrown as an ArgumentException naming the duplicate. Any other exception
                    // is rethrown.
                    if (ex.Message == "Sequence contains more than one element")
                        throw new ArgumentException(string.Format("There is a duplicate customer contacts with full name as '{0}'", fullName.Trim()));
                    else
                        throw ex;
                }
            }
        }
        #endregion


        #region GetCustomerContactById Operation

        /// <summary>
        /// Gets the contact belongs to the given id
        /// </summary>
        /// <param name="id">id is a contact unique Identification. For customer it is the 'Code' </param>
        /// <returns>Customer </returns>
        /// <exception cref="ArgumentException">Throws if the given Id is not a valid string</exception>
        public Contact GetCustomerContactById(string id)
        {
            id.ThrowIfNullOrEmpty<ArgumentException>("id is null or empty");

            // The id must parse as a positive int. For example, "0", "-5" or "abc" all throw
            // before any database call.
            int customerCode = 0;
            if (!int.TryParse(id, out customerCode) || customerCode <= 0)
                throw new ArgumentException(string.Format("customer id '{0}' is invalid", id));

            using (DataManager.CreateNoLockTransaction())
            {
                var dbCustomer = dataManager.GetCustomer(customerCode);
                if (dbCustomer == null)
                    return null;
                else
                    return Customer.Parse(dbCustomer);
            }
        }
        #endregion

        #region GetSupplierContactByName

        /// <summary>
        /// Gets the contact belongs to the given contact name.
        /// </summary>
        /// <param name="name">The name of the contact</param>
        /// <returns>The contact that has the given name, otherwise null.</returns>
        /// <exception cref="System.ArgumentNullException">If the given name is null</exception>
        /// <exception cref="System.ArgumentException">If the length of Name is zero</exception>
        public Contact GetSupplierContactByName(string name)
        {
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                // Returns null when no supplier matches. Unlike the customer name lookups, a
                // duplicate-name error is not translated here.
                var dbSuppliers = dataManager.GetSupplierByName(name);
                if (dbSuppliers == null)
                    return null;
                else
                    return Supplier.Parse(dbSuppliers);
            }
        }
        #endregion





        #region AddCustomer Operation

        /// <summary>
        /// Created on first use and kept for the life of this ContactList. Every repository call
        /// below shares it, so its change tracking spans those calls.
        /// </summary>
        DataContext _clientContext;
        private DataContext ClientContext
        {
            get
            {
                if (_clientContext == null)
                    _clientContext = ValsaVex.Db.DbFactory.Instance.CreateClientDataContext();

                return _clientContext;
            }
        }

        private DbRepository<ValsaVex.CardFile.Data.Customers> _customerRepository;

        private DbRepository<ValsaVex.CardFile.Data.Customers> CustomerRepository
        {
            get
            {
                // Built once on ClientContext and reused for every call on this instance.
                if (_customerRepository == null)
                    _customerRepository = new DbRepository<Data.Customers>(ClientContext);

                return _customerRepository;
            }

        }

        /// <summary>
        /// Adds the customer
        /// </summary>
        /// <param name="firstName">FirstName is a mandatory value.</param>
        /// <param name="lastName">LastName maps to the Surname in the backend. 
        /// The required of this property is not sure. Not sure it is  required.</param>
        /// <param name="companyName">Optional. Maps to the mapping in the database. 'CoName'</param>
        /// <param name="accountNumber">Optional. Maps to the mapping in the database. 'AccNumber'</param>
        /// <param name="notes">Optional. Maps to the mapping in the database. 'Notes'</param>
        /// <returns>The inserted customer code.</returns>
        /// <exception cref="System.ArgumentException">Thrown if the both FirstName and CompanyName are empty.</exception>
        public int AddCustomer(string firstName, string lastName, string companyName = null, string accountNumber = null, string notes = null)
        {
            // A customer needs a first name or a company name, and either alone is enough. A null
            // firstName with a company name is accepted; both null or empty throw.
            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(companyName))
                throw new ArgumentException("firstName and companyName are empty");

            var dbCustomer = new ValsaVex.CardFile.Data.Customers()
            {
                Name = firstName,
                Surname = lastName ?? string.Empty,
                AccNumber = accountNumber,
                CoName = companyName,
                Notes = notes ?? string.Empty,
                DateCreated = System.DateTime.Now,
                ModifiedDate = System.DateTime.Now,
                DateCreatedSecondary = System.DateTime.Now
            };

            CustomerRepository.Insert(dbCustomer);

            // Read after Insert; the caller gets the stored code only once Insert has written the
            // row.
            return dbCustomer.Code;
        }
        #region GetCustomerContactByAccountNumber
        /// <summary>
        /// Gets the customer contact that has the given account number.
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public Customer GetCustomerContactByAccountNumber(string number)
        {
            number.ThrowIfNullOrEmpty<ArgumentException>("number is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {

                var dbCustomer = CustomerRepository.SelectSingle(ValsaVex.CardFile.Data.CustomersPredicate.AccountNumberIs(number));
                if (dbCustomer == null)
                    return null;

                return ValsaVex.CardFile.Data.CustomersSelector.GetCustomer().Invoke(dbCustomer);
            }
        }
        #endregion

        #region GetCustomerContactByCompanyName
        /// <summary>
        /// Retrieveing customer contact by company name.
        /// If it returns 2 entities, the find operation is failed to catch and throw the exception
        /// </summary>
        /// <param name="companyName">string company/business name</param>
        /// <returns>Returns Customer</returns>
        public Contact GetCustomerContactByCompanyName(string companyName)
        {
            companyName.ThrowIfNullOrEmpty<ArgumentException>("companyName is null or empty");

            // The try wraps the using, so the transaction is disposed before the handler runs.
            try
            {
                using (DataManager.CreateNoLockTransaction())
                {
                    var customer = CustomerRepository.SelectSingle(ValsaVex.CardFile.Data.CustomersPredicate.CoNameIs(companyName));
                    if (customer == null)
                        return null;

                    return Customer.Parse(customer);
                }
            }
            catch (Exception ex)
            {
                // Two customers with the same company name come back as an ArgumentException that
                // names the company.
                if (ex.Message == "Sequence contains more than one element")
                    throw new ArgumentException(string.Format("There is a duplicate customer contacts with company name as '{0}'", companyName));
                else
                    throw ex;
            }
        }
        #endregion





        #region GetCustomerContactsByCompanyName
        /// <summary>
        /// Get Customer contacts by using the given company name.
        /// </summary>
        /// <param name="companyName">string company/business name</param>
        /// <returns>Returns a collection of Contacts</returns>
        public IList<Contact> GetCustomerContactsByCompanyName(string companyName)
        {
            companyName.ThrowIfNullOrEmpty<ArgumentException>("companyName is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                var customerCollection = CustomerRepository.SelectAll(ValsaVex.CardFile.Data.CustomersPredicate.CoNameIs(companyName));
                // A null result from SelectAll gives null. Otherwise, no matches yield an empty
                // list.
                if (customerCollection == null)
                    return null;

                var contacts = new List<Contact>();
                foreach (var dbCustomer in customerCollection)
                    contacts.Add(Customer.Parse(dbCustomer));

                return contacts;
            }
        }

        /// <summary>Get Customer contacts by using the given firstname.  
        /// </summary>
        /// <param name="firstName">string firstname </param>
        /// <returns>Returns a collection of Contacts</returns>
        public IList<Customer> GetCustomerContactsByFirstAndLastName(string firstName, string lastName)
        {
            // Only firstName is checked; lastName is passed through as given, including null.
            firstName.ThrowIfNullOrEmpty<ArgumentException>("firstName is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                var customerCollection = CustomerRepository.SelectAll(ValsaVex.CardFile.Data.CustomersPredicate.FirstNameIs(firstName),
                                                                        ValsaVex.CardFile.Data.CustomersPredicate.LastNameIs(lastName));

                // Both a null result and an empty result return null, never an empty list, unlike
                // GetCustomerContactsByCompanyName.
                if (customerCollection != null && customerCollection.Any())
                    return customerCollection.Select(ValsaVex.CardFile.Data.CustomersSelector.GetCustomer()).ToList();
            }

            return null;
        }

        #endregion



        #endregion



        /// <summary>
        /// Sets the account number only when the customer has none. Returns false if one is already
        /// present and true after writing; an unknown id throws.
        /// </summary>
        public bool UpdateCustomerAccountNumberWhenUnavailable(int id, string number)
        {
            number.ThrowIfNullOrEmpty<ArgumentException>("account number is null or empty");

            Data.Customers dbCustomer = null;

            // Only the read runs in the no-lock scope; the update below runs after that scope has
            // been disposed.
            using (DataManager.CreateNoLockTransaction())
            {
                dbCustomer = CustomerRepository.SelectSingle(ValsaVex.CardFile.Data.CustomersPredicate.IdIs(id));
            }

            if (dbCustomer == null)
                throw new ArgumentException(string.Format("customer id '{0}' is not valid", id));

            // Null and empty both count as having no account number, so an empty one gets
            // overwritten.
            if (!string.IsNullOrEmpty(dbCustomer.AccNumber))
                return false;

            dbCustomer.AccNumber = number;

            CustomerRepository.Update(dbCustomer);

            return true;
        }
    }
}
