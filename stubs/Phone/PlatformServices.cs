// Stand-in for the phone: the platform services Xamarin.Forms asks a platform for, answered without a renderer.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SydaRel.Infopoint.Phone
{
    /// <summary>
    /// <see cref="Device.PlatformServices"/> of the stand-in phone: the main thread is the phone's UI loop.
    /// </summary>
    internal sealed class PhonePlatformServices : IPlatformServices
    {
        /// <summary>
        /// Fetches from this machine only: no redirects (they could lead elsewhere) and no proxy.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseProxy = false });
        private readonly UiLoop loop;
        private readonly string dataFolder;
        private readonly Action<string> print;

        public PhonePlatformServices(UiLoop loop, string dataFolder, Action<string> print)
        {
            this.loop = loop;
            this.dataFolder = dataFolder;
            this.print = print;
        }

        /// <summary>
        /// Set when the app asked to quit (<see cref="Application.Quit"/>).
        /// </summary>
        public event Action QuitRequested;

        public bool IsInvokeRequired => !loop.IsLoopThread;

        /// <summary>
        /// The theme is always Light here, whereas a real platform reports the device's current
        /// light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Always reports Android, so app code that branches on Device.RuntimePlatform takes its
        /// Android path.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            loop.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new PhoneTicker(loop);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var text = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    text.Append(b.ToString("x2"));
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Sizes come from a fixed table, and the element type and useOldSizes arguments are
        /// ignored.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Medium:
                case NamedSize.Body:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Large:
                    return 20;
                case NamedSize.Title:
                    return 24;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        /// <summary>
        /// An image's bytes from a file or from this machine (127.0.0.0/8, localhost, [::1]). The stand-in phone
        /// reaches nothing beyond this machine, so any other address gives null: an image that can't load.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (uri == null || !uri.IsAbsoluteUri)
            {
                return Task.FromResult<Stream>(null);
            }
            if (uri.IsFile)
            {
                return Task.FromResult<Stream>(File.Exists(uri.LocalPath) ? File.OpenRead(uri.LocalPath) : null);
            }
            if ((uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && uri.IsLoopback)
            {
                return httpClient.GetStreamAsync(uri, cancellationToken);
            }
            return Task.FromResult<Stream>(null);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new PhoneIsolatedStorage(Path.Combine(dataFolder, "isolated"));
        }

        public void OpenUriAction(Uri uri)
        {
            // Only prints the address. No browser opens, unlike a real platform, which hands the
            // address to the system.
            print("[browser] opened " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            loop.Schedule(interval, () =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            });
        }

        public void QuitApplication()
        {
            // The app is not closed here. The quit is only printed and passed on through
            // QuitRequested, and whoever handles that event decides what follows.
            print("[phone] the app quit");
            QuitRequested?.Invoke();
        }

        /// <summary>
        /// A plain estimate of what a native control would ask for: text width from its length, one line high.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 14;
            double height = 40;
            switch (view)
            {
                case Label label:
                    text = label.Text;
                    fontSize = label.FontSize;
                    height = fontSize * 1.3;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    height = 48;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    fontSize = entry.FontSize;
                    height = 48;
                    break;
                case Editor editor:
                    text = editor.Text;
                    fontSize = editor.FontSize;
                    height = 96;
                    break;
            }
            var width = Math.Max(40, (text?.Length ?? 4) * (fontSize > 0 ? fontSize : 14) * 0.55);
            if (!double.IsInfinity(widthConstraint) && widthConstraint >= 0 && width > widthConstraint)
            {
                var lines = Math.Ceiling(width / Math.Max(1, widthConstraint));
                width = widthConstraint;
                height *= lines;
            }
            return new SizeRequest(new Size(width, height), new Size(Math.Min(width, 40), height));
        }
    }

    /// <summary>
    /// The screen of the stand-in phone: a common phone or tablet size.
    /// </summary>
    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        private readonly bool isTablet;

        public PhoneDeviceInfo(bool isTablet)
        {
            this.isTablet = isTablet;
            // The orientation is set once to portrait and never changes, and the screen sizes
            // below are fixed. A real device reports its actual screen and rotation.
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => isTablet ? new Size(1600, 2560) : new Size(1080, 1920);

        public override Size ScaledScreenSize => isTablet ? new Size(800, 1280) : new Size(360, 640);

        public override double ScalingFactor => Xamarin.Essentials.PhoneSettings.ScreenDensity;
    }

    /// <summary>
    /// The animation clock. The stand-in phone has animations turned off, so they jump to their end at once.
    /// </summary>
    internal sealed class PhoneTicker : Ticker
    {
        private readonly UiLoop loop;
        private bool running;

        public PhoneTicker(UiLoop loop)
        {
            this.loop = loop;
        }

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            running = true;
            Tick();
        }

        protected override void DisableTimer()
        {
            running = false;
        }

        private void Tick()
        {
            loop.Schedule(TimeSpan.FromMilliseconds(16), () =>
            {
                if (running)
                {
                    SendSignals();
                    Tick();
                }
            });
        }
    }

    /// <summary>
    /// The theme's system styles (the keys of <see cref="Device.Styles"/>), plain text sizes.
    /// </summary>
    internal sealed class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            AddLabelStyle(resources, Device.Styles.TitleStyleKey, 24);
            AddLabelStyle(resources, Device.Styles.SubtitleStyleKey, 16);
            AddLabelStyle(resources, Device.Styles.BodyStyleKey, 16);
            AddLabelStyle(resources, Device.Styles.CaptionStyleKey, 12);
            AddLabelStyle(resources, Device.Styles.ListItemTextStyleKey, 16);
            AddLabelStyle(resources, Device.Styles.ListItemDetailTextStyleKey, 14);
            return resources;
        }

        private static void AddLabelStyle(ResourceDictionary resources, string key, double fontSize)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            resources[key] = style;
        }
    }

    /// <summary>
    /// Xamarin.Forms' own file store (image caches and the like), kept in a folder of the phone's data folder.
    /// </summary>
    internal sealed class PhoneIsolatedStorage : IIsolatedStorageFile
    {
        private readonly string root;

        public PhoneIsolatedStorage(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        private string Full(string path)
        {
            return Path.Combine(root, path.TrimStart('/', '\\'));
        }
    }
}
