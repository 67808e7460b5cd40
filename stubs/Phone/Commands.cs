// The stand-in phone (stubs/Phone): the phone itself. It sets up the platform, starts the app as
// its platform head would (AppHead.cs), shows and answers the dialogs and prompts, lets the app's
// work settle on the main thread after each command, and carries out the user's commands.
// Tests drive it in-process: new Phone().Start(serverUrl, dataDir); phone.Run("tap 3").
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Acr.UserDialogs;
using Plugin.Fingerprint;
using Plugin.Messaging;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Mobile;

namespace EvroRa.Phone
{
    /// <summary>The stand-in phone, hosting the EvroRa app on a text screen.</summary>
    public partial class Phone
    {
        static readonly object Gate = new object();
        static readonly MainThread SharedMainThread = new MainThread();
        static readonly VirtualClock SharedClock = new VirtualClock();
        static bool _platformReady;
        static int _http;

        readonly List<Prompt> _prompts = new List<Prompt>();
        readonly List<string> _notices = new List<string>();
        readonly List<string> _errors = new List<string>();
        List<Page> _shown = new List<Page>();
        long _order;
        int _operationsBefore;
        bool _idleArmed;
        Func<bool> _idleTimer;

        public Phone()
        {
            Browser = new PhoneBrowser(this);
        }

        /// <summary>The phone started last.</summary>
        public static Phone Current { get; private set; }

        /// <summary>The phone's main thread.</summary>
        public MainThread MainThread => SharedMainThread;

        /// <summary>The clock of Device.StartTimer.</summary>
        public VirtualClock Clock => SharedClock;

        /// <summary>The web views' engine.</summary>
        public PhoneBrowser Browser { get; }

        /// <summary>The stand-in server: web pages under it load, other addresses can't be reached.</summary>
        public string ServerUrl { get; set; }

        /// <summary>The phone's data folder (Akavache's, Essentials' AppDataDirectory).</summary>
        public string DataDirectory { get; private set; }

        /// <summary>True once the app was started.</summary>
        public bool AppStarted { get; private set; }

        /// <summary>How long the main thread must stay quiet before the screen is printed.</summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(150);

