/*
 * Looks up a URL entry by URI alone; the second overload also accepts an optional HTTP context.
 */
using Microsoft.AspNetCore.Http;
using GALREVAN.UrlMng.Entities;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Business
{
    public interface IUrlResolver
    {
        Task<IUrlEntity?> Find(string uri);
        Task<IUrlEntity?> Find(string uri, HttpContext? context);
    }
}
