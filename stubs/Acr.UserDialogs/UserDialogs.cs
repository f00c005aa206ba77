// Stand-in for Acr.UserDialogs: UserDialogs.Instance, its alerts, confirmations, prompts, loading indicator and toasts.
using System;
using System.Threading;
using System.Threading.Tasks;
using SydaRel.Infopoint.Phone;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient,
    }

    public enum ToastPosition
    {
        Top,
        Bottom,
    }

    public enum InputType
    {
        Default,
        Email,
        Name,
        Number,
        DecimalNumber,
        Password,
        NumericPassword,
        Phone,
        Url,
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);

        public ToastPosition Position { get; set; } = ToastPosition.Bottom;

        public System.Drawing.Color? BackgroundColor { get; set; }

        public System.Drawing.Color? MessageTextColor { get; set; }

        /// <summary>Look settings the app gives; a printed toast has no look.</summary>
        public double BackgroundColorRectangleHeight { get; set; }

        public bool Rounded { get; set; }

        public double BackgroundColorRectangleX { get; set; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string Text { get; set; }

        public string Placeholder { get; set; }

        public string OkText { get; set; } = "OK";

        public string CancelText { get; set; } = "Cancel";

        public InputType InputType { get; set; } = InputType.Default;

        /// <summary>The most characters the answer may have; -1 for no limit.</summary>
        public int MaxLength { get; set; } = -1;
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        /// <summary>True when the user confirmed (not cancelled).</summary>
        public bool Ok { get; }

        public string Text { get; }

        public string Value => Text;
    }

    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        /// <returns>True when the user chose <paramref name="okText"/>.</returns>
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null);

        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);

        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();

        IDisposable Toast(string title, TimeSpan? dismissTimer = null);

        IDisposable Toast(ToastConfig config);
    }

    public static class UserDialogs
    {
        private static IUserDialogs instance;

        public static IUserDialogs Instance
        {
            get => instance ?? (instance = new PageUserDialogs());
            set => instance = value;
        }
    }

    /// <summary>
    /// Alerts, confirmations and prompts go through the shown page's <c>DisplayAlert</c> and
    /// <c>DisplayPromptAsync</c> (the user answers there); the loading indicator and toasts print a line
    /// (<c>[loading] …</c>, <c>[toast] …</c>) to standard output.
    /// </summary>
    public class PageUserDialogs : IUserDialogs
    {
        private readonly object gate = new object();
        private bool loadingShown;

        /// <summary>
        /// cancelToken is ignored by all three dialogs in this stub, unlike Acr.UserDialogs, where
        /// cancelling the token dismisses the open dialog.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            return ShownPage().DisplayAlert(title, message, okText ?? "OK");
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            return ShownPage().DisplayAlert(title, message, okText ?? "OK", cancelText ?? "Cancel");
        }

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            return PromptAsync(new PromptConfig
            {
                Message = message,
                Title = title,
                OkText = okText ?? "OK",
                CancelText = cancelText ?? "Cancel",
                Placeholder = placeholder,
                InputType = inputType,
            }, cancelToken);
        }

        public async Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            var answer = await ShownPage().DisplayPromptAsync(config.Title, config.Message, config.OkText ?? "OK", config.CancelText ?? "Cancel",
                config.Placeholder, config.MaxLength, KeyboardFor(config.InputType), config.Text ?? string.Empty);
            return new PromptResult(answer != null, answer ?? string.Empty);
        }

        /// <summary>
        /// maskType is ignored and no indicator is drawn, unlike Acr.UserDialogs, which shows a
        /// loading overlay with the chosen mask.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            lock (gate)
            {
                loadingShown = true;
            }
            Console.WriteLine("[loading] " + (string.IsNullOrEmpty(title) ? "Please wait" : title));
        }

        public void HideLoading()
        {
            lock (gate)
            {
                if (!loadingShown)
                {
                    return;
                }
                loadingShown = false;
            }
            Console.WriteLine("[loading] done");
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            return Toast(new ToastConfig(title) { Duration = dismissTimer ?? TimeSpan.FromSeconds(2.5) });
        }

        /// <summary>
        /// Duration, Position and the colors are ignored, and the returned handle's Dispose does
        /// nothing, unlike Acr.UserDialogs, whose toast stays for Duration and is dismissed on
        /// Dispose.
        /// </summary>
        public IDisposable Toast(ToastConfig config)
        {
            Console.WriteLine("[toast] " + config.Message);
            return new PrintedToast();
        }

        private static Keyboard KeyboardFor(InputType inputType)
        {
            switch (inputType)
            {
                case InputType.Number:
                case InputType.DecimalNumber:
                case InputType.NumericPassword:
                    return Keyboard.Numeric;
                case InputType.Email:
                    return Keyboard.Email;
                case InputType.Phone:
                    return Keyboard.Telephone;
                case InputType.Url:
                    return Keyboard.Url;
                default:
                    return Keyboard.Default;
            }
        }

        /// <summary>
        /// The page the user sees, by the phone's rule (<see cref="ShownPages"/>).
        /// </summary>
        private static Page ShownPage()
        {
            return ShownPages.ShownPage() ?? throw new InvalidOperationException("No page is shown to display the dialog on.");
        }

        private sealed class PrintedToast : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}

namespace Acr.UserDialogs.Infrastructure
{
    /// <summary>Holds the namespace the app imports; nothing from it is used.</summary>
    internal static class NamespaceMarker
    {
    }
}
