/*
 * Tests SearchModel.SearchList for ordering, the limit and blank input, and the equality rule that
 * SearchResult uses when Distinct removes duplicates.
 */
namespace ConjureTests
{
    using System.Collections.Generic;
    using System.Linq;
    using ConjureApplication;
    using Xunit;

    public class SearchTests
    {
        private static SearchResult Result(string name, string type = ".txt")
        {
            return new SearchResult { FilePath = @"C:\" + name, FileName = name, FileType = type };
        }

        private static List<string> Names(string search, List<SearchResult> list, int limit)
        {
            return SearchModel.SearchList(search, list, limit).Select(r => r.FileName).ToList();
        }

        [Fact]
        public void MatchesIgnoringCaseWithNamesThatBeginWithTheTextFirst()
        {
            var list = new List<SearchResult> { Result("my notes"), Result("other"), Result("Notepad"), Result("footnote"), Result("NOTES") };

            // "Notepad" and "NOTES" match at index 0 and keep their list order, "my notes" (3) and
            // "footnote" (4) follow, and "other" has no match.
            Assert.Equal(new[] { "Notepad", "NOTES", "my notes", "footnote" }, Names("note", list, 10));
        }

        [Fact]
        public void StopsAtTheLimitKeepingBeginningMatchesFirst()
        {
            var list = new List<SearchResult> { Result("a1 x"), Result("x1"), Result("a2 x"), Result("x2"), Result("x3") };

            // With limit 2, x1 and x2 fill the beginning matches and the loop stops; with limit 4,
            // x1 to x3 leave one place, which goes to "a1 x", the first containing match.
            Assert.Equal(new[] { "x1", "x2" }, Names("x", list, 2));
            Assert.Equal(new[] { "x1", "x2", "x3", "a1 x" }, Names("x", list, 4));
            // A limit of 0 returns the empty list before any matching.
            Assert.Empty(Names("x", list, 0));
        }

        [Fact]
        public void BlankSearchFindsNothing()
        {
            var list = new List<SearchResult> { Result("a b"), Result(" ") };

            Assert.Empty(Names("", list, 10));
            // A blank search would occur in both names, but SearchList returns early.
            Assert.Empty(Names("  ", list, 10));
        }

        [Fact]
        public void DuplicatesDifferOnlyInDateModified()
        {
            var first = Result("Example", "google chrome bookmark");
            var again = Result("Example", "google chrome bookmark");
            again.DateModified = first.DateModified.AddMinutes(1);
            var otherType = Result("Example", "mozilla firefox bookmark");

            // Distinct keeps the first of equal items, so again is dropped even though its
            // DateModified differs.
            var distinct = new List<SearchResult> { first, again, otherType }.Distinct().ToList();

            Assert.Equal(new[] { first, otherType }, distinct);
        }
    }
}
