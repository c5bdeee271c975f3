/*
 * Registers the URL management stack: the cache components, the database settings, a pooled SQL
 * Server context, and the scoped repository, service, resolver and generator.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.Cache.Integrations;
using GALREVAN.UrlMng.Business;
using GALREVAN.UrlMng.Db;
using GALREVAN.UrlMng.Db.Configs;

namespace GALREVAN.UrlMng.Business
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection RegisterUrlMngComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.RegisterCacheComponents(configuration);

            //add urlmng settings
            var dbSettings = configuration.GetSection("UrlMngDbSettings").Get<UrlMngDbSettings>();
            // When the UrlMngDbSettings section is missing or has no connection string, the shared
            // DbSettings section is used instead.
            if (dbSettings is null || string.IsNullOrWhiteSpace(dbSettings.ConnectionString))
            {
                dbSettings = configuration.GetSection("DbSettings").Get<UrlMngDbSettings>();
            }

            // This settings instance is registered as a singleton and is also captured by the
            // context options below.
            services.AddSingleton(typeof(UrlMngDbSettings), dbSettings);

            //create the Db context
            services.AddDbContextPool<UrlMngDataContext>(x =>
            {
                // The trailing 1024 sets the context pool size.
                x.UseSqlServer(dbSettings.ConnectionString);
            }, 1024);

            //add the service dependency injection
            services.AddScoped<IUrlMngRepository, UrlMngRepository>();
            services.AddScoped<IUrlMngService, UrlMngService>();
            services.AddScoped<IUrlResolver, UrlResolver>();
            // Only the generator closed over object is registered, so any other entity type needs
            // its own registration.
            services.AddScoped<IUrlGenerator<object>, UrlGenerator<object>>();

            return services;
        }
    }
}
