/*
 * Maps rows of the RefAddDed table to a LINQ to SQL entity: a described amount, several bit flags
 * and an optional plan category id. Each property has a backing field, and its setter assigns only
 * when the new value differs. No change events are raised, so a DataContext finds edits by
 * comparing each property with the copy of the values it kept at load time. All columns are marked
 * UpdateCheck.Never and are left out of the concurrency check on update and delete.
 */
using System.Data.Linq.Mapping;
using System;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    /// <summary>
    /// With no Name given, the table name is taken from the class name, RefAddDed.
    /// </summary>
    [Table]

    public class RefAddDed
    {
        /// <summary>
        /// Backing fields; LINQ to SQL reads and writes through the properties because no Storage
        /// is named.
        /// </summary>
        private int iD;
        private string addDedDesc;
        private double addDedAmnt;
        private bool showOnInvoice;
        private bool revFromCarrier;
        private bool discontinued;
        private bool addDedDescAmt;
        private bool readOnly;
        private Nullable<int> planCatId;
        private Nullable<bool> showInAddDed1;
        private Nullable<bool> showInAddDed2;
        private Nullable<bool> showInAddDed3;

        /// <summary>
        /// The database assigns the ID on insert, and the value is copied back after SubmitChanges.
        /// </summary>
        [Column(Name="ID", DbType="int NOT NULL", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
        public int Id
        {
            get
            {
                return this.iD;
            }
            set
            {
                if ((this.iD != value))
                {
                    this.iD = value;
                }
            }
        }

        /// <summary>
        /// Nullable nvarchar(30); longer text is rejected by the database on save, not here.
        /// </summary>
        [Column(DbType="nvarchar(30) NULL", UpdateCheck=UpdateCheck.Never)]
        public string AddDedDesc
        {
            get
            {
                return this.addDedDesc;
            }
            set
            {
                if ((this.addDedDesc != value))
                {
                    this.addDedDesc = value;
                }
            }
        }

        /// <summary>
        /// A double mapped to a money column: the value is converted when it is sent and keeps four
        /// decimal places, so 2.345678 reads back as 2.3457.
        /// </summary>
        [Column(DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public double AddDedAmnt
        {
            get
            {
                return this.addDedAmnt;
            }
            set
            {
                if ((this.addDedAmnt != value))
                {
                    this.addDedAmnt = value;
                }
            }
        }

        /// <summary>
        /// bit NOT NULL maps to a plain bool, which is false on a new instance.
        /// </summary>
        [Column(DbType="bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public bool ShowOnInvoice
        {
            get
            {
                return this.showOnInvoice;
            }
            set
            {
                if ((this.showOnInvoice != value))
                {
                    this.showOnInvoice = value;
                }
            }
        }

        [Column(DbType="bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public bool RevFromCarrier
        {
            get
            {
                return this.revFromCarrier;
            }
            set
            {
                if ((this.revFromCarrier != value))
                {
                    this.revFromCarrier = value;
                }
            }
        }

        [Column(DbType="bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public bool Discontinued
        {
            get
            {
                return this.discontinued;
            }
            set
            {
                if ((this.discontinued != value))
                {
                    this.discontinued = value;
                }
            }
        }

        [Column(DbType="bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public bool AddDedDescAmt
        {
            get
            {
                return this.addDedDescAmt;
            }
            set
            {
                if ((this.addDedDescAmt != value))
                {
                    this.addDedDescAmt = value;
                }
            }
        }

        [Column(DbType="bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                if ((this.readOnly != value))
                {
                    this.readOnly = value;
                }
            }
        }

        /// <summary>
        /// CanBeNull tells LINQ to SQL that null is a valid value. No Association is declared on
        /// this id, so it is loaded as a plain number.
        /// </summary>
        [Column(DbType="int NULL", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
        public global::System.Nullable<int> PlanCatId
        {
            get
            {
                return this.planCatId;
            }
            set
            {
                // This is a lifted comparison: null against null counts as equal, and null against
                // 5 counts as different.
                if ((this.planCatId != value))
                {
                    this.planCatId = value;
                }
            }
        }

        /// <summary>
        /// The DEFAULT(0) in DbType is used only when LINQ to SQL creates the table. An insert
        /// sends the property's value, so a null left here is stored as NULL rather than 0.
        /// </summary>
        [Column(DbType="bit NULL DEFAULT(0)", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
        public global::System.Nullable<bool> ShowInAddDed1
        {
            get
            {
                return this.showInAddDed1;
            }
            set
            {
                if ((this.showInAddDed1 != value))
                {
                    this.showInAddDed1 = value;
                }
            }
        }

        /// <summary>
        /// Same shape as ShowInAddDed1: a nullable bit whose null reaches the database as NULL.
        /// </summary>
        [Column(DbType="bit NULL DEFAULT(0)", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
        public global::System.Nullable<bool> ShowInAddDed2
        {
            get
            {
                return this.showInAddDed2;
            }
            set
            {
                if ((this.showInAddDed2 != value))
                {
                    this.showInAddDed2 = value;
                }
            }
        }

        /// <summary>
        /// Same as the other two ShowInAddDed flags.
        /// </summary>
        [Column(DbType="bit NULL DEFAULT(0)", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
        public global::System.Nullable<bool> ShowInAddDed3
        {
            get
            {
                return this.showInAddDed3;
            }
            set
            {
                if ((this.showInAddDed3 != value))
                {
                    this.showInAddDed3 = value;
                }
            }
        }
    }
}
