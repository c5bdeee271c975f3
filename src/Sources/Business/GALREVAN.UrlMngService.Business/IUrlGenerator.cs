/*
 * Declares how a URI path is built from an object of type T, and how URL entries for it are
 * produced under an application for an actor.
 */
using GALREVAN.Framework.Business;
using GALREVAN.UrlMng.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Business
{
    public interface IUrlGenerator<T>
    {
        Task<IEnumerable<IUrlEntity>> GenerateUrl(Guid applicationId, T baseObject, RequestUser actor);
        Task<IEnumerable<IUrlEntity>> GenerateUrl(Guid applicationId, T baseObject, string objectType, RequestUser actor);
        string GenerateUri(string objectType, T baseObject);
    }
}
