<%@ Page Language="C#" Inherits="Quaretix.InShop.ShopManager.ShopBasePage" %>
<script runat="server">
  void Buy_Click( object sender, EventArgs e ) {
    object clicks;
    int count = ShopManager.TryLoadViewState( "Clicks", typeof( int ), out clicks ) ? (int)clicks + 1 : 1;
    ShopManager.SaveViewState( "Clicks", count );
    result.Text = "Bought " + count + " times";
  }
</script>
<!DOCTYPE html>
<html>
<head><title>Shop</title></head>
<body>
<h1>Shop</h1>
<p>Postback form: <%= postBackForm %></p>

<h2>Cart</h2>
<shop:Form id="cart" runat="server">
  <asp:LinkButton id="buy" runat="server" OnClick="Buy_Click" Text="Buy" />
  <asp:Literal id="result" runat="server" />
</shop:Form>

<h2>Products</h2>
<shop:ProductListOrderingForm id="ordering" Method="get" runat="server">
  <shop:Select id="orderingSelect" Name="Ordering" DefaultValue="name" runat="server">
    <option value="name">By name</option>
    <option value="price">By price</option>
  </shop:Select>
  <input type="submit" value="Order" />
</shop:ProductListOrderingForm>

<h2>Account</h2>
<p><a id="signIn" href="<shop:GetOpenIDLoginData runat="server" />">Sign in</a>
  <a href="<shop:GetNewPasswordRequestUrl runat="server" />">Forgot your password?</a></p>
<ul>
  <li>User: <span id="GetUserName"><shop:GetUserName runat="server" /></span></li>
  <li>Anonymous: <span id="IsAnonymousUser"><shop:IsAnonymousUser runat="server" /></span></li>
  <li>Firm: <span id="GetFirm"><shop:GetFirm runat="server" /></span></li>
  <li>Subject: <span id="GetSubject"><shop:GetSubject runat="server" /></span></li>
  <li>Delivery address: <span id="GetAddress"><shop:GetAddress Type="2" PropertyName="Street" runat="server" />,
    <shop:GetAddress Type="2" PropertyName="City" runat="server" /></span></li>
  <li>Registration finished: <span id="IsRegistrationFinished"><shop:IsRegistrationFinished runat="server" /></span></li>
  <li>anna@example.com has an account: <span id="LoginExists"><shop:LoginExists Username="anna@example.com" runat="server" /></span>,
    short name <span id="LoginShortName"><shop:LoginShortName Username="anna@example.com" runat="server" /></span></li>
  <li>A free login: <span id="GetNewUserName"><shop:GetNewUserName runat="server" /></span></li>
  <li>New password: <span id="GetNewPasswordRequestUrl"><shop:GetNewPasswordRequestUrl runat="server" /></span></li>
</ul>

<h2>Customers</h2>
<ul id="CustomerList"><shop:CustomerList runat="server"><li><shop:GetAccount PropertyName="Name" runat="server" /></li></shop:CustomerList></ul>
<p>Not dealers:</p>
<ul id="NotDealers"><shop:CustomerList IsDealer="false" runat="server"><li><shop:GetAccount PropertyName="Name" runat="server" /></li></shop:CustomerList></ul>
<p>Dealers with a firm starting with S:</p>
<ul id="DealerList"><shop:DealerList Restrictions="Firm LIKE 'S%'" runat="server"><li><shop:GetAccount PropertyName="Firm" runat="server" /></li></shop:DealerList></ul>
<p>Your groups:</p>
<ul id="AccountInGroupsList"><shop:AccountInGroupsList GroupTypes="1, 2" runat="server"><li><shop:GetAccountGroup PropertyName="Name" runat="server" /></li></shop:AccountInGroupsList></ul>

<h2>Choices</h2>
<shop:Form id="choices" runat="server">
  Group: <shop:AccountGroupSelect Name="Group" Type="2" runat="server" />
  Color: <shop:ParamValuesForCoupledSelect Name="Color" ParamID="Color" IDProduct="1" OnChange="this.form.submit()" runat="server" />
  Size: <shop:ParamValuesForCoupledSelect Name="Size" ParamID="Size" DependsOnParamIDs="Color" IDProduct="1" runat="server" />
  <input type="submit" value="Choose" />
</shop:Form>
<p id="lastError"><%= ShopManager.LastError == null ? "" : ShopManager.LastError.Message %></p>
</body>
</html>
