/*
 * Collects the records added or changed during an import, one public list per record type, each
 * created empty when the object is built. Callers can add to any list without a null check, and an
 * empty list means nothing of that type was recorded. The lists are plain fields shared by
 * reference, so whoever holds this object can read and change them.
 */
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using System.Collections.Generic;

namespace ValsaVex.Tool.Import
{
    public class CompleteNotification
    {
        public List<PlanTemplates> _refplantemplateNewTemplateaddList = new List<PlanTemplates>();
        public List<PlanTemplates> _refPlantemplateCommissionModified = new List<PlanTemplates>();
        public List<PlanLists> _refnewplansadded = new List<PlanLists>();
        public List<PlanCat> _refnewcategoriesadded = new List<PlanCat>();
        public List<PlanTerm> _refnewplantermadded = new List<PlanTerm>();
        public List<PlanTypes> _refnewplantypesadded = new List<PlanTypes>();
        public List<PlanValues> _refnewplanvaluesadded = new List<PlanValues>();
        public List<Carriers> _refnewcarrieradded = new List<Carriers>();
        public List<NetworkType> _refnewnetworkadded = new List<NetworkType>();
        public List<CarrierNetwork> _refnewcarriernetworkadded = new List<CarrierNetwork>();
        public List<Manufacturer> _refmaufacturer = new List<Manufacturer>();
        public List<PhTypeList> _refnewphonelistadded = new List<PhTypeList>();
        public List<PHTypeDetails> _refnewphonedetailslist = new List<PHTypeDetails>();
        public List<RefSuppProdCodes> _refnewsuppliercodelist = new List<RefSuppProdCodes>();
    }
}
