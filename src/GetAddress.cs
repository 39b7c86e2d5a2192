/*
 * Tag provider that adds one bindable text attribute, Type, which starts as null; everything else
 * comes from InShopBaseTagProvider.
 */
namespace Quaretix.InShop.Modules {
  using System;
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;
  using System.ComponentModel;

  [
    ToolboxData( "<{0}:GetAddress runat=server />" )
  ]
  public class GetAddress : InShopBaseTagProvider {
    private string _type;

    [
      Bindable( true ),
      Category( "Data" ),
    ]
    public string Type {
      get {
        return _type;
      }
      set {
        _type = value;
      }
    }
  }
}
