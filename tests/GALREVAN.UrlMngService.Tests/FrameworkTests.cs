/*
 * Unit tests for the string and Guid helpers, run without DI or a database.
 */
using GALREVAN.Framework.Common;
using Xunit;

namespace GALREVAN.UrlMngService.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void ConvertToUrl_StripsAccentsAndJoinsOtherCharactersWithOneDash()
        {
            // The two dashes and the brackets collapse into single dashes, the edge dashes are
            // trimmed, Đ becomes D and the accents are dropped.
            Assert.Equal("Ao-thun-Dep-2026", Utils.ConvertToUrl("  Áo thun -- Đẹp (2026)! "));
            Assert.Equal("duong-pho", Utils.ConvertToUrl("đường phố"));
        }

        [Fact]
        public void GenerateGuidFromString_IsTheSameForTheSameText()
        {
            Assert.Equal(GuidUtils.GenerateGuidFromString("app-1-/a.html"), GuidUtils.GenerateGuidFromString("app-1-/a.html"));
            Assert.NotEqual(GuidUtils.GenerateGuidFromString("app-1-/a.html"), GuidUtils.GenerateGuidFromString("app-1-/b.html"));
        }

        [Fact]
        public void FormatSortInput_UpperCasesEachFieldAndKeepsItsSign()
        {
            Assert.Equal("-LastModifiedOnDate,Uri,+ResponseType", " -lastModifiedOnDate, uri,+responseType".FormatSortInput());
            Assert.Null(((string?)null).FormatSortInput());
            // Whitespace-only input comes back unchanged rather than trimmed or null.
            Assert.Equal(" ", " ".FormatSortInput());
        }
    }
}
