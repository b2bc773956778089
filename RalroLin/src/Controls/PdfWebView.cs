using Xamarin.Forms;

namespace RalroLin.Controls
{
    /// <summary>
    /// The web view that shows a PDF; the platform's WebView renderer sets it up for local files.
    /// </summary>
    public class PdfWebView : WebView
    {
    }
}
