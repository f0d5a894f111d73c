// Stand-in for the phone in the user's hand: it launches the app as Android does and turns typed commands into touches and device events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Firebase.Messaging;
using Plugin.FirebasePushNotification;
using ZalbeRio.Stubs;
using ZalbeRio.Stubs.Headless;

namespace ZalbeRio.Device
{
    public sealed class Phone : IDisposable
    {
        private const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        private readonly List<string> opened = new List<string>();
        private readonly List<string> log = new List<string>();
        private Type launcher;
        private Type messagingService;
        private SynchronizationContext outer;

        /// <summary>Whether device log lines (logcat, AppCenter, Forms warnings) are also written to the console.</summary>
        public bool EchoLog { get; set; } = true;

        /// <summary>Every device log line since Start.</summary>
        public IReadOnlyList<string> Log => this.log;

        /// <summary>Exceptions that escaped onto the UI thread; on Android each would have ended the app.</summary>
        public IReadOnlyList<Exception> Crashes => ActivityManager.Looper.Unhandled;

        /// <summary>Switches the phone on fresh and taps the app's icon: the MainLauncher activity starts.</summary>
        public void Start()
        {
            Handset.Reset();
            Handset.BuildString = VersionCode();
            Handset.Opened += this.OnOpened;
            Handset.Log = this.OnLog;
            this.outer = SynchronizationContext.Current;
            try
            {
                ActivityManager.Reset();
                var types = AppTypes().ToList();
                this.launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                    ?? throw new InvalidOperationException("the app declares no [Activity(MainLauncher = true)]");
                this.messagingService = types.FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttribute<ServiceAttribute>() != null
                    && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent)));
                // Only the first type found with MainLauncher set is started, whereas Android
                // would give each activity marked as a main launcher its own icon on the home
                // screen.
                ActivityManager.Launch(this.launcher);
                this.Settle();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(this.outer);
            }
        }

        /// <summary>One command of the README's command list; returns the result line, what the phone opened, then the screen.</summary>
        public string Run(string line)
        {
            this.opened.Clear();
            var output = new StringBuilder();
            this.outer = SynchronizationContext.Current;
            ActivityManager.Looper.Attach();
            try
            {
                int crashes = ActivityManager.Looper.Unhandled.Count;
                string result;
                try
                {
                    result = this.Execute((line ?? string.Empty).Trim());
                }
                catch (ScreenException ex)
                {
                    result = "error: " + ex.Message;
                }
                catch (FormatException ex)
                {
                    result = "error: " + ex.Message;
                }
                catch (Exception ex)
                {
                    // Thrown by the app itself during the touch: on Android the app would crash.
                    ActivityManager.Looper.Unhandled.Add(ex);
                    result = null;
                }
                finally
                {
                    this.Settle();
                }

                if (result != null)
                {
                    output.AppendLine(result);
                }

                foreach (var ex in ActivityManager.Looper.Unhandled.Skip(crashes))
                {
                    output.AppendLine("[app crashed] " + ex.GetType().FullName + ": " + ex.Message);
                }

                foreach (var uri in this.opened)
                {
                    output.AppendLine("[phone opens] " + uri);
                }

                if (result != "the phone is switched off")
                {
                    output.Append(Show());
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(this.outer);
            }

            return output.ToString().TrimEnd();
        }

        public void Dispose()
        {
            Handset.Opened -= this.OnOpened;
            ActivityManager.Kill();
        }

        /// <summary>What the display shows now.</summary>
        public static string Show()
        {
            var current = ActivityManager.Current;
            if (current == null)
            {
                return "+---- home screen (the app is not running)\n+----";
            }

            if (!ActivityManager.InForeground)
            {
                return "+---- home screen (the app is in the background)\n+----";
            }

            return Screen.Current?.Render() ?? "+---- " + current.GetType().Name + " (draws nothing)\n+----";
        }

        private string Execute(string line)
        {
            var words = Split(line);
            if (words.Count == 0)
            {
                return null;
            }

            var command = words[0].ToLowerInvariant();
            var rest = words.Skip(1).ToList();
            string all = string.Join(" ", rest);
            switch (command)
            {
                case "show":
                    return null;
                case "tap":
                    return OnScreen().Tap(Need(all, "tap TEXT"));
                case "type":
                    Need(rest.Count >= 1 ? "x" : null, "type FIELD \"text\"");
                    return OnScreen().Type(string.Join(" ", rest.Take(rest.Count - 1)), rest[rest.Count - 1]);
                case "pick":
                    return this.Pick(rest);
                case "date":
                    Need(rest.Count >= 2 ? "x" : null, "date FIELD yyyy-mm-dd");
                    var date = DateTime.ParseExact(rest[rest.Count - 1], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    return OnScreen().SetDate(string.Join(" ", rest.Take(rest.Count - 1)), date);
                case "time":
                    Need(rest.Count >= 2 ? "x" : null, "time FIELD hh:mm");
                    var time = TimeSpan.ParseExact(rest[rest.Count - 1], new[] { @"h\:mm", @"hh\:mm" }, CultureInfo.InvariantCulture);
                    return OnScreen().SetTime(string.Join(" ", rest.Take(rest.Count - 1)), time);
                case "toggle":
                    return OnScreen().Toggle(Need(all, "toggle FIELD"));
                case "pull":
                    return OnScreen().Pull(all);
                case "menu":
                    return OnScreen().Menu();
                case "answer":
                    return OnScreen().Answer(Need(all, "answer BUTTON"));
                case "back":
                    if (!ActivityManager.InForeground)
                    {
                        return "back: nothing happens on the home screen";
                    }

                    var screen = Screen.Current;
                    ActivityManager.Back();
                    return screen?.BackResult ?? "back pressed";
                case "sleep":
                    ActivityManager.MoveToBack();
                    return "home button: the app goes to the background";
                case "resume":
                    ActivityManager.Launch(this.launcher);
                    return "app icon tapped";
                case "wait":
                    int ms = int.Parse(Need(all, "wait MS"), CultureInfo.InvariantCulture);
                    ActivityManager.Looper.RunFor(ms);
                    return "waited " + ms + " ms";
                case "push":
                    return this.Push(all);
                case "token":
                    return this.Token(Need(all, "token TOKEN"));
                case "notifications":
                    return Notifications();
                case "open":
                    return Open(int.Parse(Need(all, "open N"), CultureInfo.InvariantCulture));
                case "sms":
                    return Sms();
                case "location":
                    return Location(rest);
                case "rotate":
                    return Rotate();
                case "offline":
                    Handset.IsConnected = false;
                    return "the phone is offline";
                case "online":
                    Handset.IsConnected = true;
                    return "the phone is online";
                case "quit":
                    return "the phone is switched off";
                default:
                    throw new ScreenException("unknown command '" + words[0] + "'");
            }
        }

        private static Screen OnScreen()
        {
            if (!ActivityManager.InForeground)
            {
                throw new ScreenException("the app is not on screen");
            }

            return Screen.Current ?? throw new ScreenException("the app shows nothing to touch yet");
        }

        private static string Quote(string text)
        {
            return text == null ? "null" : "\"" + text + "\"";
        }

        private static string Need(string value, string usage)
        {
            return string.IsNullOrEmpty(value) ? throw new ScreenException("usage: " + usage) : value;
        }

        /// <summary>Words, with "quoted text" as one word.</summary>
        private static List<string> Split(string line)
        {
            return Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
        }

        /// <summary>pick FIELD ITEM, where either may hold spaces: the first split whose field is a picker offering the item.</summary>
        private string Pick(List<string> rest)
        {
            Need(rest.Count >= 2 ? "x" : null, "pick FIELD ITEM");
            var screen = OnScreen();
            ScreenException first = null;
            for (int split = 1; split < rest.Count; split++)
            {
                try
                {
                    return screen.Pick(string.Join(" ", rest.Take(split)), string.Join(" ", rest.Skip(split)));
                }
                catch (ScreenException ex)
                {
                    first ??= ex;
                }
            }

            throw first;
        }

        /// <summary>A Firebase data message to the app's messaging service, created for it as Firebase does.</summary>
        private string Push(string arguments)
        {
            var service = this.NewMessagingService();
            var data = new Dictionary<string, string>();
            foreach (Match pair in Regex.Matches(arguments, "([^\\s=]+)=(?:\"([^\"]*)\"|(\\S*))"))
            {
                data[pair.Groups[1].Value] = pair.Groups[2].Success ? pair.Groups[2].Value : pair.Groups[3].Value;
            }

            service.OnMessageReceived(new RemoteMessage(data, "firebase"));
            service.OnDestroy();
            return "push delivered: " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value));
        }

        private string Token(string token)
        {
            var service = this.NewMessagingService();
            service.OnNewToken(token);
            CrossFirebasePushNotification.Current.RaiseTokenRefresh(token);
            return "new Firebase token " + token;
        }

        private FirebaseMessagingService NewMessagingService()
        {
            if (this.messagingService == null)
            {
                throw new ScreenException("the app has no service for " + MessagingEvent);
            }

            var service = (FirebaseMessagingService)Activator.CreateInstance(this.messagingService);
            service.OnCreate();
            return service;
        }

        private static string Notifications()
        {
            var shown = ActivityManager.NotificationManager.Shown;
            if (shown.Count == 0)
            {
                return "no notifications";
            }

            var text = new StringBuilder(shown.Count + " notification(s):");
            for (int i = 0; i < shown.Count; i++)
            {
                var n = shown[i].Value;
                text.Append("\n" + (i + 1) + ". " + Quote(n.ContentTitle) + " " + Quote(n.ContentText) + " (id " + shown[i].Key + ", channel " + n.ChannelId + ", icon " + n.SmallIcon + ", colour #" + n.Color.ToString("X8", CultureInfo.InvariantCulture) + ")");
            }

            return text.ToString();
        }

        /// <summary>Taps notification N (1 = newest): it goes away if it auto-cancels, and its intent starts.</summary>
        private static string Open(int number)
        {
            var shown = ActivityManager.NotificationManager.Shown;
            if (number < 1 || number > shown.Count)
            {
                throw new ScreenException("there is no notification " + number + " (" + shown.Count + " shown)");
            }

            var entry = shown[number - 1];
            if ((entry.Value.Flags & NotificationFlags.AutoCancel) != 0)
            {
                ActivityManager.NotificationManager.Cancel(entry.Key);
            }

            if (entry.Value.ContentIntent == null)
            {
                return "opened notification " + number + " (it starts nothing)";
            }

            entry.Value.ContentIntent.Send();
            return "opened notification " + number + ": " + Quote(entry.Value.ContentTitle);
        }

        /// <summary>The texts the server's SMS stand-in has sent.</summary>
        private static string Sms()
        {
            string json;
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    json = Task.Run(() => client.GetStringAsync(Handset.ServerUri + "twilio/sms")).GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                return "no texts: the server cannot be reached (" + ex.Message + ")";
            }

            var texts = JsonDocument.Parse(json).RootElement.EnumerateArray().ToList();
            if (texts.Count == 0)
            {
                return "no texts";
            }

            var result = new StringBuilder(texts.Count + " text(s):");
            foreach (var text in texts)
            {
                result.Append("\n to " + Field(text, "to") + ": " + Field(text, "body"));
            }

            return result.ToString();
        }

        private static string Field(JsonElement item, string name)
        {
            foreach (var property in item.EnumerateObject())
            {
                if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return property.Value.ToString();
                }
            }

            return string.Empty;
        }

        private static string Location(List<string> rest)
        {
            if (rest.Count == 1 && string.Equals(rest[0], "off", StringComparison.OrdinalIgnoreCase))
            {
                Handset.Latitude = null;
                Handset.Longitude = null;
                return "the phone has no location fix";
            }

            Need(rest.Count == 2 ? "x" : null, "location LAT LON");
            Handset.Latitude = double.Parse(rest[0], CultureInfo.InvariantCulture);
            Handset.Longitude = double.Parse(rest[1], CultureInfo.InvariantCulture);
            return "the phone is at " + rest[0] + ", " + rest[1];
        }

        /// <summary>Turns the phone a quarter: upright to landscape and back.</summary>
        private static string Rotate()
        {
            var display = ActivityManager.WindowManager.DefaultDisplay;
            // Toggles only between Rotation0 and Rotation90, so a second rotate turns the phone
            // back upright, whereas a real Android display can also report Rotation180 and
            // Rotation270.
            display.Rotation = display.Rotation == SurfaceOrientation.Rotation0 ? SurfaceOrientation.Rotation90 : SurfaceOrientation.Rotation0;
            ActivityManager.ConfigurationChanged(ConfigChanges.Orientation | ConfigChanges.ScreenSize);
            Screen.Current?.Sync();
            return display.Rotation == SurfaceOrientation.Rotation0 ? "the phone is upright (portrait)" : "the phone is turned (landscape)";
        }

        /// <summary>Lets the app finish what the command set going: UI work, async handlers and calls to the server.</summary>
        private void Settle()
        {
            for (int i = 0; i < 20; i++)
            {
                Screen.Current?.Sync();
                int ran = ActivityManager.Looper.RunUntilIdle();
                if (ran < 0)
                {
                    this.OnLog("W/Phone: the app is still busy");
                    break;
                }

                if (ran == 0)
                {
                    break;
                }
            }

            Screen.Current?.Sync();
        }

        /// <summary>The installed app's version code (Essentials' AppInfo.BuildString), from its manifest in the app's folder.</summary>
        private static string VersionCode()
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            return manifest.Root.Attribute(XName.Get("versionCode", "http://schemas.android.com/apk/res/android"))?.Value;
        }

        /// <summary>The app's assemblies: the ones built against Android, in the app's folder.</summary>
        private static IEnumerable<Type> AppTypes()
        {
            var android = typeof(Activity).Assembly.GetName().Name;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (Exception)
                {
                    continue;
                }

                if (assembly.GetReferencedAssemblies().Any(a => a.Name == android))
                {
                    foreach (var type in assembly.GetTypes())
                    {
                        yield return type;
                    }
                }
            }
        }

        private void OnOpened(string uri)
        {
            this.opened.Add(uri);
        }

        private void OnLog(string line)
        {
            this.log.Add(line);
            if (this.EchoLog)
            {
                Console.WriteLine("  [log] " + line);
            }
        }
    }
}
