/*
 * Identifies the acting user passed to saves, deletes and URL generation.
 */
using System;

namespace GALREVAN.Framework.Business
{
    public class RequestUser
    {
        public Guid UserId { get; set; }
    }
}
