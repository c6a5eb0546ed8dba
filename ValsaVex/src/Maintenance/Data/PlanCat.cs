/*
 * Maps the PlanCat table and turns its rows into PlanCategory objects. GetPlanCategory is one
 * expression used in two ways: in a query it becomes the projection, and ToPlanCategory runs the
 * same expression against one object already in memory, so both paths fill PlanCategory
 * identically. The other static methods supply filter and name expressions for queries on the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    [Table]
    public class PlanCat
    {
        private int id;
        private string category;
        private Nullable<int> preExpiryDays;

        [Column(Name = "ID", DbType = "int NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        [Column(DbType = "nvarchar(10) NULL", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string Category
        {
            get
            {
                return category;
            }
            set
            {
                category = value;
            }
        }

        [Column(DbType = "int NULL", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public Nullable<int> PreExpiryDays
        {
            get
            {
                return preExpiryDays;
            }
            set
            {
                preExpiryDays = value;
            }
        }

        #region Public Static Methods

        public static Expression<Func<PlanCat, string>> GetName()
        {
            return (d => d.Category);
        }

        public static Expression<Func<PlanCat, PlanCategory>> GetPlanCategory()
        {
            // A null PreExpiryDays becomes 0, so a row with no value and a row holding 0 give the
            // same PreExpiryDays.
            return (d => new PlanCategory { Id = d.Id, Name = d.Category, PreExpiryDays = d.PreExpiryDays.HasValue ? d.PreExpiryDays.Value : 0 });
        }

        public static Expression<Func<PlanCat, bool>> IdIs(int id)
        {
            return (d => d.Id == id);
        }

        public static Expression<Func<PlanCat, bool>> NameIs(string name)
        {
            // Compares with plain equality; the argument is neither trimmed nor case-changed.
            return (d => d.Category == name);
        }
        #endregion
    }

    public static class PlanCatExtensionMethods
    {
        public static PlanCategory ToPlanCategory(this PlanCat data)
        {
            if (data == null)
            {
                return null;
            }

            // Wraps the single entity in a one-item list so the queryable Select can run
            // GetPlanCategory in memory; SingleOrDefault then yields that one mapped result.
            return new List<PlanCat> { data }
            .AsQueryable()
            .Select(
                PlanCat.GetPlanCategory()
            ).SingleOrDefault();
        }
    }
}
