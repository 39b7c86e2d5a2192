namespace Quaretix.InShop.HtmlCollections {
  using Quaretix.InShop.ShopManager;

  /// <summary>A tag that writes the current item of the nearest list whose CollectionItem is its class name.</summary>
  public class InshopBaseCollectionItemProvider : InShopBaseTagProvider {
  }
}
