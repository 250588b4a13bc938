using System;
using System.Collections.Generic;
using System.Linq;

namespace MarkupConverter
{
    /// <summary>
    /// An HTML element, or a text node when Name is null.
    /// </summary>
    internal class HtmlNode
    {
        internal string Name;
        internal string Text;
        internal readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
        internal readonly List<HtmlNode> Children = new List<HtmlNode>();
    }

    /// <summary>
    /// Builds the element tree of HTML text from HtmlLexer's tokens.
    /// </summary>
    internal static class HtmlParser
    {
        private static readonly string[] EmptyElements = { "br", "img", "hr", "meta", "link", "input", "col", "area", "base", "wbr", "param", "source" };

        /// <summary>
        /// Returns a nameless root that holds the document. An element left open ends with its
        /// parent, a closing tag with no open element of its name is ignored, and comments are
        /// dropped.
        /// </summary>
        internal static HtmlNode Parse(string html)
        {
            var root = new HtmlNode();
            var open = new List<HtmlNode> { root };
            var lexer = new HtmlLexer(html);
            for (lexer.Next(); lexer.TokenType != HtmlTokenType.EOF; lexer.Next())
            {
                HtmlNode current = open[open.Count - 1];
                HtmlNode last = current.Children.LastOrDefault();
                if (lexer.TokenType == HtmlTokenType.Text && last != null && last.Name == null)
                {
                    // Text split by a comment or a stray tag stays one text.
                    last.Text += lexer.Value;
                }
                else if (lexer.TokenType == HtmlTokenType.Text)
                {
                    current.Children.Add(new HtmlNode { Text = lexer.Value });
                }
                else if (lexer.TokenType == HtmlTokenType.OpeningTagStart)
                {
                    var element = new HtmlNode { Name = lexer.Value };
                    current.Children.Add(element);
                    if (!ReadAttributes(lexer, element) && Array.IndexOf(EmptyElements, element.Name) < 0)
                    {
                        open.Add(element);
                    }
                }
                else if (lexer.TokenType == HtmlTokenType.ClosingTagStart)
                {
                    string name = lexer.Value;
                    int index = open.FindLastIndex(node => node.Name == name);
                    if (index > 0)
                    {
                        open.RemoveRange(index, open.Count - index);
                    }
                    ReadAttributes(lexer, new HtmlNode());
                }
            }
            return root;
        }

        /// <summary>
        /// Reads the attributes up to the tag's end; true when the tag ends with "/>".
        /// </summary>
        private static bool ReadAttributes(HtmlLexer lexer, HtmlNode element)
        {
            string name = null;
            for (lexer.Next(); ; lexer.Next())
            {
                switch (lexer.TokenType)
                {
                    case HtmlTokenType.Name:
                        name = lexer.Value;
                        element.Attributes[name] = "";
                        break;
                    case HtmlTokenType.Atom:
                        if (name != null)
                        {
                            element.Attributes[name] = lexer.Value;
                        }
                        name = null;
                        break;
                    case HtmlTokenType.EqualSign:
                        break;
                    default:
                        return lexer.TokenType == HtmlTokenType.EmptyTagEnd;
                }
            }
        }
    }
}
