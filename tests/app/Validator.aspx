<%@ Page Language="C#" Inherits="Quaretix.InShop.ShopManager.ShopBasePage" %>
<html><body>
<shop:Form id="f" runat="server">
  <asp:Panel runat="server"><asp:TextBox id="t" runat="server" /><asp:RequiredFieldValidator ControlToValidate="t" runat="server" /></asp:Panel>
</shop:Form>
</body></html>
