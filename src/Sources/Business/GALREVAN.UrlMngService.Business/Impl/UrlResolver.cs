using Microsoft.AspNetCore.Http;
using GALREVAN.UrlMng.Entities;
using System;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Business
{
    public class UrlResolver : IUrlResolver
    {
        private readonly IUrlMngService _urlMngService;

        public UrlResolver(IUrlMngService urlMngService)
        {
            _urlMngService = urlMngService;
        }

        public virtual async Task<IUrlEntity?> Find(string uri)
        {
            var applicationId = Guid.NewGuid();
            return await _urlMngService.FindByUriAsync(applicationId, uri);
        }

        public virtual async Task<IUrlEntity?> Find(string uri, HttpContext? context)
        {
            var applicationId = Guid.NewGuid();
            return await _urlMngService.FindByUriAsync(applicationId, uri);
        }
    }
}
