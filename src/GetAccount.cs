/*
 * Collection item provider that adds two text attributes, ForReasons and AccountGroupUID, with no
 * logic of their own.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;
  using HtmlCollections;

  [
    ToolboxData( "<{0}:GetAccount runat=server />" )
  ]
  public class GetAccount : InshopBaseCollectionItemProvider {
    public string ForReasons { get; set; }

    public string AccountGroupUID { get; set; }
  }
}
