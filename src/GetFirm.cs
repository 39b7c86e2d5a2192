/*
 * Tag provider with no members; all behaviour comes from InShopBaseTagProvider.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;

  [
    ToolboxData( "<{0}:GetFirm runat=server />" )
  ]
  public class GetFirm : InShopBaseTagProvider { 
    
  }
}
