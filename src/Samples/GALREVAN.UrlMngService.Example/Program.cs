/*
 * Runs the URL library from the command line, with settings read from appsettings.json beside the
 * binary. The library is registered, its context is switched to SQLite, and one root provider is
 * built. After the schema is ensured, each argument becomes a new Item whose generated OkResult
 * URI is kept in argument order. Then every entry of the configured application is listed and each
 * kept URI is resolved again. Every call runs through InScope, so scoped services live for one
 * call only, and state passes between calls only through the database or singletons.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Entities.Interfaces;
using GALREVAN.UrlMng.Business;
using GALREVAN.UrlMng.Business.Models;
using GALREVAN.UrlMng.Db;
using GALREVAN.UrlMng.Entities;
using GALREVAN.UrlMng.Stubs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.UrlMng.Example
{
    /// <summary>
    /// Only Id and Title are offered, so in the order the tests check (Uri, Name, Title, Code, Id)
    /// the slug comes from the Title.
    /// </summary>
    public class Item : IIdEntity, ITitleEntity
    {
        public Guid Id { get; set; }
        public string? Title { get; set; }
    }

    //does a host's part: registers the library, creates the schema, then generates a URL for each title given
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var configuration = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();
            var services = new ServiceCollection().AddSingleton<IConfiguration>(configuration);
            services.RegisterUrlMngComponents(configuration).UseUrlMngSqlite();
            using var provider = services.BuildServiceProvider();
            // Generation and listing pass this id explicitly, while the resolver calls below take
            // none; the tests show the resolver uses this same configured id.
            var applicationId = configuration.GetValue<Guid>("ApplicationIntegrationSettings:DefaultSetting:ApplicationId");
            var actor = new RequestUser() { UserId = Guid.NewGuid() };

            //one DI scope for each call, as a web host makes one for each request
            async Task<TResult> InScope<TService, TResult>(Func<TService, Task<TResult>> call) where TService : notnull
            {
                using var scope = provider.CreateScope();
                return await call(scope.ServiceProvider.GetRequiredService<TService>());
            }

            // Tables must exist before any generation; EnsureCreated leaves a database that
            // already has tables untouched, and its bool result is ignored.
            await InScope<UrlMngDataContext, bool>(db => db.Database.EnsureCreatedAsync());

            var uris = new string[args.Length];
            for (var i = 0; i < args.Length; i++)
            {
                var item = new Item() { Id = Guid.NewGuid(), Title = args[i] };
                var generated = await InScope<IUrlGenerator<object>, IEnumerable<IUrlEntity>>(
                    generator => generator.GenerateUrl(applicationId, item, "item", actor));
                // Single throws unless exactly one returned entry is OkResult; the tests show a
                // first generation for a new Id returns exactly one entry.
                uris[i] = generated.Single(x => x.ResponseType == "OkResult").Uri;
            }

            var page = await InScope<IUrlMngService, Pagination<UrlEntity>>(service => service.GetAllAsync(applicationId, new UrlQueryModel()));
            Console.WriteLine($"{page.TotalCount} URL entries:");
            foreach (var url in page.Items)
            {
                // "OkResult" and "Redirect" are both eight characters, so the -8 left alignment
                // keeps the URI column straight.
                Console.WriteLine($"  {url.ResponseType,-8} {url.Uri} ({url.RelatedObj.ObjectName})");
            }

            foreach (var uri in uris)
            {
                var found = await InScope<IUrlResolver, IUrlEntity?>(resolver => resolver.Find(uri));
                Console.WriteLine($"resolved {uri}: {found?.ResponseType ?? "not found"}");
            }
        }
    }
}
