/*
 * Tag provider that adds a single Username text attribute; all other behaviour is inherited.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;

  [
    ToolboxData( "<{0}:LoginExists runat=server />" )
  ]
  public class LoginExists : InShopBaseTagProvider { 
    public string Username { get; set; }
  }
}
