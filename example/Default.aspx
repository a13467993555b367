<%@ Page Language="C#" Inherits="WelviRa.WebParts.TemplatePageWebPartBase" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>WelviRa.WebParts example</title></head>
<body>
<form id="form" runat="server">
  <asp:WebPartManager ID="manager" runat="server" />
  <p><a href="Default.aspx?id=1">Start</a> <a href="Default.aspx?id=3">Page</a> <a href="Default.aspx?id=4">Article</a> <a href="Login.aspx">Sign in</a></p>
  <epichrome:ZoneLowUiImpact ID="mainZone" runat="server" CatalogZoneId="catalog" CreateWrapperDiv="true">
    <ZoneHeaderTemplate><div class="zoneheader">Main zone</div></ZoneHeaderTemplate>
    <WebPartHeaderTemplate><div class="webpartheader"></div></WebPartHeaderTemplate>
    <ZoneFooterTemplate><div class="zonefooter">End of the main zone</div></ZoneFooterTemplate>
    <ZoneTemplate>
      <example:TextPart ID="welcome" runat="server" Title="Welcome" Text="Welcome to the example site." />
    </ZoneTemplate>
  </epichrome:ZoneLowUiImpact>
  <epichrome:ZoneLowUiImpact ID="footZone" runat="server" CatalogZoneId="catalog">
    <ZoneFooterTemplate><div class="zonefooter">End of the foot zone</div></ZoneFooterTemplate>
    <ZoneTemplate><example:TextPart ID="note" runat="server" Title="Note" Text="A note." /></ZoneTemplate>
  </epichrome:ZoneLowUiImpact>
  <welvira:ZoneLowUiImpact ID="sideZone" runat="server" WebPartZoneId="sideZone" CatalogZoneId="catalog" MenuPosition="Right" />
  <asp:CatalogZone ID="catalog" runat="server">
    <ZoneTemplate>
      <asp:DeclarativeCatalogPart ID="catalogPart" runat="server">
        <WebPartsTemplate>
          <example:TextPart ID="text" runat="server" />
          <example:HeadingPart ID="heading" runat="server" />
        </WebPartsTemplate>
      </asp:DeclarativeCatalogPart>
    </ZoneTemplate>
  </asp:CatalogZone>
</form>
</body>
</html>
