/*
 * RenderWebPart builds each part's markup by opening a styled outer div, adding a title div only
 * for chrome types that have a title, and then handing the contents to the base chrome.
 * RenderVerbs takes the base chrome's verbs after the base's FilterWebPartVerbs has filtered them,
 * and turns each one into a postback link to the zone.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace WelviRa.WebParts
{
    /// <summary>
    /// Webpart chrome with a low UI impact: renders the web part with divs and no tables,
    /// a title bar with the verbs before or after the title, then the contents unless minimized.
    /// </summary>
    public class ChromeLowUiImpact : WebPartChrome
    {
        public enum MenuPositionEnum
        {
            Left,
            Right
        }

        private readonly MenuPositionEnum _menuPosition;

        public ChromeLowUiImpact(WebPartZoneBase zone, WebPartManager webPartManager, MenuPositionEnum menuPosition)
            : base(zone, webPartManager)
        {
            _menuPosition = menuPosition;
        }

        public override void RenderWebPart(HtmlTextWriter writer, WebPart webPart)
        {
            // The manager's selected part gets the zone's selected chrome style. The attributes
            // must be added before RenderBeginTag, which consumes them.
            Style chromeStyle = webPart == WebPartManager.SelectedWebPart ? Zone.SelectedPartChromeStyle : Zone.PartChromeStyle;
            chromeStyle.AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            PartChromeType chromeType = Zone.GetEffectiveChromeType(webPart);
            // Only these two chrome types draw a title bar; for None and BorderOnly the outer div
            // holds just the contents.
            if (chromeType == PartChromeType.TitleOnly || chromeType == PartChromeType.TitleAndBorder)
            {
                Zone.PartTitleStyle.AddAttributesToRender(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                if (_menuPosition == MenuPositionEnum.Left)
                {
                    RenderVerbs(writer, webPart);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(webPart.Title ?? string.Empty);
                writer.RenderEndTag(); // span
                if (_menuPosition == MenuPositionEnum.Right)
                {
                    RenderVerbs(writer, webPart);
                }
                writer.RenderEndTag(); // div
            }

            // A minimized part keeps its title bar, so its verbs stay reachable, but its contents
            // are not rendered.
            if (webPart.ChromeState != PartChromeState.Minimized)
            {
                RenderPartContents(writer, webPart);
            }
            writer.RenderEndTag(); // div
        }

        /// <summary>
        /// Renders each verb as a link that posts "verbID:partID" back to the zone.
        /// </summary>
        private void RenderVerbs(HtmlTextWriter writer, WebPart webPart)
        {
            foreach (WebPartVerb verb in FilterWebPartVerbs(GetWebPartVerbs(webPart), webPart))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Href, Zone.Page.ClientScript.GetPostBackClientHyperlink(Zone, verb.ID + ":" + webPart.ID, false));
                // The verb's Description is used as a format string with the part's title as {0};
                // for example, "Minimize '{0}'" for a part titled News gives the tooltip "Minimize
                // 'News'".
                writer.AddAttribute(HtmlTextWriterAttribute.Title, String.Format(verb.Description, webPart.Title));
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                if (!String.IsNullOrEmpty(verb.ImageUrl))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, verb.ImageUrl);
                    writer.AddAttribute(HtmlTextWriterAttribute.Alt, verb.Text);
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag(); // img
                }
                else
                {
                    writer.WriteEncodedText(verb.Text);
                }
                writer.RenderEndTag(); // a
            }
        }
    }
}
