// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity, TextCellRenderer): a headless Forms platform that draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZalbeRio.Stubs;
using ZalbeRio.Stubs.Headless;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static bool scanned;

        public static bool IsInitialized { get; private set; }

        /// <summary>Sets up the platform Forms needs before the Application is built: services, device info, the UI thread, dependencies.</summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            if (!scanned)
            {
                // The compiler drops references to assemblies whose types are unused, so load what the app ships with.
                LoadAppAssemblies();
                Internals.Log.Listeners.Add(new DelegateLogListener((category, message) => Handset.Log?.Invoke("W/Xamarin.Forms: " + category + ": " + message)));
            }

            Device.PlatformServices = new HeadlessPlatformServices(ActivityManager.Looper);
            Device.Info = new HeadlessDeviceInfo();
            // The idiom is fixed at Phone and the flow direction at left-to-right here, while
            // Android's Forms.Init picks Phone or Tablet from the screen size and takes the
            // direction from the context's layout direction.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Device.SetFlags(Array.Empty<string>());
            if (!scanned)
            {
                // Export attributes and [assembly: Dependency] of every loaded assembly; DependencyService scans once per process.
                Registrar.RegisterAll(Array.Empty<Type>());
                scanned = true;
            }

            DependencyService.Register<ISystemResourcesProvider, HeadlessResourcesProvider>();
            DependencyService.Register<IDeserializer, HeadlessDeserializer>();
            IsInitialized = true;
        }

        private static void LoadAppAssemblies()
        {
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (!loaded.Contains(name))
                {
                    try
                    {
                        Assembly.Load(AssemblyName.GetAssemblyName(file));
                    }
                    catch (Exception)
                    {
                        // Not a loadable assembly for this runtime; Android would not ship it either.
                    }
                }
            }
        }
    }
}

namespace Xamarin.Forms
{
    /// <summary>Names the renderer of a Forms type; this platform draws nothing, so it is only recorded.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        private Application application;
        private bool started;
        private bool paused;

        internal Screen Screen { get; private set; }

        /// <summary>Shows the app: it becomes Application.Current, OnStart follows the activity's start, and its MainPage goes on screen (appears) once the activity resumes, as a renderer attaches to the window.</summary>
        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            this.Screen?.Detach();
            this.Screen = new Screen(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (this.application != null && !this.started)
            {
                this.started = true;
                this.application.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.Screen?.Sync();
            if (this.paused)
            {
                this.paused = false;
                this.application?.SendResume();
            }

            this.Screen?.Resume();
        }

        protected override void OnPause()
        {
            this.Screen?.Pause();
            if (this.application != null)
            {
                this.paused = true;
                this.application.SendSleep();
            }

            base.OnPause();
        }

        protected override void OnDestroy()
        {
            this.Screen?.Detach();
            base.OnDestroy();
        }

        /// <summary>Forms first (dialogs, pages, modals); when nothing there takes it the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (this.Screen != null && this.Screen.Back())
            {
                return;
            }

            base.OnBackPressed();
        }
    }

    public class CellRenderer : IRegisterable
    {
        protected virtual global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, global::Android.Content.Context context)
        {
            // An empty ViewGroup is returned whatever the cell, whereas Android's cell renderers
            // build a view that shows the cell's content.
            return new global::Android.Views.ViewGroup(context);
        }
    }

    /// <summary>A text cell's view: a row holding the text and the detail line.</summary>
    public class TextCellRenderer : CellRenderer
    {
        protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, global::Android.Content.Context context)
        {
            // Two plain Views stand where Android puts the text and detail TextViews, so the row
            // carries no text.
            var cell = new global::Android.Views.ViewGroup(context);
            cell.AddView(new global::Android.Views.View(context));
            cell.AddView(new global::Android.Views.View(context));
            return cell;
        }
    }
}

namespace ZalbeRio.Stubs.Headless
{
    public sealed class HeadlessPlatformServices : IPlatformServices
    {
        private readonly UiLoop loop;

        public HeadlessPlatformServices(UiLoop loop)
        {
            this.loop = loop;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != this.loop.Thread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, whereas Android reports Dark when the system night mode is
        /// on.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            this.loop.Post(_ => action(), null);
        }

