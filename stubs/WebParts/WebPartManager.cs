// Stand-in for the part of the ASP.NET web part framework that Mono lacks: the WebPartManager, which keeps
// the page's zones and web parts, its display mode, and their shared personalization through the provider
// that web.config's system.web/webParts/personalization names. The blob's format is this stand-in's own.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Configuration;

namespace System.Web.UI.WebControls.WebParts
{
    public class WebPartDisplayMode
    {
        internal WebPartDisplayMode(string name, bool allowPageDesign)
        {
            Name = name;
            AllowPageDesign = allowPageDesign;
        }

        public string Name { get; }
        public bool AllowPageDesign { get; }
    }

    public class WebPartDisplayModeEventArgs : EventArgs
    {
        public WebPartDisplayModeEventArgs(WebPartDisplayMode oldDisplayMode)
        {
            OldDisplayMode = oldDisplayMode;
        }

        public WebPartDisplayMode OldDisplayMode { get; }
    }

    public delegate void WebPartDisplayModeEventHandler(object sender, WebPartDisplayModeEventArgs e);

    public class WebPartCollection : ReadOnlyCollectionBase
    {
        public WebPartCollection(IEnumerable<WebPart> webParts)
        {
            InnerList.AddRange(webParts.ToList());
        }

        public WebPart this[int index] => (WebPart)InnerList[index];
        public WebPart this[string id] => InnerList.Cast<WebPart>().FirstOrDefault(p => p.ID == id);
    }

    public class WebPartManager : Control
    {
        public static readonly WebPartDisplayMode BrowseDisplayMode = new WebPartDisplayMode("Browse", false);
        public static readonly WebPartDisplayMode EditDisplayMode = new WebPartDisplayMode("Edit", true);
        private static readonly MethodInfo setZoneIndex = typeof(WebPart).GetMethod("SetZoneIndex", BindingFlags.NonPublic | BindingFlags.Instance);
        private static PersonalizationProvider provider;

        private readonly List<WebPartZoneBase> zones = new List<WebPartZoneBase>();
        private readonly List<WebPart> webParts = new List<WebPart>();
        private readonly HashSet<WebPart> staticWebParts = new HashSet<WebPart>();
        private byte[] sharedBlob;
        private bool dirty;

        public event WebPartDisplayModeEventHandler DisplayModeChanged;

        public WebPartDisplayMode DisplayMode
        {
            get { return (string)ViewState["DisplayMode"] == EditDisplayMode.Name ? EditDisplayMode : BrowseDisplayMode; }
            // Any mode is stored here and DisplayModeChanged is raised. ASP.NET's WebPartManager
            // first raises DisplayModeChanging and throws for a mode that the page doesn't support
            // or enable.
            set
            {
                WebPartDisplayMode old = DisplayMode;
                if (value != old)
                {
                    ViewState["DisplayMode"] = value.Name;
                    DisplayModeChanged?.Invoke(this, new WebPartDisplayModeEventArgs(old));
                }
            }
        }

        public WebPartCollection WebParts => new WebPartCollection(webParts);
        public WebPart SelectedWebPart { get; private set; }

        public static WebPartManager GetCurrentWebPartManager(Page page) => page.Items[typeof(WebPartManager)] as WebPartManager;

