/*
 * One page of results: Items on the page, TotalCount over all matches, the page number and the
 * page size.
 */
using System.Collections.Generic;

namespace GALREVAN.Framework.Business
{
    public class Pagination<T>
    {
        public IList<T> Items { get; set; } = new List<T>();
        public int TotalCount { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
