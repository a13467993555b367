/*
 * Runs the example site as a child bash process of example/serve and drives it over HTTP the way a
 * browser would. Site picks a free loopback port, starts the script on it from the folder that
 * holds example/serve, polls Default.aspx until the site answers, and on Dispose terminates the
 * process. Browser keeps one cookie-aware HttpClient and the address of the last page it fetched,
 * so that Post can send a page's form back to where it came from, carrying the page's hidden
 * inputs and the chosen postback target, argument and fields. Editor signs a Browser in, and its
 * cookies keep that sign-in for later requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace WelviRa.WebParts.Tests
{
    /// <summary>
    /// The example site, started with example/serve on a free loopback port, and stopped when disposed.
    /// </summary>
    public sealed class Site : IDisposable
    {
        private readonly Process serve;

        public Site()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with a slash, and GetDirectoryName of "a/b/" gives "a/b", so the
            // slash is trimmed first to make each pass go up one folder.
            while (!File.Exists(Path.Combine(root, "example", "serve")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            // Port 0 has the system choose a free port; the listener is stopped at once so that
            // the serve script can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            serve = Process.Start(new ProcessStartInfo("bash", "example/serve " + new Uri(Url).Port) { WorkingDirectory = root, UseShellExecute = false });
            // A refused connection or an error status both surface as HttpRequestException. These
            // are retried every 500 ms while tries is below 120, so the wait lasts about a minute;
            // on the next failure the filter is false and the exception leaves the constructor.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new Browser(this).Get("Default.aspx");
                    return;
                }
                catch (HttpRequestException) when (tries < 120)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public string Url { get; }

        public Browser Editor()
        {
            Browser browser = new Browser(this);
            // The sign-in form is posted with an empty event target and argument, and the cookie
            // it sets stays in this browser's container, so later requests count as the editor's.
            browser.Post(browser.Get("Login.aspx"), "", "", ("user", "editor"), ("password", "editor"), ("signIn", "Sign in"));
            return browser;
        }

        public void Dispose()
        {
            // The TERM signal is sent through the kill command; the first wait is for kill itself
            // and the second for the serve process to end.
            Process.Start("kill", "-TERM " + serve.Id).WaitForExit();
            serve.WaitForExit();
        }
    }

    /// <summary>
    /// Gets pages and posts them back with their hidden fields, as a browser does.
    /// </summary>
    public sealed class Browser
    {
        private readonly HttpClient client;
        private string url;

        public Browser(Site site)
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(site.Url) };
        }

        public string Get(string path)
        {
            // The path is remembered so that a following Post goes back to this page.
            url = path;
            HttpResponseMessage response = client.GetAsync(path).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Unlike Get, this leaves the status unchecked and hands back the whole response, for
        /// tests that inspect headers.
        /// </summary>
        public HttpResponseMessage GetResponse(string path) => client.GetAsync(path).GetAwaiter().GetResult();

        public string Post(string page, string eventTarget, string eventArgument, params (string, string)[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Only hidden inputs whose attributes come in the order type, name, id, value are
            // copied; their values are HTML-decoded because the page renders them encoded.
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
            {
                form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            }
            // These are set after the hidden inputs, so they replace the page's own empty
            // __EVENTTARGET and __EVENTARGUMENT.
            form["__EVENTTARGET"] = eventTarget;
            form["__EVENTARGUMENT"] = eventArgument;
            foreach ((string name, string value) in fields)
            {
                form[name] = value;
            }
            HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(form)).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            // HttpClient follows redirects, so the request URI of the response is the final page.
            // Trimming the leading slash keeps it relative to BaseAddress, so "/Default.aspx?id=3"
            // becomes "Default.aspx?id=3".
            url = response.RequestMessage.RequestUri.PathAndQuery.TrimStart('/');
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Posts the page back to itself with the argument that SetupContextMenu compares against,
        /// which puts the page's WebPartManager into edit display mode.
        /// </summary>
        public string EditView(int pageId) => Post(Get("Default.aspx?id=" + pageId), "__Page", "webPartsEditView");

        /// <summary>
        /// The zone is the event target. Its list field is named after the zone, so adding "text"
        /// to mainZone sends mainZone_cboAvailableWebParts=text.
        /// </summary>
        public string Add(string page, string zone, string catalogPart) => Post(page, zone, "addWebPartButton", (zone + "_cboAvailableWebParts", catalogPart));
    }
}
