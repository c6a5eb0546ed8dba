/*
 * Rewrites the controller and action route values, before an action runs, to the spelling of the
 * matched controller and method, so later view lookup uses that case. For example, a request for
 * /home/index leaves the values as "Home" and "Index". The action name comes from
 * DeclaredActionName, which prefers an ActionName alias over the method name. A value is replaced
 * only when it already equals the declared name ignoring case. Anything else, including a
 * non-string value, is left untouched.
 */
using System;
using System.Reflection;
using System.Web.Mvc;
using System.Web.Mvc.Async;

namespace TimesheetAppForm.Filters
{
    /// <summary>
    /// Sets the controller and action route values to the case they are declared with, so that
    /// a URL typed in any case finds Views/{Controller}/{Action}.cshtml on a case-sensitive file system.
    /// </summary>
    public class CanonicalRouteCaseAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var values = filterContext.RouteData.Values;
            var descriptor = filterContext.ActionDescriptor;

            string controllerName = descriptor.ControllerDescriptor.ControllerName;
            // A non-string route value becomes null here and never matches, so it stays as it is.
            if (string.Equals(values["controller"] as string, controllerName, StringComparison.OrdinalIgnoreCase))
            {
                values["controller"] = controllerName;
            }

            string actionName = DeclaredActionName(descriptor);
            if (actionName != null && string.Equals(values["action"] as string, actionName, StringComparison.OrdinalIgnoreCase))
            {
                values["action"] = actionName;
            }
        }

        private static string DeclaredActionName(ActionDescriptor descriptor)
        {
            // An ActionName alias wins because MVC resolves views by the action name, not the
            // method name; inherited attributes count too.
            var named = (ActionNameAttribute[])descriptor.GetCustomAttributes(typeof(ActionNameAttribute), true);
            if (named.Length > 0)
            {
                return named[0].Name;
            }
            // Synchronous methods come through ReflectedActionDescriptor and Task-returning ones
            // through TaskAsyncActionDescriptor; any other descriptor yields null, which leaves
            // the action value unchanged.
            MethodInfo method = descriptor is ReflectedActionDescriptor reflected ? reflected.MethodInfo
                : descriptor is TaskAsyncActionDescriptor taskAsync ? taskAsync.TaskMethodInfo
                : null;
            return method != null ? method.Name : null;
        }
    }
}
