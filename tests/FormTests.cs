/*
 * Checks the shop forms through rendered pages: their attributes and postback source, postback
 * through each form's own script function, view state in both modes, the session's anti-forgery
 * token, the script nonce and listeners, errors for misplaced forms, and the ordering form's
 * hidden fields and selected option.
 */
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The shop:Form, ProductListOrderingForm, shop:Select and ShopBasePage.</summary>
public class FormTests : IClassFixture<Site> {
  readonly Site site;

  public FormTests( Site site ) {
    this.site = site;
  }

  [Fact]
  public void FormAttributesAndPostBackSource() {
    var b = site.NewBrowser();
    b.Get( "?x=1" );
    // The cart form posts back to the requested URL, query included, and names itself in the
    // hidden Shop.Form field.
    Assert.Contains( "<form id=\"cart\" method=\"post\" action=\"/?x=1\">", b.Html );
    Assert.Equal( "cart", Browser.Fields( b.Form( "cart" ) )["Shop.Form"] );
    b.Get( "t/Forms.aspx" );
    Assert.Contains( "<form id=\"b\" method=\"get\" action=\"/t/Other.aspx\" enctype=\"multipart/form-data\" target=\"_blank\">", b.Html );
    b.Submit( "a" );
    Assert.Contains( "Postback form: a<", b.Html );
    // Only an enabled form whose id came back in Shop.Form is the source.
    b.Submit( "a", "Shop.Form", "c" );
    Assert.Contains( "Postback form: <", b.Html );
  }

  [Fact]
  public void LinkButtonPostsBackThroughTheFormsOwnFunction() {
    var b = site.NewBrowser();
    b.Get( "" );
    string cart = b.Form( "cart" );
    // The script's quotes come out HTML-encoded inside the href.
    Assert.Contains( "href=\"javascript:doPostBack_cart(&#39;buy&#39;,&#39;&#39;)\"", cart );
    Assert.Contains( "function doPostBack_cart(eventTarget, eventArgument)", cart );
    Assert.Contains( "__EVENTARGUMENT", cart );
    b.Submit( "cart", "__EVENTTARGET", "buy" );
    Assert.Contains( "Bought 1 times", b.Html );
    b.Get( "t/Forms.aspx" );
    // Form c writes neither the event field nor a postback function of its own.
    Assert.DoesNotContain( "__EVENTTARGET", b.Form( "c" ) );
    Assert.DoesNotContain( "function doPostBack_c", b.Html );
  }

  [Fact]
  public void ViewStateCarriesSavedValuesInBothModes() {
    var b = site.NewBrowser();
    b.Get( "" );
    b.Submit( "cart", "__EVENTTARGET", "buy" );
    // In normal mode the page fills every form's empty placeholder with the serialized state as it
    // renders, so a form without postback script carries it too.
    Assert.NotEqual( "", Browser.Fields( b.Form( "ordering" ) )["__VIEWSTATE"] );
    b.Submit( "cart", "__EVENTTARGET", "buy" );
    // The count saved with SaveViewState comes back from the posted state, so a second click
    // counts 2.
    Assert.Contains( "Bought 2 times", b.Html );
    // onDemand: only the form with postback script writes the value.
    b.Get( "t/Forms.aspx" );
    Assert.DoesNotContain( "__VIEWSTATE", b.Form( "b" ) );
    b.Submit( "a", "__EVENTTARGET", "count" );
    b.Submit( "a", "__EVENTTARGET", "count" );
    Assert.Contains( "Clicked 2 times", b.Html );
  }

  [Fact]
  public void PostFormsCarryTheSessionsAntiForgeryToken() {
    var b = site.NewBrowser();
    b.Get( "" );
    string token = Browser.Fields( b.Form( "cart" ) )["_AntiForgeryToken"];
    // The same browser keeps its session, so the next request writes the same token.
    Assert.DoesNotContain( "_AntiForgeryToken", b.Form( "ordering" ) );
    b.Get( "" );
    Assert.Equal( token, Browser.Fields( b.Form( "cart" ) )["_AntiForgeryToken"] );
    // A new browser starts a new session and so gets a different token.
    Assert.NotEqual( token, Browser.Fields( site.NewBrowser().Get( "" ) )["_AntiForgeryToken"] );
    b.Get( "t/Forms.aspx" );
    Assert.Contains( "_AntiForgeryToken", b.Form( "c" ) );
    Assert.DoesNotContain( "_AntiForgeryToken", b.Form( "d" ) );
  }

