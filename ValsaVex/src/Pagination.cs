/*
 * Turns a 1-based page number and a page size into a row offset and applies it to a query with
 * Skip and Take. Each instance copies the shared DefaultPageSize when built and can then be
 * changed alone; StartIndex is recomputed on every read, so it always follows the current PageNo
 * and PageSize.
 */
using System;
using System.Linq;

namespace ValsaVex
{
    public class Pagination
    {
        /// <summary>
        /// The default page size
        /// </summary>
        public static int DefaultPageSize = 10;

        private int pageSize;
        private int pageNo;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pagination"/> class.
        /// </summary>
        public Pagination()
            : this(1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pagination"/> class.
        /// </summary>
        /// <param name="pageNo">The page index.</param>
        public Pagination(int pageNo)
        {
            this.pageNo = pageNo;
            // Read at construction, so changing DefaultPageSize later affects only instances built
            // afterwards.
            this.pageSize = DefaultPageSize;
        }

        /// <summary>
        /// Gets or sets the index of the page.
        /// </summary>
        /// <value>
        /// The index of the page.
        /// </value>
        public int PageNo
        {
            get { return pageNo; }
            set { pageNo = value; }
        }

        /// <summary>
        /// Gets or sets the size of the page.
        /// </summary>
        /// <value>
        /// The size of the page.
        /// </value>
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        /// <summary>
        /// Gets the start index.
        /// </summary>
        /// <value>
        /// The start index.
        /// </value>
        public int StartIndex
        {
            get
            {
                // Page 1 starts at 0; page 3 of size 10 gives (3 - 1) * 10 = 20.
                return (pageNo - 1) * pageSize;
            }
        }

        /// <summary>
        /// Gets the specified amount of items from the query.
        /// NOTE: This method allows to do paging for a query instead of feeding the pagination back to
        /// the repository for the effective query.
        /// </summary>
        /// <typeparam name="T">The type of the query items.</typeparam>
        /// <param name="query">The query.</param>
        /// <returns>
        /// The specificed amount of items from the query.
        /// </returns>
        public IQueryable<T> Slice<T>(IQueryable<T> query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }

            // Skip must precede Take: page 3 of size 10 skips 20 rows and returns rows 21–30. The
            // query is only composed here and runs when enumerated.
            return query.Skip(this.StartIndex).Take(this.PageSize);
        }
    }
}
