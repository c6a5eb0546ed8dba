/*
 * Lists the active categories of the current MYOB company file and labels each 'DisplayID Name'. A
 * placeholder entry goes first to serve as the default choice in a selection list.
 */
using System.Collections.Generic;
using System.Linq;

using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;
using MYOB.AccountRight.SDK.Services.GeneralLedger;

namespace ValsaVex.External.MYOBApi.Helpers
{
    public static class CategoryHelper
    {
        public static List<Category> GetAllCategories()
        {
            List<Category> Categories = new List<Category>();
            var catService = new CategoryService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);
            var catMatchFilter = "$filter = IsActive eq true";

            Categories = catService.GetRange(ServiceHelper.CurrentCompanyFile, catMatchFilter, ServiceHelper.CurrentCompanyFileCredentials).Items.ToList();

            Categories.ForEach(c => { c.Description = c.DisplayID + " " + c.Name; });
            // The placeholder has no DisplayID or Name and IsActive false, so callers must treat
            // index 0 as no selection; real categories start at index 1.
            Categories.Insert(0, new Category() { Description = "--- Select a Location (MYOB Category) ----", IsActive = false });

            return Categories;
        }


    }
}
