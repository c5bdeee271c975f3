/*
 * EF Core context exposing URL entries as one set; the database provider comes from options that
 * DI supplies.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.UrlMng.Entities;

namespace GALREVAN.UrlMng.Db
{
    public class UrlMngDataContext : DbContext
    {
        public UrlMngDataContext(DbContextOptions<UrlMngDataContext> options) : base(options)
        {
        }

        public DbSet<UrlEntity> UrlEntities { get; set; } = null!;
    }
}
