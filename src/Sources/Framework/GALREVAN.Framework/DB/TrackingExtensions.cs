/*
 * Stamps audit fields with the acting user and the UTC time. CreateTracking sets only the created
 * pair and UpdateTracking only the last-modified pair, so a new entity needs both for all four
 * fields to be set.
 */
using GALREVAN.Framework.Entities.Interfaces;
using System;

namespace GALREVAN.Framework.DB
{
    public static class TrackingExtensions
    {
        public static void CreateTracking(this ITrackingEntity entity, Guid actorId)
        {
            entity.CreatedByUserId = actorId;
            entity.CreatedOnDate = DateTime.UtcNow;
        }

        public static void UpdateTracking(this ITrackingEntity entity, Guid actorId)
        {
            entity.LastModifiedByUserId = actorId;
            entity.LastModifiedOnDate = DateTime.UtcNow;
        }
    }
}
