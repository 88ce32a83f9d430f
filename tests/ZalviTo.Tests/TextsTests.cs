/*
 * Checks the static text helpers against exact expected output: reading and editing URLs, cutting
 * strings, removing delimited parts and comments, joining SQL conditions, path parts, conversions
 * with defaults, number helpers and day and month names. Most cases are inline theories whose data
 * rows carry their own notes. Two tests change process-wide state and keep it contained: one
 * restores the current culture in finally, the other changes the date-name tables inside a
 * separate AppDomain that is then unloaded.
 */
using System;
using System.Globalization;
using Xunit;
using ZalviTo;

namespace ZalviTo.Tests
{
    // Texts, conversions, numbers, dates.
    public class TextsTests
    {
        [Fact]
        public void UrlHelpersReadAndChangeAnAddress()
        {
            string url = "http://localhost/list.aspx?id=5&name=x#top";
            // Parameter names match regardless of case, so "ID" finds id.
            Assert.Equal("5", NLTexts.GetUrlParam(url, "ID"));
            // Given a name and a value, UrlCompose replaces the existing value in place and leaves
            // the other pair and the anchor as they are.
            Assert.Equal("http://localhost/list.aspx?id=7&name=x#top", NLTexts.UrlCompose(url, "id", 7));
            // Removing the first parameter also drops its "&", so name=x follows "?" directly.
            Assert.Equal("http://localhost/list.aspx?name=x#top", NLTexts.UrlRemovePar(url, "id"));
            // With false as the second argument, the script name comes back without its path.
            Assert.Equal("list.aspx", NLTexts.GetUrlScript(url, false));
            Assert.Equal("http://localhost", NLTexts.GetUrlDomain(url));
            Assert.Equal("http://localhost", NLTexts.GetUrlDomain("http://localhost"));   // no path after the host
        }

        [Theory]
        [InlineData("http://localhost/p?xid=1&id=2", "id", "2")]      // a name inside another name
        [InlineData("http://localhost/p?a=1&b=x=y", "b", "x=y")]      // the value keeps its own "="
        [InlineData("http://localhost/p?a=1", "b", "")]
        public void GetUrlParamReadsTheWholeName(string url, string name, string value)
        {
            // An absent name gives an empty string, not null.
            Assert.Equal(value, NLTexts.GetUrlParam(url, name));
        }

        [Theory]
        [InlineData("http://localhost/p#top", "a=1", "http://localhost/p?a=1#top")]   // no query yet
        [InlineData("http://localhost/p?idx=1", "id=2", "http://localhost/p?idx=1&id=2")]
        [InlineData("http://localhost/p?a=1#top", "b", "http://localhost/p?a=1#top")]   // no "=": unchanged
        public void UrlComposeAddsAPairAndKeepsTheAnchor(string url, string pair, string expected)
        {
            // The new pair goes before the anchor. It starts the query with "?" when there is none
            // and is appended with "&" otherwise.
            Assert.Equal(expected, NLTexts.UrlCompose(url, pair));
        }

        [Theory]
        [InlineData("http://localhost/p?a=1&b=2", "b=3&c=4", "http://localhost/p?a=1&b=3&c=4")]
        [InlineData("http://localhost/p?idx=5#t", "id=1", "http://localhost/p?idx=5&id=1#t")]   // whole names only
        [InlineData("http://localhost/p#t", "&a=1&b=2", "http://localhost/p?a=1&b=2#t")]        // no query yet
        public void UrlComposeMultiSetsSeveralPairs(string url, string pairs, string expected)
        {
            // Each pair in the list replaces a parameter of the same whole name or is appended. A
            // leading "&" in the list is ignored, as the third row shows.
            Assert.Equal(expected, NLTexts.UrlComposeMulti(url, pairs));
        }