        private static PersonalizationProvider Provider
        {
            get
            {
                if (provider == null)
                {
                    WebPartsPersonalization config = ((WebPartsSection)WebConfigurationManager.GetSection("system.web/webParts")).Personalization;
                    provider = (PersonalizationProvider)ProvidersHelper.InstantiateProvider(config.Providers[config.DefaultProvider], typeof(PersonalizationProvider));
                }
                return provider;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.Items[typeof(WebPartManager)] = this;
            sharedBlob = Provider.LoadSharedBlob(this, Page.AppRelativeVirtualPath);
            Page.InitComplete += (sender, args) => ApplyBlob();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (dirty)
            {
                string blob = string.Join("\n", webParts.Select(p => string.Join("|", p.ID, p.Zone.ID, p.ZoneIndex, (int)p.ChromeState,
                    staticWebParts.Contains(p) ? string.Empty : p.GetType().AssemblyQualifiedName)));
                Provider.SaveSharedBlob(this, Page.AppRelativeVirtualPath, Encoding.UTF8.GetBytes(blob));
            }
        }

        /// <summary>
        /// Each line of the blob: ID, zone, zone index, chrome state and, for a dynamic part, its type.
        /// </summary>
        private void ApplyBlob()
        {
            if (sharedBlob == null)
            {
                return;
            }
            HashSet<WebPart> listed = new HashSet<WebPart>();
            foreach (string line in Encoding.UTF8.GetString(sharedBlob).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = line.Split('|');
                WebPartZoneBase zone = zones.Find(z => z.ID == fields[1]);
                WebPart webPart = webParts.Find(p => p.ID == fields[0]);
                if (zone == null || (webPart == null && fields[4].Length == 0))
                {
                    continue;
                }
                if (webPart == null)
                {
                    try
                    {
                        webPart = (WebPart)Activator.CreateInstance(Type.GetType(fields[4], true));
                    }
                    catch (Exception)
                    {
                        webPart = new ErrorWebPart();
                    }
                    webPart.ID = fields[0];
                    zone.Controls.Add(webPart);
                    webParts.Add(webPart);
                }
                SetZoneIndex(webPart, int.Parse(fields[2]));
                webPart.ChromeState = (PartChromeState)int.Parse(fields[3]);
                listed.Add(webPart);
            }
            foreach (WebPart webPart in webParts.Where(p => !listed.Contains(p)).ToList())
            {
                Remove(webPart);
            }
        }

        internal void RegisterZone(WebPartZoneBase zone) => zones.Add(zone);

        internal void AddStaticWebPart(WebPart webPart, WebPartZoneBase zone)
        {
            zone.Controls.Add(webPart);
            webParts.Add(webPart);
            staticWebParts.Add(webPart);
            SetZoneIndex(webPart, zone.Controls.Count - 1);
        }

        internal void SetPersonalizationDirty() => dirty = true;

        public WebPart AddWebPart(WebPart webPart, WebPartZoneBase zone, int zoneIndex)
        {
            webPart.ID = "wp" + Guid.NewGuid().ToString("N");
            zone.Controls.Add(webPart);
            webParts.Add(webPart);
            Reorder(zone, webPart, zoneIndex);
            return webPart;
        }

        public void DeleteWebPart(WebPart webPart)
        {
            WebPartZoneBase zone = webPart.Zone;
            Remove(webPart);
            Reorder(zone, null, 0);
        }

        /// <summary>
        /// Only records the part here; ASP.NET's WebPartManager also raises SelectedWebPartChanging
        /// and SelectedWebPartChanged.
        /// </summary>
        public void BeginWebPartEditing(WebPart webPart) => SelectedWebPart = webPart;

        private void Remove(WebPart webPart)
        {
            webPart.Parent.Controls.Remove(webPart);
            webParts.Remove(webPart);
        }

        /// <summary>
        /// Numbers the zone's parts anew, with the moved part, if any, at the given index.
        /// </summary>
        private void Reorder(WebPartZoneBase zone, WebPart moved, int zoneIndex)
        {
            List<WebPart> ordered = zone.WebParts.Cast<WebPart>().Where(p => p != moved).ToList();
            if (moved != null)
            {
                ordered.Insert(Math.Min(zoneIndex, ordered.Count), moved);
            }
            for (int i = 0; i < ordered.Count; i++)
            {
                SetZoneIndex(ordered[i], i);
            }
            dirty = true;
        }

        private static void SetZoneIndex(WebPart webPart, int zoneIndex) => setZoneIndex.Invoke(webPart, new object[] { zoneIndex });
    }
}
