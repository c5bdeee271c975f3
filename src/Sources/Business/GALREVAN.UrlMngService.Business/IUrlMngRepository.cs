/*
 * Data-access contract for URL entries, in which every member takes an applicationId, so lookups,
 * counts and changes stay within one application. Unlike IUrlMngService it names the actor by a
 * bare Guid, offers CountAsync and a batch DeleteAsync over an id array, and has no
 * URI-availability check. Lookups for a single entry return null when nothing matches.
 */
using GALREVAN.Framework.Business;
using GALREVAN.UrlMng.Business.Models;
using GALREVAN.UrlMng.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Business
{
    public interface IUrlMngRepository
    {
        Task<int> CountAsync(Guid applicationId, UrlQueryModel queryModel);
        Task<Pagination<UrlEntity>> GetAllAsync(Guid applicationId, UrlQueryModel queryModel);
        Task<UrlEntity?> FindAsync(Guid applicationId, Guid id);
        Task<UrlEntity?> FindByUriAsync(Guid applicationId, string uri);
        Task<IEnumerable<UrlEntity>> FindByRelatedObjectIdAsync(Guid applicationId, string relatedObjectId);
        Task<UrlEntity?> FindByRelatedObjectIdAndResponseOkResultAsync(Guid applicationId, string relatedObjectId);
        Task<UrlEntity?> SaveAsync(Guid applicationId, UrlEntity entity, Guid actorId);
        Task<IEnumerable<UrlEntity>> SaveAsync(Guid applicationId, IEnumerable<UrlEntity> entities, Guid actorId);
        Task<UrlEntity?> DeleteAsync(Guid applicationId, Guid id, Guid actorId);
        Task<IEnumerable<UrlEntity>> DeleteAsync(Guid applicationId, Guid[] deleteIds, Guid actorId);
    }
}
