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
</body>
</html>
