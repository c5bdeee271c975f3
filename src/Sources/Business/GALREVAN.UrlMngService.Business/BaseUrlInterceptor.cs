/*
 * Forwards an intercepted entity change to the injected URL generator, which builds and saves a
 * URL record for the updated entity under the type label held in ObjectType.
 */
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Entities.Interfaces;
using GALREVAN.Framework.Entities;
using GALREVAN.UrlMng.Entities;
using System;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Business
{
    public class BaseUrlInterceptor<T>
    {
        protected readonly IUrlMngService UrlMngService;
        protected readonly IUrlGenerator<T> UrlGenerator;
        protected string ObjectType { get; set; }

        public BaseUrlInterceptor(IUrlGenerator<T> urlGenerator, IUrlMngService urlMngService)
        {
            UrlGenerator = urlGenerator;
            UrlMngService = urlMngService;
            // nameof(T) yields the literal text "T" for every closed type, so subclasses that want
            // another label can overwrite ObjectType.
            ObjectType = nameof(T);
        }

        public virtual async Task Intercept(Guid applicationId, T oldEntity, T updatedEntity, RequestUser actor)
        {
            await UrlGenerator.GenerateUrl(applicationId, updatedEntity, ObjectType, actor);
        }
    }
}
