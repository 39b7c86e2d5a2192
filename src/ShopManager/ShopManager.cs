namespace Quaretix.InShop.ShopManager {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Reflection;
  using System.Security.Cryptography;
  using System.Web;
  using System.Web.Configuration;
  using System.Web.UI;

  /// <summary>
  /// The shop's engine for one request: the page cache, settings, view state, script policy and the
  /// data that the tags show (ProcessTag).
  /// </summary>
  public partial class ShopManager {
    const string orderingParam = "Ordering";
    static readonly string[] formFields = { "Shop.Form", "__VIEWSTATE", "__EVENTTARGET", "__EVENTARGUMENT" };
    readonly ShopBasePage page;
    readonly Dictionary<string, object> pageCache = new Dictionary<string, object>();
    Hashtable viewStateData = null;
    object postedPageState = null;
    string cspNonce = null;

    public class JSEventHandler {
      public string EventName { get; set; }
      public string EventHandler { get; set; }
    }

    public ShopManager( ShopBasePage page ) {
      this.page = page;
    }

    public static ShopManager GetShopManagerForControl( Control control ) {
      ShopBasePage page = ( control.Page ?? HttpContext.Current.Handler ) as ShopBasePage;
      return page == null ? null : page.ShopManager;
    }

    HttpRequest Request {
      get {
        return page.Request;
      }
    }

    public TagCachingContext TagCachingContext { get; set; }

    public Exception LastError { get; private set; }

    public void SetLastError( Exception ex ) {
      LastError = ex;
    }

    /// <summary>The request's posted value of that name, else its query value.</summary>
    public object LoadParamFromPageCache( string name ) {
      return Request.Form[name] ?? Request.QueryString[name];
    }

    public object LoadDataFromPageCache( string key ) {
      object value;
      pageCache.TryGetValue( key, out value );
      return value;
    }

    public void SaveDataToPageCache( string key, object value ) {
      pageCache[key] = value;
    }

    public void UpdatePageCache( string key, object value ) {
      SaveDataToPageCache( key, value );
    }

    /// <summary>The web.config appSettings value of that name, else the default given.</summary>
    public T GetWebConfigValue<T>( string name, T defaultValue ) {
      string value = WebConfigurationManager.AppSettings[name];
      if ( value == null ) return defaultValue;
      return (T)Convert.ChangeType( value, typeof( T ), CultureInfo.InvariantCulture );
    }

    public bool IsInlineScriptDisabled {
      get {
        return GetWebConfigValue( "InlineScript.Disabled", false );
      }
    }

    /// <summary>One random nonce a request; the page's Content-Security-Policy allows scripts that carry it.</summary>
    public string CSPNonce {
      get {
        if ( cspNonce == null ) cspNonce = NewRandomToken();
        return cspNonce;
      }
    }

    static string NewRandomToken() {
      byte[] bytes = new byte[16];
      using ( RandomNumberGenerator rng = RandomNumberGenerator.Create() ) {
        rng.GetBytes( bytes );
      }
      return Convert.ToBase64String( bytes );
    }

    /// <summary>
    /// Registers a script handler of a control for its enclosing shop form to write as a listener: once
    /// for each event, and none when the handler is empty. A control not yet in the page registers when
    /// it prerenders there; one dropped before that registers nothing.
    /// </summary>
    public void RegisterControlJSEvent( Control control, string eventName, string eventHandler ) {
      if ( String.IsNullOrEmpty( eventHandler ) ) return;
      if ( control.Parent == null ) {
        control.PreRender += delegate { RegisterControlJSEvent( control, eventName, eventHandler ); };
        return;
      }
      Control form = control.Parent;
      while ( form != null && !( form is Modules.Form ) ) form = form.Parent;
      if ( form == null ) return;
      string key = "RegisteredFormControlsWithEvent-" + form.ClientID;
      var controls = LoadDataFromPageCache( key ) as Dictionary<string, List<JSEventHandler>>;
      if ( controls == null ) SaveDataToPageCache( key, controls = new Dictionary<string, List<JSEventHandler>>() );
      List<JSEventHandler> handlers;
      if ( !controls.TryGetValue( control.ClientID, out handlers ) ) controls[control.ClientID] = handlers = new List<JSEventHandler>();
      if ( !handlers.Exists( h => h.EventName == eventName ) ) {
        handlers.Add( new JSEventHandler { EventName = eventName, EventHandler = eventHandler } );
      }
    }

    /// <summary>The values saved by SaveViewState, carried over from the posted view state.</summary>
    Hashtable ViewStateData {
      get {
        if ( viewStateData == null ) LoadPostedViewState();
        return viewStateData;
      }
    }

    /// <summary>The page's own part of the posted view state.</summary>
    internal object PostedPageState {
      get {
        if ( viewStateData == null ) LoadPostedViewState();
        return postedPageState;
      }
    }

    /// <summary>Read when first needed: controls ask for their values before the page loads its state.</summary>
    void LoadPostedViewState() {
      viewStateData = new Hashtable();
      string posted = Request.Form["__VIEWSTATE"];
      if ( !String.IsNullOrEmpty( posted ) ) {
        Pair state = (Pair)NewFormatter().Deserialize( posted );
        postedPageState = state.First;
        viewStateData = (Hashtable)state.Second;
      }
    }

    LosFormatter NewFormatter() {
      return new LosFormatter( true, (string)null );
    }

    internal string SerializeViewState( object pageState ) {
      StringWriter sw = new StringWriter();
      NewFormatter().Serialize( sw, new Pair( pageState, ViewStateData ) );
      return sw.ToString();
    }

    public bool TryLoadViewState( string key, Type type, out object value ) {
      value = ViewStateData[key];
      return type.IsInstanceOfType( value );
    }

    public void SaveViewState( string key, object value ) {
      ViewStateData[key] = value;
    }

    /// <summary>
    /// The action of an ordering form: the current list page; its query parameters, less the shop
    /// form's own fields and, when asked, the ordering itself, become the form's hidden fields.
    /// </summary>
    public string GetOrderingFormData( bool withoutOrdering, out Dictionary<string, string> parameters ) {
      parameters = new Dictionary<string, string>();
      foreach ( string key in Request.QueryString.AllKeys ) {
        if ( key != null && Array.IndexOf( formFields, key ) < 0 && !( withoutOrdering && key == orderingParam ) ) {
          parameters[key] = Request.QueryString[key];
        }
      }
      return Request.Path;
    }

    /// <summary>A tag's attributes: the public properties that this library's classes declare.</summary>
    public InShopModuleParametersTable GetTagParams( Control tag ) {
      InShopModuleParametersTable parameters = new InShopModuleParametersTable();
      foreach ( PropertyInfo p in tag.GetType().GetProperties( BindingFlags.Public | BindingFlags.Instance ) ) {
        if ( p.DeclaringType.Assembly == typeof( ShopManager ).Assembly && p.GetIndexParameters().Length == 0 &&
          ( p.PropertyType == typeof( string ) || p.PropertyType.IsPrimitive ) ) {
          parameters[p.Name] = Convert.ToString( p.GetValue( tag, null ), CultureInfo.InvariantCulture );
        }
      }
      return parameters;
    }

    /// <summary>What a tag of that name shows, computed from its attributes.</summary>
    public object ProcessTag( string tagName, InShopModuleParametersTable parameters ) {
      switch ( tagName ) {
        case "GetAntiForgeryToken":
          return GetAntiForgeryToken();
        case "GetUserName":
          return UserName;
        case "IsAnonymousUser":
          return UserName == null;
        case "GetFirm":
          return AccountValue( "Firm" );
        case "GetSubject":
          return AccountValue( "Subject" );
        case "GetAddress":
          return GetAddress( parameters["Type"] );
        case "IsRegistrationFinished":
          return "true".Equals( AccountValue( "RegistrationFinished" ) );
        case "LoginExists":
          return FindAccount( Required( parameters, "Username" ) ) != null;
        case "LoginShortName":
          return Required( parameters, "Username" ).Split( '@' )[0];
        case "GetNewUserName":
          return GetNewUserName();
        case "GetNewPasswordRequestUrl":
          return new Uri( Request.Url, VirtualPathUtility.ToAbsolute( GetWebConfigValue( "NewPasswordRequest.Page", "~/" ) ) ).AbsoluteUri;
        case "GetOpenIDLoginData":
          return GetOpenIDLoginData();
        case "CustomerList":
          return Accounts( parameters["IsDealer"], "" );
        case "DealerList":
          return Accounts( "true", parameters["Restrictions"] );
        case "AccountInGroupsList":
          return AccountGroups( parameters["GroupTypes"] );
        case "AccountGroupSelect":
          return AccountGroupSelect( parameters["Type"] );
        case "ParamValuesForCoupledSelect":
          return ParamValuesForCoupledSelect( parameters );
        default:
          throw new NotSupportedException( "Unknown tag " + tagName );
      }
    }

    /// <summary>One random token a session.</summary>
    string GetAntiForgeryToken() {
      string token = page.Session["AntiForgeryToken"] as string;
      if ( token == null ) page.Session["AntiForgeryToken"] = token = NewRandomToken();
      return token;
    }
  }
}
