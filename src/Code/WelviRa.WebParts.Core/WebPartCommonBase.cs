using System.Web.UI.WebControls.WebParts;

namespace WelviRa.WebParts
{
    public static class WebPartCommonBase
    {
        /// <summary>
        /// Whether the web part may be edited.
        /// </summary>
        public static bool AllowEdit(WebPart webPart)
        {
            return webPart.AllowEdit;
        }
    }
}
