// Stand-in for Xamarin.Forms.Platform.Android's renderers (ExportRenderer, ViewRenderer, WebViewRenderer,
// ElementChangedEventArgs, GetActivity): a renderer is an Android view group made through Xamarin.Forms'
// Registrar when its element shows on the phone; it gets the element through OnElementChanged.
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class ViewRenderer<TView, TNativeView> : ViewGroup, IVisualElementRenderer where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(Context context) : base(context) { }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            // Only creates the native web view. The library's renderer also sets its clients and
            // loads the element's Source, which nothing does here.
            if (Control == null && e.NewElement != null) SetNativeControl(new global::Android.Webkit.WebView(Context));
        }
    }

    public static class ContextExtensions
    {
        /// <summary>
        /// A plain cast that gives null unless the context is itself an Activity. The library also
        /// unwraps the base contexts of a ContextWrapper.
        /// </summary>
        public static Activity GetActivity(this Context context) => context as Activity;
    }
}
