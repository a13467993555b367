/*
 * Extends the low-impact zone with templates: a zone header, footer and separator, plus a header
 * and footer for each part. A CreatingTemplate event lets a handler cancel the header or footer of
 * a single part. An optional wrapper div carries position classes. In browse mode parts are
 * written as plain markup, and each is tagged Single, First, Last or Sibling from the zone indexes
 * of the renderable parts. In edit mode the table body is written by this class, while three
 * non-public base methods are reached through reflection. Every part, in either mode, goes through
 * RenderWebPart: header template, then chrome, then footer template.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using WelviRa.WebParts;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Web.PageExtensions;
using System.Web.UI.WebControls;
using System.Reflection;

namespace WelviRa.WebParts.EPiChrome
{
    public class ZoneLowUiImpact : WelviRa.WebParts.ZoneLowUiImpact
    {
        #region properties

        /// <summary>
        /// Zone-level templates are built into a fresh UserControl each time they are rendered; the
        /// per-part templates below use WebPartItemTemplate as their container.
        /// </summary>
        [TemplateContainer(typeof(System.Web.UI.UserControl))]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public ITemplate ZoneHeaderTemplate
        {
            get;
            set;
        }

        [TemplateContainer(typeof(System.Web.UI.UserControl))]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public ITemplate WebPartSeparatorTemplate
        {
            get;
            set;
        }

        [TemplateContainer(typeof(System.Web.UI.UserControl))]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public ITemplate ZoneFooterTemplate
        {
            get;
            set;
        }

        [TemplateContainer(typeof(WebPartItemTemplate))]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public ITemplate WebPartHeaderTemplate
        {
            get;
            set;
        }

        [TemplateContainer(typeof(WebPartItemTemplate))]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Browsable(false)]
        public ITemplate WebPartFooterTemplate
        {
            get;
            set;
        }
        
        /// <summary>
        /// Raised before each per-part header or footer template is rendered, only when that
        /// template is set; a handler that sets Cancel skips that one template.
        /// </summary>
        public event CreatingItemTemplateHandler CreatingTemplate;

        /// <summary>
        /// When true, browse-mode rendering wraps each part in a div whose classes combine
        /// WrapperDivCssClass, the position descriptor and the layout orientation.
        /// </summary>
        public bool CreateWrapperDiv { get; set; }
        public string WrapperDivCssClass { get; set; }
        
        #endregion // --- properties

        #region Constructor
        
        public  ZoneLowUiImpact()
            : base()
        {
            // The constructor resets the defaults set by the base constructor: the menu goes to
            // the left, the header is hidden, parts get title-only chrome, and fixed CSS class
            // names are used.
            this.EmptyZoneText = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/emptyzonetextnomanager", "No web parts in this zone. Use drag &amp; drop to place web parts here.");
            this.WebPartVerbRenderMode = WebPartVerbRenderMode.TitleBar;
            MenuPosition = ChromeLowUiImpact.MenuPositionEnum.Left;
            HideHeader = true;
            CreateWrapperDiv = false;
            WrapperDivCssClass = "webpart";

            this.PartChromeType = PartChromeType.TitleOnly;
            
            this.PartChromePadding = Unit.Empty;
            this.PartChromeStyle.BorderStyle = BorderStyle.None;

            this.HeaderStyle.Wrap = true;
            this.Width = Unit.Percentage(100);

            this.AddWebPartPanelCssClass = "addwebpart";
            this.PartTitleStyle.CssClass = "webparttitle";
            this.EmptyZoneTextStyle.CssClass = "webpartzoneempty";
            this.SelectedPartChromeStyle.CssClass = "webpartselected";
            this.HeaderStyle.CssClass = "addwebpartheader";

            // Taken from the current HTTP handler, so the zone must be constructed during a
            // request whose handler is a Page.
            System.Web.UI.Page ownerPage = HttpContext.Current.Handler as System.Web.UI.Page;

            // Verb icons come from resources embedded in this assembly, addressed through this
            // type.
            this.EditVerb.ImageUrl = ownerPage.ClientScript.GetWebResourceUrl(typeof(ZoneLowUiImpact), "WelviRa.WebParts.Resources.Images.edit.png");
            this.MinimizeVerb.ImageUrl = ownerPage.ClientScript.GetWebResourceUrl(typeof(ZoneLowUiImpact), "WelviRa.WebParts.Resources.Images.window_min.png");
            this.RestoreVerb.ImageUrl = ownerPage.ClientScript.GetWebResourceUrl(typeof(ZoneLowUiImpact), "WelviRa.WebParts.Resources.Images.window_max.png");
            this.DeleteVerb.ImageUrl = ownerPage.ClientScript.GetWebResourceUrl(typeof(ZoneLowUiImpact), "WelviRa.WebParts.Resources.Images.delete.png");

        }

        #endregion
        
        #region Init

        /// <summary>
        /// When a catalog zone is configured, the target zone becomes this zone itself. The
        /// assignment comes before base.OnInit so the ID is in place before the base initialization
        /// runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (!string.IsNullOrEmpty(CatalogZoneId))
            {
                WebPartZoneId = this.ID;
            }
            base.OnInit(e);
        }

        #endregion

        #region Render

        /// <summary>
        /// Wraps the base button in a span that swaps its class on mouse over and out, with a check
        /// icon taken from the system theme in front of it.
        /// </summary>
        protected override void RenderAddWebPartButton(HtmlTextWriter writer, string buttonCssClass)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "epitoolbutton");
            writer.AddAttribute("onmouseover", "this.className='epitoolbutton epitoolbuttonmousedown';");
            writer.AddAttribute("onmouseout", "this.className='epitoolbutton';");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);

            Image imgCheck = new Image();
            imgCheck.ImageUrl = ThemeUtility.GetImageThemeUrl(Page, "/Tools/Check.gif", ThemeUtility.GetSystemTheme());
            imgCheck.RenderControl(writer);

            base.RenderAddWebPartButton(writer, buttonCssClass);

            writer.RenderEndTag(); // span
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (WebPartManager.DisplayMode == WebPartManager.BrowseDisplayMode)
            {
                if (WebParts.Count > 0)
                {
                    InternalRenderNoTables(writer);
                }
            }
            else
            {
                // The class attribute is queued on the writer, so it lands on the first begin tag
                // the base rendering writes.
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "editZone");
                base.Render(writer);
            }
        }

        /// <summary>
        /// Handles to non-public WebPartZoneBase methods are resolved once per type; RenderBody
        /// calls them with Invoke, passing this zone as the target.
        /// </summary>
        private static MethodInfo _renderBodyTableBeginTag = typeof(WebPartZoneBase).GetMethod("RenderBodyTableBeginTag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        private static MethodInfo _renderDesignerRegionBeginTag = typeof(WebPartZoneBase).GetMethod("RenderDesignerRegionBeginTag", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo _renderEmptyZoneBody = typeof(WebPartZoneBase).GetMethod("RenderEmptyZoneBody", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Renders the body.
        /// Copy of the base, but removed the style="position:relative;" from one of the tables as this
        /// messes up the header and body position on Opera. Also added context menus on the webparts in edit mode.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void RenderBody(HtmlTextWriter writer)
        {
            // Writes the edit-mode body table: a row per part when vertical, or one row of cells
            // when horizontal. Drop cues sit between parts when drag and drop is enabled, and a
            // filler cell takes the remaining space at the end.
            Orientation layoutOrientation = LayoutOrientation;

            // Border attributes are written only at design time or when the display mode allows
            // page design, and only if at least one border property differs from its unset value.
            if (DesignMode || (WebPartManager != null && WebPartManager.DisplayMode.AllowPageDesign))
            {
                if (BorderColor != System.Drawing.Color.Empty || BorderStyle != BorderStyle.NotSet || BorderWidth != Unit.Empty)
                {
                    Style attributes = new Style();
                    attributes.BorderColor = BorderColor;
                    attributes.BorderStyle = BorderStyle;
                    attributes.BorderWidth = BorderWidth;
                    attributes.AddAttributesToRender(writer, this);
                }
            }

            _renderBodyTableBeginTag.Invoke(this, new object[] { writer });

            // At design time a designer region is opened inside the table; the three extra end
            // tags further down close its elements before the table itself is closed.
            if (DesignMode)
            {
                _renderDesignerRegionBeginTag.Invoke(this, new object[] { writer, layoutOrientation });
            }
            if (layoutOrientation == Orientation.Horizontal)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            }

            bool isDragDropEnabled = DragDropEnabled;
            if (isDragDropEnabled)
            {
                RenderDropCue(writer);
            }

            WebPartCollection webParts = WebParts;
            if (webParts == null || webParts.Count == 0)
            {
                // An empty zone writes only the empty-zone body, then closes the row, any designer
                // region and the table, and stops.
                _renderEmptyZoneBody.Invoke(this, new object[] { writer });
                if (layoutOrientation == Orientation.Horizontal)
                {
                    writer.RenderEndTag(); // tr
                }

                if (DesignMode)
                {
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                    writer.RenderEndTag(); // table
                }
                writer.RenderEndTag(); // table
                return;
            }

            WebPartChrome webPartChrome = WebPartChrome;
            foreach (WebPart webPart in webParts)
            {
                if (webPart.ChromeState == PartChromeState.Minimized &&
                    (GetEffectiveChromeType(webPart) == PartChromeType.None ||
                    GetEffectiveChromeType(webPart) == PartChromeType.BorderOnly))
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                }

                if (layoutOrientation == Orientation.Vertical)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                }
                else
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
                    writer.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Td);

                // Every part in edit mode is tagged EditMode rather than a position, so template
                // handlers can tell edit rendering apart.
                RenderWebPart(writer, webPart, ZoneIndexDescriptor.EditMode);
                
                writer.RenderEndTag(); // td
                if (layoutOrientation == Orientation.Vertical)
                {
                    writer.RenderEndTag(); // tr
                }
                if (isDragDropEnabled)
                {
                    RenderDropCue(writer);
                }
            }
            // The filler cell has 100% height when vertical and 100% width when horizontal, so the
            // part cells keep their natural size.
            if (layoutOrientation == Orientation.Vertical)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "0");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.RenderEndTag(); // td
                writer.RenderEndTag(); // tr
            }
            else
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
                writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "0");
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.RenderEndTag(); // td
            }
            if (layoutOrientation == Orientation.Horizontal)
            {
                writer.RenderEndTag(); // tr
            }

            if (DesignMode)
            {
                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.RenderEndTag(); // table
            }
            writer.RenderEndTag(); // table
        }

        #endregion // --- Render

        #region Misc

        /// <summary>
        /// Internals the render no tables.
        /// Everything is rendered with divs now without any tables
        /// Needed changes in the webpart chrome to support this, new method CreatePartChromeControls
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void InternalRenderNoTables(HtmlTextWriter writer)
        {
            // Only parts that are visible, not hidden, not closed and not minimized are rendered;
            // minimized parts are left out entirely here.
            List<WebPart> rendererWebParts = new List<WebPart>();
            WebPartCollection webParts = WebParts;
            foreach (WebPart webPart in webParts)
            {
                if (!webPart.Hidden && webPart.Visible && !webPart.IsClosed && webPart.ChromeState != PartChromeState.Minimized)
                {
                    rendererWebParts.Add(webPart);
                }
            }

            bool isHeaderTemplateRendered = false;
            foreach (WebPart webPart in rendererWebParts)
            {
                // The zone header template is written once, just before the first rendered part,
                // so a zone with no renderable parts has no header.
                if (ZoneHeaderTemplate != null && !isHeaderTemplateRendered)
                {
                    UserControl userControl = new UserControl();
                    ZoneHeaderTemplate.InstantiateIn(userControl);
                    userControl.RenderControl(writer);
                    isHeaderTemplateRendered = true;
                }

                ZoneIndexDescriptor zoneIndexDescriptor = ZoneIndexDescriptor.Sibling;
                // Recomputed for every part: the smallest and largest ZoneIndex among rendered
                // parts, skipping error parts and data parts that fail IsValid. Example:
                // renderable indexes 0, 2 and 3 give start 0 and end 3; the part at 0 is First, 3
                // is Last, 2 is Sibling. One valid part gives start equal to end, so every part is
                // Single.
                int zoneStartIndex = rendererWebParts.Count - 1;
                int zoneEndIndex = 0;

                foreach (WebPart item in rendererWebParts)
                {
                    if (item is ErrorWebPart)
                    {
                        continue;
                    }

                    if (item is IPropertyDataWebPart && !((IPropertyDataWebPart)item.WebBrowsableObject).IsValid())
                    {
                        continue;
                    }

                    zoneStartIndex = (item.ZoneIndex < zoneStartIndex) ? item.ZoneIndex : zoneStartIndex;
                    zoneEndIndex = (item.ZoneIndex > zoneEndIndex) ? item.ZoneIndex : zoneEndIndex;
                }

                if (zoneStartIndex == zoneEndIndex)
                {
                    zoneIndexDescriptor = ZoneIndexDescriptor.Single;
                }
                else if (zoneIndexDescriptor != ZoneIndexDescriptor.Single && zoneStartIndex == webPart.ZoneIndex)
                {
                    zoneIndexDescriptor = ZoneIndexDescriptor.First;
                }
                else if (zoneIndexDescriptor != ZoneIndexDescriptor.Single && zoneEndIndex == webPart.ZoneIndex)
                {
                    zoneIndexDescriptor = ZoneIndexDescriptor.Last;
                }

                if (CreateWrapperDiv)
                {
                    // Example: with the default class "webpart", a First part in a vertical zone
                    // gets the classes "webpart first vertical".
                    string cssClasses = string.Format("{0} {1}", WrapperDivCssClass, zoneIndexDescriptor.ToString().ToLower());
                    writer.Write(string.Format("<div class=\"{0} {1}\"", cssClasses, LayoutOrientation.ToString().ToLower()));
                    if (LayoutOrientation == Orientation.Horizontal)
                    {
                        writer.Write("style=\"float:left;\"");
                    }
                    writer.Write(">");
                    RenderWebPart(writer, webPart, zoneIndexDescriptor);
                    writer.Write("</div>");
                }
                else
                {
                    RenderWebPart(writer, webPart, zoneIndexDescriptor);
                }

                // The separator is written after a part whose ZoneIndex is below the rendered
                // count minus one. Example: two rendered parts with indexes 0 and 1 give a
                // separator after index 0 only.
                if (WebPartSeparatorTemplate != null && webPart.ZoneIndex < rendererWebParts.Count - 1)
                {
                    UserControl userControl = new UserControl();
                    WebPartSeparatorTemplate.InstantiateIn(userControl);
                    userControl.RenderControl(writer);
                }
            }
            // The footer template is written only when at least one part was rendered, matching
            // the header.
            if (rendererWebParts.Count > 0 && ZoneFooterTemplate != null)
            {
                UserControl userControl = new UserControl();
                ZoneFooterTemplate.InstantiateIn(userControl);
                userControl.RenderControl(writer);
            }
        }

        public virtual void RenderWebPartHeaderTemplate(HtmlTextWriter writer, WebPart webPart, ZoneIndexDescriptor zoneIndexDescriptor)
        {
            // Returns before raising CreatingTemplate when no header template is set, so handlers
            // only see templates that would render.
            if (WebPartHeaderTemplate == null)
            {
                return;
            }

            CreatingTemplateEventArgs args;
            if (CreatingTemplate != null)
            {
                args = new CreatingTemplateEventArgs(writer, webPart, TemplateType.WebPartHeaderTemplate, zoneIndexDescriptor);
                CreatingTemplate(this, args);
                if (args.Cancel)
                {
                    return;
                }
            }

            // A new container is created for each part and rendered directly, without being added
            // to the control tree.
            Control userControl = new WebPartItemTemplate();
            WebPartHeaderTemplate.InstantiateIn(userControl);
            userControl.RenderControl(writer);
        }

        public virtual void RenderWebPartFooterTemplate(HtmlTextWriter writer, WebPart webPart, ZoneIndexDescriptor zoneIndexDescriptor)
        {
            // Same flow as the header: skip when unset, let CreatingTemplate cancel it, then
            // render it into a fresh WebPartItemTemplate.
            if (WebPartFooterTemplate == null)
            {
                return;
            }

            CreatingTemplateEventArgs args;
            if (CreatingTemplate != null)
            {
                args = new CreatingTemplateEventArgs(writer, webPart, TemplateType.WebPartFooterTemplate, zoneIndexDescriptor);
                CreatingTemplate(this, args);
                if (args.Cancel)
                {
                    return;
                }
            }

            Control userControl = new WebPartItemTemplate();
            WebPartFooterTemplate.InstantiateIn(userControl);
            userControl.RenderControl(writer);
        }

        /// <summary>
        /// Fixed order for each part: header template, then the chrome's output, then footer
        /// template; both rendering modes in this zone go through here.
        /// </summary>
        public virtual void RenderWebPart(HtmlTextWriter writer, WebPart webPart, ZoneIndexDescriptor zoneIndexDescriptor)
        {
            RenderWebPartHeaderTemplate(writer, webPart, zoneIndexDescriptor);

            WebPartChrome.RenderWebPart(writer, webPart);

            RenderWebPartFooterTemplate(writer, webPart, zoneIndexDescriptor);
        }

        #endregion // --- Misc
    }
}
