/*
 * A SQL personalization provider subclass that rewrites the web-part personalization path before
 * loads, saves and resets, so pages share or separate their stored web-part layouts by a page
 * property or by language. In the default mode the path comes from a template found by walking up
 * the page tree, with tokens replaced, and it is kept in the request's items for the rest of the
 * request. In legacy mode the path is built from the incoming path, the "id" query value and the
 * language branch. Shared blobs can be held in the HTTP runtime cache, keyed by the rewritten
 * path, and saves and resets keep that entry in step. Loading also hooks page and manager events
 * that add context menu items for switching the template, act on the resulting postback, and track
 * or reopen closed parts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Web.WebControls;
using PropertyBoolean = EPiServer.Core.PropertyBoolean;
using PropertyData = EPiServer.Core.PropertyData;
using PropertyDateTime = EPiServer.Core.PropertyDateTime;
using log4net;
namespace WelviRa.WebParts
{
	/// <summary>
	/// Saves only reach the database for authenticated users on PageBase pages; any other save is
	/// dropped and only counted.
	/// </summary>
	public class PageDataPersonalizationProvider : System.Web.UI.WebControls.WebParts.SqlPersonalizationProvider
	{


		#region Members

		/// <summary>
		/// Marker meaning "use the parent page's path". It is also the default and the postback
		/// value for switching back to inheritance.
		/// </summary>
		public const string WEBPART_PATH_TYPE_INHERITED = "%inherit%";
		public const string WEBPART_PATH_TYPE_ENABLE = "WebPartsPathEnableForPageType";
		/// <summary>
		/// Result of path resolution when inheritance runs out at the start page, the waste basket,
		/// a zero parent or a child of the start page.
		/// </summary>
		public const string WEBPART_PATH_TYPE_ROOT = "%root%";
		/// <summary>
		/// Token that GetPathRecursive replaces with the current page's language branch.
		/// </summary>
		public const string WEBPART_PATH_TYPE_REGION_REPLACE = "%region%";
		public const string PROPERTY_WEBPARTS_PATH = "WebPartsPath";
		/// <summary>
		/// Key in HttpContext.Items under which the resolved path is kept for the current request.
		/// </summary>
		public const string WEBPART_PATH_CACHE_KEY = "WebPartsPathRewritten";
		public const string WEBPART_PATH_TYPE_DEFAULT = WEBPART_PATH_TYPE_INHERITED;
		public static int SavesAvoided = 0;
		/// <summary>
		/// The single placeholder takes the rewritten path, so cached shared blobs follow the same
		/// sharing as the database rows.
		/// </summary>
		public const string WEBPART_CACHE_KEY_SHARED = "WebPartBlobCacheShared.{0}";

		/// <summary>
		/// Number of closed web parts per web parts path
		/// </summary>
		public static readonly Dictionary<string, int> closedWebParts = new Dictionary<string, int>();
		/// <summary>
		/// Lazily filled map from page type id to its exportable file name, guarded by a lock.
		/// Unknown types are stored as an empty string so repeated lookups skip the load.
		/// </summary>
		private static readonly Dictionary<int, string> pageTypeTemplates = new Dictionary<int, string>();
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

		#region Events

		#region Save Event


		protected override void SavePersonalizationBlob(WebPartManager webPartManager, string path, string userName, byte[] dataBlob)
		{
			PageBase pb = webPartManager.Page as PageBase;
			// Any null link in this chain, or an anonymous user, sends the call to the else
			// branch, so nothing is written.
			if (pb != null && pb.User != null && pb.User.Identity != null && pb.User.Identity.IsAuthenticated)
			{
				string formattedPath = ReformatPath(webPartManager, path);
				string cacheKey = string.Format(WEBPART_CACHE_KEY_SHARED, formattedPath);
				_log.Info(string.Format("WebParts '{0}' saved by user {1}, on page {2}", formattedPath, userName, pb.CurrentPage.PageLink.ID));
				// The base class stores the blob under the rewritten path, not the path the
				// framework passed in.
				base.SavePersonalizationBlob(webPartManager, formattedPath, userName, dataBlob);
				if (WebPartFrameworkSettings.Instance.CacheWebPartsBlobs)
				{
					// Only shared-scope saves (no user name) refresh the cache; per-user blobs are
					// never cached here.
					if (dataBlob != null && userName == null)
					{
						if (HttpRuntime.Cache[cacheKey] != null)
						{
							HttpRuntime.Cache[cacheKey] = dataBlob;
						}
						else
						{
							// New entries expire one minute after they are added, with no sliding
							// renewal.
							HttpRuntime.Cache.Add(cacheKey, dataBlob, null, DateTime.Now.AddMinutes(1), Cache.NoSlidingExpiration, CacheItemPriority.AboveNormal, null);
						}
					}
				}
			}
			else
			{
				SavesAvoided++;
			}
		}


		#endregion

		#region Load Events

		/// <summary>
		/// Also the point where the per-page event handlers are attached, because this runs early
		/// in every request that uses web parts.
		/// </summary>
		protected override void LoadPersonalizationBlobs(WebPartManager webPartManager, string path, string userName, ref byte[] sharedDataBlob, ref byte[] userDataBlob)
		{
			webPartManager.Page.Load += Page_Load;
			webPartManager.Page.LoadComplete += Page_LoadComplete;
			webPartManager.DisplayModeChanged += webPartManager_DisplayModeChanged;
			string formattedPath = ReformatPath(webPartManager, path);
			if (WebPartFrameworkSettings.Instance.CacheWebPartsBlobs)
			{
				string key = string.Format(WEBPART_CACHE_KEY_SHARED, formattedPath);
				// A cache hit applies only to shared-scope loads; it fills sharedDataBlob, skips
				// the base call and leaves userDataBlob as passed in.
				if (HttpRuntime.Cache[key] != null && userName == null)
				{
					sharedDataBlob = HttpRuntime.Cache[key] as byte[];
				}
				else
				{
					base.LoadPersonalizationBlobs(webPartManager, formattedPath, userName, ref sharedDataBlob,
												  ref userDataBlob);
					// Only a non-null shared blob is cached. Add leaves any entry that already
					// exists unchanged.
					if (sharedDataBlob != null)
					{
						HttpRuntime.Cache.Add(key, sharedDataBlob, null, DateTime.Now.AddMinutes(1), Cache.NoSlidingExpiration, CacheItemPriority.AboveNormal, null);
					}
				}
			}
			else
			{
				base.LoadPersonalizationBlobs(webPartManager, formattedPath, userName, ref sharedDataBlob, ref userDataBlob);
			}
		}

		private void Page_Load(object sender, EventArgs e)
		{
			WebPartManager.GetCurrentWebPartManager(sender as Page).Load -= Page_Load;
			// Closed parts are tracked only in the customizable mode, because
			// CurrentReformattedPath is filled only there.
			if (!WebPartFrameworkSettings.Instance.LegacyWebPartsPaths)
			{
				InitClosedParts();
			}
		}


		/// <summary>
		/// Add some of our customized features AFTER the web parts manager has added its own
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Page_LoadComplete(object sender, EventArgs e)
		{

			Page p = sender as Page;
			WebPartManager wpm = WebPartManager.GetCurrentWebPartManager(p);
			if (wpm != null)
			{
				AddRightClickMenus(p);
				// The menu items post back their name as __EVENTARGUMENT; it is acted on only for
				// authenticated users.
				if (p.Request["__EVENTARGUMENT"] != null && p.User.Identity.IsAuthenticated)
				{
					HandlePostBackEvent(sender, p.Request["__EVENTARGUMENT"]);
				}


			}
			// Detached after one run so the handler fires once per page instance.
			p.LoadComplete -= new EventHandler(Page_LoadComplete);
		}

		private void webPartManager_DisplayModeChanged(object sender, WebPartDisplayModeEventArgs e)
		{
			if (!WebPartFrameworkSettings.Instance.LegacyWebPartsPaths)
			{
				// On each display mode change, closed parts are put back into their zones (see
				// FixClosedWebParts).
				FixClosedWebParts();
			}
		}


		#endregion

		#region Reset Event


		protected override void ResetPersonalizationBlob(WebPartManager webPartManager, string path, string userName)
		{
			string formattedPath = ReformatPath(webPartManager, path);
			// Uses the same rewritten path as save and load, so the reset hits the row those calls
			// use.
			base.ResetPersonalizationBlob(webPartManager, formattedPath, userName);
			if (WebPartFrameworkSettings.Instance.CacheWebPartsBlobs)
			{
				string key = string.Format(WEBPART_CACHE_KEY_SHARED, formattedPath);
				if (HttpRuntime.Cache[key] != null)
				{
					// Removing the cached shared blob makes the next load read the reset state
					// from the database.
					HttpRuntime.Cache.Remove(key);
				}
			}
		}


		#endregion

		#endregion

		#region Static Methods
		/// <summary>
		/// Contains formatted path of managed web parts
		/// </summary>
		public static string CurrentReformattedPath
		{
			get
			{
				// Empty unless ReformatPathCustomizable has already run in this request, for
				// example in legacy mode.
				if (HttpContext.Current.Items.Contains(WEBPART_PATH_CACHE_KEY))
				{
					return HttpContext.Current.Items[WEBPART_PATH_CACHE_KEY] as string;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Reformat the WebPart path
		/// </summary>
		/// <param name="manager"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string ReformatPath(WebPartManager manager, string path)
		{
			//Legacy with hardcoded path templates
			if (WebPartFrameworkSettings.Instance.LegacyWebPartsPaths)
			{
				return ReformatPathLegacy(manager, path);
			}
			else
			{
				// In this mode the incoming path is ignored entirely; only the current page
				// decides the result.
				return ReformatPathCustomizable(manager);
			}
		}

		public static string ReformatPathCustomizable(WebPartManager manager)
		{
			//Cache per Request
			//to optimize away unncessary DB updates if more than save within single request
			if (HttpContext.Current.Items.Contains(WEBPART_PATH_CACHE_KEY))
			{
				// Load, save and reset within one request all get the first resolved path, even if
				// the page's setting changes in between.
				return HttpContext.Current.Items[WEBPART_PATH_CACHE_KEY] as string;
			}

			//Recursively resolve path
			PageBase epibase = manager.Page as PageBase;
			string reformattedPath = GetPathRecursive(epibase.CurrentPage.PageLink.ID, epibase);
			HttpContext.Current.Items[WEBPART_PATH_CACHE_KEY] = reformattedPath;
			return reformattedPath;
		}

		private static string ReformatPathLegacy(WebPartManager manager, string path)
		{
			string result = "";
			string hostName = manager.Page.Request.QueryString["id"];
			if (hostName != null)
			{
				int index = hostName.IndexOf("_");
				// For an id of "12_34" this keeps "12". An underscore at position 0, or no
				// underscore, keeps the whole value.
				hostName = index > 0 ? hostName.Substring(0, index) : hostName;
			}
			// With path "/default.aspx" and id "12_34" this gives "/default.aspx|12". With no id
			// it ends in a bare "|".
			result = path + "|" + hostName;
			PageBase epiBase = manager.Page as PageBase;
			bool independent = false;

			if (epiBase != null)
			{
				PropertyData propertyLanguageIndependent = epiBase.CurrentPage.Property["LanguageIndependentWebParts"];
				if (propertyLanguageIndependent != null)
				{
					independent = ((PropertyBoolean)propertyLanguageIndependent).Boolean;
				}

				// A non-master language branch gets its own blob, e.g. "/default.aspx|12|sv",
				// unless the page marks its web parts as language independent.
				if (!epiBase.CurrentPage.IsMasterLanguageBranch && !independent)
				{
					result = result + "|" + epiBase.CurrentPage.LanguageBranch;
				}
			}
			_log.Info("WebParts: Constructed Blob Path: " + result);
			return result;
		}

		/// <summary>
		/// Try to find a template set configured for closest parent in the page tree
		/// </summary>
		/// <param name="pageId"></param>
		/// <param name="pb"></param>
		/// <returns></returns>
		private static string GetPathRecursive(int pageId, PageBase pb)
		{
			//Chosen language
			string language = pb.CurrentPage.LanguageBranch;
			//Check page property

			PageData pd = DataFactory.Instance.GetPage(new PageReference(pageId));
			// A page without the property uses the configured default pattern. An empty default
			// also counts as inherit below.
			string template = (string)pd[PROPERTY_WEBPARTS_PATH] ?? WebPartFrameworkSettings.Instance.DefaultWebPartsPathPattern;
			//Recursion if inherited

			if (string.IsNullOrEmpty(template) || (template == WEBPART_PATH_TYPE_INHERITED))
			{
				int parentID = pd.ParentLink.ID;
                // Ends the walk with the root marker at the start page itself, at a page directly
                // under the start page or the waste basket, or at a page with no parent.
                if (pageId == PageReference.StartPage.ID || parentID == PageReference.WasteBasket.ID  || parentID == 0 || parentID == PageReference.StartPage.ID)
				{
					return WEBPART_PATH_TYPE_ROOT;
				}
				// The language still comes from pb, the page being shown, not from the ancestor
				// holding the template.
				return GetPathRecursive(parentID, pb);
			}
			else
			{

				//Replace tokens
				string reformattedPath = template
					.Replace("%template%", GetPageTypeTemplate(pd.PageTypeID))
					.Replace(WEBPART_PATH_TYPE_REGION_REPLACE, language)
					.Replace("%pageid%", pageId.ToString())
					.Replace("%pagetypeid%", pd.PageTypeID.ToString());
				//Dependent on property
				if (reformattedPath.Contains("%legacyregion%"))
				{
					// The legacy token adds the language suffix the way legacy mode does. The
					// master-branch and independence checks use the page holding the template, but
					// the suffix uses the current page's language.
					reformattedPath = reformattedPath.Replace("%legacyregion%", string.Empty);
					//Check language dependancy
					bool independent = false;
					PropertyData plin = pd.Property["LanguageIndependentWebParts"];
					if (plin != null)
					{
						independent = ((PropertyBoolean)plin).Boolean;
					}

					if (!pd.IsMasterLanguageBranch && !independent)
					{
						reformattedPath = reformattedPath + "|" + pb.CurrentPage.LanguageBranch;
					}
				}

				return reformattedPath;
			}
		}

		/// <summary>
		/// Get page type name
		/// </summary>
		/// <param name="pageTypeId"></param>
		/// <returns></returns>
		private static string GetPageTypeTemplate(int pageTypeId)
		{
			// The lock covers both the check and the add, since the static map is shared by
			// concurrent requests.
			lock (pageTypeTemplates)
			{
				if (!pageTypeTemplates.ContainsKey(pageTypeId))
				{
					PageType type = PageType.Load(pageTypeId);
					if (type != null)
					{
						pageTypeTemplates.Add(pageTypeId, type.ExportableFileName);
					}
					//We add a missing page type with an empty string thus avoiding hammering the DB when doing failing lookups
					else
					{
						pageTypeTemplates.Add(pageTypeId, string.Empty);
					}
				}
				return pageTypeTemplates[pageTypeId];
			}

		}

		/// <summary>
		/// Pages without a WebPartsPath property get a single item that adds it to their page type.
		/// Otherwise a submenu offers inheritance plus every configured pattern, with the pattern
		/// key as postback name and its value in the caption.
		/// </summary>
		private static void AddPageDataPersonalizationProviderMenuItems(string currentPath)
		{
			PageBase pageBase = HttpContext.Current.Handler as PageBase;
			bool containsProperty = false;
			// using epi's ability to add context menu items
			var contextMenu = EPiServer.Web.PageExtensions.ContextMenu.Current;

			// add our items to panel specific menus

			foreach (string prop in pageBase.CurrentPage.Property.Keys)
			{
				if (prop.Equals(PROPERTY_WEBPARTS_PATH, StringComparison.OrdinalIgnoreCase))
				{
					containsProperty = true;
					break;
				}
			}

			if (!containsProperty)
			{
				CreateRighClickMenuItem(currentPath, WebPartUtil.TranslateFallback("/webparts/templatebase/rightclickmenu/switchusedwebpartsetenable", "Enable switch on this page type"),
										WEBPART_PATH_TYPE_ENABLE, contextMenu.Menu.Items);
			}
			else
			{
				var menuSwitchItem = TemplatePageWebPartBase.CreateRighClickMenuItem(
					WebPartUtil.TranslateFallback("/webparts/templatebase/rightclickmenu/switchusedwebpartset",
												  "Switch used web parts..."), string.Empty,
					contextMenu.Menu.Items);
				menuSwitchItem.SubMenu = new RightClickMenu();

				//Inheritance
				CreateRighClickMenuItem(currentPath, WebPartUtil.TranslateFallback("/webparts/templatebase/rightclickmenu/parentinherited", "Use Parts from parent page"),
										WEBPART_PATH_TYPE_INHERITED, menuSwitchItem.SubMenu.Items);
				//Custom set

				foreach (KeyValuePair<string, string> set in WebPartFrameworkSettings.Instance.WebPartsPathPatterns)
				{
					CreateRighClickMenuItem(currentPath, string.Format(WebPartUtil.TranslateFallback("/webparts/templatebase/rightclickmenu/namedset", "Use '{0}' Parts"), set.Value), set.Key, menuSwitchItem.SubMenu.Items);
				}
			}
		}

		internal static RightClickMenuItem CreateRighClickMenuItem(string currentPath, string caption, string postbackName, RightClickMenuItemCollection attachPoint)
		{
			// The item whose postback name equals the page's current path gets the check mark
			// image.
			return TemplatePageWebPartBase.CreateRighClickMenuItem(caption, postbackName, attachPoint, (currentPath == postbackName) ? "CheckOff.gif" : null);
		}

		/// <summary>
		/// Adds a non-language-specific string property WebPartsPath to the page type. The redirect
		/// reloads the page so the switching submenu appears.
		/// </summary>
		private static void EnableWebPartsSwitchingForCurrentPageType(int pageTypeID)
		{
			PageDefinition pageDefinition = new PageDefinition();
			pageDefinition.DisplayEditUI = true;
			pageDefinition.PageTypeID = pageTypeID;
			pageDefinition.Name = PROPERTY_WEBPARTS_PATH;
			pageDefinition.EditCaption = "Web Parts Path";
			pageDefinition.LanguageSpecific = false;
			// very important to get epi's px object recognized on the page definition
			pageDefinition.Type = GetPageDefinitionType("String");
			pageDefinition.Save();
			HttpContext.Current.Response.Redirect(HttpContext.Current.Request.RawUrl);
		}

		private static PageDefinitionType GetPageDefinitionType(string s)
		{
			// Exact, case-sensitive name match; throws when no property type has that name.
			PageDefinitionTypeCollection types = PageDefinitionType.List();
			foreach (PageDefinitionType pdt in types)
			{
				if (pdt.Name.Equals(s))
				{
					return pdt;
				}
			}

			throw new Exception("Property type [" + s + "] not recognized");
		}

		private static void SwitchWebPartSet(PageData currentPage, string comboChoice)
		{
			// store off variable
			PageData pageClone = currentPage.CreateWritableClone();
			pageClone[PROPERTY_WEBPARTS_PATH] = comboChoice;
			// Published or previously published pages are republished as a new version; others are
			// saved as a new unpublished version.
			var action = (pageClone.Status == VersionStatus.Published || pageClone.Status == VersionStatus.PreviouslyPublished) ? SaveAction.Publish | SaveAction.ForceNewVersion : SaveAction.Save | SaveAction.ForceNewVersion;
			DataFactory.Instance.Save(pageClone, action);
			// since we are working in edit mode, we need to redirect after the save
			HttpContext.Current.Response.Redirect(HttpContext.Current.Request.RawUrl);
		}

		#endregion

		#region Control Support

		/// <summary>
		/// Only in edit display mode, each closed part that has a zone is added back at index 0.
		/// User-control parts are flagged dirty so the reopened state is saved.
		/// </summary>
		private static void FixClosedWebParts()
		{
			Page epipage = HttpContext.Current.Handler as Page;
			WebPartManager wpm = WebPartManager.GetCurrentWebPartManager(epipage);
			if (wpm.DisplayMode == WebPartManager.EditDisplayMode)
			{
				foreach (WebPart part in wpm.WebParts)
				{
					if (part.IsClosed && part.Zone != null)
					{
						wpm.AddWebPart(part, part.Zone, 0);

						if (part is GenericWebPart)
						{
							WebPart.SetPersonalizationDirty((part.WebBrowsableObject as UserControlBase));
						}
					}
				}
			}
		}

		/// <summary>
		/// Keep tabs of closed Parts, so we can allow the user to repoen them in EPi's Edit Mode
		/// </summary>
		private static void InitClosedParts()
		{
			Page epipage = HttpContext.Current.Handler as Page;
			WebPartManager wpm = WebPartManager.GetCurrentWebPartManager(epipage);
			int closedCount = 0;
			// Counts closed parts; the dictionary below keeps the last count seen for each
			// resolved path.
			foreach (WebPart part in wpm.WebParts)
			{
				if (part.IsClosed)
				{
					closedCount++;
				}
			}
			string path = CurrentReformattedPath;
			try
			{
				if (!string.IsNullOrEmpty(path) && closedWebParts != null)
				{
					lock (closedWebParts)
					{
						if (closedWebParts.ContainsKey(path))
						{
							closedWebParts[path] = closedCount;
						}
						else
						{
							closedWebParts.Add(path, closedCount);
						}
					}
				}
			}
			catch (Exception ex)
			{
				_log.Error(string.Format("Error adding closed Parts for path {0}", path), ex);
			}
		}



		/// <summary>
		/// Builds the context menu for every page load that has a web part manager. The switching
		/// items are added only in the customizable mode and only when the edit-view menu item
		/// exists.
		/// </summary>
		protected void AddRightClickMenus(Page page)
		{
			// using epi's ability to add context menu items

			var contextMenu = EPiServer.Web.PageExtensions.ContextMenu.Current;
			WebPartManager wpm = WebPartManager.GetCurrentWebPartManager(page);
			PageBase epipage = page as PageBase;

			// determine what page version is being viewed first
			// starting with the current viewed page

			string currentPath = epipage.CurrentPage[PROPERTY_WEBPARTS_PATH] as string ?? WEBPART_PATH_TYPE_INHERITED;
			// Stays empty if the current path matches no configured pattern key, giving the
			// caption "Edit  Web Parts".
			string currentPathName = string.Empty;


			// Runs before the legacy check, so legacy mode still gets the base context menu.
			TemplatePageWebPartBase.SetupContextMenu(page);

			RightClickMenuItem clickMenu = contextMenu.Menu.Items["menu_webPartsEditView"];
			if (WebPartFrameworkSettings.Instance.LegacyWebPartsPaths || clickMenu == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(currentPath) || (currentPath == WEBPART_PATH_TYPE_INHERITED))
			{
				currentPathName = "Inherited";
			}
			else
			{
				foreach (KeyValuePair<string, string> set in WebPartFrameworkSettings.Instance.WebPartsPathPatterns)
				{
					if (currentPath == set.Key)
					{
						currentPathName = set.Value;
					}
				}
			}
			// With the pattern "Article" chosen, the caption reads "Edit Article Web Parts".
			clickMenu.Caption = string.Format("Edit {0} Web Parts", currentPathName);
			AddPageDataPersonalizationProviderMenuItems(currentPath);
		}

		/// <summary>
		/// handle the event argument sent from the toolbar's menu choice
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgument"></param>
		private static void HandlePostBackEvent(object sender, string eventArgument)
		{
			_log.Debug("Postback: " + eventArgument);
			PageBase epiBase = sender as PageBase;

			switch (eventArgument)
			{
				case WEBPART_PATH_TYPE_INHERITED:
					// Stores the inherit marker on the page, so resolution falls back to the
					// parent chain.
					SwitchWebPartSet(epiBase.CurrentPage, eventArgument);
					break;
				case WEBPART_PATH_TYPE_ENABLE:
					EnableWebPartsSwitchingForCurrentPageType(epiBase.CurrentPage.PageTypeID);
					break;
				default:
					break;
			}
			// Any configured pattern key is stored as the page's path. Arguments matching no case
			// and no key are ignored.
			if (WebPartFrameworkSettings.Instance.WebPartsPathPatterns.ContainsKey(eventArgument))
			{
				SwitchWebPartSet(epiBase.CurrentPage, eventArgument);
			}
		}
		#endregion
	}
}
