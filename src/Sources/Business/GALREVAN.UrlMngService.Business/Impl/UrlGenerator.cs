/*
 * Builds a URL record for an entity from the identity interfaces it implements, saves it, and
 * turns that object's earlier URLs into redirects. GenerateUri derives the path, and GenerateUrl
 * fills a RelatedObj from the id, code, name or title. GenerateUrl then gives the record a
 * deterministic Id and loads the object's existing URLs through IUrlMngService. It saves the
 * redirects and the new record in one SaveAsync call. AddRelatedObjectInfo is an empty hook that
 * runs between building the path and computing the Id.
 */
using Microsoft.Extensions.Configuration;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Entities;
using GALREVAN.Framework.Entities.Interfaces;
using GALREVAN.UrlMng.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Business
{
    public class UrlGenerator<T>: IUrlGenerator<T>
    {
        private readonly IUrlMngService _urlMngService;
        private readonly IConfiguration _configuration;

        public UrlGenerator(IUrlMngService urlMngService, IConfiguration configuration)
        {
            _urlMngService = urlMngService;
            _configuration = configuration;
        }

        public Task<IEnumerable<IUrlEntity>> GenerateUrl(Guid applicationId, T baseObject, RequestUser actor)
        {
            // nameof(baseObject) is the literal "baseObject", so this overload always stores that
            // text as the object type.
            return GenerateUrl(applicationId, baseObject, nameof(baseObject), actor);
        }

        public async Task<IEnumerable<IUrlEntity>> GenerateUrl(Guid applicationId, T baseObject, string objectType,
            RequestUser actor)
        {
            var relatedObjInfo = new RelatedObj()
            {
                ObjectType = objectType
            };
            if (baseObject is IIdEntity idEntity)
            {
                relatedObjInfo.ObjectId = idEntity.Id.ToString();
            }

            if (baseObject is ICodeEntity codeEntity)
            {
                relatedObjInfo.ObjectCode = codeEntity.Code;
            }

            // Name takes priority over Title for ObjectName, and Title is used only when the
            // entity has no name interface.
            if (baseObject is INameEntity nameable)
            {
                relatedObjInfo.ObjectName = nameable.Name;
            }
            else if (baseObject is ITitleEntity titleEntity)
            {
                relatedObjInfo.ObjectName = titleEntity.Title;
            }

            // The path is fixed before the hook runs, so the hook cannot change the uri. It can
            // change ObjectId, which the Id below is built from.
            var urlString = GenerateUri(objectType, baseObject);
            AddRelatedObjectInfo(baseObject, relatedObjInfo);

            // The Id is hashed from "{applicationId}-{ObjectId}-{uri}", so regenerating the same
            // object and path gives the same Id, and the repository updates that row instead of
            // inserting one. A null ObjectId becomes empty text in the string.
            UrlEntity? url = new UrlEntity()
            {
                Id = GuidUtils.GenerateGuidFromString($"{applicationId}-{relatedObjInfo.ObjectId}-{urlString}"),
                Uri = urlString,
                ResponseType = "OkResult",
                RelatedObj = relatedObjInfo
            };

            var payload = new List<UrlEntity>();
            if (url is not null)
            {
                IEnumerable<UrlEntity>? oldUrls = null;
                // Without an ObjectId, no earlier URLs are looked up, and only the new record is
                // saved.
                if (!string.IsNullOrEmpty(relatedObjInfo.ObjectId))
                {
                    // The repository matches this id by text containment in each row's
                    // related-object JSON.
                    oldUrls = await _urlMngService.FindByRelatedObjectIdAsync(applicationId, relatedObjInfo.ObjectId);
                    if (oldUrls is not null && oldUrls.Any())
                    {
                        foreach (var oldUrl in oldUrls)
                        {
                            // A previous record whose Uri equals the new one is not redirected,
                            // because the new record has the same Id and overwrites it.
                            if (oldUrl is not null && oldUrl.Uri != url.Uri)
                            {
                                oldUrl.ResponseType = "Redirect";
                                oldUrl.Description = "Interceptor update to redirect";
                                payload.Add(oldUrl);
                            }
                        }
                    }
                }

                url.Description = "Interceptor generator";
                payload.Add(url);
            }

            IEnumerable<UrlEntity> updated = new List<UrlEntity>();
            if (payload.Any())
            {
                updated = await _urlMngService.SaveAsync(applicationId, payload, actor);
            }

            return updated;
        }

        /// <summary>
        /// Uses the first non-empty source, in the order Uri, Name, Title, Code, then Id, and
        /// passes Name, Title and Code through Utils.ConvertToUrl. For example, Uri "/Shop/Item"
        /// becomes "/shop/item", then "/shop/item.html" with the default extension. If no source
        /// applies, the result is "/.html".
        /// </summary>
        public virtual string GenerateUri(string objectType, T baseObject)
        {
            string urlString = string.Empty;
            if (baseObject is IUriEntity entity && !string.IsNullOrEmpty(entity.Uri))
            {
                urlString = entity.Uri.ToLower();
            }
            else if (baseObject is INameEntity nameable && !string.IsNullOrEmpty(nameable.Name))
            {
                urlString = Utils.ConvertToUrl(nameable.Name).ToLower();
            }
            else if (baseObject is ITitleEntity titleEntity && !string.IsNullOrEmpty(titleEntity.Title))
            {
                urlString = Utils.ConvertToUrl(titleEntity.Title).ToLower();
            }
            else if (baseObject is ICodeEntity codeEntity && !string.IsNullOrEmpty(codeEntity.Code))
            {
                urlString = Utils.ConvertToUrl(codeEntity.Code).ToLower();
            }
            else if (baseObject is IIdEntity idEntity)
            {
                urlString = idEntity.Id.ToString();
            }

            if (!urlString.StartsWith("/"))
            {
                urlString = "/" + urlString;
            }

            // A missing or empty setting falls back to the "html" extension.
            var uriEx = _configuration["ApplicationIntegrationSettings:DefaultSetting:ApplicationSettings:UriExtension"];
            if (string.IsNullOrEmpty(uriEx))
            {
                uriEx = "html";
            }

            if (!urlString.EndsWith($".{uriEx}"))
            {
                urlString = $"{urlString}.{uriEx}";
            }

            // The final lowercasing also normalises the case of a configured extension.
            urlString = urlString.ToLower();

            return urlString;
        }

        /// <summary>
        /// Empty by default. Overrides can add fields to relatedObj, and any ObjectId they set
        /// feeds the Id hash.
        /// </summary>
        protected virtual void AddRelatedObjectInfo(T baseObject, RelatedObj relatedObj)
        {

        }

    }
}
