/*
 * Tag provider with no members; all behaviour comes from InShopBaseTagProvider.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;

  [
    ToolboxData( "<{0}:GetUserName runat=server />" )
  ]
  public class GetUserName : InShopBaseTagProvider { 
    
  }
}
