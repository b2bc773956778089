/*
 * Code-behind for a login page that draws an animated stroke around the focused or clicked view.
 * One HighlightForm, built in the constructor, is shared by the focus, click, paint and
 * size-change handlers, which pass it the SkiaSharp canvas view and the form layout. The view
 * model is read from BindingContext in OnAppearing, so ButtonClicked relies on OnAppearing having
 * run first.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RalroLin.AnimatedHighlight;
using RalroLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        HighlightForm _highlightForm;
        LoginPageViewModel _vm;

        public LoginPage()
        {
            InitializeComponent();

            HighlightSettings settings = new HighlightSettings()
            {
                StrokeWidth = 6,
                StrokeStartColor = Color.FromHex("#004a1d"),
                StrokeEndColor = Color.FromHex("#46a771"),
                AnimationDuration = TimeSpan.FromMilliseconds(900),
                AnimationEasing = Easing.CubicInOut
            };

            _highlightForm = new HighlightForm(settings);

            // Pressing return in the username entry moves focus to the password entry, and return
            // there moves focus to the login button.
            EntryUsername.ReturnCommand = new Command(() => EntryPassword.Focus());

            EntryPassword.ReturnCommand = new Command(() => ButtonLogin.Focus());

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The cast throws if BindingContext holds another type, and _vm stays null until this
            // runs.
            _vm = (LoginPageViewModel)BindingContext;
        }

        void EntryFocused(object sender, FocusEventArgs e)
        {
            _highlightForm.HighlightElement((View)sender, _skCanvasView, _formLayout);
        }

        void ButtonClicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                //This code will run on the main thread, 
                //hence allowing any change to UI elements inside it.
                _highlightForm.HighlightElement((View)sender, _skCanvasView, _formLayout);
                // The login command runs only after the highlight call, inside the same
                // main-thread callback.
                _vm.LoginCommand.Execute();
            });
            
        }
        void SkCanvasViewPaintSurfaceRequested(System.Object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            // Each paint request draws the highlight onto this surface's canvas.
            _highlightForm.Draw(_skCanvasView, e.Surface.Canvas);
        }

        void SkCanvasViewSizeChanged(System.Object sender, System.EventArgs e)
        {
            _highlightForm.Invalidate(_skCanvasView, _formLayout);
        }

    }
}
