/*
 * Wraps the AccountRight SDK's employee and payroll-details services for the current company file,
 * with every call taking its file, configuration, key service and credentials from ServiceHelper's
 * shared state. Reads go through OData filter strings passed to GetRange, and each returns the
 * first item or null. Insert and update write the record and then read it back through the lookup
 * methods. This means callers get the stored copy rather than the object they passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MYOB.AccountRight.SDK.Services.Contact;
using MYOB.AccountRight.SDK.Contracts.Version2.Contact;
using MYOB.AccountRight.SDK.Contracts.Version2.PayrollCategory;

namespace ValsaVex.External.MYOBApi.Helpers
{
    public static class EmployeeHelper
    {
        /// <summary>
        /// Finds an active individual employee by exact first and last name. Both values are quoted
        /// inside the filter, so they are escaped first.
        /// </summary>
        public static Employee GetEmployeeByFullName(string firstName, string lastName)
        {
            // Create a service for Employee
            var employeeService = new EmployeeService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);

            // Get the Employee by Filters
            var filter = string.Format("$filter = IsActive eq true and FirstName eq '{0}' and LastName eq '{1}' and IsIndividual eq true",
                                       EscapeFilterValue(firstName), EscapeFilterValue(lastName));
            // Each call makes a new service, so nothing is cached between lookups.
            var employees = employeeService.GetRange(ServiceHelper.CurrentCompanyFile,
                                                      filter,
                                                      ServiceHelper.CurrentCompanyFileCredentials).Items.ToList();
            // Get the Employee if it exists
            var employee = employees.FirstOrDefault();

            return employee;
        }

        public static Employee InsertEmployee(Employee newEmployee)
        {
            // Create a service for Employee
            var employeeService = new EmployeeService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);

            employeeService.Insert(ServiceHelper.CurrentCompanyFile, newEmployee, ServiceHelper.CurrentCompanyFileCredentials);

            // The record is fetched again by name, so the result is the first active individual
            // with that name. This need not be the record just inserted when names repeat, and it
            // is null if that record was inserted as inactive.
            return GetEmployeeByFullName(newEmployee.FirstName, newEmployee.LastName);
        }

        public static Employee UpdateEmployee(Employee updEmployee)
        {
            // Create a service for Employee
            var employeeService = new EmployeeService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);

            employeeService.Update(ServiceHelper.CurrentCompanyFile, updEmployee, ServiceHelper.CurrentCompanyFileCredentials);

            // Reading back by UID returns the employee as stored after the update, not the
            // argument object.
            return GetEmployeeByID(updEmployee.UID);
        }


        public static Employee GetEmployeeByID(Guid employeeID)
        {
            // Create a service for Employee
            var employeeService = new EmployeeService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);

            // Get the Employee by Filters
            var filter = string.Format("$filter =UID eq guid'{0}'",employeeID);
            var employees = employeeService.GetRange(ServiceHelper.CurrentCompanyFile,
                                                      filter,
                                                      ServiceHelper.CurrentCompanyFileCredentials).Items.ToList();
            // Get the Employee if it exists
            var employee = employees.FirstOrDefault();

            return employee;
        }


        private static EmployeePayrollDetails GetEmployeePayrollDetailsByID(Guid employeePayrolldetailsID)
        {
            // Create a service for Employee payroll details
            var payrollDetailsService = new EmployeePayrollDetailsService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);

            // Get the payroll details by Filters
            var filter = string.Format("$filter =UID eq guid'{0}'", employeePayrolldetailsID);
            var payrollConfigEmployee = payrollDetailsService.GetRange(ServiceHelper.CurrentCompanyFile,
                                                      filter,
                                                      ServiceHelper.CurrentCompanyFileCredentials).Items.ToList();
            // Get the payroll details if they exist
            var employeePaydetails = payrollConfigEmployee.FirstOrDefault();

            return employeePaydetails;
        }

        /// <summary>
        /// Always returns a list, never null. The list is empty when the details record is not
        /// found, or when it has no Wage or no WageCategories.
        /// </summary>
        public static List<PayrollCategoryLink> GetPayrollCategoriesByPayrollEmployementDetailsID(Guid employeePayrolldetailsID)
        {
            List<PayrollCategoryLink> payrollCategories = new List<PayrollCategoryLink>();
            // Get the Employee payroll details
            EmployeePayrollDetails payrollEmployeeDetails
                                        = EmployeeHelper.GetEmployeePayrollDetailsByID(employeePayrolldetailsID);

            if (payrollEmployeeDetails != null && payrollEmployeeDetails.Wage != null
                    && payrollEmployeeDetails.Wage.WageCategories != null)
            {
                payrollCategories = payrollEmployeeDetails.Wage.WageCategories.ToList();
            }
            return payrollCategories;
        }

        /// <summary>
        /// Doubles single quotes so the name cannot end the quoted filter literal early, for
        /// example O'Brien becomes O''Brien. A null name becomes an empty string.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
