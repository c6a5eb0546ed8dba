/*
 * Reads and writes customer, supplier and sale reward records through the ClientContext property
 * inherited from DataManager. Most lookups build a query from predicate helpers or inline lambdas
 * and run it with ToList, Single, SingleOrDefault or FirstOrDefault. The sync paths
 * (SupplierCreation, AddCustomerEntry, SyncCustomerList) match incoming records to stored ones by
 * name or code and either insert them or copy fields onto the stored entity. They call
 * SubmitChanges per record, so earlier records stay saved when a later one fails. SupplierCreation
 * relies on GetSupplierByName and GetSupplierListByName, and SyncCustomerList relies on
 * GetCustomer; several supplier and sync methods return null instead of an empty list when nothing
 * matches.
 */
using LinqKit;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ValsaVex.CardFile
{
    /// <summary>
    /// Customer and supplier data manager for Sales
    /// </summary>
    public class CustomerDataManager : DataManager
    {
        public CustomerDataManager()
        {
        }

        /// <summary>
        /// Customer and supplier data manager for Sales
        /// </summary>
        /// <param name="username"></param>
        public CustomerDataManager(string username) : base(username)
        {
        }

        /// <summary>
        /// Customer and supplier data manager constructor
        /// </summary>
        /// <param name="username"></param>
        /// <param name="branchcode"></param>
        /// <param name="screenname"></param>
        /// <param name="superuserid"></param>
        public CustomerDataManager(string username, string branchcode, string screenname, string superuserid) :
            base(username, branchcode, screenname, superuserid)
        {
        }

        /// <summary>
        /// Count the sale cust rwds
        /// </summary>
        /// <param name="rewardId"></param>
        /// <param name="prodGroup"></param>
        /// <returns></returns>
        public int CountSaleCustRwdByRewardIdAndProdGroup(string rewardId, string prodGroup)
        {
            // Counts rows whose reward id and product group both equal the arguments; the result
            // is zero when none match.
            return ClientContext.SaleCustRwds.Where(d => d.CustRwdId.Equals(rewardId) && d.ProdGroup.Equals(prodGroup))
                .Count();
        }

        /// <summary>
        /// Retrieves Customer Given the code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public ValsaVex.CardFile.Data.Customers GetCustomer(int code)
        {
            // SingleOrDefault yields null when no customer has the code and throws if more than
            // one does. The null check keeps a missing customer from throwing, and a found entity
            // is given this manager's ClientContext.
            var query = ClientContext.Customers.Where(ValsaVex.CardFile.Data.CustomersPredicate.IdIs(code))
                .SingleOrDefault();
            if (query != null)
                query.ClientContext = ClientContext;

            return query;
        }

        /// <summary>
        /// Writes one delete-log summary row holding the record number and the table name from the
        /// action's LogEntryTableName, with Code 0 and the local time as ActionDate. Any exception
        /// from the insert or the submit is caught and dropped, so callers get no signal when the
        /// row is not written.
        /// </summary>
        public void LogDeleteSummary(int recordnumber,
            ValsaVex.Tool.GlobalEnumeration.GlobalEnumerationSettings.DeleteTableLogAction deletetableobjectname)
        {
            var vcpcontext = ClientContext;
            try
            {
                vcpcontext.DeleteLogEntryDataSummary.InsertOnSubmit(new ValsaVex.Maintenance.Data
                    .DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = recordnumber,
                    DeletedObjectName = deletetableobjectname.LogEntryTableName(),
                    ActionDate = DateTime.Now
                });

                vcpcontext.SubmitChanges();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Retrieves a list of customers given the customer id list
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public IList<ValsaVex.CardFile.Data.Customers> GetCustomerByIdList(IList<int> ids)
        {
            // Fetches every customer whose code is in ids with a single query and no chunking;
            // GetCustomers below splits large lists.
            return (ClientContext.Customers
                .Where(ValsaVex.CardFile.Data.CustomersPredicate.IdsAre(ids)))
                .ToList();
        }

        /// <summary>
        /// Retrieves a list of customers given the customer id list
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public IList<ValsaVex.CardFile.Data.Customers> GetCustomers(IList<int> ids)
        {
            // Ids go to the database in chunks of this size, one query per chunk, and the results
            // are joined in chunk order.
            const int xChunkSize = 2098;

            var result = new List<ValsaVex.CardFile.Data.Customers>();
            // An empty list returns an empty result without running any query.
            var count = ids.Count();
            if (count <= 0)
            {
                return result;
            }

            var vcpcontext = ClientContext;
            // z is the number of passes, count divided by the chunk size plus one. For 5000 ids, z
            // is 5000/2098 + 1 = 3, the skips are 0, 2098 and 4196, and the takes hold 2098, 2098
            // and 804 ids.
            var z = (count / xChunkSize) + 1;
            for (var i = 0; i < z; i++)
            {
                var skip = i * xChunkSize;
                // Stops a pass whose start would lie past the last id.
                if (skip > count)
                    break;

                // Skip and Take keep list order, so pass i holds the ids starting at position i
                // times the chunk size.
                var take = ids.Skip(skip).Take(xChunkSize).ToList();

                var query = vcpcontext.Customers
                    .Where(ValsaVex.CardFile.Data.CustomersPredicate.IdsAre(take))
                    .ToList();

                // Results are appended pass by pass; within a pass the order is whatever the query
                // returns.
                result.AddRange(query);
            }

            return result;
        }

        /// <summary>
        /// Retrieves a customer from the customer table given the customer full name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ValsaVex.CardFile.Data.Customers GetCustomerByFullName(string name)
        {
            // SingleOrDefault gives null when no customer passes FullNameIs and throws when two or
            // more do.
            return ClientContext.Customers
                .Where(ValsaVex.CardFile.Data.CustomersPredicate.FullNameIs(name))
                .SingleOrDefault();
        }

        /// <summary>
        /// retrieve the customer rewards id
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetCustomerRewardId(int code)
        {
            // Only the reward id column is selected. Null comes back both when no customer has the
            // code and when that customer's reward id is null.
            return ClientContext.Customers
                .Where(ValsaVex.CardFile.Data.CustomersPredicate.IdIs(code))
                .Select(d => d.CustRwdId)
                .SingleOrDefault();
        }

        /// <summary>
        /// Retrieves a customer from its customers list given their ids
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public IList<ValsaVex.CardFile.Data.Customers> GetOnAccountCustomers(IList<int> ids)
        {
            // The two Where calls combine as AND: a customer is returned only if its code is in
            // ids and IsOnAccount(true) also accepts it.
            return ClientContext.Customers
                .Where(ValsaVex.CardFile.Data.CustomersPredicate.IdsAre(ids))
                .Where(ValsaVex.CardFile.Data.CustomersPredicate.IsOnAccount(true))
                .ToList();
        }

        /// <summary>
        /// Retrieves sale cust rwd by customer id and prod group and reward type
        /// </summary>
        /// <param name="custId"></param>
        /// <param name="prodGroup"></param>
        /// <param name="rwdType"></param>
        /// <returns></returns>
        public List<ValsaVex.CardFile.Data.SaleCustRwds> GetSaleCustRwdByCustomerIdAndProdGroupAndRwdType(int custId, string prodGroup, string rwdType)
        {
            // All three fields must equal the arguments; an empty list, not null, comes back when
            // nothing matches.
            return ClientContext.SaleCustRwds
                .Where(d => d.CustId.Equals(custId) && d.ProdGroup.Equals(prodGroup) && d.RwdType.Equals(rwdType))
                    .ToList();
        }

        /// <summary>
        /// Retrieves sale cust rwds by customer id and reward id and prod group and reward type
        /// </summary>
        /// <param name="custId"></param>
        /// <param name="rewardId"></param>
        /// <param name="prodGroup"></param>
        /// <param name="rwdType"></param>
        /// <returns></returns>
        public List<ValsaVex.CardFile.Data.SaleCustRwds> GetSaleCustRwdByCustomerIdAndRewardIdAndProdGroupAndRwdType(
            int custId, string rewardId, string prodGroup, string rwdType)
        {
            // Same as the method above, with the reward id added as a fourth field that must
            // match.
            return ClientContext.SaleCustRwds
                .Where(d => d.CustId.Equals(custId) && d.CustRwdId.Equals(rewardId) && d.ProdGroup.Equals(prodGroup) && d.RwdType.Equals(rwdType))
                    .ToList();
        }

        /// <summary>
        /// retrieves product group id by account type list code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetProductGroupIdByAccTypeListCode(string code)
        {
            // Reads only ProdGroupId of the account type list row accepted by CodeIs; null if
            // there is no such row, an exception if there are several.
            return ClientContext.AccTypeLists
                .Where(ValsaVex.Inventory.Data.AccTypeList.CodeIs(code))
                .Select(d => d.ProdGroupId)
                .SingleOrDefault();
        }

        /// <summary>
        /// retrieves whether a product allows a reward
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public bool ProductHasReward(string productCode)
        {
            // The argument is checked before any query runs.
            productCode.ThrowIfNullOrEmpty<ArgumentException>("productCode is null or empty");

            // Casting RwdInd to bool? lets SingleOrDefault return null for a missing code instead
            // of false. The null check below then maps the missing row to false, so only an
            // existing row with RwdInd true gives true.
            var result = ClientContext.AccTypeLists
                .Where(ValsaVex.Inventory.Data.AccTypeList.CodeIs(productCode))
                .Select(d => (bool?)d.RwdInd)
                .SingleOrDefault();

            if (result == null)
                return false;

            return result.Value;
        }

        /// <summary>
        /// Search customers by name, phone and email
        /// </summary>
        /// <param name="text"></param>
        /// <param name="paging"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public List<ValsaVex.CardFile.Data.Customers> SearchCustomers(string text, Pagination paging = null)
        {
            // Null or empty text throws before any query runs, so the search never returns the
            // whole customer table.
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException("name");
            }

            // The text is lowered once here and every column is lowered in the query, so matching
            // ignores case on both sides.
            text = text.ToLower();

            // PredicateBuilder.False is the neutral start for a chain of Or calls: False OR a OR b
            // equals a OR b, so each added clause widens the set of matches.
            var predicate = PredicateBuilder.False<Data.Customers>();
            predicate = predicate.Or(c => c.Name.ToLower().StartsWith(text) 
                               || c.Surname.ToLower().StartsWith(text) 
                               || c.CoName.ToLower().StartsWith(text) 
                               || c.TradingAs.ToLower().StartsWith(text)
                               || c.CustMob.ToLower().StartsWith(text));
            
            // Each space-separated word gets its own prefix clause. For "Ann Lee", a customer
            // matches if any of the five columns starts with "ann lee", "ann" or "lee".
            var splitWords = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // Each lambda captures the word of its own pass, because the foreach variable is new
            // on every pass.
            foreach (var word in splitWords)
            {
                predicate =
                    predicate.Or(c => c.Name.ToLower().StartsWith(word) 
                                   || c.Surname.ToLower().StartsWith(word)
                                   || c.CoName.ToLower().StartsWith(word)
                                   || c.TradingAs.ToLower().StartsWith(word)
                                   || c.CustMob.ToLower().StartsWith(word));
            }
            // These three clauses match anywhere in the value, not only at its start. The reward
            // id and the email are lowered, while the mobile number is compared as stored against
            // the lowered text.
            predicate = predicate.Or(c => c.CustRwdId.ToLower().Contains(text));
            predicate = predicate.Or(c => c.CoEmail.ToLower().Contains(text));
            predicate = predicate.Or(c => c.CustMob.Contains(text));

            var query = (from c in ClientContext.Customers.Where(predicate) select c);

            // Without paging, every matching customer is returned; with it, the query goes through
            // paging.Slice before ToList runs it.
            if (paging != null)
            {
                query = paging.Slice(query);
            }

            return query.ToList();
        }

        /// <summary>
        /// Search customers first and last name
        /// </summary>
        /// <param name="firstname"></param>
        /// <param name="lastname"></param>
        /// <returns></returns>
        public IList<ValsaVex.CardFile.Data.Customers> SearchCustomersByFirstNameLastName(string firstname,string lastname)
        {
            // Null arguments throw here from ToLower. Both prefixes are lowered to match the
            // lowered columns in the query below.
            var FirstName = firstname.ToLower();
            var LastName = lastname.ToLower();


            var predicate = PredicateBuilder.False<Data.Customers>();
            // Unlike SearchCustomers, both conditions must hold: Name must start with the first
            // name and Surname with the last name.
            predicate = predicate.Or(y => y.Name.ToLower().StartsWith(FirstName) && y.Surname.ToLower().StartsWith(LastName));

            var query = (from c in ClientContext.Customers.Where(predicate) select c);

            return query.ToList();
        }

        /// <summary>
        /// Retrieves Customer By Name
        /// </summary>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <returns></returns>
        public Data.Customers GetCustomerByFirstAndLastName(string firstName, string lastName)
        {
            // Single throws when no customer, or more than one, has exactly this name and surname,
            // so callers get either a customer or an exception, never null.
            var customer = ClientContext.Customers.Single(c => c.Name.Equals(firstName) && c.Surname.Equals(lastName));

            return customer;
        }

        /// <summary>
        /// With a date, returns the suppliers whose ModifiedDate is set and on or after that date;
        /// without one, returns all suppliers. Both results are ordered by Code, and an empty
        /// result comes back as null rather than an empty list.
        /// </summary>
        public IList<ValsaVex.CardFile.Data.Suppliers> GetSupplierLastmodified(DateTime? modifieddatetime)
        {
            var xContext = ClientContext;
            var xRetSuppliers = new List<Data.Suppliers>();

            if (modifieddatetime.HasValue)
            {
                xRetSuppliers = xContext.Suppliers.Where(y => y.ModifiedDate != null &&
                                                         y.ModifiedDate >= modifieddatetime.Value)
                                                         .OrderBy(i => i.Code).ToList();
            }
            else
            {
                xRetSuppliers = xContext.Suppliers.OrderBy(o => o.Code).ToList();
            }

            if (xRetSuppliers.Any() == false)
            {
                return null;
            }

            return xRetSuppliers;
        }

        /// <summary>
        /// The UTC counterpart of GetSupplierLastmodified, with the same ordering and the same
        /// null-on-empty rule.
        /// </summary>
        public IList<ValsaVex.CardFile.Data.Suppliers> GetSupplierLastmodifiedUTC(DateTimeOffset? modifieddatetimeutc)
        {
            var xContext = ClientContext;
            var xRetSuppliers = new List<Data.Suppliers>();

            if (modifieddatetimeutc.HasValue)
            {
                // Each stored ModifiedDateUTC is rebuilt part by part, down to milliseconds, as a
                // DateTimeOffset with zero offset, so it is read as UTC before the comparison. For
                // example, a stored 10:00 passes a request of 11:00 at +02:00, which is 09:00 UTC.
                xRetSuppliers =
                    xContext.Suppliers
                        .Where(y => y.ModifiedDateUTC != null &&
                                    new DateTimeOffset(y.ModifiedDateUTC.Year,
                                        y.ModifiedDateUTC.Month,
                                        y.ModifiedDateUTC.Day,
                                        y.ModifiedDateUTC.Hour,
                                        y.ModifiedDateUTC.Minute,
                                        y.ModifiedDateUTC.Second,
                                        y.ModifiedDateUTC.Millisecond,
                                        TimeSpan.Zero) >=
                                    modifieddatetimeutc.Value)
                        .OrderBy(i => i.Code).ToList();
            }
            else
            {
                xRetSuppliers = xContext.Suppliers.OrderBy(o => o.Code).ToList();
            }

            if (xRetSuppliers.Any() == false)
            {
                return null;
            }

            return xRetSuppliers;
        }

        /// <summary>
        /// Supplier Creation by sync
        /// </summary>
        /// <param name="supplierlist"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public IList<ValsaVex.CardFile.Data.Suppliers> SupplierCreation(List<ValsaVex.CardFile.Data.Suppliers> supplierlist)
        {
            // A null list throws; an empty list skips the loop and returns null.
            if (supplierlist == null)
            {
                throw new ArgumentException("Invalid supplier list provided.");
            }

            var vcpcontext = ClientContext;
            var vnewsuppliers = new List<string>();

            foreach (var sitem in supplierlist)
            {
                // Suppliers are matched by name through GetSupplierByName, which takes the first
                // row that NameIs accepts.
                var supplier = GetSupplierByName(sitem.Name);
                if (supplier != null)
                {
                    // An existing supplier is overwritten only when its stored ModifiedDate is
                    // earlier than the incoming one. Otherwise it is left alone and its name is
                    // not added to the result.
                    if (supplier.ModifiedDate < sitem.ModifiedDate)
                    {
                        //update record
                        supplier.ModifiedDate = DateTime.Now;
                        supplier.Name = sitem.Name;
                        supplier.Address = sitem.Address;
                        supplier.ConName = sitem.ConName;
                        supplier.Email = sitem.Email;
                        supplier.Fax = sitem.Fax;
                        supplier.Phone = sitem.Phone;
                        // SupplierType is set to Trade on both update and insert instead of being
                        // copied from the incoming record.
                        supplier.SupplierType = "Trade";
                        supplier.Discontinued = sitem.Discontinued;
                        supplier.Suburb = sitem.Suburb;
                        supplier.MasterBilling = sitem.MasterBilling;
                        supplier.SuppAcc = sitem.SuppAcc;
                        supplier.ModifiedDate = DateTime.Now;
                        supplier.Post = sitem.Post;
                        supplier.SettlementDay = sitem.SettlementDay;
                        supplier.SettlementDays = sitem.SettlementDays;
                        supplier.SettlementMonths = sitem.SettlementMonths;

                        // Each supplier is submitted on its own. A failure is rethrown as
                        // ArgumentException without the original exception, and suppliers saved
                        // earlier in the loop stay saved.
                        try
                        {
                            vcpcontext.SubmitChanges();
                        }
                        catch (Exception)
                        {
                            throw new ArgumentException("Supplier list creation error occured!");
                        }

                        vnewsuppliers.Add(supplier.Name);
                    }
                }
                else
                {
                    //add new record
                    var newsupplier = new ValsaVex.CardFile.Data.Suppliers()
                    {
                        Name = sitem.Name,
                        Address = sitem.Address,
                        ConName = sitem.ConName,
                        Email = sitem.Email,
                        Fax = sitem.Fax,
                        Phone = sitem.Phone,
                        SupplierType = "Trade",
                        Discontinued = sitem.Discontinued,
                        Suburb = sitem.Suburb,
                        CreatedDate = DateTime.Now,
                        MasterBilling = sitem.MasterBilling,
                        SuppAcc = sitem.SuppAcc,
                        ModifiedDate = DateTime.Now,
                        Post = sitem.Post,
                        SettlementDay = sitem.SettlementDay,
                        SettlementDays = sitem.SettlementDays,
                        SettlementMonths = sitem.SettlementMonths
                    };
                    // The new row takes CreatedDate and ModifiedDate from the local clock, not
                    // from the incoming record. It is inserted and submitted alone, and a failure
                    // is rethrown as ArgumentException.
                    try
                    {
                        vcpcontext.Suppliers.InsertOnSubmit(newsupplier);
                        vcpcontext.SubmitChanges();
                    }
                    catch (Exception)
                    {
                        throw new ArgumentException("Supplier list creation error occured!");
                    }
                    
                    vnewsuppliers.Add(newsupplier.Name);
                }
            }

            // The names of saved suppliers are reloaded in one query through
            // GetSupplierListByName, so the result holds the stored rows, including any other row
            // whose name matches when case is ignored. Null is returned if nothing was saved or if
            // the reload finds nothing.
            if (vnewsuppliers.Any())
            {
                var getnewsuppliernamelist = GetSupplierListByName(vnewsuppliers);
                if (getnewsuppliernamelist.Any())
                {
                    return getnewsuppliernamelist;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Counts the suppliers that pass the given predicate expressions, which are handed to the
        /// Where overload that takes the array.
        /// </summary>
        public int CountSupplier(params System.Linq.Expressions.Expression<Func<ValsaVex.CardFile.Data.Suppliers, bool>>[] predicates)
        {
            return ClientContext.Suppliers.Where(predicates).Count();
        }

        /// <summary>
        /// Projects every supplier through the selector and returns the projected values as a list.
        /// </summary>
        public IList<TEntity> GetFromSupplier<TEntity>(System.Linq.Expressions.Expression<Func<ValsaVex.CardFile.Data.Suppliers, TEntity>> selector)
        {
            return ClientContext.Suppliers.Select(selector).ToList();
        }

        public Data.Suppliers GetSupplier(int code)
        {
            // Null when no supplier has the code; throws if more than one does.
            return ClientContext.Suppliers.Where(ValsaVex.CardFile.Data.SuppliersPredicate.IdIs(code)).SingleOrDefault();
        }



        public IList<Data.Suppliers> SupplierList()
        {
            // Loads every supplier, with no filter and no ordering.
            return ClientContext.Suppliers.ToList();
        }

        /// <summary>
        /// Retrieves supplier by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ValsaVex.CardFile.Data.Suppliers GetSupplierByName(string name)
        {
            // FirstOrDefault returns the first match even when several suppliers share a name, and
            // null when none does. A found supplier is given this manager's ClientContext.
            var supplier = ClientContext.Suppliers.Where(Data.SuppliersPredicate.NameIs(name)).FirstOrDefault();
            if (supplier != null)
            {
                supplier.ClientContext = ClientContext;
            }

            return supplier;
        }

        public IList<ValsaVex.CardFile.Data.Suppliers> GetSupplierListByName(List<string> supplierlist)
        {
            var vcontext = ClientContext;
            // Names are lowered here and in the query, so matching ignores case. A null entry in
            // the list throws from ToLower.
            var listofsuppliernameslower = supplierlist.ConvertAll(i => i.ToLower());

            var regsupplier = vcontext.Suppliers
                                        .Where(i => listofsuppliernameslower.Contains(i.Name.ToLower()))
                                        .ToList();

            // An empty match returns null rather than an empty list.
            if (regsupplier.Any())
            {
                return regsupplier;
            }

            return null;
        }


        /// <summary>
        /// Validation of Supplier List
        /// </summary>
        /// <param name="suppliernamelist"></param>
        /// <returns></returns>
        public IList<string> ValidateSupplierNameList(List<string> suppliernamelist)
        {
            //NameValidation//
            var retval = suppliernamelist.Select(vsupnameitem => vsupnameitem.Trim())
                                         .Select(vCurrentIteratorName => new
                                         {
                                             vCurrentIteratorName,
                                             itemSupplierNameExists = GetSupplierByName(vCurrentIteratorName)
                                         })
                                         .Select(a => new { a, isNameValid = (a.itemSupplierNameExists == null) ? false : true })
                                         .Where(a => a.isNameValid)
                                         .Select(a => string.Format("Supplier already exists  - {0}", a.a.vCurrentIteratorName));

            // The query is deferred, so ToList is what runs it. Each name is trimmed and looked up
            // with GetSupplierByName, one query per name, and each name that already exists yields
            // a "Supplier already exists" message followed by the name. An empty result means none
            // of the names exist yet.
            return retval.ToList();
        }

        public IList<ValsaVex.CardFile.Data.Suppliers> GetSuppliersByPredicates(params System.Linq.Expressions.Expression<Func<ValsaVex.CardFile.Data.Suppliers, bool>>[] predicates)
        {
            // Returns the suppliers that pass the given predicate expressions, through the same
            // array overload of Where as CountSupplier.
            return ClientContext.Suppliers.Where(predicates).ToList();
        }

        /// <summary>
        /// Retrieves customer list by created date
        /// </summary>
        /// <param name="syncrRequestedDateValue"></param>
        /// <returns></returns>
        public IList<Data.Customers> GetCustomerListByLastModified(DateTime? syncrRequestedDateValue)
        {
            var xContext = ClientContext;
            var xRetCustomers = new List<Data.Customers>();
            // Both queries run inside the using scope of the transaction returned by
            // CreateNoLockTransaction, which is disposed when the scope ends.
            using (DataManager.CreateNoLockTransaction())
            {
                if (syncrRequestedDateValue.HasValue == true)
                {
                    // With a date, a customer is returned when either DateCreatedSecondary or
                    // ModifiedDate is set and is on or after that date. This branch has no
                    // ordering; the branch without a date returns all customers ordered by Code.
                    xRetCustomers = xContext.Customers.Where(o => (o.DateCreatedSecondary != null && o.DateCreatedSecondary.Value >= syncrRequestedDateValue) ||
                    (o.ModifiedDate != null && o.ModifiedDate.Value >= syncrRequestedDateValue.Value)).ToList();
                }
                else
                {
                    xRetCustomers = xContext.Customers.OrderBy(i => i.Code).ToList();
                }
            }

            // Unlike the supplier methods, an empty result is returned as an empty list, not null.
            return xRetCustomers;
        }

        /// <summary>
        /// Retrieves customer list from last modified date UTC
        /// </summary>
        /// <param name="syncrRequestedDateValueUTC"></param>
        /// <returns></returns>
        public IList<Data.Customers> GetCustomerListByLastModifiedUTC(DateTimeOffset? syncrRequestedDateValueUTC)
        {
            var xContext = ClientContext;
            var xRetCustomers = new List<Data.Customers>();
            using (DataManager.CreateNoLockTransaction())
            {
                if (syncrRequestedDateValueUTC.HasValue == true)
                {
                    // The UTC filter is left to CustomersPredicate.isCreatedDateGreaterUTC;
                    // without a value, every customer comes back ordered by Code.
                    xRetCustomers =
                        xContext.Customers.Where(ValsaVex.CardFile.Data.CustomersPredicate.isCreatedDateGreaterUTC(
                            syncrRequestedDateValueUTC.Value)).ToList();
                }
                else
                {
                    xRetCustomers = xContext.Customers.OrderBy(i => i.Code).ToList();
                }
            }

            return xRetCustomers;
        }

        /// <summary>
        /// Adds New Customer
        /// </summary>
        /// <param name="vcustomerobj"></param>
        /// <returns></returns>
        public Data.Customers AddCustomerEntry(Data.Customers vcustomerobj)
        {
            var vcpcontext = ClientContext;

            var vnewcustomer = vcustomerobj;

            // The incoming Code selects the stored row; SingleOrDefault gives null when none
            // exists.
            var vnewcust = vcpcontext.Customers.Where(ValsaVex.CardFile.Data.CustomersPredicate.IdIs(vcustomerobj.Code))
                                               .SingleOrDefault();

            if (vnewcust != null)
            {
                // Only a found row with a positive code is updated. A missing row, or one whose
                // code is zero or less, falls through to the insert below, so a customer sent with
                // a code that has no stored row is inserted.
                if (vnewcust.Code > 0)
                {
                    //existing customer: apply updates and write to the datastore

                    vnewcust.Title = vnewcustomer.Title;
                    vnewcust.Name = vnewcustomer.Name;
                    vnewcust.Surname = vnewcustomer.Surname;
                    vnewcust.CoName = vnewcustomer.CoName;
                    vnewcust.TradingAs = vnewcustomer.TradingAs;
                    vnewcust.Notes = vnewcustomer.Notes;
                    vnewcust.CustMob = vnewcustomer.CustMob;
                    vnewcust.Add = vnewcustomer.Add;
                    vnewcust.Add1 = vnewcustomer.Add1;
                    vnewcust.Add2 = vnewcustomer.Add2;
                    vnewcust.Inactive = vnewcustomer.Inactive;
                    vnewcust.PCode = vnewcustomer.PCode;
                    vnewcust.State = vnewcustomer.State;
                    vnewcust.Sub = vnewcustomer.Sub;
                    vnewcust.Country = vnewcustomer.Country;
                    vnewcust.PhHome = vnewcustomer.PhHome;
                    vnewcust.PhWork = vnewcustomer.PhWork;
                    vnewcust.CoEmail = vnewcustomer.CoEmail;
                    vnewcust.ModifiedDate = vnewcustomer.ModifiedDate;

                    // The customer is saved before the log entry is built, so the update stands
                    // even if the logging step later fails.
                    vcpcontext.SubmitChanges();

                    // The update is logged under AddCustomer with reason Update. The user is the
                    // manager's username, or Api when the username is blank or whitespace.
                    var updatelogentry = LogActivities.LogActivityExtension.LogEntryAction(Security.LogAction.AddCustomer,
                        Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType.Sales,
                        LogActivities.LogActivityExtension.CustomerLogDetails(vnewcust),
                        Tool.GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Update,
                        !string.IsNullOrWhiteSpace(username) ? username : "Api", "", "");
                    // A null entry from LogEntryAction means no log row is written; otherwise the
                    // entry is saved with a second SubmitChanges.
                    if (updatelogentry != null)
                    {
                        vcpcontext.LogFiles.InsertOnSubmit(updatelogentry);
                        vcpcontext.SubmitChanges();
                    }

                    return vnewcust;
                }
            }

            // A fresh entity is built from the input's fields instead of inserting the input
            // object, so the caller's object is not attached to the context. Code is not copied.
            var vinsertnewnewcustomer = new ValsaVex.CardFile.Data.Customers()
            {
                Title = vnewcustomer.Title,
                Name = vnewcustomer.Name,
                Surname = vnewcustomer.Surname,
                CoName = vnewcustomer.CoName,
                TradingAs = vnewcustomer.TradingAs,
                Notes = vnewcustomer.Notes,
                CustMob = vnewcustomer.CustMob,
                Add = vnewcustomer.Add,
                Add1 = vnewcustomer.Add1,
                Add2 = vnewcustomer.Add2,
                Inactive = vnewcustomer.Inactive,
                PCode = vnewcustomer.PCode,
                State = vnewcustomer.State,
                Sub = vnewcustomer.Sub,
                Country = vnewcustomer.Country,
                CoEmail = vnewcustomer.CoEmail,
                PhWork = vnewcustomer.PhWork,
                PhHome = vnewcustomer.PhHome,
                ModifiedDate = vnewcustomer.ModifiedDate,
                DateCreated = vnewcustomer.DateCreated,
                DateCreatedSecondary = vnewcustomer.DateCreatedSecondary
            };

            vcpcontext.Customers.InsertOnSubmit(vinsertnewnewcustomer);
            vcpcontext.SubmitChanges();

            // After the insert, the same log call runs with reason Add and describes the newly
            // saved entity.
            var logentry = LogActivities.LogActivityExtension.LogEntryAction(Security.LogAction.AddCustomer,
                       Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType.Sales,
                       LogActivities.LogActivityExtension.CustomerLogDetails(vinsertnewnewcustomer),
                       Tool.GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Add,
                       !string.IsNullOrWhiteSpace(username) ? username : "Api", "", "");
            if (logentry != null)
            {
                vcpcontext.LogFiles.InsertOnSubmit(logentry);
                vcpcontext.SubmitChanges();
            }

            // The returned entity is the inserted one, not the argument.
            return vinsertnewnewcustomer;
        }

        /// <summary>
        /// Syncs customer list data locally and cloudpos
        /// </summary>
        /// <param name="custListForStore"></param>
        /// <returns></returns>
        public IList<Data.Customers> SyncCustomerList(List<Data.Customers> custListForStore)
        {
            var vcpcontext = ClientContext;
            var returncustomerlist = new List<Data.Customers>();

            try
            {
                // Records are split by Code: 0 means a new record to insert, and a value above 0
                // means an update to a stored row.
                var customerlocalstoreid_zero = custListForStore.Where(p => p.Code == 0).ToList();
                var customerlocalstoreid_non_zero = custListForStore.Where(k => k.Code > 0).ToList();

                // New records are inserted as the caller's own objects in one batch before any
                // update runs; if that submit fails, nothing is updated.
                vcpcontext.Customers.InsertAllOnSubmit(customerlocalstoreid_zero);
                vcpcontext.SubmitChanges();
                //add the inserted records to the returned list

                returncustomerlist.AddRange(customerlocalstoreid_zero);

                foreach (var citem in customerlocalstoreid_non_zero)
                {
                    // GetCustomer returns null for a code with no stored row. Such a record is
                    // skipped, like codes below zero, and the loop goes on with the next one.
                    var vnewcust = GetCustomer(citem.Code);
                    if (vnewcust == null)
                        continue;
                    //update the store local record with input values

                    vnewcust.Title = string.IsNullOrWhiteSpace(citem.Title) ? string.Empty : citem.Title;
                    // A blank or whitespace Title becomes an empty string. Only the fields set
                    // here are copied, so columns such as CustMob, Notes, PCode, State, Country,
                    // the phone numbers and Inactive keep their stored values.
                    vnewcust.Name = citem.Name;
                    vnewcust.Surname = citem.Surname;
                    vnewcust.CoName = citem.CoName;
                    vnewcust.TradingAs = citem.TradingAs;
                    vnewcust.Add = citem.Add;
                    vnewcust.Add1 = citem.Add1;
                    vnewcust.Add2 = citem.Add2;
                    vnewcust.Sub = citem.Sub;
                    vnewcust.CoEmail = citem.CoEmail;
                    vnewcust.DateCreatedSecondary = citem.DateCreatedSecondary;
                    vnewcust.ModifiedDate = citem.ModifiedDate;
                    vnewcust.DateCreated = citem.DateCreated;
                    vnewcust.CRM_ID = citem.CRM_ID;

                    // Each update is submitted on its own, so updates made before a failing one
                    // stay saved.
                    vcpcontext.SubmitChanges();

                    returncustomerlist.Add(vnewcust);
                }
            }
            catch (Exception)
            {
            }

            // Any exception inside the try is swallowed, and the method returns whatever was
            // collected before the failure, or null if nothing was.
            if (returncustomerlist.Any())
                return returncustomerlist.ToList();

            return null;
        }
    }
}
