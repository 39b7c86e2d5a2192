/*
 * Renders a server-side HTML form and, inside a div, the hidden fields and scripts its children
 * need. Children are rendered into a buffer first, so any __doPostBack call in their markup can be
 * detected and renamed to a per-form function doPostBack_<ClientID>. The form then writes the
 * Shop.Form and __VIEWSTATE fields, an optional anti-forgery token, and listener scripts for
 * action buttons and control events. It reads these from the ShopManager page cache under keys
 * ending in ClientID. OnInit throws unless the page is a ShopBasePage, and OnPreRender throws if
 * any validator sits anywhere below the form.
 */
namespace Quaretix.InShop.Modules {
  using System;
  using System.IO;
  using System.Text;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.HtmlControls;
  using System.Web.UI.WebControls;
  using Quaretix.InShop.ShopManager;

  [
    ToolboxData( "<{0}:Form runat=server></{0}:Form>" ),
    ToolboxItem( typeof( System.Web.UI.Design.WebControlToolboxItem ) ),
    Designer( typeof( System.Web.UI.Design.ContainerControlDesigner ) )
  ]
  public class Form : HtmlContainerControl {

    MethodEnum method = MethodEnum.post;
    string action = "";
    string enctype = "";
    string target = "";
    bool _postBackEnabled = true;
    bool _IncludeDiv = true;
    bool _triggerEvent = true;
    /// <summary>
    /// Name of the hidden field this form writes with its ClientID; IsPostBack compares the posted
    /// value of that field with ClientID.
    /// </summary>
    const string formName = "Shop.Form";
    const string category = "<Quaretix.InShop.Modules.Form>";

    [
      Category( category ),
      Description( "Priznak, je-li formular zdrojem PostBacku stranky." )
    ]
    public bool IsPostBack {
      get {
        if ( Context == null ) {
          return false;
        }
        else {
          // True only when this form's own ClientID came back in Shop.Form, so with several forms
          // on one page only the submitted one reports a postback. If PostBackEnabled is false,
          // the result is always false.
          return _postBackEnabled && Context.Request.Form[formName] == ClientID;
        }

      }
    }

    /// <summary>
    /// Besides IsPostBack, this flag decides whether the doPostBack script is emitted for renamed
    /// calls and, together with Method, whether the Shop.Form and __VIEWSTATE fields are written.
    /// </summary>
    public bool PostBackEnabled
    {
      get
      {
        return _postBackEnabled;
      }
      set
      {
        _postBackEnabled = value;
      }
    }
    public bool IncludeDiv
    {
      get {
        return _IncludeDiv;
      }
      set {
        _IncludeDiv = value;
      }
    }

    public override string UniqueID {
      get {
        return base.UniqueID;
      }
    }

    [
      Category( category ),
      Description( "Identifikator formulare, pouzit rovnez jako jmeno." ),
    ]
    public override string ID {
      get {
        return base.ID;
      }
      set {
        base.ID = value;
      }
    }

    [
      DefaultValue( MethodEnum.post ),
      Category( category ),
      Description( "Metoda odesilani dat z formulare na server. Post (Default) nebo Get." )
    ]
    public MethodEnum Method {
      get {
        return method;
      }
      set {
        method = value;
      }
    }

    [
      DefaultValue( "" ),
      Category( category ),
      Description( "Stranka nebo URL kam se posilaji data z formulare." +
        "  Nastaveni rusi moznost zpracovani PostBack udalosti."
      )
    ]
    public string Action {
      get {
        return action;
      }
      set {
        action = value;
      }
    }

    [
      DefaultValue( "" ),
      Category( category ),
      Description( "Oznacuje typ vstupnich dat." +
        " 'multipart/form-data' uploaduje soubory z klienta"
      )
    ]
    public string EncType {
      get {
        return enctype;
      }
      set {
        enctype = value;
      }
    }

    [
      DefaultValue( "" ),
      Category( category ),
      Description( "Oznacuje ram / okno z nehoz formular posila data. " +
        " Hodnoty: _self (Default), _blank, _parent, a _top."
      )
    ]
    public string Target {
      get {
        return target;
      }
      set {
        target = value;
      }
    }

    /// <summary>
    /// When true, the generated doPostBack function dispatches a synthetic submit event before
    /// calling theForm.submit(). A direct submit() call does not fire that event, so without this
    /// step submit listeners on the form would not run.
    /// </summary>
    public bool TriggerEvent {
      get {
        return _triggerEvent;
      }
      set {
        _triggerEvent = value;
      }
    }

