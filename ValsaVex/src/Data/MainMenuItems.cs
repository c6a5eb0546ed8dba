/*
 * Maps rows of the MainMenuItems table to objects through LINQ to SQL attribute mapping, with each
 * mapped property reading and writing a private backing field. Every column is marked
 * UpdateCheck.Never, so none of them take part in the optimistic concurrency comparison that LINQ
 * to SQL adds to UPDATE statements.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Linq.Mapping;

namespace ValsaVex.Data
{
    /// <summary>
    /// With no Name given, the attribute maps the class to a table named after it, MainMenuItems.
    /// </summary>
    [Table]
    public class MainMenuItems
    {
        private int mainMenuId;
        private string mainMenuHeader;
        private string mainMenuLink;
        private string mainMenuAlt;
        private string screenForm;
        private bool isActive;
        private int mainOrderIndex;

        /// <summary>
        /// The property name differs in case from the MainMenuID column, so Name sets the column
        /// explicitly; as the primary key it identifies the row on update and delete.
        /// </summary>
        [Column(Name = "MainMenuID", DbType = "int NOT NULL", IsPrimaryKey = true, UpdateCheck = UpdateCheck.Never)]
        public int MainMenuId
        {
            get { return mainMenuId; }
            set { mainMenuId = value; }
        }

        [Column(DbType = "varchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string MainMenuHeader
        {
            get { return mainMenuHeader; }
            set { mainMenuHeader = value; }
        }

        [Column(DbType = "varchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string MainMenuLink
        {
            get { return mainMenuLink; }
            set { mainMenuLink = value; }
        }

        [Column(DbType = "varchar(250) NULL", UpdateCheck = UpdateCheck.Never)]
        public string MainMenuAlt
        {
            get { return mainMenuAlt; }
            set { mainMenuAlt = value; }
        }

        [Column(DbType = "varchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string ScreenForm
        {
            get { return screenForm; }
            set { screenForm = value; }
        }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        [Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int MainOrderIndex
        {
            get { return mainOrderIndex; }
            set { mainOrderIndex = value; }
        }
    }
}
