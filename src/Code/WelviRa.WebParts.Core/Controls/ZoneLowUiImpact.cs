/*
 * Supplies a web part zone that lets an editor add catalog web parts through an inline dropdown
 * and button instead of drag and drop, and that drops the surrounding table markup in browse mode.
 * The zone and catalog controls are located from the WebPartZoneId and CatalogZoneId properties by
 * searching the page's control tree, and the result is cached. In edit mode RenderHeader writes a
 * panel with the dropdown and an Add button whose client click posts back to this zone.
 * RaisePostBackEvent then reads the chosen description ID from the posted form and copies the
 * matching catalog part into the target zone at index 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Web.PageExtensions;
using EPiServer;

namespace WelviRa.WebParts
{
    /// <summary>
    /// Webpart zone control which has the webpart listed in a more friendly and better working manner.
    /// </summary>
    public class ZoneLowUiImpact : Microsoft.Web.Preview.UI.Controls.WebParts.WebPartZone
    {
        /// <summary>
        /// Panel class set by the constructor; RenderHeader gives the label, dropdown and button
        /// their own CSS classes only while the panel still uses this value.
        /// </summary>
        private const string DEFAULT_PANEL_CSS_CLASS = "AddWebPartPanel";

        #region Fields

        /// <summary>
        /// Target zone and catalog zone, filled once by EnsureZones; both must be non-null before
        /// the add panel is rendered or used.
        /// </summary>
        private WebPartZoneBase _webPartZoneCtrl = null;
        private CatalogZoneBase _catalogZoneCtrl = null;

        private string _webPartZoneId = null;
        private string _catalogZoneId = null;

        /// <summary>
        /// Set by the first EnsureZones call even when an ID is missing, so the control-tree search
        /// is never repeated for this instance.
        /// </summary>
        private bool _locatedZones;

        /// <summary>
        /// Recreated on every call to RenderAddWebPartButton; it is rendered directly and never
        /// added to Controls.
        /// </summary>
        protected Button addWebPartButton;
        protected Button switchWebPartsSourceButton;

        /// <summary>
        /// Caches the page's "WebPartsPath" value so RenderHeader reads the page property only
        /// until a non-empty value is found.
        /// </summary>
        private string _currentPath;

        #endregion

        #region Constructors

        public ZoneLowUiImpact()
            : base()
        {
            Padding = 0;
            BorderWidth = 0;
            // The close verb is both hidden and disabled, so parts in this zone offer no close
            // action, while minimize stays available.
            this.CloseVerb.Visible = false;
            this.CloseVerb.Enabled = false;
            this.MinimizeVerb.Enabled = true;
            this.MinimizeVerb.Visible = true;
            this.AddWebPartPanelCssClass = DEFAULT_PANEL_CSS_CLASS;
            this.HideHeader = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the web part zone id.
        /// </summary>
        /// <value>The web part zone id.</value>
        public String WebPartZoneId
        {
            set
            {
                if (_webPartZoneId != value)
                {
                    _webPartZoneId = value;
                }
            }
            get
            {
                return _webPartZoneId;
            }
        }

        /// <summary>
        /// Gets or sets the catalog zone id.
        /// </summary>
        /// <value>The catalog zone id.</value>
        public String CatalogZoneId
        {
            set
            {
                if (_catalogZoneId != value)
                {
                    _catalogZoneId = value;
                }
            }
            get
            {
                return _catalogZoneId;
            }
        }

        /// <summary>
        /// Gets or sets the menu position.
        /// </summary>
        /// <value>The menu position.</value>
        public ChromeLowUiImpact.MenuPositionEnum MenuPosition { get; set; }

        /// <summary>
        /// Gets or sets the add web part panel CSS class.
        /// </summary>
        /// <value>The add web part panel CSS class.</value>
        public string AddWebPartPanelCssClass { get; set; }
        public bool HideHeader { get; set; }

        #endregion

        #region Overridden methods

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }

        /// <summary>
        /// Handles the postback that the Add button's client script raises with the argument
        /// "addWebPartButton"; other arguments go straight to the base handling.
        /// </summary>
        protected override void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == "addWebPartButton")
            {
                EnsureZones();
                // The dropdown was rendered with this same string as its ID, so its selected value
                // is looked up in the form collection under that key.
                string ddlClientID = GetDropDownClientId();
                string structWps = Page.Request.Form[ddlClientID];
                // A null value means the dropdown field was not posted, and nothing is added.
                if (structWps != null)
                {
                    AddWebPartToZone(structWps, _catalogZoneCtrl, _webPartZoneCtrl);
                }
            }
            base.RaisePostBackEvent(eventArgument);
        }

        /// <summary>
        /// Copies the catalog part whose description ID matches webPartIdToAdd into addToZone at
        /// zone index 0, so the new part appears at the top. It opens the part for editing when
        /// editing is allowed and its browsable object exposes at least one editable property.
        /// </summary>
        protected WebPart AddWebPartToZone(string webPartIdToAdd, CatalogZoneBase catalogZone, WebPartZoneBase addToZone)
        {
            WebPart webPartInCatalog = FindWebPartInCatalog(catalogZone, webPartIdToAdd);

            WebPart addedWebpart = WebPartManager.AddWebPart(webPartInCatalog, addToZone, 0);

            IPropertyDataWebPart wpData = addedWebpart.WebBrowsableObject as IPropertyDataWebPart;
            if (WebPartCommonBase.AllowEdit(addedWebpart) && wpData != null && wpData.EditableProperties.Count > 0)
            {
                // Marks the data object as newly added before editing starts.
                wpData.IsNew = true;
                base.WebPartManager.BeginWebPartEditing(addedWebpart);
            }

            return addedWebpart;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            #region Language

            // The empty-zone text is replaced only while it still equals this exact English text,
            // so a value set in markup is kept.
            if (this.EmptyZoneText.Equals("Add a Web Part to this zone by dropping it here."))
            {
                this.EmptyZoneText = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/emptyzonetext", "Choose a web part from the list above and click the Add button to add the web part here.");
            }

            this.DeleteVerb.Text = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/delete", "Delete");
            // The '{0}' placeholder in each verb description is kept in the translated default
            // text.
            this.DeleteVerb.Description = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/deletedesc", "Delete '{0}'");
            this.EditVerb.Text = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/edit", "Edit");
            this.EditVerb.Description = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/editdesc", "Edit '{0}'");

            this.MinimizeVerb.Text = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/minimize", "Minimize");
            this.MinimizeVerb.Description = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/minimizedesc", "Minimize '{0}'");
            this.RestoreVerb.Text = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/restore", "Restore");
            this.RestoreVerb.Description = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/restoredesc", "Restore '{0}'");

            #endregion --- Language

        }

        protected override void Render(HtmlTextWriter writer)
        {
            // In browse mode an empty zone writes no markup at all; parts are written by
            // InternalRenderNoTables, without the base table layout.
            if(WebPartManager.DisplayMode == WebPartManager.BrowseDisplayMode)
            {
                if (WebParts.Count > 0)
                {
                    InternalRenderNoTables(writer);
                }
            }
            else
            {
                base.Render(writer);
            }
        }

        /// <summary>
        /// Writes each part through the zone's chrome with no wrapping table, in the order of the
        /// WebParts collection.
        /// </summary>
        public virtual void InternalRenderNoTables(HtmlTextWriter writer)
        {
            WebPartCollection webParts = WebParts;
            WebPartChrome webPartChrome = WebPartChrome;

            foreach (WebPart webPart in webParts)
            {
                // A minimized part whose effective chrome is None or BorderOnly gets display:none.
                // The style is queued on the writer and lands on the next begin tag the chrome
                // writes for that part.
                if (webPart.ChromeState == PartChromeState.Minimized &&
                    (GetEffectiveChromeType(webPart) == PartChromeType.None ||
                    GetEffectiveChromeType(webPart) == PartChromeType.BorderOnly))
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                }
                webPartChrome.RenderWebPart(writer, webPart);
            }
        }

        protected override void RenderHeader(HtmlTextWriter writer)
        {
            if (!HideHeader)
            {
                base.RenderHeader(writer);
            }

            // The add panel appears only when both zones were found and the page's web part
            // manager is in edit display mode.
            if (IsInitializedForAddControls && WebPartManager.GetCurrentWebPartManager(Page).DisplayMode == WebPartManager.EditDisplayMode)
            {

                // Example: a panel class of "addwebpart" differs from the default, so these three
                // classes are empty and only the panel div carries a class.
                string labelTextCss = AddWebPartPanelCssClass.Equals(DEFAULT_PANEL_CSS_CLASS) ? "AddWebPartPanelLabel" : string.Empty;
                string dropdownCss = AddWebPartPanelCssClass.Equals(DEFAULT_PANEL_CSS_CLASS) ? "AddWebPartPanelDropDown" : string.Empty;
                string buttonCss = AddWebPartPanelCssClass.Equals(DEFAULT_PANEL_CSS_CLASS) ? "AddWebPartPanelButton" : string.Empty;

                writer.AddStyleAttribute(HtmlTextWriterStyle.WhiteSpace, "normal");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, AddWebPartPanelCssClass);
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                if (WebPartFrameworkSettings.Instance.ShowWebPartsSourceOnEdit)
                {
                    #region WebPartsSource

                    // This block expects the page to be an EPiServer PageBase with a current page,
                    // because pd is used without a null check.
                    PageBase pageBase = Page as EPiServer.PageBase;
                    EPiServer.Core.PageData pd = pageBase.CurrentPage;

                    writer.Write(" ");
                    Label label = new Label();
                    label.Text = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/webpartheadersource/label", "Web Parts Source:");
                    label.CssClass = labelTextCss;
                    label.RenderControl(writer);
                    writer.Write(" ");

                    label = new Label();
                    if (String.IsNullOrEmpty(_currentPath))
                    {
                        _currentPath = pd["WebPartsPath"] as string;
                    }
                    // An empty path or one starting with "%inherit%" shows the inherited text. A
                    // path equal to a configured pattern key then replaces it with that pattern's
                    // value, and the last matching key wins. Any other path leaves the label text
                    // empty.
                    if (String.IsNullOrEmpty(_currentPath) || _currentPath.StartsWith("%inherit%"))
                    {
                        label.Text = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/webpartheadersource/parentinherited", "Inherited from parent page");
                    }
                    foreach (KeyValuePair<string, string> pair in WebPartFrameworkSettings.Instance.WebPartsPathPatterns)
                    {
                        if (_currentPath == pair.Key)
                        {
                            label.Text = pair.Value;
                        }
                    }
                    label.CssClass = labelTextCss;
                    label.Font.Bold = true;

                    label.RenderControl(writer);
                    writer.Write("<br />");

                    #endregion
                }

                if (WebPartFrameworkSettings.Instance.ShowWebPartsPathOnEdit)
                {
                    #region WebPartsPath

                    writer.Write(" ");
                    Label label = new Label();
                    label.Text = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/webpartheaderpath/label", "Edited Parts:");
                    label.CssClass = labelTextCss;
                    label.RenderControl(writer);
                    writer.Write(" ");

                    label = new Label();
                    // Shows the personalization path computed for this web part manager.
                    label.Text = PageDataPersonalizationProvider.ReformatPathCustomizable(WebPartManager);
                    label.CssClass = labelTextCss;
                    label.Font.Bold = true;
                    label.RenderControl(writer);
                    writer.Write("<br />");

                    #endregion
                }

                #region Controls

                Label labelAdd = new Label();
                labelAdd.Text = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/addwebpartheader/label", "Add Web Part:");
                labelAdd.CssClass = labelTextCss;
                labelAdd.RenderControl(writer);

                writer.Write(" ");

                {
                    #region Dropdown

                    DropDownList dropDownList = new DropDownList();
                    // Given the ID from GetDropDownClientId so the posted value can be found again
                    // in RaisePostBackEvent.
                    dropDownList.ID = GetDropDownClientId();
                    dropDownList.CssClass = dropdownCss;
                    dropDownList.CausesValidation = false;
                    AddAvailableWebPartsToDropDown(dropDownList);

                    dropDownList.RenderControl(writer);

                    writer.Write(" ");

                    #endregion
                }

                RenderAddWebPartButton(writer, buttonCss);

                writer.RenderEndTag(); // div

                #endregion
            }
        }

        /// <summary>
        /// Virtual so subclasses can wrap the button in extra markup; they call this method to
        /// write the button itself.
        /// </summary>
        protected virtual void RenderAddWebPartButton(HtmlTextWriter writer, string buttonCssClass)
        {
            #region Button

            addWebPartButton = new Button();
            // UseSubmitBehavior is false, so the click runs the script from OnClientClick instead
            // of a plain form submit.
            addWebPartButton.UseSubmitBehavior = false;
            addWebPartButton.ID = "zoneAddWebPart2";
            addWebPartButton.Text = WebPartUtil.TranslateFallback("/webparts/lowimpactzone/addwebpartheader/button", "Add");
            addWebPartButton.CssClass = buttonCssClass;
            // Builds a postback reference that targets this zone with the argument
            // "addWebPartButton", which RaisePostBackEvent matches; the reference is not
            // registered for event validation.
            addWebPartButton.OnClientClick = Page.ClientScript.GetPostBackClientHyperlink(this, "addWebPartButton", false);
            addWebPartButton.RenderControl(writer);

            #endregion
        }

        /// <summary>
        /// Example: a zone with ID "MainZone" gives "MainZone_cboAvailableWebParts". Both the
        /// rendering and the form lookup use this method, so the two always agree.
        /// </summary>
        private string GetDropDownClientId()
        {
            return ID + "_cboAvailableWebParts";
        }

        protected override WebPartChrome CreateWebPartChrome()
        {
            // MenuPosition is read when the chrome is constructed, so it should be set before the
            // chrome is first requested.
            return new ChromeLowUiImpact(this, WebPartManager, MenuPosition);
        }

        #endregion // --- Overridden methods

        #region Helper functions

        /// <summary>
        /// Finds the web part in catalog.
        /// </summary>
        /// <param name="zone">The zone.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        protected WebPart FindWebPartInCatalog(CatalogZoneBase zone, string id)
        {
            // Scans the catalog parts in collection order and returns the web part for the first
            // description whose ID matches exactly; returns null when nothing matches.
            foreach (CatalogPart catalogPart in zone.CatalogParts)
            {
                foreach (WebPartDescription wpd in catalogPart.GetAvailableWebPartDescriptions())
                {
                    if (wpd.ID == id)
                    {
                        return catalogPart.GetWebPart(wpd);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a control recursivly in controll tree.
        /// </summary>
        /// <param name="ctrl">The ctrl.</param>
        /// <param name="id">The id.</param>
        /// <returns>The control found, if any; Null otherwise.</returns>
        private Control FindControlRecursive(Control ctrl, string id)
        {
            // Compares IDs case-insensitively, so "mainzone" matches a control with ID "MainZone".
            if (string.Compare(ctrl.ID, id, true) == 0)
            {
                return ctrl;
            }

            // Depth-first: each child is tested, then its subtree is searched before moving to the
            // next sibling, so the first match in document order wins.
            foreach (Control ctrlSub in ctrl.Controls)
            {
                if (string.Compare(ctrlSub.ID, id, true) == 0)
                {
                    return ctrlSub;
                }

                Control foundCtrl = FindControlRecursive(ctrlSub, id);
                if (foundCtrl != null)
                {
                    return foundCtrl;
                }
            }

            return null;
        }

        #endregion // -- Helper functions

        #region Specifics for "Add web part" controls

        /// <summary>
        /// Ensure the zone controls exist.
        /// </summary>
        protected void EnsureZones()
        {
            // Does nothing unless both IDs are set. When an ID is set but no control has it, the
            // lookup throws, and a control of the wrong type fails the cast.
            if (!_locatedZones)
            {
                if (_webPartZoneId != null && _catalogZoneId != null)
                {
                    Control ctrl = null;

                    ctrl = FindControlRecursive(Page, _webPartZoneId);
                    if (ctrl != null)
                    {
                        _webPartZoneCtrl = (WebPartZoneBase)ctrl;
                    }
                    else
                    {
                        throw new NullReferenceException("The control with id " + _webPartZoneId + " cannot be found");
                    }

                    ctrl = FindControlRecursive(Page, _catalogZoneId);
                    if (ctrl != null)
                    {
                        _catalogZoneCtrl = (CatalogZoneBase)ctrl;
                    }
                    else
                    {
                        throw new NullReferenceException("The control with id " + _catalogZoneId + " cannot be found");
                    }
                }
                _locatedZones = true;
            }
        }

        /// <summary>
        /// Gets a value that determines if we could find the related zone controls.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is initialized for add controls; otherwise, <c>false</c>.
        /// </value>
        public bool IsInitializedForAddControls
        {
            // Reading this property runs EnsureZones, so it can throw when a configured ID is not
            // found on the page.
            get
            {
                EnsureZones();
                return _webPartZoneCtrl != null && _catalogZoneCtrl != null;
            }
        }

        /// <summary>
        /// Adds the available web parts to drop down.
        /// </summary>
        /// <param name="ctrl">The ControlButton.</param>
        protected void AddAvailableWebPartsToDropDown(DropDownList ctrl)
        {
            // Lists every description of every catalog part: the title as text, the ID as the
            // value posted back and matched by FindWebPartInCatalog, and the description as a
            // tooltip. Nothing is added when the zones are not located.
            if (IsInitializedForAddControls)
            {
                foreach (CatalogPart catalogPart in _catalogZoneCtrl.CatalogParts)
                {
                    foreach (WebPartDescription wpd in catalogPart.GetAvailableWebPartDescriptions())
                    {
                        ListItem newItem = new ListItem { Text = wpd.Title, Value = wpd.ID };
                        newItem.Attributes["title"] = wpd.Description;

                        ctrl.Items.Add(newItem);
                    }
                }
            }
        }

        #endregion // -- Specifics for "Add web part" controls
    }
}
