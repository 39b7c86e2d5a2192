/*
 * Collection tag provider whose item tag is GetAccount and whose collection action is empty. Its
 * only addition is the Restrictions attribute, kept as text.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;

  [
    ToolboxData( "<{0}:DealerList runat=server></{0}:DealerList>" ),
  ]
  public class DealerList : InShopBaseCollectionTagProvider
  {
    /// <summary>
    /// Starts as an empty string, not null, so the getter returns empty text when markup does not
    /// set the attribute.
    /// </summary>
    private string _Restrictions = string.Empty;

    public override string CollectionItem
    {
      get
      {
        return "GetAccount";
      }
    }

    public string Restrictions
    {
      get
      {
        return _Restrictions;
      }
      set
      {
        _Restrictions = value;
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
