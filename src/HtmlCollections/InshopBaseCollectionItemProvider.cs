namespace Quaretix.InShop.HtmlCollections {
  using System;
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;

  /// <summary>A tag that writes the current item of the nearest list whose CollectionItem is its class name.</summary>
  public class InshopBaseCollectionItemProvider : InShopBaseTagProvider {
    protected override object GetValue( ShopManager sm ) {
      for ( Control c = Parent; c != null; c = c.Parent ) {
        InShopBaseCollectionTagProvider list = c as InShopBaseCollectionTagProvider;
        if ( list != null && list.CollectionItem == GetType().Name ) return list.CurrentItem;
      }
      throw new InvalidOperationException( GetType().Name + " stands outside its list." );
    }
  }
}
