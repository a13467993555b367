using System.Web.UI;

// The verb images of the EPiChrome zone, served through WebResource.axd.
[assembly: WebResource("WelviRa.WebParts.Resources.Images.edit.png", "image/png")]
[assembly: WebResource("WelviRa.WebParts.Resources.Images.window_min.png", "image/png")]
[assembly: WebResource("WelviRa.WebParts.Resources.Images.window_max.png", "image/png")]
[assembly: WebResource("WelviRa.WebParts.Resources.Images.delete.png", "image/png")]
