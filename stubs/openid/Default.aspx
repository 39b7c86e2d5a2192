<%@ Page Language="C#" %>
<%-- Stand-in for the OpenID provider, a sign-in service outside this project: it asks for a login only
     (no password, no OpenID protocol), signs it in through the shop site's forms authentication and
     sends the browser back to openid.return_to. --%>
<script runat="server">
  void Page_Load( object sender, EventArgs e ) {
    if ( Request.HttpMethod == "POST" ) {
      FormsAuthentication.SetAuthCookie( Request.Form["login"], false );
      Response.Redirect( Request.QueryString["openid.return_to"] );
    }
  }
</script>
<html><body>
<h1>Sign in (OpenID provider stand-in)</h1>
<form id="login" method="post"><input name="login" /> <input type="submit" value="Sign in" /></form>
</body></html>