        [Theory]
        [InlineData("http://localhost/p?id=1&idx=2", "id", "http://localhost/p?idx=2")]     // whole names only
        [InlineData("http://localhost/p?a=1&b=2&c=3", "a&c", "http://localhost/p?b=2")]   // several names
        [InlineData("http://localhost/p?id=1#top", "id", "http://localhost/p#top")]         // the last one
        [InlineData("http://localhost/p?a=1#top", "zz", "http://localhost/p?a=1#top")]      // none of them
        public void UrlRemoveParDropsOnlyTheNamedParameters(string url, string pars, string expected)
        {
            // Names are separated by "&". When the last parameter goes, the "?" goes too.
            Assert.Equal(expected, NLTexts.UrlRemovePar(url, pars));
        }

        [Theory]
        [InlineData("http://a.cz/x/y.aspx?q=1", "http://b.cz/x/y.aspx?q=1")]
        [InlineData("http://a.cz", "http://b.cz")]
        public void ChangeWebDomainSwapsTheHost(string url, string expected)
        {
            // Only the host changes; path and query stay, and a bare host works too.
            Assert.Equal(expected, NLTexts.ChangeWebDomain(url, "b.cz"));
        }

        [Fact]
        public void CutsKeepTheGivenLengthFromEitherSide()
        {
            // The suffix counts toward the length: 10 gives six characters plus " ...".
            // StringCutRight with 8 keeps the last four characters after the suffix.
            Assert.Equal("012345 ...", NLTexts.StringCut("0123456789ABC", 10));
            Assert.Equal(" ...9ABC", NLTexts.StringCutRight("0123456789ABC", 8));
            // A text already within the length comes back unchanged, without the suffix.
            Assert.Equal("short", NLTexts.StringCutRight("short", 8));
            // With the last argument true, tags are removed before measuring, which leaves "short"
            // within 10.
            Assert.Equal("short", NLTexts.StringCut("<b>short</b>", 10, " ...", true));   // shorter once the tags are gone
            Assert.Equal("short", NLTexts.StringCutRight("<b>short</b>", 10, " ...", true));
        }

        [Theory]
        [InlineData("[1]a[2]b[3]", "ab")]   // a match at position 0 first
        [InlineData("a[1]b[2", "ab")]       // an open end cuts to the end
        [InlineData("ab", "ab")]
        public void RemoveBetweenAllRemovesEveryPart(string text, string expected)
        {
            // Each part from an opening "[" to its closing "]" is removed, brackets included.
            Assert.Equal(expected, NLTexts.RemoveBetweenAll(text, "[", "]"));
        }

        [Theory]
        [InlineData("a<!--1--><!--2-->b<!--3-->", true, "ab")]   // two comments next to each other
        [InlineData("a<!--1--><!--2-->b", false, "a<!--2-->b")]
        public void RemoveWebRemsRemovesComments(string html, bool all, string expected)
        {
            // With all set to false, only the first comment is removed.
            Assert.Equal(expected, NLTexts.RemoveWebRems(html, all));
        }

        [Theory]
        [InlineData("[1]The first section is longer than twenty checks [n] end[2]two", 1, "The first section is longer than twenty checks [n] end")]
        [InlineData("[1]one[2]two", 2, "two")]
        public void GetIndexedTextSkipsBracketsThatAreNotNumbers(string text, int index, string expected)
        {
            // Sections start at a bracketed number. "[n]" is not a number, so it stays inside
            // section 1's text, and a section ends where the next numbered marker begins.
            Assert.Equal(expected, NLTexts.GetIndexedText(text, index));
        }

        [Theory]
        [InlineData("WHERE a=1", "and b=2", "(a=1)AND(b=2)")]
        [InlineData("andx=1", "origin=2", "(andx=1)AND(origin=2)")]
        [InlineData("", "OR b=2", "b=2")]
        public void AddTwoSqlWheresJoinsConditions(string a, string b, string expected)
        {
            // A leading WHERE, AND or OR is dropped from each side only as a whole word, so andx
            // and origin stay. With one side empty, the other comes back bare, without
            // parentheses.
            Assert.Equal(expected, NLTexts.AddTwoSqlWheres(a, b));
        }

