// Stand-in for the part of the ASP.NET web part framework that Mono lacks: the web part zones,
// drawn in plain markup. It has no drag and drop, and no closed parts.
using System.Linq;

namespace System.Web.UI.WebControls.WebParts
{
    /// <summary>
    /// Renders web part zones as plain markup. Render writes a div holding the header and then a
    /// body table. Each web part is taken from the child controls in ZoneIndex order and drawn in
    /// its own cell through the shared WebPartChrome: one row per part when the layout is vertical,
    /// or all parts in one row when it is horizontal. A zone with no parts gets a single empty-zone
    /// cell instead. Zones register with the page's WebPartManager on init, WebPartZone adds its
    /// template's parts as static parts, and a posted-back delete, edit, minimize or restore verb
    /// is carried out on the named part through the manager.
    /// </summary>
    public enum WebPartVerbRenderMode
    {
        Menu,
        TitleBar
    }

    public abstract class WebZone : CompositeControl
    {
        public virtual string EmptyZoneText { get; set; } = "Add a Web Part to this zone by dropping it here.";
        public Style EmptyZoneTextStyle { get; } = new Style();
        public string HeaderText { get; set; }
        public TableItemStyle HeaderStyle { get; } = new TableItemStyle();
        public int Padding { get; set; }
        public Unit PartChromePadding { get; set; }
        public Style PartChromeStyle { get; } = new Style();
        public PartChromeType PartChromeType { get; set; }
        public Style PartTitleStyle { get; } = new Style();
        public WebPartManager WebPartManager => WebPartManager.GetCurrentWebPartManager(Page);

        protected override void Render(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            RenderHeader(writer);
            RenderBody(writer);
            writer.RenderEndTag();
        }

        protected virtual void RenderHeader(HtmlTextWriter writer)
        {
            HeaderStyle.AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.WriteEncodedText(HeaderText ?? string.Empty);
            writer.RenderEndTag();
        }

        protected virtual void RenderBody(HtmlTextWriter writer)
        {
        }
    }

    public abstract class WebPartZoneBase : WebZone, IPostBackEventHandler
    {
        private WebPartChrome webPartChrome;

        public WebPartVerb CloseVerb { get; } = new WebPartVerb("close", string.Empty);
        public WebPartVerb DeleteVerb { get; } = new WebPartVerb("delete", string.Empty);
        public WebPartVerb EditVerb { get; } = new WebPartVerb("edit", string.Empty);
        public WebPartVerb MinimizeVerb { get; } = new WebPartVerb("minimize", string.Empty);
        public WebPartVerb RestoreVerb { get; } = new WebPartVerb("restore", string.Empty);
        public Style SelectedPartChromeStyle { get; } = new Style();
        public WebPartVerbRenderMode WebPartVerbRenderMode { get; set; }
        public Orientation LayoutOrientation { get; set; } = Orientation.Vertical;
        public bool DragDropEnabled => false;
        public WebPartCollection WebParts => new WebPartCollection(Controls.OfType<WebPart>().OrderBy(p => p.ZoneIndex));
        public WebPartChrome WebPartChrome => webPartChrome ??= CreateWebPartChrome();

        protected virtual WebPartChrome CreateWebPartChrome() => new WebPartChrome(this, WebPartManager);

        public PartChromeType GetEffectiveChromeType(Part part)
        {
            PartChromeType chromeType = part.ChromeType == PartChromeType.Default ? PartChromeType : part.ChromeType;
            return chromeType == PartChromeType.Default ? PartChromeType.TitleAndBorder : chromeType;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            WebPartManager.RegisterZone(this);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument) => RaisePostBackEvent(eventArgument);

        /// <summary>
        /// Carries out a verb posted back as "verbID:partID".
        /// </summary>
        protected virtual void RaisePostBackEvent(string eventArgument)
        {
            string[] verbAndPart = eventArgument.Split(':');
            WebPart webPart = verbAndPart.Length == 2 ? WebPartManager.WebParts[verbAndPart[1]] : null;
            switch (webPart == null ? null : verbAndPart[0])
            {
                case "delete":
                    WebPartManager.DeleteWebPart(webPart);
                    break;
                case "edit":
                    WebPartManager.BeginWebPartEditing(webPart);
                    break;
                case "minimize":
                case "restore":
                    webPart.ChromeState = verbAndPart[0] == "minimize" ? PartChromeState.Minimized : PartChromeState.Normal;
                    WebPartManager.SetPersonalizationDirty();
                    break;
            }
        }

        public virtual void RenderDropCue(HtmlTextWriter writer)
        {
        }

        protected override void RenderBody(HtmlTextWriter writer)
        {
            bool vertical = LayoutOrientation == Orientation.Vertical;
            RenderBodyTableBeginTag(writer);
            if (!vertical)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            }
            WebPartCollection webParts = WebParts;
            if (webParts.Count == 0)
            {
                RenderEmptyZoneBody(writer);
            }
            foreach (WebPart webPart in webParts)
            {
                if (vertical)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                WebPartChrome.RenderWebPart(writer, webPart);
                writer.RenderEndTag();
                if (vertical)
                {
                    writer.RenderEndTag();
                }
            }
            if (!vertical)
            {
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        // The three private methods below are called by name through reflection (EPiChrome's RenderBody).
        private void RenderBodyTableBeginTag(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, Padding.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
        }

        /// <summary>
        /// The designer's region: a row, a cell and a table of its own, which the caller closes.
        /// </summary>
        private void RenderDesignerRegionBeginTag(HtmlTextWriter writer, Orientation orientation)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
        }

        private void RenderEmptyZoneBody(HtmlTextWriter writer)
        {
            bool vertical = LayoutOrientation == Orientation.Vertical;
            if (vertical)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            }
            EmptyZoneTextStyle.AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.Write(EmptyZoneText);
            writer.RenderEndTag();
            if (vertical)
            {
                writer.RenderEndTag();
            }
        }
    }

    public class WebPartZone : WebPartZoneBase
    {
        public virtual ITemplate ZoneTemplate { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (ZoneTemplate != null)
            {
                foreach (WebPart webPart in GenericWebPart.CreateWebParts(ZoneTemplate))
                {
                    WebPartManager.AddStaticWebPart(webPart, this);
                }
            }
        }
    }
}
