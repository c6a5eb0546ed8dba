/*
 * Reads and writes pay type data, opening a new CpContext from DbFactory for each call and
 * disposing it on return. The lookups load whole tables into lists and filter them in memory,
 * while CountOfRates applies Where directly to the table. PaymentMaintenanceManager calls these
 * methods and maps the results to entities.
 */
using System;
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;
using ValsaVex.PaymentMaintenance.Data;
using System.Collections.Generic;
using System.Linq;

namespace ValsaVex.PaymentMaintenance
{
    public class PaymentMaintenanceDataManager : DataManager
    {

        public PayTypes GetPayTypeByName(string name)
        {
            using(var db= DbFactory.Instance.CreateClientDataContext<CpContext>())            
            {
                List<PayTypes> paytypeslist = db.PayType.ToList();               
                // This object is returned as is when no row matches, so callers get an empty
                // object rather than null.
                PayTypes dataPayType = new PayTypes();
                // The loop does not stop at a match, so when several rows share the name the last
                // one wins; the comparison is exact and case-sensitive.
                for (int i = 0; i < paytypeslist.Count; i++)
                {                    
                    if (paytypeslist[i].PayType == name)
                    {
                        dataPayType = paytypeslist[i];
                    }
                }
                return dataPayType;
            }
        }
        public IList<PayTypes> GetAllPayTypeByGroupName(string groupname)
        {   
            using (var db = DbFactory.Instance.CreateClientDataContext<CpContext>())            
            {
                List<PayTypeRates> payrates = db.PayTypeRates.ToList();
                List<PayTypes> paytypeslist = db.PayType.ToList();

                List<PaytypeUsergrp> puglist = db.PaytypeUsergrp.ToList();

                // The join runs in memory on the pay type name, so a pay type listed twice for the
                // same visible group appears twice. groupname is trimmed but UsrGrp is not, so "
                // Sales " matches a stored "Sales" while a stored "Sales " matches nothing, and a
                // null groupname throws.
                return (from p in paytypeslist
                        join pug in puglist on p.PayType equals pug.PayType
                        where pug.Visible == true
                        where pug.UsrGrp == groupname.Trim()
                        select new PayTypes
                        {
                            Code = p.Code,
                            PayType = p.PayType,
                            CreditCardGroup = p.CreditCardGroup,
                            SeqNo = p.SeqNo,
                            BigSize = p.BigSize,
                            BaseRate = p.BaseRate,
                            OnAccount = p.OnAccount,
                            Dps = p.Dps,
                            BgColor = p.BgColor,
                            CreditNote = p.CreditNote,
                            ZeroValue = p.ZeroValue,
                            IsRefMandatory = p.IsRefMandatory,
                            PaymentGroup = p.PaymentGroup,
                            PaymentProviderId = p.PaymentProviderId,
                            Eftpos = p.Eftpos,
                            SurchargeActive = p.SurchargeActive,
                            SurchargeBarcode = p.SurchargeBarcode,
                            SurchargeType = p.SurchargeType,
                            SurchargeRate = p.SurchargeRate,
                            PinpadInternalPrinterEnable = p.PinpadInternalPrinterEnable
                        }).ToList();
            }
        }

        public void SavePayType(PayTypes dataPayType)
        {
            using (var db = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                // This always queues an insert; the method has no path for updating an existing
                // row.
                db.PayType.InsertOnSubmit(dataPayType);
                db.SubmitChanges();
            }
        }

        public int CountOfRates(int id)
        {
            using(var db = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                return db.PayTypeRates.Where(x => x.PayTypeCode == id).Count();
                
            }
        }
     }
}
