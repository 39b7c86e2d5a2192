namespace Quaretix.InShop.ShopManager {
  using System;
  using System.IO;
  using System.Web.UI;

  /// <summary>
  /// The page of a shop site: one ShopManager a request, and the view state that the shop forms carry
  /// in their own __VIEWSTATE fields, since a shop page has no server HtmlForm to write it.
  /// </summary>
  public class ShopBasePage : Page {
    const string viewStatePlaceholder = "<input type='hidden' name='__VIEWSTATE'  value='' />";
    ShopManager _shopManager = null;

    public bool hasShopForms = false;
    public string postBackForm = null;
    public bool inServerForm = false;
    public string viewState = string.Empty;

    public ViewStateEnum ViewStateType { get; set; } = ViewStateEnum.normal;

    public ShopManager ShopManager {
      get {
        if ( _shopManager == null ) {
          _shopManager = new ShopManager( this );
        }
        return _shopManager;
      }
    }

    public bool hasHtmlForm {
      get {
        return Form != null;
      }
    }

    /// <summary>Controls that need a server form may render while a shop form renders its children.</summary>
    public override void VerifyRenderingInServerForm( Control control ) {
      if ( !inServerForm ) base.VerifyRenderingInServerForm( control );
    }

    /// <summary>A page without a server HtmlForm saves its view state only when asked to.</summary>
    protected override void OnInit( EventArgs e ) {
      RegisterViewStateHandler();
      base.OnInit( e );
    }

    protected override object LoadPageStateFromPersistenceMedium() {
      return ShopManager.PostedPageState;
    }

    protected override void SavePageStateToPersistenceMedium( object state ) {
      viewState = ShopManager.SerializeViewState( state );
    }

    protected override void Render( HtmlTextWriter writer ) {
      if ( ShopManager.IsInlineScriptDisabled ) {
        Response.AppendHeader( "Content-Security-Policy", "script-src 'nonce-" + ShopManager.CSPNonce + "'" );
      }
      if ( ViewStateType != ViewStateEnum.normal || !hasShopForms ) {
        base.Render( writer );
        return;
      }
      // The shop forms render before the view state is known to them: fill their placeholders now.
      StringWriter sw = new StringWriter();
      base.Render( new HtmlTextWriter( sw ) );
      writer.Write( sw.ToString().Replace( viewStatePlaceholder, viewStatePlaceholder.Replace( "value=''", "value='" + viewState + "'" ) ) );
    }
  }
}
