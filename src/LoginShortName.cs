/*
 * Tag provider that adds a Username text attribute; nothing else is defined.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;

  public class LoginShortName : InShopBaseTagProvider { 
    public string Username { get; set; }
  }
}
