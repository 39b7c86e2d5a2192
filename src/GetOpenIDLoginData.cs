/*
 * Tag provider with no members; all behaviour comes from InShopBaseTagProvider.
 */
namespace Quaretix.InShop.Modules {
  using System.Web.UI;
  using Quaretix.InShop.ShopManager;

  public class GetOpenIDLoginData : InShopBaseTagProvider
  {

  }
}