        /// <summary>The longest a command waits for the app's work (server calls, delays) to end.</summary>
        public TimeSpan MaxWait { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// After "Idle" true, how long the user may be idle before the phone sends "ActivateIdle";
        /// null (the default): AppConfig.AppTimeoutInSeconds less WarningTimeBeforeTimeout when
        /// the app is built in, else never.
        /// </summary>
        public TimeSpan? IdleTimeout { get; set; }

        /// <summary>What the app's queued work threw so far (a phone would have crashed).</summary>
        public IReadOnlyList<string> Errors { get { lock (_errors) return _errors.ToArray(); } }

        /// <summary>The platform's analytics calls the app made (IAdobeAnalyticsService), oldest first.</summary>
        public List<string> Analytics { get; } = new List<string>();

        /// <summary>
        /// Sets up the platform and starts the app as its platform head does, then settles:
        /// <paramref name="serverUrl"/> (when given) becomes EVRORA_SERVER_URL; the data folder
        /// defaults to one under the temp folder.
        /// </summary>
        public void Start(string serverUrl = null, string dataDir = null)
        {
            StartPlatform(serverUrl, dataDir);
            using (MainThread.Enter())
            {
                // A phone started anew shows no popup left open by the app it ran before.
                PopupNavigation.Instance.PopAllAsync(false);
                var started = false;
                StartApp(ref started);
                AppStarted = started;
                Settle();
            }
        }

        /// <summary>Sets up the platform only (no app): for showing pages of one's own.</summary>
        public void StartPlatform(string serverUrl = null, string dataDir = null)
        {
            if (!string.IsNullOrEmpty(serverUrl)) Environment.SetEnvironmentVariable("EVRORA_SERVER_URL", serverUrl);
            ServerUrl = Environment.GetEnvironmentVariable("EVRORA_SERVER_URL");
            DataDirectory = Path.GetFullPath(dataDir ?? Path.Combine(Path.GetTempPath(), "evrora-phone"));
            Directory.CreateDirectory(DataDirectory);
            Akavache.BlobCache.DataDirectory = DataDirectory;
            Xamarin.Essentials.FileSystem.AppDataDirectory = DataDirectory;
            Current = this;

            lock (Gate)
            {
                if (!_platformReady)
                {
                    _platformReady = true;
                    LoadAssemblies();
                    ListenToHttp();
                    DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
                    SharedMainThread.Error += e => Current?.Crashed(e);
                    UserDialogs.RequestAdded += (s, r) => Current?.Opened(r);
                    CrossFingerprint.RequestAdded += (s, r) => Current?.Opened(r);
                    CrossMessaging.RequestAdded += (s, r) => Current?.Opened(r);
                    ScannerPage.RequestAdded += (s, r) => Current?.Opened(r);
                    PhonePicks.RequestAdded += (s, e) => Current?.PickOpened();
                    Xamarin.Essentials.MediaPicker.Picker = PhonePicks.PickAsync;
                    Xamarin.Essentials.FilePicker.Picker = PhonePicks.PickAsync;
                }

                // One app a phone: an app started before on this process (a test's) no longer hears
                // the messages of the one that starts now.
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                    ?.Invoke(MessagingCenter.Instance, null);
                MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(Gate, Page.AlertSignalName, (p, a) => Current?.Opened(a));
                MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(Gate, Page.ActionSheetSignalName, (p, a) => Current?.Opened(a));
                MessagingCenter.Subscribe<object, bool>(Gate, Keys.Idle, (s, on) => Current?.IdleChanged(on));
            }

            Device.PlatformServices = new PhonePlatformServices(this);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
        }

        /// <summary>
        /// Carries out one command line (tap N|text|AutomationId, type N|AutomationId TEXT,
        /// search N|AutomationId TEXT, pick N ITEM, date N yyyy-MM-dd, back, ok, cancel, choose OPTION,
        /// web URL, form NAME=VALUE ..., file PATH, scan CODE, touch yes|no, refresh, end, idle SECONDS, show) and
        /// returns the screen after the app's work has settled; a line starting "! " first says
        /// what went wrong, if something did.
        /// </summary>
        public string Run(string command)
        {
            using (MainThread.Enter())
            {
                Settle(false);
                _operationsBefore = MainThread.Operations;
                string message;
                try { message = Execute((command ?? "").Trim()); }
                catch (Exception e) { message = "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message; }
                Settle();
                var screen = Look();
                return (message == null ? "" : "! " + message + "\n") + screen.Text;
            }
        }

        /// <summary>The screen as it is now (after letting the app's work settle).</summary>
        public string Show() => Run("show");

        /// <summary>Runs code on the phone's main thread, then lets the app's work settle.</summary>
        public T Invoke<T>(Func<T> action)
        {
            using (MainThread.Enter())
            {
                _operationsBefore = MainThread.Operations;
                var result = action();
                Settle();
                return result;
            }
        }

        /// <summary>Runs code on the phone's main thread, then lets the app's work settle.</summary>
        public void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        /// <summary>Runs async code on the phone's main thread until it completes (at most MaxWait), then lets the app's work settle.</summary>
        public T Await<T>(Func<System.Threading.Tasks.Task<T>> action)
        {
            var task = Invoke(action);
            using (MainThread.Enter())
            {
                var clock = Stopwatch.StartNew();
                while (!task.IsCompleted && clock.Elapsed < MaxWait)
                    if (MainThread.Drain() == 0) MainThread.WaitForWork(TimeSpan.FromMilliseconds(20));
                Settle();
            }

            if (!task.IsCompleted) throw new TimeoutException("The app's task did not complete in " + MaxWait + ".");
            return task.GetAwaiter().GetResult();
        }

        /// <summary>Runs async code on the phone's main thread until it completes (at most MaxWait), then lets the app's work settle.</summary>
        public void Await(Func<System.Threading.Tasks.Task> action) => Await<object>(async () => { await action(); return null; });

        /// <summary>What the screen shows now, numbered as the commands address it.</summary>
        public Screen Look()
        {
            // Looking can start work (a web view loads, list rows appear): settle and look again.
            for (var i = 0; i < 5; i++)
            {
                if (!Screen.Look(this, false).Started) break;
                Settle();
            }

            return Screen.Look(this, true);
        }

        /// <summary>Puts a line on the screen's next print.</summary>
        public void Notice(string text)
        {
            lock (_notices) _notices.Add(text);
        }

        internal List<string> TakeNotices()
        {
            lock (_notices)
            {
                var notices = _notices.ToList();
                _notices.Clear();
                return notices;
            }
        }

        /// <summary>The pages on screen, from the window's page down to the one shown (modals first).</summary>
        public List<Page> ShownPages()
        {
            var pages = new List<Page>();
            var main = Application.Current?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (page != null)
            {
                pages.Add(page);
                page = page is NavigationPage navigation ? navigation.CurrentPage
                    : page is TabbedPage tabs ? tabs.CurrentPage
                    : page is CarouselPage carousel ? carousel.CurrentPage
                    : page is FlyoutPage flyout ? flyout.Detail
                    : null;
            }

            return pages;
        }

        /// <summary>The dialog or prompt on top, if one is open.</summary>
        public Prompt TopPrompt()
        {
            lock (_prompts)
            {
                _prompts.RemoveAll(p => !p.Open);
                return _prompts.OrderBy(p => p.Rank).ThenByDescending(p => p.Order).FirstOrDefault();
            }
        }

        // ---- settling -------------------------------------------------------------------------

        /// <summary>
        /// Runs the main thread until the app's work is done: nothing queued for a while, no
        /// server call or page load going, and no event handler started by this command still
        /// running (unless it waits for the user: a dialog, popup or pick is open, or it has done
        /// nothing for 2 seconds). At most MaxWait. Not <paramref name="wait"/>: only runs what is queued.
        /// </summary>
        void Settle(bool wait = true)
        {
            var clock = Stopwatch.StartNew();
            var lastWork = TimeSpan.Zero;
            bool Busy()
            {
                if (Volatile.Read(ref _http) > 0 || Browser.Loading > 0) return true;
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                var waitsForUser = TopPrompt() != null || (popup != null && Interactive(popup)) || VisualElementExtension.Pending.Count > 0;
                var working = MainThread.Operations > _operationsBefore || UserDialogs.Pending.Any(r => r.Kind == DialogRequest.LoadingKind);
                return working && !waitsForUser && clock.Elapsed - lastWork < TimeSpan.FromSeconds(2);
            }

            while (true)
            {
                if (MainThread.Drain() > 0 | SyncShownPages()) lastWork = clock.Elapsed;
                if (!wait) return;
                if (MainThread.WaitForWork(Busy() ? TimeSpan.FromMilliseconds(20) : Quiet)) continue;
                // (A server call starts on another thread a moment after the app asks for it.)
                if (!Busy() || clock.Elapsed > MaxWait) return;
            }
        }

        /// <summary>True when the user can do something on it (a loading popup is not).</summary>
        static bool Interactive(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible) return false;
            if (element is Button || element is ImageButton || element is InputView || element is Xamarin.Forms.Switch || element is CheckBox || element is Picker
                || element is View view && view.GestureRecognizers.Count > 0) return true;
            return ((IElementController)element).LogicalChildren.Any(Interactive);
        }

        /// <summary>
        /// As a platform does: the pages that left the screen get Disappearing, those that came
        /// on it Appearing. True when something changed.
        /// </summary>
        bool SyncShownPages()
        {
            foreach (var popup in PopupNavigation.Instance.PopupStack) ShowOnPlatform(popup);
            var now = ShownPages();
            var same = 0;
            while (same < now.Count && same < _shown.Count && now[same] == _shown[same]) same++;
            if (same == now.Count && same == _shown.Count) return false;
            var gone = _shown.Skip(same).Reverse().ToList();
            _shown = now;
            foreach (var page in gone) page.SendDisappearing();
            foreach (var page in now.Skip(same))
            {
                ShowOnPlatform(page);
                page.SendAppearing();
            }

            return true;
        }

        static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>What a page's renderer does once: the page is on the platform (its alerts come through) and gets its size.</summary>
        static void ShowOnPlatform(Page page)
        {
            if (IsPlatformEnabled != null && !(bool)IsPlatformEnabled.GetValue(page)) IsPlatformEnabled.SetValue(page, true);
            if (page.Width > 0) return;
            try { page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize)); }
            catch (Exception) { }
        }

