namespace MarkupConverter
{
    /// <summary>
    /// RTF to HTML by the RtfPipe package.
    /// </summary>
    internal static class RtfToHtmlConverter
    {
        internal static string ConvertRtfToHtml(string rtfText)
        {
            return RtfPipe.Rtf.ToHtml(rtfText);
        }
    }
}
