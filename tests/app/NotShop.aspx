<%@ Page Language="C#" %>
<html><body><shop:Form id="f" runat="server"></shop:Form></body></html>
