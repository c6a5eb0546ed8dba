/*
 * Describes a user group as a code, a description and boolean permission flags covering sales,
 * stock, reporting, maintenance and similar areas, plus visibility and timestamps. The constructor
 * sets every permission flag to false, so a new group grants nothing until flags are switched on.
 */
using System;
namespace ValsaVex.Security.Entity
{
    public class UserGrp
    {

        public int Code { get; set; }

         public string Description { get; set; }

         public bool Sales { get; set; }
         
         public bool SalesSearch { get; set; }

         public bool SalesNoStock { get; set; }
         
         public bool SalesDateChange { get; set; }
         
         public bool Returns { get; set; }
         
         public bool Inquiry { get; set; }
         
         public bool Stock { get; set; }
         
         public bool StockPrice { get; set; }
         
         public bool StockEdit { get; set; }
         
         public bool StockDelete { get; set; }
         
         public bool Maintenance { get; set; }
         
         public bool Reports { get; set; }

         public bool Reconcile { get; set; }
         
         public bool Backup { get; set; }
         
         public bool Orders { get; set; }
         
         public bool IsGroupVisible { get; set; }

         public DateTime CreatedDate { get; set; }
         
         public DateTime? LastUpdated { get; set; }

        /// <summary>
        /// Each flag is set to false explicitly, which is also the default for bool fields.
        /// CreatedDate is not set, so it stays at DateTime.MinValue until assigned. LastUpdated
        /// stays null.
        /// </summary>
        public UserGrp()
        {
            this.Backup = false;
            this.Inquiry = false;
            this.IsGroupVisible = false;
            this.Maintenance = false;
            this.Orders = false;
            this.Reports = false;
            this.Returns = false;
            this.Reconcile = false;
            this.SalesDateChange = false;
            this.SalesNoStock = false;
            this.Sales = false;
            this.SalesSearch = false;
            this.Stock = false;
            this.StockPrice = false;
            this.StockDelete = false;
            this.StockEdit = false;
        }

    }

}
