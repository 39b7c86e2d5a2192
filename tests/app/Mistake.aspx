<%@ Page Language="C#" Inherits="Quaretix.InShop.ShopManager.ShopBasePage" %>
<html><body>
<span id="LoginExists"><shop:LoginExists runat="server" /></span>
<span id="lastError"><%= ShopManager.LastError == null ? "" : ShopManager.LastError.Message %></span>
</body></html>
