/*
 * Stored URL entry: application id, URI, response type and description, plus the four audit fields
 * of ITrackingEntity. RelatedObj and MetadataContentObj are kept out of the mapping. Each one is
 * mirrored by a JSON string property, and the string property is what gets persisted. Reading a
 * string property serializes the current object, and writing it replaces the object.
 */
using GALREVAN.Framework.Entities;
using GALREVAN.Framework.Entities.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json;

namespace GALREVAN.UrlMng.Entities
{
    public class UrlEntity : IUrlEntity, ITrackingEntity
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public string Uri { get; set; } = string.Empty;
        public string ResponseType { get; set; } = string.Empty;
        public string? Description { get; set; }

        [NotMapped]
        public RelatedObj RelatedObj { get; set; } = new RelatedObj();

        //the stored column of RelatedObj
        public string RelatedObjJson
        {
            get => JsonSerializer.Serialize(RelatedObj);
            // A stored "null" deserializes to null and is replaced by an empty RelatedObj, so
            // RelatedObj is not null after this setter runs.
            set => RelatedObj = JsonSerializer.Deserialize<RelatedObj>(value) ?? new RelatedObj();
        }

        [NotMapped]
        public Dictionary<string, object>? MetadataContentObj { get; set; }

        //the stored column of MetadataContentObj
        public string? MetadataContent
        {
            get => MetadataContentObj is null ? null : JsonSerializer.Serialize(MetadataContentObj);
            // After a round trip the dictionary's values come back as JsonElement, not as the
            // types first put in.
            set => MetadataContentObj = value is null ? null : JsonSerializer.Deserialize<Dictionary<string, object>>(value);
        }

        public Guid CreatedByUserId { get; set; }
        public DateTime CreatedOnDate { get; set; }
        public Guid LastModifiedByUserId { get; set; }
        public DateTime LastModifiedOnDate { get; set; }
    }
}
