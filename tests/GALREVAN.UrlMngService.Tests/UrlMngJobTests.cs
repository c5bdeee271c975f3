/*
 * Integration tests for saving, lookup, listing, availability, deletion, generation, interception,
 * resolution, counting and the settings fallback. Each test instance builds its own provider over
 * a fresh temporary SQLite file, and its constructor creates the schema before any test body runs;
 * Dispose releases the provider. The helpers layer on each other: InScope resolves one service in
 * a fresh scope, Service narrows that to IUrlMngService, Save sends a batch through it, and Url
 * builds an unsaved entry. Since every call gets its own scope, one call passes state to the next
 * only through the database or singleton services.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Entities;
using GALREVAN.Framework.Entities.Interfaces;
using GALREVAN.UrlMng.Business;
using GALREVAN.UrlMng.Business.Models;
using GALREVAN.UrlMng.Db;
using GALREVAN.UrlMng.Db.Configs;
using GALREVAN.UrlMng.Entities;
using GALREVAN.UrlMng.Stubs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace GALREVAN.UrlMngService.Tests
{
    /// <summary>
    /// Implements all five read contracts so one type can exercise each source the generator may
    /// take a URI from; Id starts as a new Guid.
    /// </summary>
    public class Thing : IIdEntity, ICodeEntity, INameEntity, ITitleEntity, IUriEntity
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string? Code { get; set; }
        public string? Name { get; set; }
        public string? Title { get; set; }
        public string? Uri { get; set; }
    }

    //each job through RegisterUrlMngComponents, the SQLite stand-in and the real classes, one DI scope a call
    public class UrlMngJobTests : IDisposable
    {
        /// <summary>
        /// Static, so it is the same in every test; isolation comes from the separate database file
        /// each test instance creates.
        /// </summary>
        private static readonly Guid AppId = Guid.NewGuid();
        private readonly RequestUser _actor = new RequestUser() { UserId = Guid.NewGuid() };
        private readonly ServiceProvider _provider;

        public UrlMngJobTests()
        {
            // GetTempFileName creates an empty file with a unique name, and the "htm" extension is
            // why generated URIs below end in ".htm".
            _provider = BuildProvider(new Dictionary<string, string?>()
            {
                ["UrlMngDbSettings:ConnectionString"] = $"Data Source={Path.GetTempFileName()}",
                ["ApplicationIntegrationSettings:DefaultSetting:ApplicationId"] = AppId.ToString(),
                ["ApplicationIntegrationSettings:DefaultSetting:ApplicationSettings:UriExtension"] = "htm"
            });
            // A constructor cannot await, so it blocks; the empty file has no tables, so
            // EnsureCreated adds them.
            InScope<UrlMngDataContext, bool>(db => db.Database.EnsureCreatedAsync()).Wait();
        }

        public void Dispose()
        {
            _provider.Dispose();
        }

        private static ServiceProvider BuildProvider(Dictionary<string, string?> settings)
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
            var services = new ServiceCollection().AddSingleton<IConfiguration>(configuration);
            // UseUrlMngSqlite must come after registration, because it removes the context's
            // earlier option configurations before adding SQLite.
            services.RegisterUrlMngComponents(configuration).UseUrlMngSqlite();
            return services.BuildServiceProvider();
        }

        /// <summary>
        /// A fresh scope per call gives each call its own scoped services, such as its own data
        /// context.
        /// </summary>
        private async Task<TResult> InScope<TService, TResult>(Func<TService, Task<TResult>> call) where TService : notnull
        {
            using var scope = _provider.CreateScope();
            return await call(scope.ServiceProvider.GetRequiredService<TService>());
        }

        private Task<TResult> Service<TResult>(Func<IUrlMngService, Task<TResult>> call)
        {
            return InScope(call);
        }

        private Task<IEnumerable<UrlEntity>> Save(params UrlEntity[] entities)
        {
            return Service(s => s.SaveAsync(AppId, entities, _actor));
        }

        /// <summary>
        /// Id stays unset, so the save assigns one, which the first test checks is not Guid.Empty.
        /// </summary>
        private static UrlEntity Url(string uri, string objectId, string responseType = "OkResult")
        {
            return new UrlEntity() { Uri = uri, ResponseType = responseType, RelatedObj = new RelatedObj() { ObjectId = objectId, ObjectType = "product" } };
        }

        [Fact]
        public async Task SaveAndFind_ById_AndByUri_UnderItsApplicationOnly()
        {
            // One entry goes in, so Single expects exactly one back.
            var saved = (await Save(Url("/shirt.html", "obj-1"))).Single();

            var byId = await Service(s => s.FindAsync(AppId, saved.Id));
            var byUri = await Service(s => s.FindByUriAsync(AppId, "/shirt.html"));
            // A random application id must not see the entry, even with the same URI.
            var otherApp = await Service(s => s.FindByUriAsync(Guid.NewGuid(), "/shirt.html"));

            Assert.NotEqual(Guid.Empty, saved.Id);
            Assert.Equal("obj-1", byId!.RelatedObj.ObjectId);
            Assert.Equal(_actor.UserId, byId.CreatedByUserId);
            Assert.Equal(saved.Id, byUri!.Id);
            Assert.Null(otherApp);

            //a changed URI no longer answers from the cache under the old one
            await Save(new UrlEntity() { Id = saved.Id, Uri = "/tee.html", ResponseType = "OkResult", RelatedObj = saved.RelatedObj });
            // The save reused saved.Id, so it updated the same entry, and the old URI must no
            // longer be found.
            Assert.Null(await Service(s => s.FindByUriAsync(AppId, "/shirt.html")));
        }

        [Fact]
        public async Task GetAll_Filters_Pages_AndSorts()
        {
            // Three entries, of which only /b.html is a Redirect.
            await Save(Url("/a.html", "obj-a"), Url("/b.html", "obj-b", "Redirect"), Url("/c.html", "obj-c"));

            // The filter leaves /a.html and /c.html, and "uri" sorts them ascending.
            var ok = await Service(s => s.GetAllAsync(AppId, new UrlQueryModel() { ResponseType = "OkResult", Sort = "uri" }));
            // "-uri" orders c, b, a; page 2 of size 1 skips c and returns b, while TotalCount
            // stays 3.
            var page = await Service(s => s.GetAllAsync(AppId, new UrlQueryModel() { Sort = "-uri", PageSize = 1, CurrentPage = 2 }));
            // "B.HTML" must match /b.html despite its case and "obj-c" matches by object id; the
            // result order is not fixed, so the assertion sorts.
            var searched = await Service(s => s.GetAllAsync(AppId, new UrlQueryModel() { ListTextSearch = new List<string>() { "B.HTML", "obj-c" } }));

            Assert.Equal(new[] { "/a.html", "/c.html" }, ok.Items.Select(x => x.Uri));
            Assert.Equal(3, page.TotalCount);
            Assert.Equal("/b.html", page.Items.Single().Uri);
            Assert.Equal(new[] { "/b.html", "/c.html" }, searched.Items.Select(x => x.Uri).OrderBy(x => x));
        }

        [Fact]
        public async Task FindByRelatedObject_ListsAllItsEntries_AndItsOkOne()
        {
            // obj-1 owns a Redirect and an OkResult entry, and obj-2 is there to be excluded.
            await Save(Url("/old.html", "obj-1", "Redirect"), Url("/new.html", "obj-1"), Url("/other.html", "obj-2"));

            var all = await Service(s => s.FindByRelatedObjectIdAsync(AppId, "obj-1"));
            var ok = await Service(s => s.FindByRelatedObjectIdAndResponseOkResultAsync(AppId, "obj-1"));

            Assert.Equal(new[] { "/new.html", "/old.html" }, all.Select(x => x.Uri).OrderBy(x => x));
            Assert.Equal("/new.html", ok!.Uri);
        }

        [Fact]
        public async Task IsUriAvailable_WhenFree_TakenByAnother_OrTakenBySameEntry()
        {
            var saved = (await Save(Url("/taken.html", "obj-1"))).Single();

            Assert.True(await Service(s => s.IsUriAvailable(AppId, null, "/free.html")));
            Assert.False(await Service(s => s.IsUriAvailable(AppId, null, "/taken.html")));
            // A different id still collides, because the URI belongs to saved.
            Assert.False(await Service(s => s.IsUriAvailable(AppId, Guid.NewGuid(), "/taken.html")));
            // An entry keeping its own URI does not conflict with itself.
            Assert.True(await Service(s => s.IsUriAvailable(AppId, saved.Id, "/taken.html")));
        }

        [Fact]
        public async Task Delete_RemovesTheEntry_AndItsCachedUri()
        {
            var saved = (await Save(Url("/gone.html", "obj-1"))).Single();
            // Looking the URI up first means deletion must also drop anything that lookup cached.
            Assert.NotNull(await Service(s => s.FindByUriAsync(AppId, "/gone.html")));

            var deleted = await Service(s => s.DeleteAsync(AppId, saved.Id, _actor));

            Assert.Equal(saved.Id, deleted!.Id);
            Assert.Null(await Service(s => s.FindByUriAsync(AppId, "/gone.html")));
        }

        [Fact]
        public async Task GenerateUrl_SavesTheSlug_AndTurnsTheOldUriIntoARedirectAfterARename()
        {
            // Name outranks Title, Code and Id here; ConvertToUrl gives "Ao-Thun-Dep", expected as
            // "/ao-thun-dep.htm" with a leading slash, lower case and the configured extension.
            var item = new Thing() { Name = "Áo Thun Đẹp" };

            var first = await InScope<IUrlGenerator<object>, IEnumerable<IUrlEntity>>(g => g.GenerateUrl(AppId, item, "product", _actor));
            // Renaming the same object (same Id) must yield two entries: the new OkResult one and
            // the old URI turned into a Redirect.
            item.Name = "Áo Thun Mới";
            var second = await InScope<IUrlGenerator<object>, IEnumerable<IUrlEntity>>(g => g.GenerateUrl(AppId, item, "product", _actor));
            // The related object id is the Thing's Id in string form.
            var ok = await Service(s => s.FindByRelatedObjectIdAndResponseOkResultAsync(AppId, item.Id.ToString()));
            var old = await Service(s => s.FindByUriAsync(AppId, "/ao-thun-dep.htm"));

            Assert.Equal("/ao-thun-dep.htm", first.Single().Uri);
            Assert.Equal(2, second.Count());
            Assert.Equal("/ao-thun-moi.htm", ok!.Uri);
            Assert.Equal("Redirect", old!.ResponseType);
            Assert.Equal("Áo Thun Mới", ok.RelatedObj.ObjectName);
        }

        [Fact]
        public void GenerateUri_TakesUri_ThenName_ThenTitle_ThenCode_ThenId()
        {
            using var scope = _provider.CreateScope();
            var generator = scope.ServiceProvider.GetRequiredService<IUrlGenerator<object>>();
            var idOnly = new Thing();

            // Uri wins over Name and Title, and its slash is kept while its letters are
            // lower-cased.
            Assert.Equal("/shop/shirt.htm", generator.GenerateUri("product", new Thing() { Uri = "Shop/Shirt", Name = "n", Title = "t" }));
            Assert.Equal("/the-name.htm", generator.GenerateUri("product", new Thing() { Name = "The Name", Title = "t", Code = "c" }));
            Assert.Equal("/the-title.htm", generator.GenerateUri("product", new Thing() { Title = "The Title", Code = "c" }));
            Assert.Equal("/sku-01.htm", generator.GenerateUri("product", new Thing() { Code = "SKU 01" }));
            // With nothing else set, the URI is the Guid's string form.
            Assert.Equal($"/{idOnly.Id}.htm", generator.GenerateUri("product", idOnly));
        }

        [Fact]
        public async Task Intercept_GeneratesTheUpdatedEntitysUrl()
        {
            var old = new Thing() { Name = "Before" };
            var updated = new Thing() { Id = old.Id, Name = "After" };
            using (var scope = _provider.CreateScope())
            {
                // Built by hand from the scope's generator and service; old and updated share an
                // Id, so the updated Name drives the URI.
                var interceptor = new BaseUrlInterceptor<object>(scope.ServiceProvider.GetRequiredService<IUrlGenerator<object>>(), scope.ServiceProvider.GetRequiredService<IUrlMngService>());
                await interceptor.Intercept(AppId, old, updated, _actor);
            }

            // Read in a new scope after the interceptor's scope is disposed, so the entry must be
            // in the database.
            var found = await Service(s => s.FindByUriAsync(AppId, "/after.htm"));

            Assert.Equal(updated.Id.ToString(), found!.RelatedObj.ObjectId);
        }

        [Fact]
        public async Task Resolver_FindsASavedUri_UnderTheConfiguredApplication()
        {
            await Save(Url("/found.html", "obj-1"));

            // Find takes no application id, yet it must find the entry saved under AppId from
            // configuration, with or without a context.
            Assert.NotNull(await InScope<IUrlResolver, IUrlEntity?>(r => r.Find("/found.html")));
            Assert.NotNull(await InScope<IUrlResolver, IUrlEntity?>(r => r.Find("/found.html", null)));
            Assert.Null(await InScope<IUrlResolver, IUrlEntity?>(r => r.Find("/missing.html")));
        }

        [Fact]
        public async Task Repository_CountsTheMatches()
        {
            // Calls the repository directly, which takes the actor as a bare Guid.
            await InScope<IUrlMngRepository, IEnumerable<UrlEntity>>(r => r.SaveAsync(AppId, new[] { Url("/a.html", "obj-a"), Url("/b.html", "obj-b", "Redirect") }, _actor.UserId));

            Assert.Equal(2, await InScope<IUrlMngRepository, int>(r => r.CountAsync(AppId, new UrlQueryModel())));
            Assert.Equal(1, await InScope<IUrlMngRepository, int>(r => r.CountAsync(AppId, new UrlQueryModel() { ResponseType = "Redirect" })));
            // A random application sees none of the entries.
            Assert.Equal(0, await InScope<IUrlMngRepository, int>(r => r.CountAsync(Guid.NewGuid(), new UrlQueryModel())));
        }

        [Fact]
        public void Settings_FallBackFromUrlMngDbSettingsToDbSettings()
        {
            // These providers never open a database; only the bound settings are read, with
            // DbSettings used when UrlMngDbSettings is absent.
            using var fallback = BuildProvider(new Dictionary<string, string?>() { ["DbSettings:ConnectionString"] = "Data Source=shared.db" });
            using var own = BuildProvider(new Dictionary<string, string?>()
            {
                ["UrlMngDbSettings:ConnectionString"] = "Data Source=urlmng.db",
                ["DbSettings:ConnectionString"] = "Data Source=shared.db"
            });

            Assert.Equal("Data Source=shared.db", fallback.GetRequiredService<UrlMngDbSettings>().ConnectionString);
            Assert.Equal("Data Source=urlmng.db", own.GetRequiredService<UrlMngDbSettings>().ConnectionString);
        }
    }
}
