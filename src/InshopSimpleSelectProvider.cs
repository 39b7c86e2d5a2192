/*
 * Asks ShopManager for an InshopSelectTable through a tag named after the runtime class, and
 * builds child controls according to the row count. A null or empty table gives an empty Literal,
 * one row gives a Literal with that row's name, and more rows give a data-bound HtmlSelect whose
 * ID is Name. OnInit loads the tag parameters and builds once through EnsureItems;
 * CreateChildControls clears the children and builds them again.
 */
namespace Quaretix.InShop.Modules
{
  using System;
  using System.ComponentModel;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.HtmlControls;
  using System.Web.UI.WebControls;
  using Quaretix.InShop.ShopManager;

  public class InshopSimpleSelectProvider : Control
  {
    private string _defaultText = string.Empty;
    private string _OnChange;
    private string _OnClick;
    private string _name;
    private InshopSelectTable _Table = null;
    ShopManager _SM = null;
    /// <summary>
    /// Guards EnsureItems only; CreateChildControls calls DoProcessTag directly and ignores this
    /// flag.
    /// </summary>
    private bool DataLoaded = false;
    InShopModuleParametersTable parameters = null;

    public override string UniqueID
    {
      get
      {
        return ID;
      }
    }

    protected override void CreateChildControls()
    {
      // Clearing first stops a second build from duplicating the children already added during
      // OnInit.
      Controls.Clear();
      DoProcessTag();
    }

    [Bindable(true)]
    [Category("Data")]
    [ParsingType(ParseType.ApoVar)]
    public string OnChange
    {
      get
      {
        return _OnChange;
      }
      set
      {
        _OnChange = value;
      }
    }

    [Bindable(true)]
    [Category("Data")]
    [ParsingType(ParseType.ApoVar)]
    public string OnClick
    {
      get
      {
        return _OnClick;
      }
      set
      {
        _OnClick = value;
      }
    }

    [Bindable(true)]
    [Category("Appearance")]
    [ParsingType(ParseType.ApoVar)]
    public string Name
    {
      get
      {
        return _name;
      }
      set
      {
        _name = value;
      }
    }

    [Bindable(true)]
    [Category("Data")]
    [ParsingType(ParseType.ApoVar)]
    public string DefaultText
    {
      get
      {
        return _defaultText;
      }
      set
      {
        _defaultText = value;
      }
    }

    public ShopManager SM
    {
      get
      {
        if (_SM == null)
        {
          _SM = ShopManager.GetShopManagerForControl(this);
        }
        return _SM;
      }
    }

    private void EnsureItems()
    {
      if (!DataLoaded) {
        DoProcessTag();
        DataLoaded=true;
      }
    }

    ///<summary>
    /// Tvorba kontrolu
    ///</summary>

    protected virtual void DoProcessTag()
    {
      try
      {
        Literal l;
        InshopSelectTable _tmpTable = (InshopSelectTable)SM.ProcessTag(this.GetType().Name, parameters);

        // With one row the name is shown as plain text and no form field is written, so nothing is
        // posted for this value.
        if (_tmpTable == null || _tmpTable.Count == 0) {
          l = new Literal();
          Controls.Add(l);
        } else if (_tmpTable.Count == 1) {
          l = new Literal();
          Controls.Add(l);
          l.Text = _tmpTable[0].Name.ToString();
        } else {
          HtmlSelect list = new HtmlSelect();
          list.DataSource = _tmpTable;
          list.DataTextField = "name";
          list.DataValueField = "value";
          list.DataBind();
          // The selected index is applied after binding, when Items holds the bound options.
          list.SelectedIndex = _tmpTable.SelIndex;

          list.ID = Name;
          // Both handlers are set or registered even when OnChange or OnClick is null or empty,
          // unlike InshopSelectProvider, which skips empty ones.
          if (!SM.IsInlineScriptDisabled)
          {
            list.Attributes["onchange"] = OnChange;
            list.Attributes["onclick"] = OnClick;
          }
          else
          {
            SM.RegisterControlJSEvent(list, "onchange", OnChange);
            SM.RegisterControlJSEvent(list, "onclick", OnClick);
          }
          Controls.Add(list);
        }

      }
      catch (Exception ex)
      {
        // Errors are handed to SM.SetLastError, and any children added before the failure stay in
        // place.
        SM.SetLastError(ex);
      }
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      LoadProperties();
    }


    /// <summary>
    /// Parameter loading and the first build share one try block, and any exception from either is
    /// swallowed.
    /// </summary>
    private void LoadProperties()
    {
      try
      {
        parameters = SM.GetTagParams(this);
        EnsureItems();
      }
      catch
      {
      }
    }
  }
}
