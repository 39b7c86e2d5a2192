/*
 * Collection tag provider whose item tag is GetAccount and whose collection action is empty. Its
 * only addition is the IsDealer attribute, kept as text.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;

  [
    ToolboxData( "<{0}:CustomerList runat=server></{0}:CustomerList>" ),
  ]
  public class CustomerList : InShopBaseCollectionTagProvider {
    /// <summary>
    /// Starts as an empty string, not null, so the getter returns empty text when markup does not
    /// set the attribute.
    /// </summary>
    private string _IsDealer = string.Empty;

    public override string CollectionItem
    {
      get
      {
        return "GetAccount";
      }
    }

    public string IsDealer {
      get {
        return _IsDealer;
      }
      set {
        _IsDealer = value;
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
