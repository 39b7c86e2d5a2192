/*
 * Extends MultiSelect with a bindable Type attribute that starts at 2 when markup leaves it unset;
 * all selection behaviour comes from the base class.
 */
namespace Quaretix.InShop.Modules
{
  using System;
  using System.Web.UI;
  using System.Web.UI.WebControls;

  using Quaretix.InShop.ShopManager;
  using System.ComponentModel;

  [
    ToolboxData("<{0}:AccountGroupSelect runat=server />")
  ]
  public class AccountGroupSelect : MultiSelect
  {
    private int _Type = 2;

    [
      Bindable(true),
      Category("Data"),
      NotParseable(true)
    ]
    public int Type
    {
      get { return _Type; }
      set { _Type = value; }
    }
  }
  
}
