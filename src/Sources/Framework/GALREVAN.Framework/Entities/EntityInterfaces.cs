/*
 * Small read contracts for Id, Code, Name, Title and Uri, letting one object expose whichever it
 * has; ITrackingEntity alone has setters.
 */
using System;

namespace GALREVAN.Framework.Entities.Interfaces
{
    public interface IIdEntity
    {
        Guid Id { get; }
    }

    public interface ICodeEntity
    {
        string? Code { get; }
    }

    public interface INameEntity
    {
        string? Name { get; }
    }

    public interface ITitleEntity
    {
        string? Title { get; }
    }

    public interface IUriEntity
    {
        string? Uri { get; }
    }

    public interface ITrackingEntity
    {
        Guid CreatedByUserId { get; set; }
        DateTime CreatedOnDate { get; set; }
        Guid LastModifiedByUserId { get; set; }
        DateTime LastModifiedOnDate { get; set; }
    }
}