    [
      DefaultValue( true ),
      Category( category ),
      Description( "Priznak, zda je formular skutecne vykreslen na strance." )
    ]
    public override bool Visible {
      get {
        return base.Visible;
      }
      set {
        base.Visible = value;
      }
    }

    [
      Browsable( false )
    ]
    public bool Disabled {
      get {
        return false;
      }
    }

    [
      Browsable( false )
    ]
    public override bool EnableViewState {
      get {
        return true;
      }
    }

    [
      Browsable( false )
    ]
    public override string TagName {
      get {
        return "form";
      }
    }

    [
      Browsable( false )
    ]
    public ShopBasePage Page {
      get {
        return (ShopBasePage)base.Page;
      }
    }


    /// <summary>
    /// Marks the page as having shop forms and, when this form is the posted one, records its
    /// ClientID on the page. This happens before base initialisation, so the page knows the posted
    /// form early.
    /// </summary>
    protected override void OnInit( EventArgs e ) {
      if ( base.Page is ShopBasePage ) {
        Page.hasShopForms = true;
        if ( IsPostBack ) {
          Page.postBackForm = ClientID;
        }
      }
      else {
        throw new Exception( "Shop.Form musi byt umisten na strance dedici ze ShopBasePage." );
      }
      base.OnInit( e );
    }
    /// <summary>
    /// Null when the page is not a ShopBasePage, which is why some callers use the null-conditional
    /// operator.
    /// </summary>
    protected Quaretix.InShop.ShopManager.ShopManager SM {
      get {
        Quaretix.InShop.ShopManager.ShopManager sm=null;
        if ( base.Page is ShopBasePage ) {
          sm = Page.ShopManager;
        }
        return sm;
      }
    }
    protected override void CreateChildControls() {
      // Resets the page-cache flag that getIsUsedAntiForgeryToken reads, so RenderChildren writes
      // the token field unless the flag is true again by render time.
      SM?.UpdatePageCache("AntiForgeryTokenInFormUsed", false);
      base.CreateChildControls();
    }

    /// <summary>
    /// Rejects validators, then raises the form's PreRender event.
    /// </summary>
    protected override void OnPreRender( EventArgs e ) {
      CheckValidators( this );
      base.OnPreRender( e );
    }

    /// <summary>
    /// Walks the whole control tree depth-first and throws on the first BaseValidator it finds at
    /// any depth.
    /// </summary>
    void CheckValidators( Control control )
    {
      foreach ( Control c in control.Controls )
      {
        if (c is BaseValidator)
        {
          throw new Exception("Pouziti serverovych prvku s validatory neni v Shop.Form povoleno.");
        }
        CheckValidators(c);
      }
    }

    protected override void RenderAttributes( HtmlTextWriter writer ) {
      // Without an id the emitted script could not find the form with getElementById. The id is
      // written, not set: setting ID inside a naming container would prefix ClientID once more.
      if ( ID == null ) writer.WriteAttribute( "id", ClientID ); //jinak se nemohu odkazat na formular klienstky

      base.RenderAttributes( writer );
      writer.WriteAttribute( "method", Method.ToString() );
      // An empty Action posts back to the current raw URL, query string included; otherwise the
      // app-relative path is resolved. Both values are written with attribute encoding.
      if ( Action == "" ) {
        writer.WriteAttribute( "action", Context.Request.RawUrl, true );
      }
      else {
        writer.WriteAttribute( "action", ResolveUrl( Action ), true );
      }
      if ( EncType != "" ) {
        writer.WriteAttribute( "enctype", EncType );
      }
      if ( Target != "" ) {
        writer.WriteAttribute( "target", Target );
      }
    }

