using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using EPiServer;
using EPiServer.Web.PageExtensions;
using EPiServer.Web.WebControls;

namespace WelviRa.WebParts
{
    /// <summary>
    /// Page base for templates with web parts.
    /// </summary>
    public class TemplatePageWebPartBase : PageBase
    {
        private const string EDIT_VIEW_POSTBACK = "webPartsEditView";

        /// <summary>
        /// Adds "Edit Web Parts" to the page's context menu, and switches to edit mode when the postback chose it.
        /// </summary>
        public static void SetupContextMenu(Page page)
        {
            CreateRighClickMenuItem(WebPartUtil.TranslateFallback("/webparts/templatebase/rightclickmenu/editwebparts", "Edit Web Parts"),
                                    EDIT_VIEW_POSTBACK, ContextMenu.Current.Menu.Items);
            if (page.Request["__EVENTARGUMENT"] == EDIT_VIEW_POSTBACK)
            {
                WebPartManager.GetCurrentWebPartManager(page).DisplayMode = WebPartManager.EditDisplayMode;
            }
        }

        public static RightClickMenuItem CreateRighClickMenuItem(string caption, string postbackName, RightClickMenuItemCollection attachPoint)
        {
            return CreateRighClickMenuItem(caption, postbackName, attachPoint, null);
        }

        /// <summary>
        /// Adds a menu item under "menu_" + postbackName that posts the page back with postbackName as its event argument.
        /// </summary>
        public static RightClickMenuItem CreateRighClickMenuItem(string caption, string postbackName, RightClickMenuItemCollection attachPoint, string image)
        {
            Page page = (Page)HttpContext.Current.Handler;
            RightClickMenuItem item = new RightClickMenuItem();
            item.Caption = caption;
            if (!String.IsNullOrEmpty(postbackName))
            {
                item.ClientScript = page.ClientScript.GetPostBackEventReference(page, postbackName);
            }
            if (image != null)
            {
                item.ImageUrl = ThemeUtility.GetImageThemeUrl(page, "/Tools/" + image, ThemeUtility.GetSystemTheme());
            }
            attachPoint.Add("menu_" + postbackName, item);
            return item;
        }
    }
}
