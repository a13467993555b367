// Stand-in for EPiServer CMS 5 (EPiServer.Web.WebControls, EPiServer.Web.PageExtensions), which can't be had here:
// in place of EPiServer's right-click menu, the context menu renders its items into the page's form
// as a plain nested list of links that run each item's script.
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using EPiServer.Web.WebControls;

namespace EPiServer.Web.WebControls
{
    public class RightClickMenu
    {
        public RightClickMenuItemCollection Items { get; } = new RightClickMenuItemCollection();
    }

    public class RightClickMenuItem
    {
        public string Caption { get; set; }
        public RightClickMenu SubMenu { get; set; }
        public string ClientScript { get; set; }
        public string ImageUrl { get; set; }
    }

    public class RightClickMenuItemCollection : NameObjectCollectionBase
    {
        public RightClickMenuItem this[string name] => (RightClickMenuItem)BaseGet(name);
        public RightClickMenuItem this[int index] => (RightClickMenuItem)BaseGet(index);

        public void Add(string name, RightClickMenuItem item) => BaseAdd(name, item);
    }
}

namespace EPiServer.Web.PageExtensions
{
    public class ContextMenu : Control
    {
        public RightClickMenu Menu { get; } = new RightClickMenu();

        /// <summary>
        /// The menu of the current request, added to its page's form when first asked for.
        /// </summary>
        public static ContextMenu Current
        {
            get
            {
                ContextMenu menu = HttpContext.Current.Items[typeof(ContextMenu)] as ContextMenu;
                if (menu == null)
                {
                    HttpContext.Current.Items[typeof(ContextMenu)] = menu = new ContextMenu();
                    ((Page)HttpContext.Current.Handler).Form.Controls.Add(menu);
                }
                return menu;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderItems(writer, Menu);
        }

        private static void RenderItems(HtmlTextWriter writer, RightClickMenu menu)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "contextmenu");
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            for (int i = 0; i < menu.Items.Count; i++)
            {
                RightClickMenuItem item = menu.Items[i];
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (item.ClientScript != null)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + item.ClientScript);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                if (item.ImageUrl != null)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, item.ImageUrl);
                    writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                }
                writer.WriteEncodedText(item.Caption);
                writer.RenderEndTag();
                if (item.SubMenu != null)
                {
                    RenderItems(writer, item.SubMenu);
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }

    public static class ThemeUtility
    {
        public static string GetSystemTheme() => "Default";

        /// <summary>
        /// The URL of the image at path in the theme's image folder.
        /// </summary>
        public static string GetImageThemeUrl(Page page, string path, string theme) => page.ResolveUrl("~/App_Themes/" + theme + "/Images" + path);
    }
}
