// Stand-in for Acr.UserDialogs: alerts, confirms and prompts go through Xamarin.Forms' own
// DisplayAlert/DisplayPromptAsync on the page on top; Loading prints what it shows.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum InputType { Default }

    public class PromptResult
    {
        public PromptResult(bool ok, string text) { Ok = ok; Text = text; }
        public bool Ok { get; }
        public string Text { get; }
    }

    public interface IProgressDialog
    {
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText);
        Task<PromptResult> PromptAsync(string message, string title, string okText, string cancelText, string placeholder, InputType inputType = InputType.Default);
        IProgressDialog Loading(string title, Action onCancel, string cancelText, bool show);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new FormsUserDialogs();

        // The Android activity hands itself over; nothing here needs it.
        public static void Init(object activity) { }
    }

    sealed class FormsUserDialogs : IUserDialogs
    {
        static Page TopPage()
        {
            var page = Application.Current.MainPage;
            while (true)
            {
                if (page is FlyoutPage flyout) page = flyout.Detail;
                else if (page is NavigationPage nav && nav.CurrentPage != null) page = nav.CurrentPage;
                else return page;
            }
        }

        public Task AlertAsync(string message, string title = null, string okText = null) =>
            Device.InvokeOnMainThreadAsync(() => TopPage().DisplayAlert(title, message, okText ?? "OK"));

        public Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText) =>
            Device.InvokeOnMainThreadAsync(() => TopPage().DisplayAlert(title, message, okText, cancelText));

        /// <summary>
        /// inputType is ignored in this stub; in Acr.UserDialogs it chooses the keyboard.
        /// </summary>
        public async Task<PromptResult> PromptAsync(string message, string title, string okText, string cancelText, string placeholder, InputType inputType = InputType.Default)
        {
            var text = await Device.InvokeOnMainThreadAsync(() => TopPage().DisplayPromptAsync(title, message, okText, cancelText, placeholder));
            return new PromptResult(text != null, text ?? "");
        }

        /// <summary>
        /// onCancel and cancelText are ignored in this stub, so no cancel button appears, unlike
        /// Acr.UserDialogs.
        /// </summary>
        public IProgressDialog Loading(string title, Action onCancel, string cancelText, bool show)
        {
            var dialog = new ProgressDialog(title);
            if (show) dialog.Show();
            return dialog;
        }
    }

    sealed class ProgressDialog : IProgressDialog
    {
        readonly string _title;
        public ProgressDialog(string title) => _title = title;
        public bool IsShowing { get; private set; }

        public void Show()
        {
            if (!IsShowing) Console.WriteLine($"[loading] {_title}");
            IsShowing = true;
        }

        public void Hide()
        {
            if (IsShowing) Console.WriteLine("[loading] hidden");
            IsShowing = false;
        }
    }
}
