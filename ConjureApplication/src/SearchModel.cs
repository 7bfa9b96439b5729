namespace ConjureApplication
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Matches the typed text against the file names of the index.
    /// </summary>
    public static class SearchModel
    {
        /// <summary>
        /// Returns at most limit results whose FileName contains searchString, ignoring case.
        /// Names that begin with it come first; otherwise the list's order is kept. A blank search
        /// string finds nothing.
        /// </summary>
        public static List<SearchResult> SearchList(string searchString, List<SearchResult> list, int limit)
        {
            var starting = new List<SearchResult>();
            var containing = new List<SearchResult>();
            if (string.IsNullOrWhiteSpace(searchString) || limit <= 0)
            {
                return starting;
            }
            foreach (var result in list)
            {
                int at = result.FileName.IndexOf(searchString, StringComparison.OrdinalIgnoreCase);
                if (at == 0)
                {
                    starting.Add(result);
                    if (starting.Count == limit)
                    {
                        break;
                    }
                }
                else if (at > 0 && containing.Count < limit)
                {
                    containing.Add(result);
                }
            }
            starting.AddRange(containing.GetRange(0, Math.Min(containing.Count, limit - starting.Count)));
            return starting;
        }
    }
}