        [Fact]
        public void AddSqlWhereKeepsWordsThatStartLikeOperators()
        {
            // The added condition loses its WHERE and is wrapped in parentheses after " AND ", and
            // ordered keeps its letters although it begins like OR. An empty base returns the new
            // condition without its leading AND.
            Assert.Equal("ordered=1 AND (x=2)", NLTexts.AddSqlWhere("ordered=1", "where x=2"));
            Assert.Equal("x=2", NLTexts.AddSqlWhere("", "AND x=2"));
        }

        [Fact]
        public void SqlTextHelpersKeepTheirParts()
        {
            // Conditions are joined with " OR ". The database name is read from the Database=
            // part, and PrepareSqlConnectionString replaces only that value.
            Assert.Equal("id=1 OR id=2", NLTexts.CreateWhereList(new System.Collections.ArrayList { "id=1", "id=2" }));
            Assert.Equal("Shop", NLTexts.GetSqlDatabaseName("Server=.;Database=Shop;User Id=a"));
            Assert.Equal("Server=.;Database=Other;User Id=a", NLTexts.PrepareSqlConnectionString("Server=.;Database=Shop;User Id=a", "Other"));
        }

        [Fact]
        public void PathHelpersTakeLinuxPaths()
        {
            // Forward-slash paths are split like backslash ones. RemoveFolderFromFile keeps the
            // separator style of its input and gives an empty string when the file lies outside
            // the folder.
            Assert.Equal("b.txt", NLTexts.GetOnlyFile("/tmp/a/b.txt"));
            Assert.Equal("a", NLTexts.GetFolderLast("/tmp/a/b.txt"));
            Assert.Equal("b/c.txt", NLTexts.RemoveFolderFromFile("/tmp/a", "/tmp/a/b/c.txt"));
            Assert.Equal("b\\c.txt", NLTexts.RemoveFolderFromFile("c:\\a", "c:\\a\\b\\c.txt"));
            Assert.Equal("", NLTexts.RemoveFolderFromFile("/tmp/x", "/tmp/a/b/c.txt"));
            // The extension comes back lower-cased and without its dot. AddToFileName inserts its
            // text before the extension.
            Assert.Equal("txt", NLTexts.GetExt("/tmp/a/B.TXT"));
            Assert.Equal("/tmp/a/b_1.txt", NLTexts.AddToFileName("/tmp/a/b.txt", "_1"));
        }

        [Theory]
        [InlineData("1", false, true)]
        [InlineData("0", true, false)]
        [InlineData("true", false, true)]
        [InlineData("maybe", true, true)]
        [InlineData(null, true, true)]
        public void PBoolReadsNumbersAndWords(string text, bool def, bool expected)
        {
            // Text that is neither a number nor a known word, and null as well, gives the default.
            Assert.Equal(expected, NLConvs.PBool(text, def));
        }

        [Fact]
        public void ConversionsFallBackToTheDefault()
        {
            Assert.Equal(42, NLConvs.PInt("42", 0));
            Assert.Equal(-1, NLConvs.PInt("x", -1));
            // Five billion is beyond int range, so PLong has to parse it as a long.
            Assert.Equal(5000000000L, NLConvs.PLong("5000000000"));
            Assert.Equal(new[] { 1, 2, 3 }, NLConvs.GetIntsFromStr("1,2,3"));
            Assert.Equal("XIV", NLConvs.IntToRoman(14));
            Assert.Equal("ahoj", NLConvs.StringFrom64(NLConvs.StringTo64("ahoj")));
            // A decimal comma is accepted here without any change of culture.
            Assert.Equal(1.5f, NLConvs.PFloat("1,5"));
            Assert.Equal(new DateTime(2023, 12, 24), NLConvs.PDateTime("24.12.2023"));   // dd.MM.yyyy, any culture
            Assert.Equal(new DateTime(2023, 12, 25), NLConvs.PDateTime("25.12.2023"));   // and again
            // Unparsable text returns the given default date.
            Assert.Equal(new DateTime(2000, 1, 1), NLConvs.PDateTime("no date", new DateTime(2000, 1, 1)));
        }

