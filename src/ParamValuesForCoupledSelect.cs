/*
 * Simple select whose data comes from InshopSimpleSelectProvider, called with this class's name as
 * the tag name. The members here only hold markup attribute values as text, with no parsing or
 * validation of their own. This includes DependsOnParamIDs, which is kept as one unsplit string,
 * and Restrictions, which as an auto-property behaves the same as the field-backed ones.
 */
namespace Quaretix.InShop.Modules
{
  using System;
  using System.Web.UI;
  using HtmlCollections;
  using Quaretix.InShop.ShopManager;

  [
    ToolboxData("<{0}:ParamValuesForCoupledSelect runat=server />")
  ]
  public class ParamValuesForCoupledSelect : InshopSimpleSelectProvider
  {
    private string _ParamID;
    private string _DependsOnParamIDs;
    private string _ParamName;
    private string _IDProduct;
    private string _Type;

    #region TAG attributes parse
    public string ParamID { get { return _ParamID; } set { _ParamID = value; } }

    public string DependsOnParamIDs { get { return _DependsOnParamIDs; } set { _DependsOnParamIDs = value; } }

    public string ParamName { get { return _ParamName; } set { _ParamName = value; } }

    public string IDProduct { get { return _IDProduct; } set { _IDProduct = value; } }

    public string Type { get { return _Type; } set { _Type = value; } }

    public string Restrictions { get; set; }
    #endregion TAG attributes parse
  }
}
