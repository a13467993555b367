/*
 * Two sample web parts. TextPart writes its text HTML-encoded. HeadingPart keeps its heading as an
 * EPiServer property in EditableProperties, so code working through IPropertyDataWebPart can edit
 * and validate it.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Core;
using WelviRa.WebParts;

namespace Example
{
    /// <summary>
    /// A plain web part that shows a text.
    /// </summary>
    public class TextPart : WebPart
    {
        public TextPart()
        {
            Title = "Text";
            Text = "Some text.";
        }

        public string Text { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<p class=\"text\">" + HttpUtility.HtmlEncode(Text) + "</p>");
        }
    }

    /// <summary>
    /// A web part with one editable property, its heading.
    /// </summary>
    public class HeadingPart : WebPart, IPropertyDataWebPart
    {
        public HeadingPart()
        {
            Title = "Heading";
            EditableProperties.Add("Heading", new PropertyData { Name = "Heading", Value = "A heading" });
        }

        public PropertyDataCollection EditableProperties { get; } = new PropertyDataCollection();
        public bool IsNew { get; set; }

        public bool IsValid()
        {
            // Value is an object, so a non-string value gives null from the cast and counts as
            // invalid, just as a null or empty heading does.
            return !string.IsNullOrEmpty(EditableProperties["Heading"].Value as string);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // HtmlEncode is given the object value itself, and a null heading encodes to null,
            // which renders an empty h2.
            writer.Write("<h2>" + HttpUtility.HtmlEncode(EditableProperties["Heading"].Value) + "</h2>");
        }
    }
}
