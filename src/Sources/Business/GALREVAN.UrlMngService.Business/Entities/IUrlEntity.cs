/*
 * Read-only view of a URL entry, returned by generation and resolution without exposing setters or
 * audit fields.
 */
using GALREVAN.Framework.Entities;
using System;
using System.Collections.Generic;

namespace GALREVAN.UrlMng.Entities
{
    public interface IUrlEntity
    {
        Guid Id { get; }
        string Uri { get; }
        //"OkResult" or "Redirect"
        string ResponseType { get; }
        string? Description { get; }
        RelatedObj RelatedObj { get; }
        Dictionary<string, object>? MetadataContentObj { get; }
    }
}
