/*
 * Wraps the repository with a cache of URL records keyed by application id and uri. FindByUriAsync
 * reads through the cache, and FindAsync refreshes the cache under the found record's uri.
 * SaveAsync evicts the stored and incoming uris before writing, and DeleteAsync evicts the removed
 * record's uri. Every other query passes straight to the repository.
 */
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Common;
using GALREVAN.UrlMng.Business.Models;
using GALREVAN.UrlMng.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Business
{
    public class UrlMngService : IUrlMngService
    {
        private const string CachePrefix = "galrevan-uri-";
        private readonly IUrlMngRepository _urlMngRepository;
        private readonly ICacheService _cacheService;

        public UrlMngService(IUrlMngRepository urlMngRepository, ICacheService cacheService)
        {
            _urlMngRepository = urlMngRepository;
            _cacheService = cacheService;
        }

        public virtual async Task<Pagination<UrlEntity>> GetAllAsync(Guid applicationId, UrlQueryModel queryModel)
        {
             return await _urlMngRepository.GetAllAsync(applicationId, queryModel);
        }

        public virtual async Task<UrlEntity?> FindAsync(Guid applicationId, Guid id)
        {
            var res = await _urlMngRepository.FindAsync(applicationId, id);
            if (res is not null)
            {
                // The cache is filled under the record's uri, so a later FindByUriAsync for that
                // path can be served from it.
                string cacheKey = BuildCacheKey(applicationId, res.Uri);
                await _cacheService.Set(cacheKey, res);
            }
            return res;
        }

        public virtual async Task<UrlEntity?> FindByUriAsync(Guid applicationId, string uri)
        {
            var cacheKey = BuildCacheKey(applicationId, uri);
            // The key uses the uri exactly as given. On a cache miss, the repository lookup
            // supplies the value.
            return await _cacheService.GetOrCreate(cacheKey, async () =>
            {
                return await _urlMngRepository.FindByUriAsync(applicationId, uri);
            });
        }

        public virtual async Task<IEnumerable<UrlEntity>> FindByRelatedObjectIdAsync(Guid applicationId, string relatedObjectId)
        {
            return await _urlMngRepository.FindByRelatedObjectIdAsync(applicationId, relatedObjectId);
        }

        //always get the ok result
        public virtual async Task<UrlEntity?> FindByRelatedObjectIdAndResponseOkResultAsync(Guid applicationId, string relatedObjectId)
        {
            return await _urlMngRepository.FindByRelatedObjectIdAndResponseOkResultAsync(applicationId, relatedObjectId);
        }

        public virtual async Task<bool> IsUriAvailable(Guid applicationId, Guid? id, string uri)
        {
            // A uri with no record is available. It is taken when the caller supplies no id, and
            // otherwise it is available only if the record holding it has the caller's id. For
            // example, with the uri held by X, id X gives true, while id Y or null gives false.
            var exist = await FindByUriAsync(applicationId, uri);
            if (exist is null)
            {
                return true;
            }

            if (id is null || id == Guid.Empty)
            {
                return false;
            }

            return exist.Id == id;
        }

        public virtual async Task<UrlEntity?> SaveAsync(Guid applicationId, UrlEntity entity, RequestUser actor)
        {
            return (await SaveAsync(applicationId, new[] {entity}, actor)).FirstOrDefault();
        }

        public virtual async Task<IEnumerable<UrlEntity>> SaveAsync(Guid applicationId, IEnumerable<UrlEntity> entities, RequestUser actor)
        {
            foreach (var e in entities)
            {
                if (e.Id == Guid.Empty && !string.IsNullOrEmpty(e.Uri))
                {
                    // The Id is derived the same way as in UrlGenerator, so the repository finds
                    // an existing row by id instead of inserting a duplicate.
                    e.Id = GuidUtils.GenerateGuidFromString($"{applicationId}-{e.RelatedObj.ObjectId}-{e.Uri}");
                }
                var stored = await _urlMngRepository.FindAsync(applicationId, e.Id);
                if (stored is not null)
                {
                    // Both the previously stored uri and the incoming one are evicted, so a uri
                    // change leaves no stale entry under either key.
                    await InvalidCache(applicationId, stored.Uri);
                }
                await InvalidCache(applicationId, e.Uri);
            }

            // The actor's UserId becomes the tracking id for the created and modified stamps.
            return await _urlMngRepository.SaveAsync(applicationId, entities, actor.UserId);
        }

        public virtual async Task<UrlEntity?> DeleteAsync(Guid applicationId, Guid id, RequestUser actor)
        {
            var res = await _urlMngRepository.DeleteAsync(applicationId, id, actor.UserId);
            // The repository returns null for an unknown id, and in that case no cache entry is
            // touched.
            if (res is not null)
            {
                await InvalidCache(applicationId, res.Uri);
            }
            return res;
        }

        private string BuildCacheKey(Guid appId, string uri)
        {
            // The parts are joined with no separator, for example "galrevan-uri-" followed by the
            // GUID, then "/shop/item.html".
            return $"{CachePrefix}{appId}{uri}";
        }

        private async Task InvalidCache(Guid appId, string uri)
        {
            string cacheKey = BuildCacheKey(appId, uri);
            await _cacheService.Remove(cacheKey);
        }
    }
}
