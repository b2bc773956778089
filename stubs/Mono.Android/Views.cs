// Stand-in for Mono.Android's Android.Views (View, ViewGroup, MotionEvent) and Android.Webkit (WebView, WebSettings).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;
        public Context Context { get; }
        public ViewGroup Parent { get; internal set; }
        public bool LongClickable { get; set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// Only the size is kept; position and onLayout are skipped.
        /// </summary>
        public void Layout(int l, int t, int r, int b) => (Width, Height) = (r - l, b - t);
        /// <summary>
        /// The listener is dropped, so OnLongClick is never called, where Android would call it on
        /// a long press.
        /// </summary>
        public void SetOnLongClickListener(IOnLongClickListener l) { }

        public interface IOnLongClickListener
        {
            bool OnLongClick(View v);
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
        public void AddView(View child) => child.Parent = this;
        public void RemoveView(View view) { if (view.Parent == this) view.Parent = null; }
    }

    [Register("android/view/MotionEvent", DoNotGenerateAcw = true)]
    public sealed class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Android.Webkit
{
    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
    }
}
