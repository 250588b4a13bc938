/*
 * Parses the XAML string into an XElement tree and writes HTML for it in one recursive walk.
 * WriteElement picks an HTML tag from each element's local name, so the XAML namespace is never
 * checked. It asks Style for a CSS string built from the element's own attributes, then writes the
 * element's Text attribute, text nodes and child elements between the tags. Escape is applied to
 * every text and attribute value written. Elements whose name maps to no tag, and Runs with no
 * convertible properties, add their content without a tag of their own.
 */
using System.Text;
using System.Xml.Linq;

namespace MarkupConverter
{
    /// <summary>
    /// Turns WPF flow content XAML into HTML that HtmlToXamlConverter reads back with the same
    /// formatting.
    /// </summary>
    internal static class HtmlFromXamlConverter
    {
        /// <summary>
        /// With asFullDocument, the HTML is wrapped in html and body elements.
        /// </summary>
        internal static string ConvertXamlToHtml(string xamlString, bool asFullDocument)
        {
            var html = new StringBuilder();
            WriteElement(XElement.Parse(xamlString), html);
            return asFullDocument ? "<html><body>" + html + "</body></html>" : html.ToString();
        }

        /// <summary>
        /// Writes the element's tag, if it has one, with its properties as a style attribute, and
        /// its content. A Run without properties is plain text.
        /// </summary>
        private static void WriteElement(XElement element, StringBuilder html)
        {
            // Style runs before the tag is chosen because a Run's tag depends on it; for an
            // element with no tag the style is computed but never written.
            string style = Style(element), tag;
            switch (element.Name.LocalName)
            {
                case "FlowDocument":
                case "Section":
                    tag = "div";
                    break;
                case "Paragraph":
                    tag = "p";
                    break;
                case "List":
                    string marker = (string)element.Attribute("MarkerStyle") ?? "";
                    // Decimal, or any style ending in Latin or Roman such as UpperRoman, gives an
                    // ordered list; every other value, or no MarkerStyle at all, gives ul.
                    tag = marker == "Decimal" || marker.EndsWith("Latin") || marker.EndsWith("Roman") ? "ol" : "ul";
                    break;
                case "ListItem":
                    tag = "li";
                    break;
                case "Run":
                    // A Run whose attributes give no CSS, such as one with only xml:lang, writes
                    // its text straight into the parent with no span around it.
                    tag = style.Length > 0 ? "span" : null;
                    break;
                case "Bold":
                    tag = "b";
                    break;
                case "Italic":
                    tag = "i";
                    break;
                case "Underline":
                    tag = "u";
                    break;
                case "Span":
                    tag = "span";
                    break;
                case "LineBreak":
                    tag = "br";
                    break;
                case "Hyperlink":
                    tag = "a";
                    break;
                default:
                    tag = null;
                    break;
            }
            if (tag != null)
            {
                html.Append('<').Append(tag);
                // A Hyperlink without NavigateUri still gets an href, empty because Escape turns
                // null into "".
                if (tag == "a")
                {
                    html.Append(" href=\"").Append(Escape((string)element.Attribute("NavigateUri"))).Append('"');
                }
                if (style.Length > 0)
                {
                    html.Append(" style=\"").Append(Escape(style)).Append('"');
                }
                html.Append('>');
                // br is a void element: no closing tag is written, and any Text or children of the
                // LineBreak are skipped.
                if (tag == "br")
                {
                    return;
                }
            }
            // Text given as an attribute comes before any child content; a missing attribute adds
            // nothing.
            html.Append(Escape((string)element.Attribute("Text")));
            // Only text and element nodes are written; comments and processing instructions are
            // dropped.
            foreach (XNode node in element.Nodes())
            {
                if (node is XText)
                {
                    html.Append(Escape(((XText)node).Value));
                }
                else if (node is XElement)
                {
                    WriteElement((XElement)node, html);
                }
            }
            if (tag != null)
            {
                html.Append("</").Append(tag).Append('>');
            }
        }

        /// <summary>
        /// The CSS of FontWeight, FontStyle, TextDecorations, Foreground, FontSize (in px),
        /// FontFamily and TextAlignment.
        /// </summary>
        private static string Style(XElement element)
        {
            var css = new StringBuilder();
            foreach (XAttribute attribute in element.Attributes())
            {
                // Values are trimmed once; lower serves the properties whose CSS keywords are
                // case-insensitive, and property stays null for attributes with no CSS mapping.
                string value = attribute.Value.Trim(), lower = value.ToLowerInvariant(), property = null;
                switch (attribute.Name.LocalName)
                {
                    case "FontWeight":
                        property = "font-weight";
                        value = lower;
                        break;
                    case "FontStyle":
                        property = "font-style";
                        value = lower;
                        break;
                    case "TextDecorations":
                        property = "text-decoration";
                        // "Underline, Strikethrough" gives "underline line-through"; a value with
                        // neither word gives "", which the check below drops.
                        value = ((lower.Contains("underline") ? "underline " : "") + (lower.Contains("strikethrough") ? "line-through" : "")).Trim();
                        break;
                    case "Foreground":
                        // A colour with any other alpha, or a named colour, passes through
                        // unchanged.
                        property = "color";
                        // #FFRRGGBB, WPF's opaque colour, is #RRGGBB in CSS.
                        value = value.Length == 9 && lower.StartsWith("#ff") ? "#" + value.Substring(3) : value;
                        break;
                    case "FontSize":
                        property = "font-size";
                        // "12" gives "12px" and "12pt" gives "16px"; any size FontSizeInPixels
                        // rejects returns null, and the property is skipped.
                        value = HtmlToXamlConverter.FontSizeInPixels(value);
                        value = value == null ? null : value + "px";
                        break;
                    case "FontFamily":
                        property = "font-family";
                        break;
                    case "TextAlignment":
                        property = "text-align";
                        value = lower;
                        break;
                }
                // Declarations follow the XAML attribute order, each ended by ';', e.g.
                // FontWeight="Bold" gives "font-weight:bold;".
                if (property != null && !string.IsNullOrEmpty(value))
                {
                    css.Append(property).Append(':').Append(value).Append(';');
                }
            }
            return css.ToString();
        }

        /// <summary>
        /// '&amp;' is replaced first so the '&amp;' of the entities added afterwards is not escaped
        /// again.
        /// </summary>
        private static string Escape(string text)
        {
            return (text ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}
