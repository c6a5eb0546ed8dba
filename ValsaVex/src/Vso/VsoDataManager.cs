/*
 * Runs supplier and dispatch header lookups against the client data context for VsoManager.
 * GetAnySupplierNameIn returns the name of one VSO supplier found in the given list, or null when
 * none matches. GetDispatchOrderHeader returns the first matching staging header, or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Security;

namespace ValsaVex.Vso
{
    public class VsoDataManager : DataManager
    {
        public VsoDataManager()
            : base()
        { }
        public VsoDataManager(string username)
            : base(username)
        { }
        public string GetAnySupplierNameIn(System.Collections.Generic.IEnumerable<string> names)
        {
            return this.ClientContext.VsoSuppliers.Where(d => names.Contains(d.Supplier)).Select(d => d.Supplier).FirstOrDefault();
        }
        public ValsaVex.Vso.Data.DispatchOrderHeaders GetDispatchOrderHeader(string ponumber)
        {
            return this.ClientContext.VsoDispatchOrderHeaders.Where(g => g.CustomerOrderNumber.Equals(ponumber)).FirstOrDefault();
        }
    }
}
