using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace WelviRa.WebParts.EPiChrome
{
    /// <summary>
    /// Where a web part stands among the parts that its zone renders.
    /// </summary>
    public enum ZoneIndexDescriptor
    {
        Sibling,
        Single,
        First,
        Last,
        EditMode
    }

    public enum TemplateType
    {
        WebPartHeaderTemplate,
        WebPartFooterTemplate
    }

    public delegate void CreatingItemTemplateHandler(object sender, CreatingTemplateEventArgs e);

    /// <summary>
    /// Raised before a web part header or footer template is rendered; cancel it to skip the template.
    /// </summary>
    public class CreatingTemplateEventArgs : CancelEventArgs
    {
        public CreatingTemplateEventArgs(HtmlTextWriter writer, WebPart webPart, TemplateType templateType, ZoneIndexDescriptor zoneIndexDescriptor)
        {
            Writer = writer;
            WebPart = webPart;
            TemplateType = templateType;
            ZoneIndexDescriptor = zoneIndexDescriptor;
        }

        public HtmlTextWriter Writer { get; private set; }
        public WebPart WebPart { get; private set; }
        public TemplateType TemplateType { get; private set; }
        public ZoneIndexDescriptor ZoneIndexDescriptor { get; private set; }
    }

    /// <summary>
    /// The control that the web part header and footer templates are instantiated in.
    /// </summary>
    public class WebPartItemTemplate : Control, INamingContainer
    {
    }
}
