/*
 * Business-level contract over URL entries, scoped by applicationId like the repository but taking
 * the actor as a RequestUser.
 */
using GALREVAN.Framework.Business;
using GALREVAN.UrlMng.Business.Models;
using GALREVAN.UrlMng.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Business
{
    public interface IUrlMngService
    {
        Task<Pagination<UrlEntity>> GetAllAsync(Guid applicationId, UrlQueryModel queryModel);
        Task<UrlEntity?> FindAsync(Guid applicationId, Guid id);
        Task<UrlEntity?> FindByUriAsync(Guid applicationId, string uri);
        Task<IEnumerable<UrlEntity>> FindByRelatedObjectIdAsync(Guid applicationId, string relatedObjectId);
        Task<UrlEntity?> FindByRelatedObjectIdAndResponseOkResultAsync(Guid applicationId, string relatedObjectId);
        /// <summary>
        /// The tests expect true for an unused URI, false when another entry holds it (id null or
        /// different), and true when id is that entry's own.
        /// </summary>
        Task<bool> IsUriAvailable(Guid applicationId, Guid? id, string uri);
        Task<UrlEntity?> SaveAsync(Guid applicationId, UrlEntity entity, RequestUser actor);
        Task<IEnumerable<UrlEntity>> SaveAsync(Guid applicationId, IEnumerable<UrlEntity> entities, RequestUser actor);
        Task<UrlEntity?> DeleteAsync(Guid applicationId, Guid id, RequestUser actor);
    }
}