        [Fact]
        public void DecimalCommaIsDetectedWhereTheDotGroupsThousands()
        {
            // Kept so that finally can put the culture back.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE groups thousands with a dot and uses a comma for decimals.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(",", NLConvs.AutodetectFloatingPoint());
                Assert.Equal(1.5m, NLConvs.PDecimal("1,5"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                // Detection runs again under the restored culture, so later tests get the
                // separator that fits it.
                NLConvs.AutodetectFloatingPoint();
            }
        }

        [Fact]
        public void NumbersAreClampedAndScaled()
        {
            // GetPercent gives a whole number: 1 of 3 is 33, 150 of 100 is capped at 100, and a
            // zero total gives 0 instead of a division by zero.
            Assert.Equal(10, NLNums.ClampInt(15, 0, 10));
            Assert.Equal(33, NLNums.GetPercent(1, 3));
            Assert.Equal(100, NLNums.GetPercent(150, 100));
            Assert.Equal(0, NLNums.GetPercent(5, 0));
            Assert.Equal(500, NLNums.IntMultiply(1000, 0.5f));
            // 999 stays in bytes and is shown as "999 B".
            Assert.Equal("999 B", NLNums.GetAutoBytes(999));
        }

        [Fact]
        public void AddedDayAndMonthNamesKeepTheBuiltInOnes()
        {
            // The built-in names load on first use: a domain of its own, where nothing has used them yet.
            AppDomain domain = AppDomain.CreateDomain("dates", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack runs the static method inside the new domain. The titles come back
                // through that domain's data slot as one joined string.
                domain.DoCallBack(AddSlovakThenReadOthers);
                // English and Czech names still come from the built-in tables after Slovak is
                // added, and the Slovak lookups give the second name of each added list.
                Assert.Equal("Monday|Leden|Utorok|Február", domain.GetData("titles"));
            }
            finally
            {
                // Unloading discards the domain together with the names added in it, so other
                // tests see untouched tables.
                AppDomain.Unload(domain);
            }
        }

        static void AddSlovakThenReadOthers()
        {
            // Days are seven semicolon-separated full names followed by the matching short forms.
            // Months are twelve names.
            NLDateTime.AddLangDays("sk", "Pondelok;Utorok;Streda;Štvrtok;Piatok;Sobota;Nedeľa", "Po;Ut;St;Št;Pi;So;Ne");
            NLDateTime.AddLangMonths("sk", "Január;Február;Marec;Apríl;Máj;Jún;Júl;August;September;Október;November;December");
            AppDomain.CurrentDomain.SetData("titles", string.Join("|", NLDateTime.GetDayTitle(new DateTime(2024, 1, 1), false, "en"),
                NLDateTime.GetMonthTitle(1, "cz"), NLDateTime.GetDayTitle(new DateTime(2024, 1, 2), false, "sk"), NLDateTime.GetMonthTitle(2, "sk")));
        }

        [Fact]
        public void DatesGiveMonthLengthsAndNames()
        {
            // A leap-year February gives 29 days.
            Assert.Equal(29, NLDateTime.GetDaysOfMonth(2024, 2));
            Assert.Equal("Monday", NLDateTime.GetDayTitle(new DateTime(2024, 1, 1), false, "en"));
            // true asks for the short form of the name.
            Assert.Equal("Po", NLDateTime.GetDayTitle(new DateTime(2024, 1, 1), true, "cz"));
            Assert.Equal("March", NLDateTime.GetMonthTitle(3, "xx"));   // unknown language: English
            // A month outside 1 to 12 gives an empty string.
            Assert.Equal("", NLDateTime.GetMonthTitle(13, "en"));
        }
    }
}
