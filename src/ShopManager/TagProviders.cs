namespace Quaretix.InShop.ShopManager {
  using System.Web.UI;

  /// <summary>A tag that writes what ShopManager.ProcessTag computes for it.</summary>
  public class InShopBaseTagProvider : Control {
  }

  /// <summary>A tag whose content is written once for each item of what ShopManager.ProcessTag returns.</summary>
  public abstract class InShopBaseCollectionTagProvider : Control {
    public abstract string CollectionItem { get; }
    public abstract string CollectionAction { get; }
  }
}
