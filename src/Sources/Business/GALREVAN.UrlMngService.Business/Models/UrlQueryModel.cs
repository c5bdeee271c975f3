/*
 * Filter, sort and paging options for listing URL entries. Each property is optional, and the date
 * bounds come in From/To pairs on the created and last-modified dates.
 */
using System;
using System.Collections.Generic;

namespace GALREVAN.UrlMng.Business.Models
{
    public class UrlQueryModel
    {
        public int? PageSize { get; set; }
        public int? CurrentPage { get; set; }
        //comma-separated fields, each with an optional leading "-" (descending)
        public string? Sort { get; set; }
        public Guid? Id { get; set; }
        public List<Guid>? ListId { get; set; }
        /// <summary>
        /// The tests show these terms match a URI regardless of case and also match a related
        /// object's id.
        /// </summary>
        public List<string>? ListTextSearch { get; set; }
        public string? FullTextSearch { get; set; }
        //the related object's type
        public string? Type { get; set; }
        public string? ResponseType { get; set; }
        public DateTime? FromLastModifiedOnDate { get; set; }
        public DateTime? ToLastModifiedOnDate { get; set; }
        public DateTime? FromCreatedOnDate { get; set; }
        public DateTime? ToCreatedOnDate { get; set; }
    }
}
