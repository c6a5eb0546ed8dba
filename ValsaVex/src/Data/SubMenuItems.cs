/*
 * Maps SubMenuItems rows, each a menu entry under a main menu, to objects via LINQ to SQL. It also
 * supplies static predicate expressions for filtering rows by parent main menu, industry code and
 * timesheet-only flag. The predicates return expression trees, so several can be chained with
 * Where and translated into one SQL WHERE clause.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace ValsaVex.Data
{
    [Table]
    public class SubMenuItems
    {
        private int subMenuId;
        private int mainMenuId;
        private string subMenuHeader;
        private string subMenuLink;
        private string subMenuAlt;
        private int subOrderIndex;
        private string industryCode;

        [Column(Name = "SubMenuID", DbType = "int NOT NULL", IsPrimaryKey = true, UpdateCheck = UpdateCheck.Never)]
        public int SubMenuId
        {
            get { return subMenuId; }
            set { subMenuId = value; }
        }

        /// <summary>
        /// Refers to the parent main menu by id; ToMenu copies it into Menu.ParentId.
        /// </summary>
        [Column(Name = "MainMenuID", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int MainMenuId
        {
            get { return mainMenuId; }
            set { mainMenuId = value; }
        }

        [Column(DbType = "varchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string SubMenuHeader
        {
            get { return subMenuHeader; }
            set { subMenuHeader = value; }
        }

        [Column(DbType = "varchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string SubMenuLink
        {
            get { return subMenuLink; }
            set { subMenuLink = value; }
        }

        [Column(DbType = "varchar(250) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SubMenuAlt
        {
            get { return subMenuAlt; }
            set { subMenuAlt = value; }
        }

        [Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int SubOrderIndex
        {
            get { return subOrderIndex; }
            set { subOrderIndex = value; }
        }

        [Column(DbType = "varchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string IndustryCode
        {
            get { return industryCode; }
            set { industryCode = value; }
        }

        /// <summary>
        /// A not-null bit column defaulting to 0 in its definition, which reads as false.
        /// </summary>
        [Column(Name = "TimesheetOnlyActive", DbType = "bit not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public bool TimesheetOnlyActive { get; set; }


        public static Expression<Func<SubMenuItems, bool>> MainMenuIdIs(int id)
        {
            return d => d.MainMenuId == id;
        }

        /// <summary>
        /// Keeps rows whose IndustryCode is null or equal to code. For code "A", rows with
        /// IndustryCode "A" or null match, and rows with "B" do not.
        /// </summary>
        public static Expression<Func<SubMenuItems, bool>> ForIndustryCode(string code)
        {
            return d => d.IndustryCode == null || d.IndustryCode == code;
        }
        /// <summary>
        /// Matches rows whose flag equals the argument exactly, so passing false selects only
        /// entries without the timesheet-only flag.
        /// </summary>
        public static Expression<Func<SubMenuItems, bool>> IsTimesheetOnlyActive(bool timesheetactive)
        {
            return p => p.TimesheetOnlyActive == timesheetactive;
        }
    }
}
