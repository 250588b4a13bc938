using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace MarkupConverter
{
    /// <summary>
    /// Turns HTML into WPF flow content XAML. Blocks (Paragraph, List, Section) stand only under
    /// the root, a Section or a ListItem; inlines only inside a Paragraph or another inline; text
    /// only in a Run.
    /// </summary>
    internal static class HtmlToXamlConverter
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly string[] BlockTags = { "p", "div", "ul", "ol", "li" };
        private static readonly string[] KnownTags = { "p", "div", "ul", "ol", "li", "br", "b", "strong", "i", "em", "u", "span", "a" };

        /// <summary>
        /// The root is a FlowDocument when asFlowDocument is true, else a Section, the form that
        /// TextRange.Load takes as DataFormats.Xaml.
        /// </summary>
        internal static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            var root = new XElement(Xaml + (asFlowDocument ? "FlowDocument" : "Section"),
                new XAttribute(XNamespace.Xml + "space", "preserve"));
            AddBlocks(root, Content(HtmlParser.Parse(htmlString)));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The font size in WPF's 1/96-inch units, from a number of pixels, "px" or "pt"; null
        /// for any other size.
        /// </summary>
        internal static string FontSizeInPixels(string size)
        {
            size = size.Trim().ToLowerInvariant();
            double value;
            if (!double.TryParse(size.TrimEnd('p', 't', 'x'), NumberStyles.Float, CultureInfo.InvariantCulture, out value) || value <= 0)
            {
                return null;
            }
            return System.Math.Round(size.EndsWith("pt") ? value * 96 / 72 : value, 2).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The children of node, with the elements of tags not converted replaced by their content.
        /// </summary>
        private static IEnumerable<HtmlNode> Content(HtmlNode node)
        {
            foreach (HtmlNode child in node.Children)
            {
                if (child.Name == null || KnownTags.Contains(child.Name))
                {
                    yield return child;
                }
                else
                {
                    foreach (HtmlNode inner in Content(child))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>
        /// Adds nodes to a block container; inline content between blocks goes into one Paragraph,
        /// and white space between blocks is dropped.
        /// </summary>
        private static void AddBlocks(XElement container, IEnumerable<HtmlNode> nodes)
        {
            XElement paragraph = null;
            foreach (HtmlNode node in nodes)
            {
                XElement block = null;
                if (node.Name == "ul" || node.Name == "ol")
                {
                    block = List(node);
                }
                else if (node.Name == "div" && Content(node).Any(child => BlockTags.Contains(child.Name)) || node.Name == "li")
                {
                    // A list item outside a list becomes a Section too.
                    block = Styled(new XElement(Xaml + "Section"), node);
                    AddBlocks(block, Content(node));
                }
                else if (node.Name == "p" || node.Name == "div")
                {
                    block = Styled(new XElement(Xaml + "Paragraph"), node);
                    AddInlines(block, node);
                }
                if (block != null)
                {
                    container.Add(block);
                    paragraph = null;
                }
                else if (paragraph != null || IsContent(node))
                {
                    if (paragraph == null)
                    {
                        container.Add(paragraph = new XElement(Xaml + "Paragraph"));
                    }
                    AddInline(paragraph, node);
                }
            }
        }

        /// <summary>
        /// A List of ListItems; content met outside an li gets a ListItem of its own.
        /// </summary>
        private static XElement List(HtmlNode node)
        {
            XElement list = Styled(new XElement(Xaml + "List", new XAttribute("MarkerStyle", node.Name == "ol" ? "Decimal" : "Disc")), node);
            foreach (HtmlNode child in Content(node))
            {
                if (IsContent(child))
                {
                    XElement item = new XElement(Xaml + "ListItem");
                    list.Add(item);
                    if (child.Name == "li")
                    {
                        AddBlocks(Styled(item, child), Content(child));
                    }
                    else
                    {
                        AddBlocks(item, new[] { child });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// An element, or text that is more than white space.
        /// </summary>
        private static bool IsContent(HtmlNode node)
        {
            return node.Name != null || node.Text.Any(c => c > ' ');
        }

        private static void AddInlines(XElement parent, HtmlNode node)
        {
            foreach (HtmlNode child in Content(node))
            {
                AddInline(parent, child);
            }
        }

        private static void AddInline(XElement parent, HtmlNode node)
        {
            string name;
            switch (node.Name)
            {
                case null:
                    string text = Collapse(node.Text);
                    if (text.Length > 0)
                    {
                        parent.Add(new XElement(Xaml + "Run", text));
                    }
                    return;
                case "br":
                    parent.Add(new XElement(Xaml + "LineBreak"));
                    return;
                case "b":
                case "strong":
                    name = "Bold";
                    break;
                case "i":
                case "em":
                    name = "Italic";
                    break;
                case "u":
                    name = "Underline";
                    break;
                case "a":
                    // A Hyperlink can hold no other Hyperlink.
                    name = node.Attributes.ContainsKey("href") && !parent.AncestorsAndSelf(Xaml + "Hyperlink").Any() ? "Hyperlink" : "Span";
                    break;
                default:
                    // span, and a block met inside inline content: a block starts a new line.
                    if (node.Name != "span" && parent.Nodes().Any())
                    {
                        parent.Add(new XElement(Xaml + "LineBreak"));
                    }
                    name = "Span";
                    break;
            }
            XElement inline = Styled(new XElement(Xaml + name), node);
            if (name == "Hyperlink")
            {
                inline.SetAttributeValue("NavigateUri", node.Attributes["href"]);
            }
            parent.Add(inline);
            AddInlines(inline, node);
        }

        /// <summary>
        /// Turns each run of white space into one space and drops the other control characters,
        /// which XML can't hold.
        /// </summary>
        private static string Collapse(string text)
        {
            var result = new StringBuilder();
            foreach (char c in text)
            {
                if (HtmlLexer.IsSpace(c))
                {
                    if (result.Length == 0 || result[result.Length - 1] != ' ')
                    {
                        result.Append(' ');
                    }
                }
                else if (c >= ' ')
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Sets the element's properties from the CSS of node's style attribute. TextAlignment
        /// goes only on blocks, TextDecorations only on a Paragraph or an inline.
        /// </summary>
        private static XElement Styled(XElement element, HtmlNode node)
        {
            string style;
            if (!node.Attributes.TryGetValue("style", out style))
            {
                return element;
            }
            string kind = element.Name.LocalName;
            bool block = kind == "Paragraph" || kind == "Section" || kind == "List" || kind == "ListItem";
            foreach (string declaration in style.Split(';'))
            {
                int colon = declaration.IndexOf(':');
                string value = declaration.Substring(colon + 1).Trim(), lower = value.ToLowerInvariant();
                int weight;
                switch (colon < 0 ? "" : declaration.Substring(0, colon).Trim().ToLowerInvariant())
                {
                    case "font-weight":
                        element.SetAttributeValue("FontWeight", lower.Contains("bold") || int.TryParse(lower, out weight) && weight >= 600 ? "Bold" : "Normal");
                        break;
                    case "font-style":
                        element.SetAttributeValue("FontStyle", lower == "italic" || lower == "oblique" ? "Italic" : "Normal");
                        break;
                    case "text-decoration":
                        var decorations = new List<string>();
                        if (lower.Contains("underline"))
                        {
                            decorations.Add("Underline");
                        }
                        if (lower.Contains("line-through"))
                        {
                            decorations.Add("Strikethrough");
                        }
                        if (decorations.Count > 0 && (!block || kind == "Paragraph"))
                        {
                            element.SetAttributeValue("TextDecorations", string.Join(", ", decorations));
                        }
                        break;
                    case "color":
                        element.SetAttributeValue("Foreground", Color(lower));
                        break;
                    case "font-size":
                        element.SetAttributeValue("FontSize", FontSizeInPixels(lower));
                        break;
                    case "font-family":
                        element.SetAttributeValue("FontFamily", value.Replace("\"", "").Replace("'", ""));
                        break;
                    case "text-align":
                        if (block && (lower == "left" || lower == "right" || lower == "center" || lower == "justify"))
                        {
                            element.SetAttributeValue("TextAlignment", char.ToUpperInvariant(lower[0]) + lower.Substring(1));
                        }
                        break;
                }
            }
            return element;
        }

        /// <summary>
        /// A CSS colour as WPF reads it: rgb(r, g, b) becomes #RRGGBB, names and #hex stay.
        /// </summary>
        private static string Color(string color)
        {
            if (!color.StartsWith("rgb"))
            {
                return color.Length > 0 ? color : null;
            }
            string[] parts = color.Substring(color.IndexOf('(') + 1).TrimEnd(')').Split(',');
            var hex = new StringBuilder("#");
            byte part;
            for (int i = 0; i < 3; i++)
            {
                if (parts.Length < 3 || !byte.TryParse(parts[i].Trim(), out part))
                {
                    return null;
                }
                hex.Append(part.ToString("X2"));
            }
            return hex.ToString();
        }
    }
}
