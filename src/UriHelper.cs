/*
 * Extension method that turns a Uri's query string into a dictionary of parameter names to values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBRANOR
{
    public static class UriHelper
    {
        public static Dictionary<string, string> DecodeQueryParameters(this Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            if (uri.Query.Length == 0)
                return new Dictionary<string, string>();

            // Pairs split on & or ;, then on =; a value containing = is rejoined, a bare name maps
            // to an empty string, and repeated names merge with commas: ?a=1&b=x=y&a=2;c gives
            // a=1,2, b=x=y, c empty. Values stay escaped.
            return uri.Query.TrimStart('?')
                            .Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(parameter => parameter.Split(new[] { '=' }, StringSplitOptions.None))
                            .GroupBy(parts => parts[0],
                                     parts => parts.Length > 2 ? string.Join("=", parts, 1, parts.Length - 1) : parts.Length > 1 ? parts[1] : "")
                            .ToDictionary(grouping => grouping.Key,
                                          grouping => string.Join(",", grouping));
        }
    }
}
