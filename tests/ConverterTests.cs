/*
 * xUnit tests for the converters. HTML input is checked as XAML that must keep WPF's nesting
 * rules, XAML input is checked as exact HTML, RTF input goes through RtfPipe, and one test runs
 * HTML to XAML and back. Shape and AssertContentModel compare element trees while ignoring
 * attributes.
 */
using System.Linq;
using System.Text;
using System.Xml.Linq;
using MarkupConverter;
using Xunit;

namespace Tests
{
    public class ConverterTests
    {
        private static readonly string[] Blocks = { "Paragraph", "List", "Section" };
        private static readonly string[] Inlines = { "Run", "Span", "Bold", "Italic", "Underline", "Hyperlink", "LineBreak" };

        /// <summary>
        /// Renders the tree as Name(children), with text inline; for example Paragraph holding Run
        /// "a" gives "Paragraph(Run(a))". Attributes are left out, so shape checks never test
        /// styling.
        /// </summary>
        private static string Shape(XElement element)
        {
            return element.Name.LocalName + "(" + string.Concat(element.Nodes().Select(node => node is XElement ? Shape((XElement)node) : ((XText)node).Value)) + ")";
        }

        private static void AssertContentModel(XElement element)
        {
            string kind = element.Name.LocalName;
            // A List takes only ListItems, a Section or ListItem takes blocks, a Run or LineBreak
            // takes no elements, and everything else, Paragraph and the inlines, takes inlines.
            string[] allowed = kind == "List" ? new[] { "ListItem" }
                : kind == "Section" || kind == "ListItem" ? Blocks
                : kind == "Run" || kind == "LineBreak" ? new string[0] : Inlines;
            foreach (XElement child in element.Elements())
            {
                Assert.Contains(child.Name.LocalName, allowed);
                AssertContentModel(child);
            }
            // Text may stand directly only inside a Run.
            Assert.True(kind == "Run" || !element.Nodes().OfType<XText>().Any(), kind + " holds text");
        }

        [Fact]
        public void CardTextBecomesFlowContent()
        {
            // Covers named, decimal and hex entities, a bare br, and text pieces that stay
            // separate Runs around Bold and Italic.
            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml("<p>Dobrý <b>den</b>, <i>milá</i><br>duše &amp; t&#283;lo &#x10D;ti</p>", false);
            Assert.Equal("Section(Paragraph(Run(Dobrý )Bold(Run(den))Run(, )Italic(Run(milá))LineBreak()Run(duše & tělo čti)))", Shape(XElement.Parse(xaml)));
        }

        [Fact]
        public void SavedSectionBecomesHtml()
        {
            // LineHeight and xml:lang have no CSS mapping, so the second Run turns into bare text,
            // while #FF000000 becomes #000000 and FontSize 12 becomes 12px.
            string xaml = "<Section xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xml:space=\"preserve\" TextAlignment=\"Left\" LineHeight=\"Auto\" xml:lang=\"cs-cz\">"
                + "<Paragraph FontFamily=\"Segoe UI\" FontSize=\"12\" Foreground=\"#FF000000\"><Run FontWeight=\"Bold\">Dobrý</Run><Run xml:lang=\"cs-cz\"> den &amp; noc</Run></Paragraph></Section>";
            Assert.Equal("<div style=\"text-align:left;\"><p style=\"font-family:Segoe UI;font-size:12px;color:#000000;\"><span style=\"font-weight:bold;\">Dobrý</span> den &amp; noc</p></div>",
                HtmlFromXamlConverter.ConvertXamlToHtml(xaml, false));
        }

        [Fact]
        public void RtfBecomesHtml()
        {
            // Registering the provider makes code page 1250, named by \ansicpg1250, available to
            // the RTF reader.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            string html = RtfToHtmlConverter.ConvertRtfToHtml(@"{\rtf1\ansi\ansicpg1250\deff0{\fonttbl{\f0 Arial;}}\b Dobr\'fd \u269?ten\b0  den}");
            Assert.Contains("<strong>Dobrý čten</strong> den", html);
        }

        /// <summary>
        /// Each case checks the nesting rules first and then the exact shape: an unclosed tag,
        /// stray closing tags, a comment, an unquoted href, inline text around a block, a block
        /// inside bold, and loose text in a list.
        /// </summary>
        [Theory]
        [InlineData("<p>unclosed <b>bold", "Section(Paragraph(Run(unclosed )Bold(Run(bold))))")]
        [InlineData("stray</b> text</p>", "Section(Paragraph(Run(stray text)))")]
        [InlineData("a <!-- comment --> b", "Section(Paragraph(Run(a b)))")]
        [InlineData("<a href=bare>link</a>", "Section(Paragraph(Hyperlink(Run(link))))")]
        [InlineData("inline <p>block</p>\n<b>tail</b>", "Section(Paragraph(Run(inline ))Paragraph(Run(block))Paragraph(Bold(Run(tail))))")]
        [InlineData("<b>x<p>in bold</p></b>", "Section(Paragraph(Bold(Run(x)LineBreak()Span(Run(in bold)))))")]
        [InlineData("<ul>loose<li><i>item</i></ul>", "Section(List(ListItem(Paragraph(Run(loose)))ListItem(Paragraph(Italic(Run(item))))))")]
        public void MalformedHtmlGivesWellFormedFlowContent(string html, string shape)
        {
            XElement root = XElement.Parse(HtmlToXamlConverter.ConvertHtmlToXaml(html, false));
            AssertContentModel(root);
            Assert.Equal(shape, Shape(root));
        }

        [Fact]
        public void FormattingSurvivesHtmlToXamlAndBack()
        {
            string html = "<p style=\"text-align:center;\"><b>tučně</b> <i>kurzíva</i> <u>podtržené</u> "
                + "<span style=\"color:#ff0000;font-size:16px;\">červeně</span></p>"
                + "<ol><li><p>jedna</p></li></ol><ul><li><p>dvě</p></li></ul>";
            // The root Section comes back as a div. Space-only Runs carry no style, so they return
            // as bare spaces, and the span keeps color before font-size because Styled sets
            // Foreground before FontSize.
            Assert.Equal("<div>" + html + "</div>", HtmlFromXamlConverter.ConvertXamlToHtml(HtmlToXamlConverter.ConvertHtmlToXaml(html, false), false));
        }
    }
}
