/*
 * Adds two global filters to every MVC action: the standard error handler, then route-case
 * canonicalisation.
 */
using System.Web.Mvc;
using TimesheetAppForm.Filters;

namespace TimesheetAppForm
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
            filters.Add(new CanonicalRouteCaseAttribute());
        }
    }
}
