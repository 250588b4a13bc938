namespace MarkupConverter
{
    internal enum HtmlTokenType
    {
        OpeningTagStart, //  <NAME
        ClosingTagStart, //  </NAME
        TagEnd,          //  >
        EmptyTagEnd,     //  />
        EqualSign,       //  =
        Name,            //  [_a-zA-Z]([_a-zA-Z0-9])*
        Atom,            // 'xxx' | "xxx" | xxx
        Text,            // ЛюбойТекст
        Comment,         // Коментарий
        EOF
    }
}
