using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Xunit;
using ZalviTo;
using ZalviTo.Languages;

namespace ZalviTo.Tests
{
    // Simple XML; languages.
    public class XmlAndLangTests
    {
        [Fact]
        public void SimpleXmlIsBuiltAndParsedBack()
        {
            var xml = new NLSimpleXml("items", "utf-8", false);
            xml.AddData("count", 2);
            xml.AddElement("item", "first");
            xml.AddAttribute("id", 7);
            xml.AddElement("item", "second");
            string text = xml.GetXml();
            // There is no XML declaration with these arguments. AddData set count on the root, and
            // AddAttribute went to the last element added.
            Assert.Equal("<items count=\"2\"><item id=\"7\">first</item><item>second</item></items>", text);

            var read = new NLSimpleXml(text);
            Assert.True(read.IsLoaded);
            Assert.Equal(2, read.GetDataInt("count"));
            Assert.Equal(2, read.GetItemsCount("item"));
            Assert.True(read.PrepareItemForRead("item", 0));
            Assert.Equal("first", read.GetDataContent());
            Assert.Equal(7, read.GetAttrInt("id"));
            // An index past the last item returns false. Attribute reads then give "" instead of
            // throwing.
            Assert.False(read.PrepareItemForRead("item", 2));
            Assert.Equal("", read.GetAttr("id"));
        }

        [Theory]
        [InlineData("STRINGS")]                          // a short root name, as the XML serializer gives it
        [InlineData("a_root_name_longer_than_25_chars")] // a long text that is no XML
        public void SimpleXmlFromARootNameTakesElements(string root)
        {
            var xml = new NLSimpleXml(root);
            Assert.True(xml.AddElement("s", "v"));
            // The output is compared from the root tag on, skipping anything written before it.
            Assert.Equal("<" + root + "><s>v</s></" + root + ">", xml.GetXml().Substring(xml.GetXml().IndexOf("<" + root)));
            // "STRINGS" (7 characters) is taken as a root name and is loaded. The 32-character
            // text is tried as XML, fails, and still takes elements.
            Assert.Equal(root.Length <= 25, xml.IsLoaded);
        }

        [Fact]
        public void SimpleXmlFromBrokenXmlReportsItNotLoaded()
        {
            var xml = new NLSimpleXml("<root><a>never closed</root> and some more text");
            Assert.False(xml.IsLoaded);
            Assert.IsAssignableFrom<XmlException>(xml.LOAD_EXCEPTION);
            // A failed load keeps its exception in LOAD_EXCEPTION but still accepts elements.
            Assert.True(xml.AddElement("a", 1));
            Assert.Equal(1, xml.GetItemsCount("a"));
        }

        [Fact]
        public void EmulatorWritesTheSameShapeWithoutADocument()
        {
            var em = new NLSimpleXmlEmulator("r");
            em.AddElement("a", 1);
            em.AddAttr("k", "v");
            em.AddElement("b");
            Assert.False(em.AddAttr("", 1));
            // An element with no content is written self-closed. An empty attribute name is
            // refused.
            Assert.Equal("<r><a k=\"v\">1</a><b /></r>", em.GetXml());
        }

        [Fact]
        public void XmlHelpersConvertListsAndReadValues()
        {
            var rows = new ArrayList { new ArrayList { "a", 1 }, new ArrayList { "b" } };
            ArrayList back = NLXml.ArrayList2DFromXml(NLXml.ArrayList2DToXml(rows));
            Assert.Equal(2, back.Count);
            // Values come back as strings: 1 reads as "1", and a null entry reads as "".
            Assert.Equal(new object[] { "a", "1" }, ((ArrayList)back[0]).ToArray());
            Assert.Equal(new object[] { "b" }, ((ArrayList)back[1]).ToArray());
            Assert.Equal(new[] { "x", "", "z" }, NLXml.StringArrayFromXml(NLXml.StringArrayToXml(new[] { "x", null, "z" })));

            XmlDocument doc = NLXml.CreateXmlDocument("root", null, null);
            XmlElement el = doc.DocumentElement;
            Assert.True(NLXml.AddXmlAttr(el, "n", 5));
            Assert.Equal(5, NLXml.GetAttrInt(el, "n"));
            Assert.True(NLXml.GetAttrBool(el, "missing", true));
            el.InnerXml = "<v>1</v><v>2</v>";
            // The index counts from 0, so 1 is the second v. An index past the end gives the
            // default.
            Assert.Equal(2, NLXml.GetElementValueInt(el, "v", 1));
            Assert.Equal("-", NLXml.GetElementValue(el, "v", 2, "-"));
        }