        static void ListenToHttp()
        {
            ActivitySource.AddActivityListener(new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> options) => ActivitySamplingResult.AllData,
                ActivityStarted = activity => Interlocked.Increment(ref _http),
                ActivityStopped = activity => Interlocked.Decrement(ref _http),
            });
        }

        /// <summary>Loads the app's and the stand-ins' assemblies, so Xamarin.Forms finds their types (XAML, DependencyService).</summary>
        static void LoadAssemblies()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                var name = Path.GetFileName(file);
                if (new[] { "System.", "Microsoft.", "xunit", "testhost", "netstandard" }.Any(p => name.StartsWith(p, StringComparison.OrdinalIgnoreCase))) continue;
                try { Assembly.Load(AssemblyName.GetAssemblyName(file)); }
                catch (Exception) { }
            }
        }

        void Crashed(Exception e)
        {
            var text = "crash: " + e.GetType().Name + ": " + e.Message;
            lock (_errors) _errors.Add(e.ToString());
            Notice(text);
        }

        // ---- the idle timer -------------------------------------------------------------------

        void IdleChanged(bool on)
        {
            _idleArmed = on;
            RestartIdle();
        }

        /// <summary>The user did something: the idle time starts again.</summary>
        void UserActivity()
        {
            if (_idleArmed) RestartIdle();
        }

        void RestartIdle()
        {
            // The idle time so far is dropped with its timer, so no stale timer fires later.
            Clock.Cancel(_idleTimer);
            _idleTimer = null;
            var timeout = IdleTimeout;
            if (timeout == null) AppIdleTimeout(ref timeout);
            if (!_idleArmed || timeout == null) return;
            _idleTimer = () =>
            {
                if (_idleArmed) MessagingCenter.Send<object, bool>(Application.Current ?? (object)this, Keys.ActivateIdle, true);
                return false;
            };
            Clock.StartTimer(timeout.Value, _idleTimer);
        }

        /// <summary>Lets this much time pass on the phone's clock, firing the timers due, in order.</summary>
        void Idle(TimeSpan span)
        {
            var until = Clock.Now + span;
            while (Clock.TakeDue(until, out var timer))
            {
                Clock.Now = timer.Due;
                bool again;
                try { again = timer.Callback(); }
                catch (Exception e) { Crashed(e); again = false; }
                if (again) Clock.Again(timer);
                Settle();
            }

            Clock.Now = until;
        }

        // ---- prompts --------------------------------------------------------------------------

        void Add(Prompt prompt)
        {
            lock (_prompts)
            {
                prompt.Order = ++_order;
                _prompts.Add(prompt);
            }
        }

        void Opened(DialogRequest r)
        {
            if (r.Kind == DialogRequest.LoadingKind) return;
            Add(new Prompt
            {
                Kind = r.Kind, Title = r.Title, Message = r.Message, Options = r.Options, IsOpen = () => !r.IsAnswered,
                Detail = r.Kind == DialogRequest.DateKind ? "date: " + r.SelectedDate.ToString("yyyy-MM-dd") + " (" + (r.MinimumDate?.ToString("yyyy-MM-dd") ?? "") + " to " + (r.MaximumDate?.ToString("yyyy-MM-dd") ?? "") + ")" : null,
                Ok = () => r.Answer(true), Cancel = r.Cancel, Choose = r.Answer, Date = d => r.Answer(d),
            });
        }

        void Opened(Xamarin.Forms.Internals.AlertArguments a)
        {
            var options = a.Accept == null ? new[] { a.Cancel } : new[] { a.Accept, a.Cancel };
            Add(new Prompt
            {
                Kind = a.Accept == null ? "alert" : "confirm", Title = a.Title, Message = a.Message, Options = options,
                IsOpen = () => !a.Result.Task.IsCompleted,
                Ok = () => a.Result.TrySetResult(a.Accept != null), Cancel = () => a.Result.TrySetResult(false),
                Choose = text => a.Result.TrySetResult(a.Accept != null && Same(text, a.Accept)),
            });
        }

        void Opened(Xamarin.Forms.Internals.ActionSheetArguments a)
        {
            var options = (a.Buttons ?? new string[0]).Concat(new[] { a.Destruction, a.Cancel }).Where(o => o != null).ToList();
            Add(new Prompt
            {
                Kind = "actionsheet", Title = a.Title, Options = options, IsOpen = () => !a.Result.Task.IsCompleted,
                Cancel = () => a.Result.TrySetResult(a.Cancel),
                Choose = text => a.Result.TrySetResult(options.FirstOrDefault(o => Same(o, text)) ?? throw new ArgumentException("no option \"" + text + "\"")),
            });
        }

        void Opened(FingerprintRequest r) => Add(new Prompt
        {
            Rank = 1, Kind = "fingerprint", Title = r.Title, Message = r.Message, Detail = "(touch yes|no)", Options = r.Options,
            IsOpen = () => !r.IsAnswered, Cancel = r.Cancel, Choose = r.Answer, Touch = r.Answer,
        });

        void Opened(EmailRequest r) => Add(new Prompt
        {
            Rank = 1, Kind = "email", Title = r.Title, Message = "to: " + string.Join(", ", r.To), Detail = r.Message, Options = r.Options,
            IsOpen = () => !r.IsAnswered, Ok = () => r.Answer(true), Cancel = r.Cancel, Choose = r.Answer,
        });

        void Opened(ScannerPage page) => Add(new Prompt
        {
            Rank = 1, Kind = "scanner", Title = page.Title, Message = page.Message, Detail = "(scan CODE)",
            IsOpen = () => !page.IsAnswered, Cancel = page.Cancel, Scan = page.Answer,
        });

        void PickOpened()
        {
            var pick = PhonePicks.Pending;
            if (pick == null) return;
            Add(new Prompt
            {
                Rank = 1, Kind = "pick", Title = PhonePicks.PendingKind, Detail = "(file PATH)",
                IsOpen = () => !pick.Task.IsCompleted, Cancel = () => PhonePicks.Cancel(), File = path => PhonePicks.Answer(path),
            });
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        // ---- commands -------------------------------------------------------------------------

        string Execute(string line)
        {
            var verb = line.Split(' ')[0].ToLowerInvariant();
            var rest = line.Length > verb.Length ? line.Substring(verb.Length).Trim() : "";
            if (verb == "" || verb == "show") return null;
            if (verb == "quit") { Application.Current?.SendSleep(); return "bye"; }
            if (verb == "idle")
            {
                if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0) return "idle takes seconds";
                Idle(TimeSpan.FromSeconds(seconds));
                return null;
            }

            UserActivity();
            var prompt = TopPrompt();
            var screen = Screen.Look(this, false);
            switch (verb)
            {
                case "touch":
                    var finger = FindPrompt(p => p.Touch != null);
                    if (finger == null) return "no fingerprint prompt is open";
                    finger.Touch(rest.StartsWith("y", StringComparison.OrdinalIgnoreCase));
                    return null;
                case "scan":
                    var scanner = FindPrompt(p => p.Scan != null);
                    if (scanner == null) return "no scanner is open";
                    scanner.Scan(rest);
                    return null;
                case "file":
                    var pick = FindPrompt(p => p.File != null);
                    if (pick == null) return "no pick is open";
                    pick.File(Path.GetFullPath(rest.Trim('"')));
                    return null;
                case "ok":
                    if (prompt?.Ok == null) return prompt == null ? "no dialog is open" : "this " + prompt.Kind + " has no OK: choose an option";
                    prompt.Ok();
                    return null;
                case "cancel":
                    if (prompt != null) { prompt.Cancel?.Invoke(); return null; }
                    var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                    if (popup != null) { popup.SendBackgroundClicked(); return null; }
                    return "no dialog is open";
                case "choose":
                    if (prompt?.Choose == null) return "no dialog with options is open";
                    prompt.Choose(rest);
                    return null;
                case "back":
                    return Back(prompt);
                case "date":
                    if (prompt?.Date != null) { prompt.Date(ParseDate(rest.Split(' ').Last())); return null; }
                    return WithItem(screen, rest, true, (item, value) => SetDate(item, ParseDate(value)));
                case "tap":
                    if (prompt != null)
                    {
                        var option = int.TryParse(rest, out var n) && n >= 1 && n <= prompt.Options.Count ? prompt.Options[n - 1] : rest;
                        if (prompt.Choose == null) return "this " + prompt.Kind + " has no options";
                        prompt.Choose(option);
                        return null;
                    }

                    return WithItem(screen, rest, false, (item, _) => Tap(screen, item, rest));
                case "type":
                    return Blocked(prompt) ?? WithItem(screen, rest, true, Type);
                case "pick":
                    return Blocked(prompt) ?? WithItem(screen, rest, true, Pick);
                case "refresh":
                    return Blocked(prompt) ?? Pull(screen.Page);
                case "end":
                    return Blocked(prompt) ?? End(screen.Page);
                case "search":
                    return Blocked(prompt) ?? WithItem(screen, rest, true, Search);
                case "web":
                    var web = Blocked(prompt) == null ? CurrentWebView(screen) : null;
                    if (web == null) return Blocked(prompt) ?? "no web view is on the screen";
                    Browser.Go(web, rest);
                    return null;
                case "form":
                    var view = Blocked(prompt) == null ? CurrentWebView(screen) : null;
                    if (view == null) return Blocked(prompt) ?? "no web view is on the screen";
                    return Browser.Submit(view, Regex.Matches(rest, @"([^\s=]+)=(""[^""]*""|\S*)").Cast<Match>()
                        .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value.Trim('"')));
                default:
                    return "unknown command: " + verb + " (tap, type, search, pick, date, back, ok, cancel, choose, web, form, file, scan, touch, refresh, end, idle, show, quit)";
            }
        }

        Prompt FindPrompt(Func<Prompt, bool> kind)
        {
            lock (_prompts) return _prompts.Where(p => p.Open && kind(p)).OrderByDescending(p => p.Order).FirstOrDefault();
        }

        static string Blocked(Prompt prompt) => prompt == null ? null : "a " + prompt.Kind + " is open: answer it first";

        WebView CurrentWebView(Screen screen)
        {
            var webs = screen.Items.Select(i => i.Element).OfType<WebView>().ToList();
            return webs.Contains(Browser.Current) ? Browser.Current : webs.FirstOrDefault();
        }

        /// <summary>Finds the item the command's first word names (its number, text or AutomationId), then acts on it with the rest.</summary>
        static string WithItem(Screen screen, string rest, bool firstWordOnly, Func<ScreenItem, string, string> action)
        {
            var key = firstWordOnly ? rest.Split(' ')[0] : rest;
            var value = firstWordOnly && rest.Length > key.Length ? rest.Substring(key.Length + 1) : "";
            var item = Find(screen, key);
            if (item == null) return "nothing on the screen is \"" + key + "\"";
            return action(item, value);
        }

        static ScreenItem Find(Screen screen, string key)
        {
            if (int.TryParse(key, out var number)) return screen.Items.FirstOrDefault(i => i.Number == number);
            // Something a finger can use before a plain label with the same text.
            return screen.Items.Where(i => Same(i.Label, key) || Same(i.Text, key)).OrderBy(i => i.Kind == "label" ? 1 : 0).FirstOrDefault()
                ?? screen.Items.FirstOrDefault(i => i.Element?.AutomationId != null && i.Element.AutomationId == key)
                ?? screen.Items.FirstOrDefault(i => Same(i.Label?.Trim('[', ']'), key?.Trim('[', ']')))
                ?? screen.Items.FirstOrDefault(i => i.Text?.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        string Back(Prompt prompt)
        {
            if (prompt != null) { prompt.Cancel?.Invoke(); return null; }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                return null;
            }

            var main = Application.Current?.MainPage;
            if (main == null) return "nothing on the screen";
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) main.Navigation.PopModalAsync();
                return null;
            }

            return main.SendBackButtonPressed() ? null : "this is the first page: back would leave the app";
        }

        /// <summary>A finger on the item: a button's click, a switch's toggle, a row, a gesture recognizer's tap.</summary>
        string Tap(Screen screen, ScreenItem item, string tapped)
        {
            switch (item.Target)
            {
                case ToolbarItem toolbarItem:
                    ((IMenuItemController)toolbarItem).Activate();
                    return null;
                case MenuItem menuItem:
                    ((IMenuItemController)menuItem).Activate();
                    return null;
                case Page tab when item.Element is TabbedPage tabs:
                    tabs.CurrentPage = tab;
                    return null;
            }

            if (item.Kind == "row") return TapRow(item);
            if (item.Element is VisualElement visual && !visual.IsEnabled) return "it is disabled";
            switch (item.Element)
            {
                case Button button: button.SendClicked(); return null;
                case ImageButton imageButton: imageButton.SendClicked(); return null;
                case Xamarin.Forms.Switch toggle: toggle.IsToggled = !toggle.IsToggled; return null;
                case CheckBox check: check.IsChecked = !check.IsChecked; return null;
                case RadioButton radio: radio.IsChecked = true; return null;
                case InputView input when !input.InputTransparent: Focus(input, true); return null;
                case SignaturePadView pad:
                    pad.AddStroke(new[] { new Point(10, 40), new Point(60, 10), new Point(110, 40), new Point(160, 10) });
                    return null;
                case Label label when label.FormattedText != null:
                    var spans = label.FormattedText.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()).ToList();
                    var span = spans.FirstOrDefault(s => Same(s.Text, tapped)) ?? (label.GestureRecognizers.Count == 0 ? spans.FirstOrDefault() : null);
                    if (span != null)
                    {
                        span.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(label);
                        return null;
                    }

                    break;
            }

            // Anything else (an input-transparent field too): the tap goes to the nearest gesture recognizer, button or row around it.
            for (var e = item.Element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return null;
                }

                if (e != item.Element && e is Button button) { button.SendClicked(); return null; }
                var row = screen.RowOf(e);
                if (row != null && row.Element == e) return TapRow(row);
            }

            return "nothing happens";
        }

        static string TapRow(ScreenItem row)
        {
            if (row.List is ListView list)
            {
                if (row.Group >= 0) list.NotifyRowTapped(row.Group, row.Index, (Cell)row.Element);
                else list.NotifyRowTapped(row.Index, (Cell)row.Element);
                return null;
            }

            if (row.Element is View root && root.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                tap.SendTapped(root);
                return null;
            }

            if (row.Items is SelectableItemsView selectable)
            {
                switch (selectable.SelectionMode)
                {
                    case SelectionMode.Single:
                        selectable.SelectedItem = row.Target;
                        return null;
                    case SelectionMode.Multiple:
                        if (selectable.SelectedItems.Contains(row.Target)) selectable.SelectedItems.Remove(row.Target);
                        else selectable.SelectedItems.Add(row.Target);
                        return null;
                }
            }

            return "nothing happens";
        }

        /// <summary>A finger pulls down the first list on the screen that refreshes so.</summary>
        static string Pull(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible) return "nothing on the screen refreshes";
            switch (element)
            {
                case ListView list when list.IsPullToRefreshEnabled:
                    list.BeginRefresh();
                    return null;
                case RefreshView refresh when refresh.IsEnabled:
                    refresh.IsRefreshing = true;
                    return null;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                if (Pull(child) == null) return null;
            return "nothing on the screen refreshes";
        }

        /// <summary>Scrolls the first list that loads more to its end: it raises what a real list raises there.</summary>
        static string End(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible) return "no list on the screen loads more";
            if (element is ItemsView items && items.RemainingItemsThreshold >= 0)
            {
                items.SendRemainingItemsThresholdReached();
                return null;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                if (End(child) == null) return null;
            return "no list on the screen loads more";
        }

        /// <summary>Types into a search bar, then presses the keyboard's search key.</summary>
        static string Search(ScreenItem item, string text)
        {
            if (!(item.Element is SearchBar search)) return "it is not a search bar";
            search.Text = text;
            ((ISearchBarController)search).OnSearchButtonPressed();
            return null;
        }

        /// <summary>Types into an entry or editor as a keyboard does: focus, the text, then focus leaves.</summary>
        static string Type(ScreenItem item, string text)
        {
            if (item.Element is VisualElement visual && !visual.IsEnabled) return "it is disabled";
            if (item.Element is InputView { IsReadOnly: true } || item.Element is VisualElement { InputTransparent: true }) return "it takes no typing";
            switch (item.Element)
            {
                case InputView input:
                    Focus(input, true);
                    input.Text = text;
                    Focus(input, false);
                    return null;
                case EntryCell cell:
                    cell.Text = text;
                    return null;
                default:
                    return "it is not a text field";
            }
        }

        static void Focus(VisualElement element, bool focused)
        {
            if (element.IsFocused != focused)
                ((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
        }

        static string Pick(ScreenItem item, string value)
        {
            switch (item.Element)
            {
                case Picker picker:
                    var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => Same(i, value)) ?? picker.Items.FirstOrDefault(i => i?.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0));
                    if (index < 0) return "the picker has no \"" + value + "\": " + string.Join(" | ", picker.Items);
                    picker.SelectedIndex = index;
                    return null;
                case CarouselView.FormsPlugin.Abstractions.CarouselViewControl pager when int.TryParse(value, out var page) && page >= 1 && page <= pager.Count:
                    pager.Position = page - 1;
                    return null;
                case Xamarin.Forms.CarouselView carousel when int.TryParse(value, out var position):
                    carousel.Position = position - 1;
                    return null;
                default:
                    return "it is not a picker";
            }
        }

        static string SetDate(ScreenItem item, DateTime date)
        {
            if (!(item.Element is DatePicker picker)) return "it is not a date picker";
            if (date < picker.MinimumDate || date > picker.MaximumDate) return "the date must be between " + picker.MinimumDate.ToString("yyyy-MM-dd") + " and " + picker.MaximumDate.ToString("yyyy-MM-dd");
            // As the phone's date dialog does: focus, the date, then focus leaves.
            Focus(picker, true);
            picker.Date = date;
            Focus(picker, false);
            return null;
        }

        static DateTime ParseDate(string text) => DateTime.ParseExact(text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>The app's start (AppHead.cs).</summary>
        partial void StartApp(ref bool started);


        /// <summary>The app's idle timeout (AppHead.cs), when IdleTimeout is not set.</summary>
        partial void AppIdleTimeout(ref TimeSpan? timeout);
    }
}
