/*
 * Resolves a request path to its URL record for the single application id read from configuration
 * on each call. Both overloads resolve the same way, and the second takes an HttpContext that does
 * not change the lookup.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using GALREVAN.UrlMng.Entities;
using System;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Business
{
    public class UrlResolver : IUrlResolver
    {
        private readonly IUrlMngService _urlMngService;
        private readonly IConfiguration _configuration;

        public UrlResolver(IUrlMngService urlMngService, IConfiguration configuration)
        {
            _urlMngService = urlMngService;
            _configuration = configuration;
        }

        public virtual async Task<IUrlEntity?> Find(string uri)
        {
            var applicationId = _configuration.GetValue<Guid>("ApplicationIntegrationSettings:DefaultSetting:ApplicationId");
            // The uri is passed on exactly as received, while stored uris are lowercased by
            // GenerateUri, so callers should send lowercase paths.
            return await _urlMngService.FindByUriAsync(applicationId, uri);
        }

        public virtual async Task<IUrlEntity?> Find(string uri, HttpContext? context)
        {
            var applicationId = _configuration.GetValue<Guid>("ApplicationIntegrationSettings:DefaultSetting:ApplicationId");
            return await _urlMngService.FindByUriAsync(applicationId, uri);
        }
    }
}
