/*
 * A Form whose action URL and hidden fields come from SM.GetOrderingFormData at render time.
 * RenderAttributes fetches the action together with a dictionary of parameters. RenderChildren,
 * which the page calls after the attributes are written, then inserts one hidden input per entry
 * ahead of the existing children before the base form renders them. The order matters: without the
 * RenderAttributes call first, parameters is null and no hidden fields are added.
 */
namespace Quaretix.InShop.Modules {
  using System;
  using System.ComponentModel;
  using System.Web.UI;
  using System.Web.UI.HtmlControls;
  using System.Web.UI.WebControls;
  using System.Collections.Generic;
  using Quaretix.InShop.ShopManager;

  [
    ToolboxData( "<{0}:ProductListOrderingForm runat=server></{0}:ProductListOrderingForm>" ),
    ToolboxItem( typeof( System.Web.UI.Design.WebControlToolboxItem ) ),
    Designer( typeof( System.Web.UI.Design.ContainerControlDesigner ) )
  ]
  ///Action Attributte is set on RenderAttributes
  public class ProductListOrderingForm : Form
  {
    /// <summary>
    /// Hidden input whose UniqueID is its plain ID, so the field posts under the dictionary key
    /// without a container prefix.
    /// </summary>
    private class Hidden : HtmlInputHidden
    {
      public override string UniqueID
      {
        get{
          return this.ID;
        }
      }
    }

    private Quaretix.InShop.ShopManager.ShopManager _SM=null;
    /// <summary>
    /// Hides the base SM and resolves the manager through GetShopManagerForControl, caching it in
    /// _SM after the first call.
    /// </summary>
    public Quaretix.InShop.ShopManager.ShopManager SM
    {
      get 
      {
        if (_SM == null) 
        {
          _SM = Quaretix.InShop.ShopManager.ShopManager.GetShopManagerForControl( this );
        }
        return _SM;
      }
    }

    Dictionary <string,string> parameters = null;
    
    protected override void CreateChildControls()
    {
      base.CreateChildControls();        
    }

    protected override void RenderAttributes(HtmlTextWriter writer)
    {
      this.Action = SM.GetOrderingFormData(true,out parameters);
      base.RenderAttributes(writer);
    }

    protected override void RenderChildren(HtmlTextWriter writer)
    {
      if (parameters!=null) 
      {  
        Hidden h = null;
        foreach (string key in parameters.Keys) 
        {
          h = new Hidden();
          h.ID=key;
          h.Name=key;
          h.Value=parameters[key];    
          // Each insert goes to index 0, so the hidden fields end up before the other children, in
          // reverse order of the keys.
          this.Controls.AddAt(0,h);          
        }
      }
      base.RenderChildren (writer);
    }
  }
}
