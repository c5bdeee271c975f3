/*
 * Holds the URL data context's connection string, empty by default.
 */
namespace GALREVAN.UrlMng.Db.Configs
{
    public class UrlMngDbSettings
    {
        public string ConnectionString { get; set; } = string.Empty;
    }
}