        public Ticker CreateTicker()
        {
            return new HeadlessTicker(this.loop);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        /// <summary>Android's text sizes in sp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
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

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            // Image downloads always fail here with NotSupportedException, unlike Android, which
            // fetches the URI over HTTP.
            return Task.FromException<Stream>(new NotSupportedException("images are not loaded on this phone: " + uri));
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new HeadlessStorage();
        }

        public void OpenUriAction(Uri uri)
        {
            Handset.Open(uri.OriginalString);
        }

        public void QuitApplication()
        {
            Handset.Log?.Invoke("I/Xamarin.Forms: QuitApplication");
        }

        /// <summary>Handler.PostDelayed, re-armed while the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                this.loop.Post(__ =>
                {
                    if (callback())
                    {
                        this.StartTimer(interval, callback);
                    }
                }, null);
            }, null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>No native views: a rough text measure so that layout gives sane bounds.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text;
            switch (view)
            {
                case Label label:
                    text = label.Text ?? label.FormattedText?.ToString();
                    break;
                case Button button:
                    text = button.Text;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    break;
                case Editor editor:
                    text = editor.Text;
                    break;
                case Picker picker:
                    text = picker.SelectedItem?.ToString() ?? picker.Title;
                    break;
                default:
                    text = null;
                    break;
            }

            bool control = view is Button || view is Entry || view is Picker || view is DatePicker || view is TimePicker;
            // Android measures the native view; here the width is 8 per character, plus 32 for
            // controls, at least 40 and capped by a finite width constraint, and the height is 48
            // for controls and 20 otherwise. A Button "OK" gives 2*8+32 = 48 by 48, and an empty
            // Label gives 40 by 20.
            double width = Math.Max(40, ((text?.Length ?? 0) * 8) + (control ? 32 : 0));
            if (!double.IsInfinity(widthConstraint))
            {
                width = Math.Min(width, widthConstraint);
            }

            return new SizeRequest(new Size(width, control ? 48 : 20));
        }
    }

    /// <summary>Animations jump to their end, as with Android's animator duration scale off.</summary>
    public sealed class HeadlessTicker : Ticker
    {
        private readonly UiLoop loop;
        private Timer timer;

        public HeadlessTicker(UiLoop loop)
        {
            this.loop = loop;
        }

        /// <summary>
        /// False, so Forms ends each animation at once, as Android does when the animator duration
        /// scale is zero; Android reports this from that scale instead of a fixed value.
        /// </summary>
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            this.timer = new Timer(_ => this.loop.Post(__ => this.SendSignals(), null), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            this.timer?.Dispose();
            this.timer = null;
        }
    }

    /// <summary>A 1080x1920 phone at 3x: 360x640 dp.</summary>
    public sealed class HeadlessDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes, whereas Android reads the pixel size and scale from the display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>Android's Device.Styles resources.</summary>
    public sealed class HeadlessResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = TextStyle(24),
                [Device.Styles.SubtitleStyleKey] = TextStyle(16),
                [Device.Styles.BodyStyleKey] = TextStyle(14),
                [Device.Styles.CaptionStyleKey] = TextStyle(12),
                [Device.Styles.ListItemTextStyleKey] = TextStyle(16),
                [Device.Styles.ListItemDetailTextStyleKey] = TextStyle(14),
            };
        }

        private static Style TextStyle(double size)
        {
            return new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
        }
    }

    /// <summary>Application.Properties, kept for the life of the phone.</summary>
    public sealed class HeadlessDeserializer : IDeserializer
    {
        /// <summary>
        /// Kept only in memory in one static dictionary shared by every instance, unlike Android,
        /// which serializes Application.Properties to a file; each read and write copies the
        /// dictionary, and Clear drops it.
        /// </summary>
        private static IDictionary<string, object> store = new Dictionary<string, object>();

        public static void Clear()
        {
            store = new Dictionary<string, object>();
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(store));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            store = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's private files, in a folder of this process.</summary>
    public sealed class HeadlessStorage : IIsolatedStorageFile
    {
        /// <summary>
        /// A temp folder named by the process id stands in for Android's private app files
        /// directory; Full creates it on every call before joining the relative path.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "zalberio-phone-" + Environment.ProcessId);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(this.Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(this.Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(this.Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(this.Full(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(this.Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(this.Full(path), mode, access, share));
        }

        private string Full(string path)
        {
            Directory.CreateDirectory(Root);
            return Path.Combine(Root, path);
        }
    }
}
