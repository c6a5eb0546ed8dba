/*
 * Wraps one page of items together with its paging figures in a serializable result. The
 * constructor copies the given items into a new list and works out the page count from the total
 * record count and the page size.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValsaVex.Tool.PageHelper
{
    [Serializable]
    [DataContract]
    public class PageResult<T>
    {
        [DataMember]
        public List<T> Data { get; private set; }

        [DataMember]
        public PagingInfo Paging { get; set; }

        public PageResult(IEnumerable<T> items, int pageNo, int pageSize, long totalRecordCount)
        {
            if (items == null)
            {
                // A null sequence stays null rather than becoming an empty list, so callers see a
                // difference between the two.
                this.Data = null;
            }
            else
            {
                this.Data = new List<T>(items);
            }
            // Page count rounds up: 45 records at 10 per page gives 4.5, so 5 pages, while a total
            // of 0 or less gives 0 pages.
            this.Paging = new PagingInfo
            {
                PageNo = pageNo,
                PageSize = pageSize,
                TotalRecourdsCount = totalRecordCount,
                PageCount = totalRecordCount > 0 ? (int)Math.Ceiling((double)totalRecordCount / pageSize) : 0
            };
        }



        [Serializable]
        [DataContract]
        public class PagingInfo
        {
            [DataMember]
            public int PageNo { get; set; }

            [DataMember]
            public int PageSize { get; set; }

            [DataMember]
            public int PageCount { get; set; }

            [DataMember]
            public long TotalRecourdsCount { get; set; }
        }
    }
}
