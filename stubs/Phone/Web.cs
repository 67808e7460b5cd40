// The stand-in phone (stubs/Phone): the phone's web view engine. It loads the stand-in server's
// pages for the app's WebViews (keeping cookies, raising Navigating and Navigated for each hop
// as Android's renderer does), submits their forms, answers EvaluateJavaScriptAsync about the
// page, and turns pages into text; it opens the phone's own files (a PDF shows its text); any
// other address can't be reached. It also writes PDFs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvroRa.Phone
{
    /// <summary>The web views' engine: one cookie jar for all of them.</summary>
    public sealed class PhoneBrowser
    {
        readonly Phone _phone;
        readonly ConditionalWeakTable<WebView, WebPage> _pages = new ConditionalWeakTable<WebView, WebPage>();
        HttpClient _http;
        CookieContainer _cookies;
        int _loading;

        public PhoneBrowser(Phone phone)
        {
            _phone = phone;
            ClearCookies();
        }

        /// <summary>Pages being loaded now.</summary>
        public int Loading => _loading;

        /// <summary>The web view the user last saw or used.</summary>
        public WebView Current { get; private set; }

        /// <summary>Forgets every cookie of every web view (IWebViewService.ClearCookies).</summary>
        public void ClearCookies()
        {
            _cookies = new CookieContainer();
            _http = new HttpClient(new HttpClientHandler { CookieContainer = _cookies, UseCookies = true, AllowAutoRedirect = false });
        }

        /// <summary>The page a web view shows (its address, HTML and text), or null before it loads.</summary>
        public WebPage PageOf(WebView webView) => _pages.TryGetValue(webView, out var page) ? page : null;

        /// <summary>
        /// Gives a web view its engine, as a renderer does when the view first comes on screen: it
        /// loads its Source and follows its later changes. True when it was new.
        /// </summary>
        public bool Attach(WebView webView, bool shown = true)
        {
            if (shown) Current = webView;
            if (_pages.TryGetValue(webView, out _)) return false;
            var page = new WebPage();
            _pages.Add(webView, page);
            ((IWebViewController)webView).EvaluateJavaScriptRequested += script => Task.FromResult(Evaluate(page, script));
            webView.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName && !page.SettingSource)
                    Load(webView);
            };
            Load(webView);
            return true;
        }

        /// <summary>The user sends the web view to this address (relative to its page).</summary>
        public void Go(WebView webView, string url)
        {
            Current = webView;
            var page = PageOf(webView);
            Track(Navigate(webView, Absolute(page?.Url, url), HttpMethod.Get, null));
        }

        /// <summary>Submits the page's first form with its fields, these values changed or added.</summary>
        public string Submit(WebView webView, IDictionary<string, string> values)
        {
            var page = PageOf(webView);
            // Only the first form on the page is submitted. A browser also sends the name and
            // value of the button that was clicked, and this stub sends no button at all.
            var form = page == null ? null : Regex.Match(page.Html, @"<form\b([^>]*)>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (form == null || !form.Success) return "this page has no form";
            var attributes = Attributes(form.Groups[1].Value);
            var fields = Fields(form.Groups[2].Value);
            foreach (var value in values) fields[value.Key] = value.Value;
            var action = Absolute(page.Url, attributes.TryGetValue("action", out var a) ? a : "");
            var post = attributes.TryGetValue("method", out var m) && m.Equals("post", StringComparison.OrdinalIgnoreCase);
            if (post)
            {
                Track(Navigate(webView, action, HttpMethod.Post, new FormUrlEncodedContent(fields)));
            }
            else
            {
                var query = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
                Track(Navigate(webView, action.Split('?')[0] + "?" + query, HttpMethod.Get, null));
            }

            return null;
        }

        void Load(WebView webView)
        {
            var page = PageOf(webView);
            switch (webView.Source)
            {
                case UrlWebViewSource url when !string.IsNullOrEmpty(url.Url):
                    Track(Navigate(webView, url.Url, HttpMethod.Get, null));
                    break;
                case HtmlWebViewSource html:
                    page.Generation++;
                    page.Show(html.BaseUrl ?? "about:blank", html.Html ?? "");
                    if (!string.IsNullOrEmpty(html.BaseUrl))
                        webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, html, html.BaseUrl, WebNavigationResult.Success));
                    break;
            }
        }

        async void Track(Task navigation)
        {
            _loading++;
            try { await navigation; }
            catch (Exception e) { _phone.Notice("web view: " + e.Message); }
            finally { _loading--; }
        }

        async Task Navigate(WebView webView, string url, HttpMethod method, HttpContent content)
        {
            var page = PageOf(webView);
            var generation = ++page.Generation;
            for (var hop = 0; hop < 20; hop++)
            {
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                webView.SendNavigating(navigating);
                if (navigating.Cancel || generation != page.Generation) return;

                if (LocalFile(url) is string file)
                {
                    page.Show(url, FileHtml(file));
                    Arrived(webView, page, url, WebNavigationResult.Success);
                    return;
                }

                if (!IsServer(url))
                {
                    page.Show(url, "<html><body><h1>This site can't be reached</h1><p>" + WebUtility.HtmlEncode(url) + "</p></body></html>");
                    Arrived(webView, page, url, WebNavigationResult.Failure);
                    return;
                }

                string html;
                HttpResponseMessage response;
                try
                {
                    response = await _http.SendAsync(new HttpRequestMessage(method, url) { Content = content });
                }
                catch (HttpRequestException e)
                {
                    if (generation != page.Generation) return;
                    page.Show(url, "<html><body><h1>This site can't be reached</h1><p>" + WebUtility.HtmlEncode(e.Message) + "</p></body></html>");
                    Arrived(webView, page, url, WebNavigationResult.Failure);
                    return;
                }

                using (response)
                {
                    if (generation != page.Generation) return;
                    var code = (int)response.StatusCode;
                    if (code >= 300 && code < 400 && response.Headers.Location != null)
                    {
                        url = Absolute(url, response.Headers.Location.OriginalString);
                        // Every 3xx hop is followed as a GET without a body. Browsers do this for
                        // 301, 302 and 303, but a 307 or 308 keeps the original method and body.
                        method = HttpMethod.Get;
                        content = null;
                        continue;
                    }

                    html = await response.Content.ReadAsStringAsync();
                    if (generation != page.Generation) return;
                }

                page.Show(url, html);
                Arrived(webView, page, url, WebNavigationResult.Success);
                return;
            }

            _phone.Notice("web view: too many redirects at " + url);
        }

        /// <summary>As Android's renderer: the view's Source becomes the page's address, then Navigated.</summary>
        static void Arrived(WebView webView, WebPage page, string url, WebNavigationResult result)
        {
            var source = new UrlWebViewSource { Url = url };
            page.SettingSource = true;
            try { ((IElementController)webView).SetValueFromRenderer(WebView.SourceProperty, source); }
            finally { page.SettingSource = false; }
            webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
        }

        bool IsServer(string url)
        {
            var server = _phone.ServerUrl?.TrimEnd('/');
            return !string.IsNullOrEmpty(server) && url != null
                && (url.Equals(server, StringComparison.OrdinalIgnoreCase) || url.StartsWith(server + "/", StringComparison.OrdinalIgnoreCase) || url.StartsWith(server + "?", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The path of a file on the phone that the address names (a path or file://), or null.</summary>
        static string LocalFile(string url)
        {
            var path = url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            return path != null && System.IO.Path.IsPathRooted(path) && System.IO.File.Exists(path) ? path : null;
        }

        /// <summary>A file as the web view shows it: a PDF's page count and text runs, an HTML page, else its name.</summary>
        static string FileHtml(string path)
        {
            var bytes = System.IO.File.ReadAllBytes(path);
            var name = WebUtility.HtmlEncode(System.IO.Path.GetFileName(path));
            var latin = Encoding.Latin1.GetString(bytes);
            if (latin.StartsWith("%PDF"))
            {
                var pages = Regex.Matches(latin, @"/Type\s*/Page\b").Count;
                var text = Regex.Matches(latin, @"\(((?:\\.|[^\\)])*)\)\s*Tj").Cast<Match>()
                    .Select(m => "<p>" + WebUtility.HtmlEncode(Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1")) + "</p>");
                return "<html><body><p>PDF " + name + ", " + pages + (pages == 1 ? " page" : " pages") + "</p>" + string.Concat(text) + "</body></html>";
            }

            return Regex.IsMatch(path, @"\.html?$", RegexOptions.IgnoreCase) ? Encoding.UTF8.GetString(bytes) : "<html><body><p>" + name + "</p></body></html>";
        }

        static string Absolute(string pageUrl, string url)
        {
            // (On Unix "/path" parses as an absolute file address: a scheme decides instead.)
            if (Regex.IsMatch(url ?? "", @"^[a-zA-Z][a-zA-Z0-9+.-]*:")) return url;
            return pageUrl != null && Uri.TryCreate(pageUrl, UriKind.Absolute, out var baseUri) ? new Uri(baseUri, url).AbsoluteUri : url;
        }

        /// <summary>
        /// What the page's JavaScript gives for the expressions the app evaluates (the document's
        /// HTML, text, title or address), JSON-quoted as a browser returns it; "null" otherwise.
        /// </summary>
        static string Evaluate(WebPage page, string script)
        {
            // No script runs here, unlike a browser. Spaces are removed and the script is matched
            // by substring against a few expressions. Any other script gives "null", even one that
            // would return a value. A script that mentions outerHTML anywhere gets the whole HTML.
            var s = (script ?? "").Replace(" ", "");
            string result = null;
            if (page.Html == null) result = null;
            else if (s.Contains("outerHTML")) result = page.Html;
            else if (s.Contains("innerHTML")) result = Regex.Match(page.Html, @"<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase) is var body && body.Success ? body.Groups[1].Value : page.Html;
            else if (s.Contains("innerText") || s.Contains("textContent")) result = Text(page.Html, false);
            else if (s.Contains("document.title")) result = Title(page.Html);
            else if (s.Contains("location.href") || s.Contains("document.URL")) result = page.Url;
            return result == null ? "null" : Quote(result);
        }

        /// <summary>A string as JSON.stringify writes it.</summary>
        static string Quote(string value)
        {
            var sb = new StringBuilder("\"");
            foreach (var c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }

            return sb.Append('"').ToString();
        }

        /// <summary>The page's title, or null.</summary>
        public static string Title(string html)
        {
            var m = Regex.Match(html ?? "", @"<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value).Trim() : null;
        }

        /// <summary>
        /// The page as text, one block a line: tags stripped, entities decoded; with
        /// <paramref name="forScreen"/> also its form fields ([name=value]), buttons ([text]) and
        /// links (text → address), as the phone's screen shows them.
        /// </summary>
        public static string Text(string html, bool forScreen)
        {
            // Script and style elements are dropped and never run, as they would be in a browser.
            // A page whose content JavaScript builds shows only its static HTML.
            var s = Regex.Replace(html ?? "", @"<!--.*?-->|<(script|style|head)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var pres = new List<string>();
            s = Regex.Replace(s, @"<pre\b[^>]*>(.*?)</pre\s*>", m => { pres.Add(m.Groups[1].Value); return "\n\u0001" + (pres.Count - 1) + "\u0001\n"; }, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (forScreen)
            {
                s = Regex.Replace(s, @"<select\b([^>]*)>(.*?)</select\s*>", m => "[" + Name(m.Groups[1].Value) + ": " + Selected(m.Groups[2].Value) + "]", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                s = Regex.Replace(s, @"<textarea\b([^>]*)>(.*?)</textarea\s*>", m => "[" + Name(m.Groups[1].Value) + "=" + m.Groups[2].Value + "]", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                s = Regex.Replace(s, @"<input\b([^>]*)>", m => Input(Attributes(m.Groups[1].Value)), RegexOptions.IgnoreCase);
                s = Regex.Replace(s, @"<button\b[^>]*>(.*?)</button\s*>", m => "[" + m.Groups[1].Value + "]", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                s = Regex.Replace(s, @"<a\b([^>]*)>(.*?)</a\s*>", m => Attributes(m.Groups[1].Value).TryGetValue("href", out var href) ? m.Groups[2].Value + " (→ " + href + ")" : m.Groups[2].Value, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            }

            s = Regex.Replace(s, @"<(br|/?(p|div|h[1-6]|li|ul|ol|tr|table|form|section|header|footer|article|nav|main|hr|label|dt|dd|title|body|html))\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<[^>]*>", "");
            var lines = s.Split('\n').Select(l => Regex.Replace(WebUtility.HtmlDecode(l), @"[ \t\r\u00a0]+", " ").Trim()).Where(l => l.Length > 0).ToList();
            var text = string.Join("\n", lines);
            return Regex.Replace(text, "\u0001(\\d+)\u0001", m => WebUtility.HtmlDecode(Regex.Replace(pres[int.Parse(m.Groups[1].Value)], "<[^>]*>", "")).Trim('\n', '\r'));
        }

        static string Input(Dictionary<string, string> a)
        {
            var type = a.TryGetValue("type", out var t) ? t.ToLowerInvariant() : "text";
            a.TryGetValue("name", out var name);
            a.TryGetValue("value", out var value);
            switch (type)
            {
                case "hidden": return "";
                case "submit":
                case "button": return "[" + (value ?? "Submit") + "]";
                case "checkbox":
                case "radio": return "[" + (a.ContainsKey("checked") ? "x" : " ") + "] " + name + "=" + value;
                case "password": return "[" + name + "=" + new string('•', (value ?? "").Length) + "]";
                default: return "[" + name + "=" + value + "]";
            }
        }

        static string Name(string attributes) => Attributes(attributes).TryGetValue("name", out var n) ? n : "";

        static string Selected(string options)
        {
            var all = Regex.Matches(options, @"<option\b([^>]*)>(.*?)(?=<option\b|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase).Cast<Match>().ToList();
            var chosen = all.FirstOrDefault(o => Attributes(o.Groups[1].Value).ContainsKey("selected")) ?? all.FirstOrDefault();
            return chosen == null ? "" : Regex.Replace(chosen.Groups[2].Value, "<[^>]*>", "").Trim();
        }

        /// <summary>The fields a form sends as they stand: name → value.</summary>
        static Dictionary<string, string> Fields(string form)
        {
            // This differs from a browser's form data in three ways. Fields are gathered by kind
            // (inputs, then textareas, then selects) rather than in page order. Disabled fields
            // are still sent. A select sends only one option even when several are selected.
            var fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(form, @"<input\b([^>]*)>", RegexOptions.IgnoreCase))
            {
                var a = Attributes(m.Groups[1].Value);
                var type = a.TryGetValue("type", out var t) ? t.ToLowerInvariant() : "text";
                if (!a.TryGetValue("name", out var name) || type == "submit" || type == "button" || type == "image" || type == "reset") continue;
                if ((type == "checkbox" || type == "radio") && !a.ContainsKey("checked")) continue;
                fields[name] = a.TryGetValue("value", out var v) ? v : (type == "checkbox" ? "on" : "");
            }

            foreach (Match m in Regex.Matches(form, @"<textarea\b([^>]*)>(.*?)</textarea\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                if (Attributes(m.Groups[1].Value).TryGetValue("name", out var name)) fields[name] = WebUtility.HtmlDecode(m.Groups[2].Value);

            foreach (Match m in Regex.Matches(form, @"<select\b([^>]*)>(.*?)</select\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                if (!Attributes(m.Groups[1].Value).TryGetValue("name", out var name)) continue;
                var options = Regex.Matches(m.Groups[2].Value, @"<option\b([^>]*)>([^<]*)", RegexOptions.IgnoreCase).Cast<Match>().ToList();
                var chosen = options.FirstOrDefault(o => Attributes(o.Groups[1].Value).ContainsKey("selected")) ?? options.FirstOrDefault();
                if (chosen != null) fields[name] = Attributes(chosen.Groups[1].Value).TryGetValue("value", out var v) ? v : chosen.Groups[2].Value.Trim();
            }

            return fields;
        }

        static Dictionary<string, string> Attributes(string tag)
        {
            var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Regex.Matches(tag, @"([\w:-]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?"))
            {
                var value = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Success ? m.Groups[4].Value : "";
                attributes[m.Groups[1].Value] = WebUtility.HtmlDecode(value);
            }

            return attributes;
        }

        /// <summary>
        /// Writes a one-font PDF (Helvetica, A4) of the HTML's text, wrapped, as many pages as it
        /// takes, and returns its path.
        /// </summary>
        public static string WritePdf(string html, string path)
        {
            var lines = new List<string>();
            foreach (var paragraph in Text(html, false).Split('\n'))
            {
                var line = "";
                foreach (var word in paragraph.Split(' '))
                {
                    if (line.Length > 0 && line.Length + word.Length + 1 > 90) { lines.Add(line); line = ""; }
                    line = line.Length == 0 ? word : line + " " + word;
                }

                lines.Add(line);
            }

            var pages = lines.Select((l, i) => (l, i)).GroupBy(x => x.i / 50, x => x.l).Select(g => g.ToList()).DefaultIfEmpty(new List<string> { "" }).ToList();
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var kids = new List<string>();
            foreach (var page in pages)
            {
                var stream = new StringBuilder("BT /F1 10 Tf 14 TL 50 800 Td\n");
                foreach (var line in page)
                    stream.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                stream.Append("ET");
                var content = stream.ToString();
                objects.Add("<< /Length " + Latin1(content).Length + " >>\nstream\n" + content + "\nendstream");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + objects.Count + " 0 R >>");
                kids.Add(objects.Count + " 0 R");
            }

            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + kids.Count + " >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(Latin1(pdf.ToString()).Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }

            var xref = Latin1(pdf.ToString()).Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            System.IO.File.WriteAllBytes(path, Latin1(pdf.ToString()));
            return path;
        }

        static byte[] Latin1(string s) => Encoding.Latin1.GetBytes(s.Select(c => c > 255 ? '?' : c).ToArray());
    }

    /// <summary>What a web view shows: its address, HTML and text.</summary>
    public sealed class WebPage
    {
        internal int Generation;
        internal bool SettingSource;

        /// <summary>The page's address.</summary>
        public string Url { get; private set; }

        /// <summary>The page's HTML as loaded.</summary>
        public string Html { get; private set; }

        /// <summary>The page's text as the screen shows it.</summary>
        public string Text => PhoneBrowser.Text(Html, true);

        internal void Show(string url, string html)
        {
            Url = url;
            Html = html;
        }
    }
}