        [Fact]
        public void EmulatorTextIsReadBackWithItsDefaults()
        {
            var em = new NLSimpleXmlEmulator("r");
            em.AddElement("dept", "R&D <lab>");
            em.AddAttr("note", "say \"hi\" & go");
            var doc = new XmlDocument();
            // The emulator escapes &, < and ", so a real parser reads the text back unchanged.
            doc.LoadXml(em.GetXml());
            var dept = (XmlElement)doc.DocumentElement.FirstChild;
            Assert.Equal("R&D <lab>", dept.InnerText);
            Assert.Equal("say \"hi\" & go", NLXml.GetAttrString(dept, "note", "none"));
            Assert.Equal("none", NLXml.GetAttrString(dept, "color", "none"));
        }

        [Fact]
        public void LanguageTextsAreSetAndRead()
        {
            var langs = new NLLangs();
            string text = "Ahoj";
            Assert.True(langs.SetLangText("en", ref text, "Hi"));
            // The old text becomes the default [cz] part, and [/] closes the last part.
            Assert.Equal("[cz]Ahoj[en]Hi[/]", text);
            Assert.Equal("Hi", langs.GetLangText("en", text));
            Assert.Equal("Ahoj", langs.GetLangText("de", text));              // falls back to the default
            // Without ref, the changed text is returned instead of written back.
            Assert.Equal("Hallo", langs.GetLangText("de", langs.SetLangText("de", text, "Hallo")));
            // A tag inside the value does not come back as part of the text: "Hello[cz]" reads as
            // "Hello".
            Assert.Equal("Hello", langs.GetLangText("en", langs.SetLangText("en", text, "Hello[cz]")));
            Assert.False(langs.SetLangText("xx", ref text, "?"));
            Assert.True(langs.IsLanguagesSupported(text));
        }

        [Fact]
        public void DefaultLanguageIsOnlyAListedOne()
        {
            var langs = new NLLangs();
            try
            {
                Assert.False(langs.SetDefaultLanguage("xx"));
                Assert.Equal("[cz]", langs.DefaultLanguageName);
                // Names match without case.
                Assert.Equal("Deutsche", langs.GetLanguageByName("DE").Title);
                Assert.True(langs.SetDefaultLanguage("EN"));
                Assert.Equal("[en]", langs.DefaultLanguageName);
                // An unlisted language falls back to the new default, en.
                Assert.Equal("Hi", langs.GetLangText("fr", "[cz]Ahoj[en]Hi[/]"));
            }
            finally
            {
                // The default is put back to cz even when an assert fails.
                langs.SetDefaultLanguage("cz");
            }
        }

        [Fact]
        public void AddLanguageChecksTheNameWithoutBrackets()
        {
            var langs = new NLLangs(false);
            Assert.True(langs.AddLanguage("sk", "Slovensky"));
            Assert.Equal("[sk]", langs.DefaultLanguageName);
            Assert.True(langs.AddLanguage(new LangItem("es-mx", "Español")));
            // Duplicates are found without case, so "SK" clashes with "sk".
            Assert.False(langs.AddLanguage("SK", "again"));
            // With the last argument true, a one-letter name is refused with or without brackets.
            // A seven-letter name throws instead of returning false.
            Assert.False(langs.AddLanguage("x", "short", null, null, true));
            Assert.False(langs.AddLanguage("[x]", "short", null, null, true));
            Assert.Throws<Exception>(() => langs.AddLanguage("toolong", "Long"));
            Assert.Equal(1, langs.GetAvailableLanguages().GetLanguageIndex("es-mx"));
            Assert.Equal("Español", langs.GetLanguageByTitle("ESPAÑOL").Title);
        }
    }

    // The download of the language list, on the TelmeVel stand-in of TelmeVelTests.cs.
    [Collection("TelmeVel")]
    public class LangServerTests
    {
        readonly TelmeVelFixture fx;
        public LangServerTests(TelmeVelFixture fx) { this.fx = fx; }

        [Fact]
        public void TheServersListReplacesTheLanguagesOnlyWhenItComes()
        {
            // Each line holds app|name|title|image. An empty last field means no image.
            File.WriteAllText(Path.Combine(fx.Data, "langs.txt"), "testapp|sk|Slovensky|sk.png\ntestapp|en|English|\n");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // The port was free a moment ago and nothing listens on it now, so the request fails
            // fast.
            string nowhere = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/zenteza.aspx";
            probe.Stop();

            var langs = new NLLangs(true);
            // A failed download returns its error text and leaves the four starting languages in
            // place.
            Assert.NotEqual("", langs.LoadAvailableLanguages("testapp", nowhere));
            Assert.Equal(4, langs.GetAvailableLanguages().Count);

            // "" means success. The server's two languages then replace the list, in file order.
            Assert.Equal("", langs.LoadAvailableLanguages("testapp", fx.Server.Url));
            Assert.Equal("sk.png", langs.GetLanguageByName("sk").ImagePath);
            Assert.Equal(1, langs.GetLanguageByName("en").Index);
            Assert.Equal("Ahoj", langs.GetLangText("sk", "[en]Hi[sk]Ahoj[/]"));
        }
    }
}
