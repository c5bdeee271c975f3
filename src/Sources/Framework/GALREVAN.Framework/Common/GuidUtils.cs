/*
 * Maps text to a Guid deterministically: MD5's 16-byte digest fills all 16 bytes of the Guid, so
 * equal text gives equal Guids.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GALREVAN.Framework.Common
{
    public static class GuidUtils
    {
        public static Guid GenerateGuidFromString(string text)
        {
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
