/*
 * Collection item provider with no members of its own; all behaviour comes from
 * InshopBaseCollectionItemProvider.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;
  using HtmlCollections;

  [
    ToolboxData( "<{0}:GetAccountGroup runat=server />" )
  ]
  public class GetAccountGroup : InshopBaseCollectionItemProvider { 
    
  }
}
