/*
 * Data access for UrlEntity rows through the EF Core context, with every query limited to one
 * application id. The single-row and related-object lookups read without change tracking.
 * BuildQuery combines the optional filters used by CountAsync and GetAllAsync. SaveAsync inserts
 * or updates each entity, matching first by id and then by uri, and commits the whole batch with
 * one SaveChangesAsync call. DeleteAsync removes the ids it finds and also commits once.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.DB;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.UrlMng.Business.Models;
using GALREVAN.UrlMng.Db;
using GALREVAN.UrlMng.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Business
{
    public class UrlMngRepository : IUrlMngRepository
    {
        private readonly UrlMngDataContext _dbContext;
        public UrlMngRepository(UrlMngDataContext dbContext)
        {
            _dbContext = dbContext;
        }

        public virtual Task<int> CountAsync(Guid applicationId, UrlQueryModel queryModel)
        {
            return BuildQuery(applicationId, queryModel).CountAsync();
        }

        public virtual async Task<Pagination<UrlEntity>> GetAllAsync(Guid applicationId, UrlQueryModel queryModel)
        {
            // Page size defaults to 20 and page to 1, and these defaults are written back into the
            // caller's query model.
            queryModel.PageSize ??= 20;
            queryModel.CurrentPage ??= 1;
            queryModel.Sort = queryModel.Sort.FormatSortInput();
            var qData = BuildQuery(applicationId, queryModel);

            var sortStr = string.Empty;
            // When the sort is empty or "-LastModifiedOnDate", rows are ordered newest-modified
            // first, and an empty sort string is passed to paging. Any other sort string is handed
            // to GetPagedOrderAsync to apply.
            if (string.IsNullOrWhiteSpace(queryModel.Sort) || queryModel.Sort.Equals("-LastModifiedOnDate"))
            {
                qData = qData.OrderByDescending(x => x.LastModifiedOnDate);
            }
            else
            {
                sortStr = queryModel.Sort;
            }

            return await qData.GetPagedOrderAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, sortStr);
        }

        public virtual async Task<UrlEntity?> FindAsync(Guid applicationId, Guid id)
        {
            // Entities come back detached, which is why SaveAsync calls Update to attach a row
            // before changing it.
            return await _dbContext.UrlEntities.AsNoTracking()
                .FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        public virtual async Task<UrlEntity?> FindByUriAsync(Guid applicationId, string uri)
        {
            return await _dbContext.UrlEntities.AsNoTracking()
                .FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Uri == uri);
        }

        public virtual async Task<IEnumerable<UrlEntity>> FindByRelatedObjectIdAsync(Guid applicationId, string relatedObjectId)
        {
            // This is a substring test on the JSON text, so it returns every row whose
            // related-object JSON contains the id string anywhere.
            return await _dbContext.UrlEntities.AsNoTracking()
                .Where(x => x.ApplicationId == applicationId && x.RelatedObjJson.Contains(relatedObjectId))
                .ToListAsync();
        }

        //always get the ok result
        public virtual async Task<UrlEntity?> FindByRelatedObjectIdAndResponseOkResultAsync(Guid applicationId, string relatedObjectId)
        {
            // No ordering is applied, so when several OkResult rows match, the database decides
            // which one is returned.
            return await _dbContext.UrlEntities.AsNoTracking()
                .Where(x => x.ApplicationId == applicationId&& x.RelatedObjJson.Contains(relatedObjectId) && x.ResponseType== "OkResult")
                .FirstOrDefaultAsync();
        }

        public virtual async Task<UrlEntity?> SaveAsync(Guid applicationId, UrlEntity entity, Guid actorId)
        {
            // Each input entity adds one element to the batch result, so this returns the single
            // saved entity.
            return (await SaveAsync(applicationId, new[] { entity }, actorId)).FirstOrDefault();
        }

        public virtual async Task<IEnumerable<UrlEntity>> SaveAsync(Guid applicationId, IEnumerable<UrlEntity> entities, Guid actorId)
        {
            var updated = new List<UrlEntity>();
            // An empty Id gets a fresh GUID and skips the id lookup. Otherwise the row is looked
            // up by id within the application.
            foreach (var e in entities)
            {
                UrlEntity? exist = null;
                if (e.Id == Guid.Empty)
                {
                    e.Id = Guid.NewGuid();
                }
                else
                {
                    exist = await FindAsync(applicationId, e.Id);
                }

                // The uri lookup runs only when the id lookup found nothing. A new entity whose
                // uri is already stored therefore updates that row and keeps the row's own Id.
                if (exist is null && !string.IsNullOrEmpty(e.Uri))
                {
                    exist = await FindByUriAsync(applicationId, e.Uri);
                }

                if (exist is null)
                {
                    // Inserts take the application id and set both creation and modification
                    // tracking for the actor.
                    e.ApplicationId = applicationId;
                    e.CreateTracking(actorId);
                    e.UpdateTracking(actorId);
                    _dbContext.UrlEntities.Add(e);
                    updated.Add(e);
                }
                else
                {
                    // Updates copy only these fields and the modification tracking. ApplicationId,
                    // Id and creation tracking stay as stored, and the returned item is the stored
                    // instance, not the input.
                    exist.Uri = e.Uri;
                    exist.ResponseType = e.ResponseType;
                    exist.MetadataContentObj = e.MetadataContentObj;
                    exist.RelatedObj = e.RelatedObj;
                    exist.Description = e.Description;
                    exist.UpdateTracking(actorId);
                    _dbContext.UrlEntities.Update(exist);
                    updated.Add(exist);
                }
            }

            // Nothing is written until this single call, which commits every insert and update in
            // the batch together.
            await _dbContext.SaveChangesAsync();
            return updated;
        }

        public virtual async Task<UrlEntity?> DeleteAsync(Guid applicationId, Guid id, Guid actorId)
        {
            // Returns null when the id was not found.
            return (await DeleteAsync(applicationId, new Guid[] { id }, actorId)).FirstOrDefault();
        }

        public virtual async Task<IEnumerable<UrlEntity>> DeleteAsync(Guid applicationId, Guid[] deleteIds, Guid actorId)
        {
            var lstExist = new List<UrlEntity>();
            // Ids with no matching row are skipped, so the result lists only the rows actually
            // removed.
            foreach (var deleteId in deleteIds)
            {
                UrlEntity? exist = await FindAsync(applicationId, deleteId);
                if (exist is not null)
                {
                    _dbContext.UrlEntities.Remove(exist);
                    lstExist.Add(exist);
                }
            }

            await _dbContext.SaveChangesAsync();
            return lstExist;
        }

        /// <summary>
        /// Every filter present narrows the query with AND. Only the ListTextSearch terms are
        /// combined with each other by OR.
        /// </summary>
        private IQueryable<UrlEntity> BuildQuery(Guid applicationId, UrlQueryModel queryModel)
        {
            var qData = _dbContext.UrlEntities.Where(x => x.ApplicationId == applicationId);
            if (queryModel.Id.HasValue)
            {
                qData = qData.Where(x => x.Id == queryModel.Id.Value);
            }
            if (queryModel.ListId is not null && queryModel.ListId.Any())
            {
                qData = qData.Where(x => queryModel.ListId.Contains(x.Id));
            }
            if (queryModel.ListTextSearch != null && queryModel.ListTextSearch.Any())
            {
                var predicate = LinqKit.PredicateBuilder.New<UrlEntity>();
                foreach (var ts in queryModel.ListTextSearch)
                {
                    // Each term is lowercased and matched against Uri or RelatedObjJson. For
                    // example, ["shoe","Hat"] keeps rows containing "shoe" or "hat" in either
                    // column.
                    predicate = predicate.Or(p => p.Uri.Contains(ts.ToLower()) || p.RelatedObjJson.Contains(ts.ToLower()));
                }

                qData = qData.Where(predicate);
            }

            if (!string.IsNullOrWhiteSpace(queryModel.FullTextSearch))
            {
                // The search text is lowercased to match the lowercase uris that GenerateUri
                // produces.
                var textSearch = queryModel.FullTextSearch.ToLower();
                qData = qData.Where(x => x.Uri.Contains(textSearch));
            }
            if (!string.IsNullOrWhiteSpace(queryModel.Type))
            {
                // Type is matched by containment in the related-object JSON, not against a
                // dedicated column.
                qData = qData.Where(x => x.RelatedObjJson.Contains(queryModel.Type));
            }
            if (!string.IsNullOrWhiteSpace(queryModel.ResponseType))
            {
                qData = qData.Where(x => x.ResponseType == queryModel.ResponseType);
            }

            // Both date ranges include their bounds at each end.
            if (queryModel.FromLastModifiedOnDate.HasValue)
            {
                qData = qData.Where(x => x.LastModifiedOnDate >= queryModel.FromLastModifiedOnDate.Value);
            }

            if (queryModel.ToLastModifiedOnDate.HasValue)
            {
                qData = qData.Where(x => x.LastModifiedOnDate <= queryModel.ToLastModifiedOnDate.Value);
            }

            if (queryModel.FromCreatedOnDate.HasValue)
            {
                qData = qData.Where(x => x.CreatedOnDate >= queryModel.FromCreatedOnDate.Value);
            }

            if (queryModel.ToCreatedOnDate.HasValue)
            {
                qData = qData.Where(x => x.CreatedOnDate <= queryModel.ToCreatedOnDate.Value);
            }

            return qData;
        }
       
    }
}
