// Stand-in for the part of the ASP.NET web part framework that Mono lacks: the generic and error web parts,
// and the Zone and WebBrowsableObject that Mono's WebPart doesn't have.
using System.Collections.Generic;
using System.Linq;

namespace System.Web.UI.WebControls.WebParts
{
    public static class WebPartExtensions
    {
        extension(WebPart webPart)
        {
            public WebPartZoneBase Zone => webPart.Parent as WebPartZoneBase;
            public object WebBrowsableObject => webPart is GenericWebPart generic ? generic.ChildControl : webPart;
        }
    }

    /// <summary>
    /// Wraps a control that isn't a web part.
    /// </summary>
    public class GenericWebPart : WebPart
    {
        protected internal GenericWebPart(Control control)
        {
            ChildControl = control;
            ID = "gwp" + control.ID;
            Controls.Add(control);
        }

        public Control ChildControl { get; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            ChildControl.RenderControl(writer);
        }

        /// <summary>
        /// The web parts of a template, each control that isn't one wrapped.
        /// </summary>
        internal static List<WebPart> CreateWebParts(ITemplate template)
        {
            Control container = new Control();
            template.InstantiateIn(container);
            return container.Controls.Cast<Control>().Where(c => !(c is LiteralControl)).ToList().ConvertAll(c => c as WebPart ?? new GenericWebPart(c));
        }
    }

    /// <summary>
    /// Stands for a web part that could not be re-created.
    /// </summary>
    public class ErrorWebPart : WebPart
    {
    }
}
