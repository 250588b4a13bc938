using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace MarkupConverter
{
    /// <summary>
    /// HTML to RTF through a FlowDocument and WPF's own RTF writer; runs on a WPF UI thread.
    /// </summary>
    internal static class HtmlToRtfConverter
    {
        internal static string ConvertHtmlToRtf(string htmlText)
        {
            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml(htmlText, false);
            var document = new FlowDocument();
            var range = new TextRange(document.ContentStart, document.ContentEnd);
            using (var xamlStream = new MemoryStream(Encoding.UTF8.GetBytes(xaml)))
            {
                range.Load(xamlStream, DataFormats.Xaml);
            }
            using (var rtfStream = new MemoryStream())
            {
                range.Save(rtfStream, DataFormats.Rtf);
                // The reader, losovani.SetRTFText, encodes the string back with Encoding.Default.
                return Encoding.Default.GetString(rtfStream.ToArray());
            }
        }
    }
}
