/*
 * String helpers: one turns text into a dash-joined URL segment, the other normalizes a
 * comma-separated sort list.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GALREVAN.Framework.Common
{
    public static class Utils
    {
        public static string ConvertToUrl(string text)
        {
            // đ has no Unicode decomposition, so it is mapped to d by hand; FormD splits other
            // accented letters into a base letter plus marks, which the filter drops.
            var letters = text.Replace('đ', 'd').Replace('Đ', 'D').Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);
            // Case is kept: "Đẹp (2026)!" becomes "Dep-2026".
            return Regex.Replace(string.Concat(letters), @"[^\p{L}\p{N}]+", "-").Trim('-');
        }

        //"-lastModifiedOnDate, uri" gives "-LastModifiedOnDate,Uri"
        public static string? FormatSortInput(this string? sort)
        {
            if (string.IsNullOrWhiteSpace(sort))
            {
                return sort;
            }

            // An entry that is empty once its signs are stripped, such as a lone "-" or a blank
            // between commas, is dropped.
            return string.Join(",", sort.Split(',').Select(x => x.Trim()).Where(x => x.TrimStart('-', '+').Length > 0).Select(x =>
            {
                var sign = x[0] == '-' || x[0] == '+' ? x[..1] : string.Empty;
                var field = x[sign.Length..];
                return sign + char.ToUpperInvariant(field[0]) + field[1..];
            }));
        }
    }
}
