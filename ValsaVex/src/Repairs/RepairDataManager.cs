/*
 * Reads and writes repair data through the ClientContext LINQ to SQL context inherited from
 * DataManager. It upserts a customer's status keyed by customer and sales rep, reads disclaimers,
 * references and the default repair status, and saves a repair together with its parts. Each write
 * method calls SubmitChanges itself, so every call commits its own changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValsaVex.Repairs.Data;
using ValsaVex.Db;


namespace ValsaVex.Repairs
{
    public class RepairDataManager : DataManager
    {
        public RepairDataManager()
        {
        }

        /// <summary>
        /// Inserts a new status when no row matches the customer ID and the trimmed sales rep name,
        /// and otherwise updates the matching row. In both cases CreatedDate is set to the current
        /// time and the tracked entity is returned.
        /// </summary>
        public CustomerStatus SaveCustomerStatus(CustomerStatus customerstatusobject)
        {
            CpContext context = ClientContext;
            CustomerStatus customerstatus;
            if (context.CustomerStatus.Where(i=>i.CustomerID == customerstatusobject.CustomerID && i.SalesrepName == customerstatusobject.SalesrepName.Trim()).Count() == 0)
            {
                // Only the insert path trims the incoming strings.
                customerstatus = new CustomerStatus()
                {
                    CustomerID = customerstatusobject.CustomerID ,
                    SalesrepName = customerstatusobject.SalesrepName.ToString().Trim() ,
                    CustomerStatusType = customerstatusobject.CustomerStatusType.ToString().Trim(),
                    Details = customerstatusobject.Details.ToString().Trim() ,
                    CreatedDate = DateTime.Now
                };
                context.CustomerStatus.InsertOnSubmit(customerstatus);
                context.SubmitChanges();
                return customerstatus;
            }
            // Single throws if two or more rows share this customer and sales rep, so the pair
            // must be unique.
            customerstatus = context.CustomerStatus.Where(u => u.CustomerID == customerstatusobject.CustomerID && u.SalesrepName == customerstatusobject.SalesrepName.Trim()).Single();
            if (customerstatus != null)
            {
                customerstatus.CustomerStatusType = customerstatusobject.CustomerStatusType;
                customerstatus.Details = customerstatusobject.Details;
                customerstatus.CreatedDate = DateTime.Now;
                customerstatus.SalesrepName = customerstatusobject.SalesrepName;
                context.SubmitChanges();
                return customerstatus;
            }
            return customerstatus;
        }

        public CustomerStatus getCustomerSatusByCustomerId(int customerid)
        {
            // SingleOrDefault returns null when the customer has no status row and throws when the
            // customer has several.
            return (ClientContext.CustomerStatus.Where(RepairCustomerStatusPredicate.IdIs(customerid)).SingleOrDefault());
        }


        public Dictionary<int, string> ListOfRepairDisclaimers()
        {
            Dictionary<int, string> reflist = new Dictionary<int, string>();
                   var templist = from t in ClientContext.RefDisclaimers
                                  select new { t.Id, t.Description };
            // ToDictionary throws if two disclaimer rows share an Id.
            return templist.ToDictionary(t => t.Id, t=> t.Description);
        }


       
        public IList<RefRepairRef> RepairReferenceList()
        {
            return  ClientContext.RefRepairRef.ToList() ;            
        }

        public string DefaultRepairStatus()
        {

            // A row counts as the default if its flag is set or its DisplayOrder is 1. If these
            // rules match two different rows, SingleOrDefault throws.
            var defaultdetail = ClientContext.RefRepairStatus.Where(i => i.DefaultStatus == true || i.DisplayOrder == 1).Select(o => o.Status.Trim()).SingleOrDefault();

            // With no match, or a blank status, the caller gets an empty string instead of null.
            if (!String.IsNullOrWhiteSpace(defaultdetail))
                return defaultdetail;
            else
                return string.Empty;        
        }

        /// <summary>
        /// Inserts the repair first so the database assigns its ID, then stamps that ID on every
        /// part and inserts the parts in a second submit. If the ID is not positive after the first
        /// submit, no parts are saved and a new empty WReturns is returned.
        /// </summary>
        public WReturns SaveRepair(WReturns wreturnsrepairmainitem, List<WParts> listofparts)
        {
            CpContext  Context = this.ClientContext;
            Context.WReturns.InsertOnSubmit(wreturnsrepairmainitem);

            Context.SubmitChanges();

            if (wreturnsrepairmainitem.ID > 0)
            {
                listofparts.ForEach(y => y.RepairID = wreturnsrepairmainitem.ID);
                Context.WParts.InsertAllOnSubmit(listofparts);
                Context.SubmitChanges();
            }

            if (wreturnsrepairmainitem.ID > 0)
            return wreturnsrepairmainitem;
            else return new WReturns() ;
        }
    }
}
