<%@ Page Language="C#" Inherits="Quaretix.InShop.ShopManager.ShopBasePage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<script runat="server">
  // Test page: inline script disabled (web.config), the onDemand view state, and forms of each kind.
  protected override void OnPreInit( EventArgs e ) {
    ViewStateType = Quaretix.InShop.ShopManager.ViewStateEnum.onDemand;
    base.OnPreInit( e );
  }
  void Page_Load( object sender, EventArgs e ) {
    ShopManager.SaveDataToPageCache( "RegisteredActionButtons-a", new List<Tuple<string, string>> { Tuple.Create( "actionButton", "a" ) } );
  }
  void Count_Click( object sender, EventArgs e ) {
    object clicks;
    int count = ShopManager.TryLoadViewState( "Clicks", typeof( int ), out clicks ) ? (int)clicks + 1 : 1;
    ShopManager.SaveViewState( "Clicks", count );
    result.Text = "Clicked " + count + " times";
  }
  void A_PreRender( object sender, EventArgs e ) {
    prerendered.Text = "PreRender raised";
  }
</script>
<html><body>
<p>Postback form: <%= postBackForm %></p>
<shop:Form id="a" OnPreRender="A_PreRender" runat="server">
  <asp:LinkButton id="count" runat="server" OnClick="Count_Click" Text="Count" />
  <asp:Literal id="result" runat="server" /><asp:Literal id="prerendered" runat="server" />
  <button id="actionButton" data-action="Buy">Buy</button>
  <shop:AccountGroupSelect Name="Group" OnChange="this.form.submit()" OnClick="return false" runat="server" />
  <shop:ParamValuesForCoupledSelect Name="Color" ParamID="Color" IDProduct="1" OnChange="this.form.submit()" runat="server" />
</shop:Form>
<shop:Form id="b" Method="get" Action="Other.aspx" EncType="multipart/form-data" Target="_blank" runat="server">
  <input name="q" />
</shop:Form>
<shop:Form id="c" PostBackEnabled="false" runat="server">
  <asp:LinkButton id="nopost" runat="server" Text="No postback" />
</shop:Form>
<shop:Form id="d" runat="server">
  <% ShopManager.UpdatePageCache( "AntiForgeryTokenInFormUsed", true ); %>
</shop:Form>
</body></html>
