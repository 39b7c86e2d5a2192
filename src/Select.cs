/*
 * A select list that chooses its selection at render time. It uses the value stored in the page
 * cache under Name if there is one, otherwise DefaultValue, comparing case-insensitively. It then
 * sets ID to Name, and since UniqueID returns ID, the field is keyed by Name without a container
 * prefix.
 */
namespace Quaretix.InShop.Modules {
  using System;
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;
  using System.ComponentModel;
  using System.Web.UI.HtmlControls;

  [ ToolboxData( "<{0}:Select runat=server></{0}:Select>" ) ]
  public class Select : HtmlSelect {
    private string _defaultValue = string.Empty;
    private ShopManager _SM = null;
    private string _name;

    public ShopManager SM {
      get {
        if ( _SM == null ) {
          _SM = ShopManager.GetShopManagerForControl( this );
        }
        return _SM;
      }
    }

    public override string UniqueID
    {
      get
      {
        return this.ID;
      }
    }

    [ Bindable( true ), Category( "Data" ), ParsingType( ParseType.ApoVar ) ]
    public string Name {
      get {
        return _name;
      }
      set {
        _name = value;
      }
    }

    [ Bindable( true ), Category( "Data" ), ParsingType( ParseType.ApoVar ) ]
    public string DefaultValue {
      get {
        return _defaultValue;
      }
      set {
        _defaultValue = value;
      }
    }

    protected override void Render( HtmlTextWriter writer ) {
      object item = null;
      // A page-cache value takes priority over DefaultValue. Every item whose value matches is
      // selected and all others cleared, e.g. items a and B with cached value b leave only B
      // selected.
      if ( ( item = SM.LoadParamFromPageCache( Name ) ) != null ) {
        for ( int i = 0; i < this.Items.Count; i++ ) {
          if ( String.Compare( Items[i].Value, item.ToString(), true ) == 0 )
            Items[i].Selected = true;
          else
            Items[i].Selected = false;
        }
      }
      else if ( DefaultValue != String.Empty ) {
        // Reached only when nothing is cached under Name. An empty DefaultValue and no cached
        // value leave the current selection untouched.
        for ( int i = 0; i < this.Items.Count; i++ ) {
          if ( String.Compare( Items[i].Value, DefaultValue, true ) == 0 )
            Items[i].Selected = true;
          else
            Items[i].Selected = false;
        }
      }
      // Set just before base rendering, so the rendered field carries Name even if ID was
      // different earlier in the lifecycle.
      this.ID = Name;
      base.Render( writer );
    }
  }
}
