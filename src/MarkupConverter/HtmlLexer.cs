using System;
using System.Globalization;
using System.Text;

namespace MarkupConverter
{
    /// <summary>
    /// Reads HTML text into tokens. Outside a tag it gives Text, Comment, OpeningTagStart and
    /// ClosingTagStart; inside a tag Name, EqualSign, Atom, TagEnd and EmptyTagEnd; EOF at the
    /// end. It never throws: a '&lt;' that starts no tag is text, and an unclosed tag, quote or
    /// comment ends with the input.
    /// </summary>
    internal class HtmlLexer
    {
        private readonly string _input;
        private int _position;
        private bool _insideTag;
        private bool _afterEqualSign;

        internal HtmlLexer(string input)
        {
            _input = input ?? "";
        }

        internal HtmlTokenType TokenType { get; private set; }

        /// <summary>
        /// The tag or attribute name in lower case, the attribute value or the text with its
        /// entities decoded, or the comment; empty for the other tokens.
        /// </summary>
        internal string Value { get; private set; }

        internal void Next()
        {
            Value = "";
            if (_position >= _input.Length)
            {
                TokenType = HtmlTokenType.EOF;
            }
            else if (_insideTag)
            {
                NextInsideTag();
            }
            else
            {
                NextOutsideTag();
            }
        }

        private void NextOutsideTag()
        {
            if (At("<!--"))
            {
                ReadComment(4, "-->");
                return;
            }
            if (At("<!") || At("<?"))
            {
                // A doctype or a processing instruction is read as a comment up to its '>'.
                ReadComment(2, ">");
                return;
            }
            bool closing = At("</");
            int nameStart = _position + (closing ? 2 : 1);
            if (_input[_position] == '<' && nameStart < _input.Length && char.IsLetter(_input[nameStart]))
            {
                _position = nameStart;
                TokenType = closing ? HtmlTokenType.ClosingTagStart : HtmlTokenType.OpeningTagStart;
                Value = ReadWhile(c => char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == ':').ToLowerInvariant();
                _insideTag = true;
                return;
            }
            int end = _input.IndexOf('<', _position + 1);
            if (end < 0)
            {
                end = _input.Length;
            }
            TokenType = HtmlTokenType.Text;
            Value = Decode(_input.Substring(_position, end - _position));
            _position = end;
        }

        private void NextInsideTag()
        {
            ReadWhile(IsSpace);
            bool value = _afterEqualSign;
            _afterEqualSign = false;
            if (_position >= _input.Length)
            {
                TokenType = HtmlTokenType.EOF;
            }
            else if (At(">") || At("/>"))
            {
                TokenType = At(">") ? HtmlTokenType.TagEnd : HtmlTokenType.EmptyTagEnd;
                _position += TokenType == HtmlTokenType.TagEnd ? 1 : 2;
                _insideTag = false;
            }
            else if (At("="))
            {
                _position++;
                TokenType = HtmlTokenType.EqualSign;
                _afterEqualSign = true;
            }
            else if (At("\"") || At("'"))
            {
                char quote = _input[_position++];
                TokenType = HtmlTokenType.Atom;
                Value = Decode(ReadWhile(c => c != quote));
                _position = Math.Min(_position + 1, _input.Length);
            }
            else if (value)
            {
                TokenType = HtmlTokenType.Atom;
                Value = Decode(ReadWhile(c => !IsSpace(c) && c != '>'));
            }
            else
            {
                string name = ReadWhile(c => !IsSpace(c) && c != '>' && c != '/' && c != '=' && c != '"' && c != '\'');
                if (name.Length == 0)
                {
                    // A '/' that ends no tag is skipped.
                    _position++;
                    Next();
                    return;
                }
                TokenType = HtmlTokenType.Name;
                Value = name.ToLowerInvariant();
            }
        }

        private void ReadComment(int start, string end)
        {
            int endIndex = _input.IndexOf(end, _position + start, StringComparison.Ordinal);
            int stop = endIndex < 0 ? _input.Length : endIndex;
            TokenType = HtmlTokenType.Comment;
            Value = _input.Substring(_position + start, stop - _position - start);
            _position = endIndex < 0 ? _input.Length : endIndex + end.Length;
        }

        private bool At(string text)
        {
            return string.CompareOrdinal(_input, _position, text, 0, text.Length) == 0;
        }

        private string ReadWhile(Func<char, bool> condition)
        {
            int start = _position;
            while (_position < _input.Length && condition(_input[_position]))
            {
                _position++;
            }
            return _input.Substring(start, _position - start);
        }

        /// <summary>
        /// The white space of HTML; a no-break space is not one.
        /// </summary>
        internal static bool IsSpace(char c)
        {
            return c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f';
        }

        /// <summary>
        /// Replaces the entities amp, lt, gt, quot, apos, nbsp and numeric ones (&amp;#269;,
        /// &amp;#x10D;) by their characters; any other '&amp;' stays as it is.
        /// </summary>
        private static string Decode(string text)
        {
            var result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                int end = text[i] == '&' ? text.IndexOf(';', i) : -1;
                string decoded = end > i + 1 && end - i < 12 ? DecodeEntity(text.Substring(i + 1, end - i - 1)) : null;
                if (decoded == null)
                {
                    result.Append(text[i]);
                }
                else
                {
                    result.Append(decoded);
                    i = end;
                }
            }
            return result.ToString();
        }

        private static string DecodeEntity(string entity)
        {
            switch (entity)
            {
                case "amp": return "&";
                case "lt": return "<";
                case "gt": return ">";
                case "quot": return "\"";
                case "apos": return "'";
                case "nbsp": return "\u00A0";
            }
            int code = 0;
            bool hex = entity.StartsWith("#x") || entity.StartsWith("#X");
            bool number = entity.StartsWith("#") && int.TryParse(entity.Substring(hex ? 2 : 1),
                hex ? NumberStyles.AllowHexSpecifier : NumberStyles.None, CultureInfo.InvariantCulture, out code);
            return number && code > 0 && code <= 0x10FFFF && (code < 0xD800 || code > 0xDFFF) ? char.ConvertFromUtf32(code) : null;
        }
    }
}
