/*
 * Describes the object a URL belongs to; UrlEntity persists it as JSON.
 */
namespace GALREVAN.Framework.Entities
{
    public class RelatedObj
    {
        public string? ObjectType { get; set; }
        public string? ObjectId { get; set; }
        public string? ObjectCode { get; set; }
        public string? ObjectName { get; set; }
    }
}
