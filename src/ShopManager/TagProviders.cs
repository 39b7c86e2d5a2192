namespace Quaretix.InShop.ShopManager {
  using System;
  using System.Collections;
  using System.Web;
  using System.Web.UI;

  /// <summary>
  /// A tag that writes what ShopManager.ProcessTag computes for it from its attributes; PropertyName
  /// picks one field of the result. An error goes to ShopManager.SetLastError and nothing is written.
  /// </summary>
  public class InShopBaseTagProvider : Control {
    public string PropertyName { get; set; }

    protected virtual object GetValue( ShopManager sm ) {
      return sm.ProcessTag( GetType().Name, sm.GetTagParams( this ) );
    }

    protected override void Render( HtmlTextWriter writer ) {
      ShopManager sm = ShopManager.GetShopManagerForControl( this );
      try {
        writer.Write( HttpUtility.HtmlEncode( Convert.ToString( ShopManager.PickProperty( GetValue( sm ), PropertyName ) ) ) );
      }
      catch ( Exception ex ) {
        sm.SetLastError( ex );
      }
    }
  }

  /// <summary>A tag whose content is written once for each item of what ShopManager.ProcessTag returns.</summary>
  public abstract class InShopBaseCollectionTagProvider : Control {
    public abstract string CollectionItem { get; }
    public abstract string CollectionAction { get; }

    /// <summary>The item whose turn it is while the content is written.</summary>
    public object CurrentItem { get; private set; }

    protected override void Render( HtmlTextWriter writer ) {
      ShopManager sm = ShopManager.GetShopManagerForControl( this );
      try {
        foreach ( object item in (IEnumerable)sm.ProcessTag( GetType().Name, sm.GetTagParams( this ) ) ) {
          CurrentItem = item;
          RenderChildren( writer );
        }
      }
      catch ( Exception ex ) {
        sm.SetLastError( ex );
      }
      CurrentItem = null;
    }
  }
}
