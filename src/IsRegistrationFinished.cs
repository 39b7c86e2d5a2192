/*
 * Tag provider with no members of its own; all behaviour comes from InShopBaseTagProvider.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;

  [
    ToolboxData( "<{0}:IsRegistrationFinished runat=server />" )
  ]
  public class IsRegistrationFinished : InShopBaseTagProvider { 
    
  }
}
