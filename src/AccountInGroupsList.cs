/*
 * Collection tag provider that names GetAccountGroup as its item tag and returns an empty
 * collection action; GroupTypes is a plain settable attribute with no logic here.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;

  [
    ToolboxData("<{0}:AccountInGroupsList runat=server></{0}:AccountInGroupsList>"),
  ]
  public class AccountInGroupsList : InShopBaseCollectionTagProvider
  {
    public string GroupTypes { get; set; }

    public override string CollectionItem
    {
      get
      {
        return "GetAccountGroup";
      }
    }

    public override string CollectionAction
    {
      get
      {
        return string.Empty;
      }
    }
  }
}
