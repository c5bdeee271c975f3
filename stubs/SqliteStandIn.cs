// Stand-in, not part of the library: SQL Server cannot run on these machines, so the example and the
// tests call this after RegisterUrlMngComponents to point UrlMngDataContext at SQLite (EF Core's own
// provider) on the registered UrlMngDbSettings' connection string. A real host keeps SQL Server.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using GALREVAN.UrlMng.Db;
using GALREVAN.UrlMng.Db.Configs;

namespace GALREVAN.UrlMng.Stubs
{
    public static class SqliteStandIn
    {
        public static IServiceCollection UseUrlMngSqlite(this IServiceCollection services)
        {
            services.RemoveAll<IDbContextOptionsConfiguration<UrlMngDataContext>>();
            return services.ConfigureDbContext<UrlMngDataContext>((provider, x) =>
                x.UseSqlite(provider.GetRequiredService<UrlMngDbSettings>().ConnectionString));
        }
    }
}
