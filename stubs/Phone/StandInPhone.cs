// Stand-in for the phone: starts Xamarin.Forms without a renderer, runs the UI loop, and touches the screen for a person or a test.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SydaRel.Infopoint.Phone
{
    /// <summary>
    /// The stand-in phone. One runs at a time (Xamarin.Forms keeps its platform in statics).
    /// Every action runs on the UI loop and returns when the loop has nothing left to do.
    /// </summary>
    public sealed partial class StandInPhone : IDisposable
    {
        private static readonly TimeSpan defaultTimeout = TimeSpan.FromSeconds(10);
        private static readonly MethodInfo cellTapped = typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        private readonly object dialogGate = new object();
        private readonly List<PendingDialog> dialogs = new List<PendingDialog>();
        private readonly List<Exception> errors = new List<Exception>();
        private readonly ScreenReader screenReader = new ScreenReader();
        private readonly PhoneOutput output;
        private readonly int outputStart;
        private Page shownTop;
        private List<Page> shownPages = new List<Page>();
        private Screen lastScreen;

        private StandInPhone(PhoneOptions options)
        {
            Options = options;
            output = PhoneOutput.Install();
            output.Echo = options.EchoOutput;
            outputStart = output.Length;
            Loop = new UiLoop();
            Loop.UnhandledException += ReportCrash;
            Loop.Drained += KeepPagesShown;
            var platformServices = new PhonePlatformServices(Loop, options.DataFolder, Print);
            platformServices.QuitRequested += () => QuitRequested = true;
            Loop.Invoke(() =>
            {
                Device.PlatformServices = platformServices;
                Device.Info = new PhoneDeviceInfo(options.IsTablet);
                Device.SetIdiom(options.IsTablet ? TargetIdiom.Tablet : TargetIdiom.Phone);
                Device.SetFlags(Array.Empty<string>());
                Ticker.SetDefault(new PhoneTicker(Loop));
                DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => AddDialog(PendingDialog.FromAlert(page, arguments)));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, arguments) => AddDialog(PendingDialog.FromActionSheet(page, arguments)));
                MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, arguments) => AddDialog(PendingDialog.FromPrompt(page, arguments)));
            });
        }

        /// <summary>
        /// The phone that runs now, if any.
        /// </summary>
        public static StandInPhone Current { get; private set; }

        public PhoneOptions Options { get; }

        /// <summary>
        /// The UI loop: the app's main thread.
        /// </summary>
        public UiLoop Loop { get; }

        /// <summary>
        /// Set by the start program: what the phone does when it goes to sleep, wakes up, or opens an app link.
        /// They run on the UI loop.
        /// </summary>
        public Action SleepHandler { get; set; }

        public Action ResumeHandler { get; set; }

        public Action<string> LinkHandler { get; set; }

        /// <summary>
        /// Exceptions that escaped the app's code on the UI loop (on a phone the app would have crashed).
        /// </summary>
        public IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (errors)
                {
                    return errors.ToList();
                }
            }
        }

        /// <summary>
        /// True once the app asked to quit.
        /// </summary>
        public bool QuitRequested { get; private set; }

        /// <summary>
        /// The alert, action sheet or prompt waiting for an answer, if any: the oldest of those whose page is still
        /// shown (a dialog whose page has left the screen is dropped).
        /// </summary>
        public PendingDialog Dialog
        {
            get
            {
                lock (dialogGate)
                {
                    return dialogs.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Sets the phone up (device settings, data folder, Xamarin.Forms' platform) and starts its UI loop.
        /// A phone already running is stopped first.
        /// </summary>
        public static StandInPhone Start(PhoneOptions options = null)
        {
            Current?.Dispose();
            options = options ?? new PhoneOptions();
            options.Apply();
            Current = new StandInPhone(options);
            return Current;
        }

        /// <summary>
        /// Runs the action on the UI loop (creating the app, sending it life-cycle events) and waits until the loop is idle.
        /// </summary>
        public void Run(Action action)
        {
            Loop.Invoke(action);
            WaitForIdle();
        }

        public T Run<T>(Func<T> function)
        {
            var result = Loop.Invoke(function);
            WaitForIdle();
            return result;
        }

        /// <summary>
        /// Waits until the UI loop has nothing queued or running.
        /// </summary>
        public void WaitForIdle(TimeSpan? timeout = null)
        {
            if (!Loop.WaitForIdle(timeout ?? defaultTimeout))
            {
                throw new TimeoutException("The phone's UI loop stayed busy.");
            }
        }

        /// <summary>
        /// Waits until the UI loop has stayed idle for a short while (replies arriving right after an action are seen).
        /// </summary>
        public void Settle(TimeSpan? quiet = null, TimeSpan? timeout = null)
        {
            Loop.WaitForSettled(quiet ?? TimeSpan.FromMilliseconds(250), timeout ?? defaultTimeout);
        }

        /// <summary>
        /// Reads the screen as it is now.
        /// </summary>
        public Screen ReadScreen()
        {
            var screen = Loop.Invoke(() => screenReader.Read(Dialog));
            lastScreen = screen;
            return screen;
        }

        /// <summary>
        /// The screen that the numbers of the last command refer to (the last one read or printed).
        /// </summary>
        public Screen LastScreen => lastScreen ?? ReadScreen();

        public string ScreenText => ReadScreen().Text;

        /// <summary>
        /// Waits until the screen satisfies the condition; the timeout message carries the screen.
        /// </summary>
        public Screen WaitUntil(Func<Screen, bool> condition, TimeSpan? timeout = null)
        {
            var deadline = DateTime.UtcNow + (timeout ?? defaultTimeout);
            while (true)
            {
                Loop.WaitForIdle(TimeSpan.FromMilliseconds(200));
                var screen = ReadScreen();
                if (condition(screen))
                {
                    return screen;
                }
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The screen did not get there in time. It shows:" + Environment.NewLine + screen.Text + ErrorsText());
                }
                Thread.Sleep(25);
            }
        }

        /// <summary>
        /// Waits until the screen shows the text (case ignored).
        /// </summary>
        public Screen WaitForText(string text, TimeSpan? timeout = null)
        {
            return WaitUntil(screen => screen.Shows(text), timeout);
        }

        /// <summary>
        /// Waits until a page of the given type is the one shown.
        /// </summary>
        public Screen WaitForPage<TPage>(TimeSpan? timeout = null)
            where TPage : Page
        {
            return WaitUntil(screen => screen.Page is TPage, timeout);
        }

        /// <summary>
        /// Waits until an alert, action sheet or prompt waits for an answer.
        /// </summary>
        public PendingDialog WaitForDialog(TimeSpan? timeout = null)
        {
            return WaitUntil(screen => screen.Dialog != null, timeout).Dialog;
        }

        /// <summary>
        /// The element with this text or placeholder on the screen now (see <see cref="Screen.Find"/>), or null.
        /// </summary>
        public ScreenElement Find(string text)
        {
            return ReadScreen().Find(text);
        }

        /// <summary>
        /// Everything the phone and the app wrote since the phone started (screens, loading lines, toasts).
        /// </summary>
        public string ReadOutput()
        {
            return output.Read(outputStart);
        }

        /// <summary>
        /// A place in the output, for <see cref="ReadOutputSince"/>.
        /// </summary>
        public int OutputMark => output.Length;

        public string ReadOutputSince(int mark)
        {
            return output.Read(mark);
        }

        public void Dispose()
        {
            if (Current == this)
            {
                Current = null;
            }
            try
            {
                Loop.Invoke(() =>
                {
                    MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                    MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
                    MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
                });
            }
            catch (ObjectDisposedException)
            {
                // Already stopped.
            }
            Loop.Dispose();
        }

        /// <summary>
        /// Writes a line of the phone's output.
        /// </summary>
        public void Print(string line)
        {
            Console.Out.WriteLine(line);
        }

        private void AddDialog(PendingDialog dialog)
        {
            lock (dialogGate)
            {
                dialogs.Add(dialog);
            }
        }

        private void ReportCrash(Exception exception)
        {
            lock (errors)
            {
                errors.Add(exception);
            }
            Print("[crash] " + exception);
        }

        private string ErrorsText()
        {
            var list = Errors;
            return list.Count == 0 ? "" : Environment.NewLine + "Errors on the UI loop:" + Environment.NewLine + string.Join(Environment.NewLine, list.Select(error => error.ToString()));
        }

        /// <summary>
        /// Does on the UI loop what a platform does for the pages it holds (main page, modal pages and popups, which
        /// sit on the modal stack): marks them as drawn (so their alerts
        /// are sent), gives the page on top the screen's size, and tells pages when they appear and disappear.
        /// The dialogs of pages that left the screen go with them.
        /// </summary>
        private void KeepPagesShown()
        {
            var application = Application.Current;
            if (application?.MainPage == null)
            {
                return;
            }
            var roots = new List<Page> { application.MainPage };
            roots.AddRange(application.MainPage.Navigation.ModalStack);
            foreach (var page in roots.SelectMany(ScreenReader.AllPages))
            {
                if (!page.IsPlatformEnabled)
                {
                    page.IsPlatformEnabled = true;
                }
            }
            var top = ShownPages.TopPage();
            // A popup lies over the page below it, which stays shown (it neither disappears nor appears again).
            var shown = new List<Page>();
            foreach (var root in roots.Skip(roots.FindLastIndex(root => !IsPopup(root))))
            {
                shown.AddRange(ShownPages.ShownChain(root));
            }
            if (top != shownTop)
            {
                shownTop = top;
                var size = Device.Info.ScaledScreenSize;
                top.Layout(new Rectangle(0, 0, size.Width, size.Height));
            }
            var gone = shownPages.Where(page => !shown.Contains(page)).Reverse().ToList();
            var come = shown.Where(page => !shownPages.Contains(page)).ToList();
            shownPages = shown;
            if (gone.Count > 0)
            {
                lock (dialogGate)
                {
                    dialogs.RemoveAll(dialog => gone.Contains(dialog.Page));
                }
            }
            foreach (var page in gone)
            {
                ((IPageController)page).SendDisappearing();
            }
            foreach (var page in come)
            {
                ((IPageController)page).SendAppearing();
            }
        }

        private static bool IsPopup(Page page)
        {
            for (var type = page.GetType(); type != null; type = type.BaseType)
            {
                if (type.FullName == "Rg.Plugins.Popup.Pages.PopupPage")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
