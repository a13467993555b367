<%@ Page Language="C#" %>
<script runat="server">
void SignIn(object sender, EventArgs e)
{
    if (FormsAuthentication.Authenticate(user.Text, password.Text))
    {
        FormsAuthentication.RedirectFromLoginPage(user.Text, false);
    }
}
</script>
<!DOCTYPE html>
<html>
<body>
<form id="form" runat="server">
  <asp:TextBox ID="user" runat="server" />
  <asp:TextBox ID="password" TextMode="Password" runat="server" />
  <asp:Button ID="signIn" Text="Sign in" OnClick="SignIn" runat="server" />
</form>
</body>
</html>
