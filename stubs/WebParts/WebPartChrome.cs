// Stand-in for the part of the ASP.NET web part framework that Mono lacks: the chrome that draws
// a web part in its zone, and the verbs that apply to it.
using System.Linq;
using System.Reflection;

namespace System.Web.UI.WebControls.WebParts
{
    public class WebPartChrome
    {
        // Mono's WebPart can't render its own tag (its Direction is not implemented), so the chrome renders its contents.
        private static readonly MethodInfo renderContents = typeof(WebControl).GetMethod("RenderContents", BindingFlags.NonPublic | BindingFlags.Instance);

        public WebPartChrome(WebPartZoneBase zone, WebPartManager webPartManager)
        {
            Zone = zone;
            WebPartManager = webPartManager;
        }

        protected WebPartZoneBase Zone { get; }
        protected WebPartManager WebPartManager { get; }

        public virtual void RenderWebPart(HtmlTextWriter writer, WebPart webPart)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.WriteEncodedText(webPart.Title ?? string.Empty);
            writer.RenderEndTag();
            RenderPartContents(writer, webPart);
            writer.RenderEndTag();
        }

        protected virtual void RenderPartContents(HtmlTextWriter writer, WebPart webPart)
        {
            renderContents.Invoke(webPart, new object[] { writer });
        }

        protected virtual WebPartVerbCollection GetWebPartVerbs(WebPart webPart)
        {
            return new WebPartVerbCollection(new[] { Zone.MinimizeVerb, Zone.RestoreVerb, Zone.CloseVerb, Zone.EditVerb, Zone.DeleteVerb });
        }

        /// <summary>
        /// The verbs that apply in the current display mode and chrome state, visible and enabled.
        /// </summary>
        protected virtual WebPartVerbCollection FilterWebPartVerbs(WebPartVerbCollection verbs, WebPart webPart)
        {
            bool editing = WebPartManager.DisplayMode == WebPartManager.EditDisplayMode;
            return new WebPartVerbCollection(verbs.Cast<WebPartVerb>().Where(verb => verb.Visible && verb.Enabled &&
                (verb == Zone.MinimizeVerb ? webPart.ChromeState == PartChromeState.Normal
                : verb == Zone.RestoreVerb ? webPart.ChromeState == PartChromeState.Minimized
                : editing && (verb == Zone.EditVerb || verb == Zone.DeleteVerb))).ToList());
        }
    }
}