  [Fact]
  public void ScriptsCarryTheRequestsNonce() {
    var b = site.NewBrowser();
    b.Get( "" );
    // Default.aspx sends no policy header, and its scripts carry no nonce.
    Assert.False( b.Response.Headers.Contains( "Content-Security-Policy" ) );
    Assert.Contains( "<script type='text/javascript'>", b.Html );
    b.Get( "t/Forms.aspx" );
    string policy = b.Response.Headers.GetValues( "Content-Security-Policy" ).Single();
    string nonce = Regex.Match( policy, "^script-src 'nonce-(.+)'$" ).Groups[1].Value;
    Assert.NotEqual( "", nonce );
    // Both scripts of form a carry the nonce that the header announces.
    Assert.Equal( 2, Regex.Matches( b.Form( "a" ), "<script type=.text/javascript. nonce=\"" + Regex.Escape( nonce ) + "\">" ).Count );
    Assert.Contains( "document.getElementById(\"actionButton\")", b.Form( "a" ) );
    Assert.Contains( "doPostBack_a( 'a', actionAndParams);", b.Form( "a" ) );
    // Select handlers become listeners, once each, and an empty one none.
    var listeners = Regex.Matches( b.Form( "a" ), "function (doEvent_\\w+)\\(event\\)" ).Select( m => m.Groups[1].Value );
    // Sorted, since the listeners' order is not checked; RegisterControlJSEvent keeps one handler
    // per event name on a control.
    Assert.Equal( new[] { "doEvent_onchange_Color", "doEvent_onchange_Group", "doEvent_onclick_Group" }, listeners.Order() );
    // Handlers become listeners instead of inline attributes, which a nonce-based script policy
    // would block.
    Assert.DoesNotContain( "onchange=", b.Form( "a" ) );
  }

  [Theory]
  [InlineData( "t/NotShop.aspx", "Shop.Form musi byt umisten na strance dedici ze ShopBasePage." )]
  [InlineData( "t/Validator.aspx", "Pouziti serverovych prvku s validatory neni v Shop.Form povoleno." )]
  public void MisplacedFormsAndValidatorsEndTheRequest( string page, string message ) {
    var b = site.NewBrowser();
    b.Get( page );
    // Each case ends the request with status 500 and the message in the body.
    Assert.Equal( HttpStatusCode.InternalServerError, b.Response.StatusCode );
    Assert.Contains( message, b.Html );
  }

  [Fact]
  public void OrderingFormKeepsTheListsOtherParameters() {
    var b = site.NewBrowser();
    b.Get( "Default.aspx?Category=5&Page=2&Ordering=price" );
    string form = b.Form( "ordering" );
    // The action is the request path alone; the query parameters travel as hidden fields instead,
    // less Ordering here.
    Assert.Equal( "/Default.aspx", Browser.Attribute( form, "action" ) );
    var fields = Browser.Fields( form );
    Assert.Equal( "5", fields["Category"] );
    Assert.Equal( "2", fields["Page"] );
    Assert.False( fields.ContainsKey( "Ordering" ) );
    // Posting a new ordering keeps them, and no field of the form itself comes back as a parameter.
    b.Submit( "ordering", "Ordering", "name" );
    form = b.Form( "ordering" );
    // Ordinal order puts uppercase names before the underscore; Shop.Form and __VIEWSTATE are
    // skipped when the query is copied, so each appears once.
    Assert.Equal( new[] { "Category", "Page", "Shop.Form", "__VIEWSTATE" }, Browser.Fields( form ).Keys.Order( System.StringComparer.Ordinal ) );
    Assert.Single( Regex.Matches( form, "__VIEWSTATE" ) );
    Assert.Contains( "<option selected=\"selected\" value=\"name\">", form );
  }

  [Theory]
  [InlineData( "", "name" )]
  [InlineData( "?Ordering=PRICE", "price" )]
  [InlineData( "?Ordering=nothing", null )]
  public void PostedValueWinsOverTheDefault( string query, string selected ) {
    var b = site.NewBrowser();
    b.Get( query );
    var options = Regex.Matches( b.Form( "ordering" ), "<option selected=\"selected\" value=\"(\\w+)\"" );
    // No query selects the default, the posted value matches an option regardless of case, and an
    // unknown value selects none, so SingleOrDefault gives null.
    Assert.Equal( selected, options.Select( m => m.Groups[1].Value ).SingleOrDefault() );
  }
}
