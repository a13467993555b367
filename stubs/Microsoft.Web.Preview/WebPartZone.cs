// Stand-in for ASP.NET Futures (Microsoft.Web.Preview), which can't be had here: its web part zone,
// from which ZoneLowUiImpact derives, as a plain subclass of the framework's WebPartZone.
namespace Microsoft.Web.Preview.UI.Controls.WebParts
{
    public class WebPartZone : System.Web.UI.WebControls.WebParts.WebPartZone
    {
    }
}
