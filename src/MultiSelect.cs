namespace Quaretix.InShop.Modules {
  /// <summary>A select of shop data that allows several choices.</summary>
  public class MultiSelect : InshopSelectProvider {
    public MultiSelect() {
      Multiple = true;
    }
  }
}
