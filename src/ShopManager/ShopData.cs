namespace Quaretix.InShop.ShopManager {
  using System;
  using System.Data;
  using System.Web;

  /// <summary>
  /// The shop's data (one XML file, its path in the setting Shop.DataFile, read once for the
  /// application) and the signed-in account (the forms-authentication user) that the tags show.
  /// </summary>
  public partial class ShopManager {
    DataSet Data {
      get {
        DataSet data = page.Application["Shop.Data"] as DataSet;
        if ( data == null ) {
          data = new DataSet();
          data.ReadXml( page.Server.MapPath( GetWebConfigValue( "Shop.DataFile", "~/App_Data/shop.xml" ) ) );
          page.Application["Shop.Data"] = data;
        }
        return data;
      }
    }

    /// <summary>The signed-in login; null for the anonymous user.</summary>
    string UserName {
      get {
        return page.User != null && page.User.Identity.IsAuthenticated ? page.User.Identity.Name : null;
      }
    }

    DataRow FindAccount( string login ) {
      foreach ( DataRow account in Data.Tables["Account"].Rows ) {
        if ( String.Equals( account["Login"] as string, login, StringComparison.OrdinalIgnoreCase ) ) return account;
      }
      return null;
    }

    object AccountValue( string column ) {
      DataRow account = UserName == null ? null : FindAccount( UserName );
      return account == null ? null : account[column];
    }

    static string Required( InShopModuleParametersTable parameters, string name ) {
      string value;
      parameters.TryGetValue( name, out value );
      if ( String.IsNullOrEmpty( value ) ) throw new ArgumentException( "The attribute " + name + " is required." );
      return value;
    }

    /// <summary>The field that PropertyName names of a data row; any other value as it is.</summary>
    internal static object PickProperty( object value, string propertyName ) {
      DataRow row = value as DataRow;
      return row == null || String.IsNullOrEmpty( propertyName ) ? value : row[propertyName];
    }

    object GetAddress( string type ) {
      foreach ( DataRow address in Data.Tables["Address"].Rows ) {
        if ( String.Equals( address["Login"] as string, UserName, StringComparison.OrdinalIgnoreCase ) && address["Type"] as string == type ) return address;
      }
      return null;
    }

    string GetNewUserName() {
      int i = 1;
      while ( FindAccount( "user" + i ) != null ) i++;
      return "user" + i;
    }

    /// <summary>The provider's sign-in URL (a setting), which returns to the current page.</summary>
    string GetOpenIDLoginData() {
      Uri provider = new Uri( Request.Url, GetWebConfigValue( "OpenID.Provider.Url", "" ) );
      return provider.AbsoluteUri + ( provider.Query == "" ? "?" : "&" ) + "openid.mode=checkid_setup&openid.return_to=" +
        HttpUtility.UrlEncode( Request.Url.AbsoluteUri );
    }
  }
}
