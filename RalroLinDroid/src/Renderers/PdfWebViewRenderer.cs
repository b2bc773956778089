/*
 * Replaces the Android renderer for every Xamarin.Forms WebView. Each WebView gets file access for
 * local content while universal access from file URLs stays off. Long presses are swallowed so no
 * selection or context menu appears.
 */
using Android.Content;
using Android.Views;
using RalroLin.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(WebView), typeof(PdfWebViewRenderer))]
namespace RalroLin.Droid.Renderers
{
    public class PdfWebViewRenderer : WebViewRenderer
    {

        public PdfWebViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // When the element is detached there is no new control to configure.
            if (e.NewElement == null)
                return;

            Control.Settings.AllowFileAccess = true;

            Control.Settings.AllowFileAccessFromFileURLs = true;

            Control.Settings.AllowUniversalAccessFromFileURLs = false;

            Control.SetOnLongClickListener(new WebViewLongTapProtector());

            Control.LongClickable = false;
        }
    }

    public class WebViewLongTapProtector : Java.Lang.Object, View.IOnLongClickListener
    {
        public bool OnLongClick(View v)
        {
            // Returning true consumes the long press so the WebView never handles it.
            return true;
        }
    }
}