    protected override void RenderChildren( HtmlTextWriter writer ) {
      // Children render into this buffer, with Page.inServerForm set around the call, so their
      // markup can be inspected and rewritten before anything reaches the real writer.
      StringBuilder sb = new StringBuilder();
      StringWriter sw = new StringWriter( sb );
      HtmlTextWriter hw = new HtmlTextWriter( sw );
      Page.inServerForm = true;
      base.RenderChildren( hw );
      Page.inServerForm = false;

      // Any __doPostBack reference means the per-form script is needed. The rename gives each form
      // its own function, e.g. ClientID f1 turns __doPostBack('x','') into doPostBack_f1('x','').
      bool usedDopostback = sb.ToString().IndexOf( "__doPostBack" ) >= 0;
      // With postback disabled, the helper script is not emitted, although the rename below still
      // takes place.
      if ( !_postBackEnabled ) usedDopostback = false;
      sb.Replace( "__doPostBack", "doPostBack_" + ClientID );

      // Action buttons and control event handlers are stored in the page cache under keys suffixed
      // with this form's ClientID. Each collection is used only when it is present and non-empty.
      var actionButtonList = SM.LoadDataFromPageCache("RegisteredActionButtons-" + ClientID) as List<Tuple<string, string>>;
      var hasToAddButtonAction = (actionButtonList != null && actionButtonList.Count > 0);
      var formEventControls = SM.LoadDataFromPageCache("RegisteredFormControlsWithEvent-" + ClientID) as Dictionary<string, List<Quaretix.InShop.ShopManager.ShopManager.JSEventHandler>>;
      bool hasToAddFormEvents = (formEventControls != null && formEventControls.Count > 0);
      writer.WriteLine();
      writer.WriteLine("<div>");
      // The anti-forgery token is written only for non-GET forms, only when the page-cache flag is
      // not already true, and only when the AntiForgery.IncludeInForm.Enabled config value is
      // true.
      if ( (method != MethodEnum.get) && !getIsUsedAntiForgeryToken() && SM != null)
      {
        var isIncludedAFToken = SM.GetWebConfigValue("AntiForgery.IncludeInForm.Enabled", false);
        if (isIncludedAFToken)
        {
          writer.WriteLine();
          var antiForgeryTokenValue = SM.ProcessTag("GetAntiForgeryToken", new InShopModuleParametersTable()) as string;
          writer.WriteLine("<input type=\"hidden\" name=\"_AntiForgeryToken\" value=\"" + antiForgeryTokenValue + "\" />");
        }
      }

      // Shop.Form carries the ClientID so the next request can tell which form was posted.
      if (_postBackEnabled || method == MethodEnum.post) {
        writer.WriteLine( "<input type='hidden' name='Shop.Form'  value='" + ClientID + "' />" );
        if ( Page.ViewStateType == ViewStateEnum.normal ) {
          //__VIEWSTATE se nastavi az pri vykresleni stranky, protoze presu forms jsou renderovany jako posledni !!!
          writer.WriteLine( "<input type='hidden' name='__VIEWSTATE'  value='' />" );
        }
        else if ( Page.hasHtmlForm | usedDopostback ) {
          writer.WriteLine( "<input type='hidden' name='__VIEWSTATE'  value='" + Page.viewState + "' />" );
        }
      }
      var nonceAttr = string.Empty;
      // With inline script disabled, both script blocks get a nonce attribute. When the output may
      // be tag-cached, a GetValue tag is written instead of the literal nonce and post-processing
      // is requested, so the cached markup does not hold one request's nonce.
      if (SM?.IsInlineScriptDisabled ?? false) {
        var cspNonceValue = SM.CSPNonce;
        if (SM.TagCachingContext != null && SM.TagCachingContext.IsCachingPossible) {
          cspNonceValue = "<shop:GetValue PropertyName=\"CSPNonce\" runat=server />";
          SM.TagCachingContext.PostProcessingRequired = true;
        }
        if (!String.IsNullOrEmpty(cspNonceValue))
          nonceAttr = $" nonce=\"{cspNonceValue}\"";
      }

      // The hidden event fields and the doPostBack function are needed both for renamed
      // __doPostBack calls and for action buttons, whose click handlers call that function.
      if ( usedDopostback | hasToAddButtonAction) {
        writer.WriteLine( "<input type='hidden' name='__EVENTTARGET'  value='' />" );
        writer.WriteLine( "<input type='hidden' name='__EVENTARGUMENT'  value='' />" );
        writer.WriteLine( string.Format("<script type='text/javascript'{0}>", nonceAttr) );
        writer.WriteLine( "<!--" );
        writer.WriteLine("\tfunction doPostBack_" + ClientID + "(eventTarget, eventArgument) {" );
        writer.WriteLine("\t\tvar theForm = document.getElementById('" + ClientID + "');" );
        writer.WriteLine("\t\ttheForm.__EVENTTARGET.value = eventTarget;" );
        writer.WriteLine("\t\ttheForm.__EVENTARGUMENT.value = eventArgument;" );
        if (_triggerEvent) {
          writer.WriteLine( "\t\t if (document.createEvent && theForm.dispatchEvent)" );
          writer.WriteLine( "\t\t {" );
          writer.WriteLine( "\t\t\t  var evt = document.createEvent(\"HTMLEvents\");" );
          writer.WriteLine( "\t\t\t  evt.initEvent(\"submit\", false, true);" );
          writer.WriteLine( "\t\t\t  theForm.dispatchEvent(evt);" );
          writer.WriteLine( "\t\t }" );
        }
        writer.WriteLine("\t\ttheForm.submit();" );
        writer.WriteLine("\t}" );
        writer.WriteLine( "//-->" );
        writer.WriteLine( "</script>" );
      }
      // The buffered child markup follows the helper script, so the function is declared ahead of
      // the markup that calls it.
      writer.Write( sb.ToString() );

      // Listener registration comes after the child markup, so getElementById can find the
      // elements it targets when the script runs.
      if (hasToAddButtonAction || hasToAddFormEvents) {
        writer.WriteLine( string.Format("<script type=\"text/javascript\"{0}>", nonceAttr) );
        writer.WriteLine( "<!--" );
        if (hasToAddButtonAction) {
          writer.WriteLine("//prirazeni udalosti onclick tlacitkum s vlastni akci");
          // Each tuple holds the button's element id and the event target passed to doPostBack. A
          // click posts Action=<data-action>, with data-actionparams added after a semicolon; e.g.
          // action Buy with params id=5 gives Action=Buy;id=5. A button without data-action posts
          // nothing.
          foreach (var actionButton in actionButtonList) {
            writer.WriteLine(string.Format("\t  var actionButton = document.getElementById(\"{0}\");", actionButton.Item1));
            writer.WriteLine("\t  if (actionButton){");
            writer.WriteLine("\t\t  actionButton.addEventListener('click', e => {");
            writer.WriteLine("\t\t\t  if (e.currentTarget.dataset.action){");
            writer.WriteLine("\t\t\t\t  var actionAndParams = \"Action=\".concat(e.currentTarget.dataset.action);");
            writer.WriteLine("\t\t\t\t  if (e.currentTarget.dataset.actionparams)");
            writer.WriteLine("\t\t\t\t\t  actionAndParams = actionAndParams.concat(';', e.currentTarget.dataset.actionparams);");
            writer.WriteLine(string.Format("\t\t\t\t  doPostBack_{0}( '{1}', actionAndParams);", ClientID, actionButton.Item2));
            writer.WriteLine("\t\t\t\t  return false;");
            writer.WriteLine("\t\t\t  }");
            writer.WriteLine("\t\t  });");
            writer.WriteLine("\t  }");
            writer.WriteLine("");
          }
        }
        if (formEventControls != null) {
          foreach (string controlID in formEventControls.Keys) {
            writer.WriteLine(string.Format("\t  var control = document.getElementById(\"{0}\");", controlID));
            writer.WriteLine("\t  if (control){");
            var actions = formEventControls[controlID];
            // Each handler becomes a named function built from the unstripped event name, e.g.
            // doEvent_onchange_sel1. The listener, however, uses the name without "on" ("change"),
            // and this. is rewritten to event.currentTarget. because the code no longer runs as an
            // inline attribute. A false return cancels the default action and stops propagation.
            foreach (var action in actions) {
              string eventName = action.EventName;
              string eventFName = "doEvent_" + eventName + "_" + controlID;
              if (eventName.ToLower().StartsWith("on")) eventName = eventName.Substring(2);
              string actionCode = action.EventHandler.Replace("this.", "event.currentTarget.");
              writer.WriteLine("\t\t  function " + eventFName + "(event){");
              writer.WriteLine("\t\t\t  " + actionCode);
              writer.WriteLine("\t\t  }");
              writer.WriteLine("");
              writer.WriteLine("\t\t  control.addEventListener('" + eventName + "', event => {");
              writer.WriteLine("\t\t\t if ( " + eventFName + "(event) === false){");
              writer.WriteLine("\t\t\t\t event.preventDefault();");
              writer.WriteLine("\t\t\t\t event.stopPropagation();");
              writer.WriteLine("\t\t\t }");
              writer.WriteLine("\t\t  });");
            }
            writer.WriteLine("\t  }");
            writer.WriteLine("");
          }
        }
        writer.WriteLine("//-->");
        writer.WriteLine("</script>");
        // Both registrations are cleared once written, so a later render under the same ClientID
        // starts empty.
        SM.SaveDataToPageCache("RegisteredActionButtons-" + ClientID, null);
        SM.SaveDataToPageCache("RegisteredFormControlsWithEvent-" + ClientID, null);
      }
      writer.WriteLine("</div>");
    }

    /// <summary>
    /// Returns true only when the page-cache value is a boolean true; null, a non-boolean value or
    /// false all give false.
    /// </summary>
    private bool getIsUsedAntiForgeryToken()
    {
      var isUsedAFToken = SM.LoadDataFromPageCache("AntiForgeryTokenInFormUsed");
      if (isUsedAFToken == null ||
        (isUsedAFToken is bool) == false ||
        (isUsedAFToken is bool && (bool)isUsedAFToken == false))
      {
        return false;
      }
      return (bool)isUsedAFToken;
    }
  }
}
