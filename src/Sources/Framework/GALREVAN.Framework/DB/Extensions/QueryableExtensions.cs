/*
 * Applies a dynamic sort string, then returns one page of the query together with the count of all
 * its matches.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Business;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;

namespace GALREVAN.Framework.DB.Extensions
{
    public static class QueryableExtensions
    {
        //sort: comma-separated fields, "-" before a field orders it descending
        public static async Task<Pagination<T>> GetPagedOrderAsync<T>(this IQueryable<T> query, int currentPage, int pageSize, string sort)
        {
            if (!string.IsNullOrWhiteSpace(sort))
            {
                // Each field is tested on its first character, so fields must already be trimmed;
                // "-Uri,CreatedOnDate" becomes "Uri desc,CreatedOnDate" for Dynamic LINQ.
                query = query.OrderBy(string.Join(",", sort.Split(',').Select(x => x.StartsWith('-') ? x[1..] + " desc" : x.TrimStart('+'))));
            }

            // currentPage is 1-based, so page 2 of size 1 skips 1 row and takes 1; TotalCount is
            // taken before paging.
            return new Pagination<T>()
            {
                TotalCount = await query.CountAsync(),
                CurrentPage = currentPage,
                PageSize = pageSize,
                Items = await query.Skip((currentPage - 1) * pageSize).Take(pageSize).ToListAsync()
            };
        }
    }
}
