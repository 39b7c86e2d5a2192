namespace Quaretix.InShop.ShopManager {
  using System;
  using System.Collections.Generic;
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

    /// <summary>The accounts that the filter expression lets through, with that dealer flag unless it is empty.</summary>
    DataRow[] Accounts( string isDealer, string restrictions ) {
      return Array.FindAll( Data.Tables["Account"].Select( restrictions ),
        account => isDealer == "" || String.Equals( account["IsDealer"] as string, isDealer, StringComparison.OrdinalIgnoreCase ) );
    }

    /// <summary>The signed-in account's groups of those types (comma-separated; all when empty).</summary>
    List<DataRow> AccountGroups( string groupTypes ) {
      string[] types = groupTypes.Replace( " ", "" ).Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
      List<DataRow> groups = new List<DataRow>();
      foreach ( DataRow member in Data.Tables["AccountInGroup"].Rows ) {
        if ( !String.Equals( member["Login"] as string, UserName, StringComparison.OrdinalIgnoreCase ) ) continue;
        foreach ( DataRow g in Data.Tables["AccountGroup"].Rows ) {
          if ( g["UID"].Equals( member["GroupUID"] ) && ( types.Length == 0 || Array.IndexOf( types, g["Type"] ) >= 0 ) ) groups.Add( g );
        }
      }
      return groups;
    }

    /// <summary>The groups of that type; the first one that the signed-in account is in is selected.</summary>
    InshopSelectTable AccountGroupSelect( string type ) {
      List<DataRow> mine = AccountGroups( "" );
      InshopSelectTable table = new InshopSelectTable();
      foreach ( DataRow g in Data.Tables["AccountGroup"].Rows ) {
        if ( !g["Type"].Equals( type ) ) continue;
        table.Add( new InshopSelectTable.Item { Name = g["Name"] as string, Value = g["UID"] as string } );
        if ( table.SelIndex < 0 && mine.Contains( g ) ) table.SelIndex = table.Count - 1;
      }
      return table;
    }

    /// <summary>
    /// The distinct values of a product's parameter among the variants that have the values already
    /// posted for the parameters it depends on (each posted under its ParamID), narrowed further by
    /// Restrictions; the value posted under the select's Name is selected.
    /// </summary>
    InshopSelectTable ParamValuesForCoupledSelect( InShopModuleParametersTable parameters ) {
      DataTable values = Data.Tables["ParamValue"];
      List<object> variants = new List<object>();
      foreach ( DataRow v in values.Rows ) {
        if ( v["IDProduct"].Equals( parameters["IDProduct"] ) && !variants.Contains( v["IDVariant"] ) ) variants.Add( v["IDVariant"] );
      }
      DataRow[] rows = values.Select();
      foreach ( string dependency in ( parameters["DependsOnParamIDs"] ?? "" ).Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) ) {
        string paramID = dependency.Trim();
        object chosen = LoadParamFromPageCache( paramID );
        if ( chosen == null ) continue;
        variants.RemoveAll( variant => !Array.Exists( rows, v => v["IDVariant"].Equals( variant ) &&
          v["ParamID"].Equals( paramID ) && v["Value"].Equals( chosen ) ) );
      }
      InshopSelectTable table = new InshopSelectTable();
      object selected = LoadParamFromPageCache( parameters["Name"] );
      foreach ( DataRow v in values.Select( parameters["Restrictions"] ) ) {
        string value = v["Value"] as string;
        if ( !v["ParamID"].Equals( parameters["ParamID"] ) || !variants.Contains( v["IDVariant"] ) || table.Exists( i => i.Value == value ) ) continue;
        table.Add( new InshopSelectTable.Item { Name = value, Value = value } );
        if ( value.Equals( selected ) ) table.SelIndex = table.Count - 1;
      }
      return table;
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
