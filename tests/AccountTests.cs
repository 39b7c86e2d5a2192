/*
 * Drives the site through a browser to check the account tags: signing in through the OpenID
 * provider page, what each account tag writes for the anonymous user and for signed-in accounts,
 * and how a tag's failure is reported. Every check reads a tag's output from the span whose id is
 * the tag name.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Sign-in through the provider stand-in and the account tags.</summary>
public class AccountTests : IClassFixture<Site> {
  readonly Site site;

  public AccountTests( Site site ) {
    this.site = site;
  }

  /// <summary>
  /// Returns the text inside the span with that id, with whitespace runs collapsed to one space; a
  /// missing span gives the empty string, because a failed match's group value is empty.
  /// </summary>
  static string Span( string html, string id ) {
    return Regex.Replace( Regex.Match( html, "id=\"" + id + "\">(.*?)</span>", RegexOptions.Singleline ).Groups[1].Value, "\\s+", " " );
  }

  [Fact]
  public void SignInThroughTheProviderReturnsToThePageSignedIn() {
    var b = site.NewBrowser();
    b.Get( "" );
    // For the anonymous user UserName is null, which the tag writes as nothing.
    Assert.Equal( "", Span( b.Html, "GetUserName" ) );
    Assert.Equal( "True", Span( b.Html, "IsAnonymousUser" ) );
    // The href attribute holds the link HTML-encoded, so it is decoded before use.
    string url = WebUtility.HtmlDecode( Regex.Match( b.Html, "id=\"signIn\" href=\"([^\"]*)\"" ).Groups[1].Value );
    // The server encodes the return address with HttpUtility and the test with WebUtility, which
    // differ in the case of hex escapes, so the comparison ignores case.
    Assert.Equal( site.Root + "openid/Default.aspx?openid.mode=checkid_setup&openid.return_to=" + WebUtility.UrlEncode( site.Root + "Default.aspx" ), url, true );
    b.Get( url );
    b.Submit( "login", "login", "anna@example.com" );
    Assert.Equal( site.Root + "Default.aspx", b.Response.RequestMessage.RequestUri.ToString() );
    Assert.Equal( "anna@example.com", Span( b.Html, "GetUserName" ) );
    Assert.Equal( "False", Span( b.Html, "IsAnonymousUser" ) );
  }

  [Fact]
  public void TheSignedInAccountsData() {
    var html = site.NewBrowser().Get( "" );
    // With no matching address row the address fields write nothing, leaving only the separator
    // text inside the span.
    Assert.Equal( ( "", "", ", ", "False" ), ( Span( html, "GetFirm" ), Span( html, "GetSubject" ), Span( html, "GetAddress" ), Span( html, "IsRegistrationFinished" ) ) );
    html = site.SignIn( "anna@example.com" ).Html;
    Assert.Equal( ( "Novak Trading", "CZ12345678", "Depot Road 5, Praha", "True" ), ( Span( html, "GetFirm" ), Span( html, "GetSubject" ), Span( html, "GetAddress" ), Span( html, "IsRegistrationFinished" ) ) );
    html = site.SignIn( "petr@example.com" ).Html;
    Assert.Equal( ( "", "Petr Dvorak", ", ", "False" ), ( Span( html, "GetFirm" ), Span( html, "GetSubject" ), Span( html, "GetAddress" ), Span( html, "IsRegistrationFinished" ) ) );
  }

  [Fact]
  public void LoginExistsAndShortName() {
    var html = site.NewBrowser().Get( "" );
    Assert.Equal( "True", Span( html, "LoginExists" ) );
    Assert.Equal( "anna", Span( html, "LoginShortName" ) );
    // Without Username the tag writes nothing and the error is kept.
    html = site.NewBrowser().Get( "t/Mistake.aspx" );
    Assert.Equal( "", Span( html, "LoginExists" ) );
    // The required-attribute check throws, Render catches it into LastError and writes nothing for
    // the tag.
    Assert.Equal( "The attribute Username is required.", Span( html, "lastError" ) );
  }

  [Fact]
  public void NewUserNameAndPasswordRequestUrl() {
    var html = site.NewBrowser().Get( "" );
    // The result is user2 only if user1 is taken and user2 is free, since the search counts up
    // from 1.
    Assert.Equal( "user2", Span( html, "GetNewUserName" ) );
    Assert.Equal( site.Root + "NewPassword.aspx", Span( html, "GetNewPasswordRequestUrl" ) );
  }
}
