/*
 * Checks the shop's account lists, group lists and select boxes on a live site by fetching pages
 * and reading the rendered HTML with regular expressions. Items returns the li texts of one ul by
 * id. Choice reduces a select to its option values and stars the selected ones, or falls back to
 * the text after the label. The postback tests reuse one browser, so each assertion depends on the
 * state left by the previous post.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The lists of accounts and groups, and the selects over the shop's data.</summary>
public class ListTests : IClassFixture<Site> {
  /// <summary>
  /// One instance is shared by all tests in this class, so the site process starts only once for
  /// them.
  /// </summary>
  readonly Site site;

  public ListTests( Site site ) {
    this.site = site;
  }

  static string[] Items( string html, string id ) {
    // The lazy, Singleline match lets the list span lines and stops at the first closing ul; an
    // unknown id yields an empty string and so an empty array.
    string list = Regex.Match( html, "<ul id=\"" + id + "\">(.*?)</ul>", RegexOptions.Singleline ).Groups[1].Value;
    // No Singleline here, so an item whose text spans a line break is not found.
    return Regex.Matches( list, "<li>(.*?)</li>" ).Select( m => m.Groups[1].Value ).ToArray();
  }

  /// <summary>A select's options as value, with a star when selected; or its text when it is no select.</summary>
  static string Choice( string html, string label ) {
    var select = Regex.Match( html, label + ": <select [^>]*>(.*?)</select>", RegexOptions.Singleline );
    // Without a select, this takes the text up to the newline after the label; an empty string
    // results when the label is absent too.
    if ( !select.Success ) return Regex.Match( html, label + ": (.*?)\n" ).Groups[1].Value.Trim();
    // The selected attribute must come before value, and only word-character values match; for
    // example, options g1 and g2 with g2 selected give "g1 g2*".
    return string.Join( " ", Regex.Matches( select.Groups[1].Value, "<option (selected=\"selected\" )?value=\"(\\w+)\"" )
      .Select( m => m.Groups[2].Value + ( m.Groups[1].Success ? "*" : "" ) ) );
  }

  [Fact]
  public void AccountListsRepeatTheirContentForEachAccount() {
    string html = site.NewBrowser().Get( "" );
    Assert.Equal( new[] { "Anna Novak", "Petr Dvorak", "Jana Svoboda" }, Items( html, "CustomerList" ) );
    Assert.Equal( new[] { "Petr Dvorak" }, Items( html, "NotDealers" ) );
    Assert.Equal( new[] { "Svoboda Tools" }, Items( html, "DealerList" ) );
  }

  [Fact]
  public void TheSignedInAccountsGroups() {
    Assert.Empty( Items( site.NewBrowser().Get( "" ), "AccountInGroupsList" ) );
    Assert.Equal( new[] { "Retail", "Newsletter" }, Items( site.SignIn( "anna@example.com" ).Html, "AccountInGroupsList" ) );
  }

  [Fact]
  public void GroupSelectKeepsAPostedChoiceAcrossPostBacks() {
    var b = site.SignIn( "anna@example.com" );
    Assert.Contains( "<select name=\"Group\" id=\"Group\" multiple=\"multiple\">", b.Html );
    Assert.Equal( "g1 g2*", Choice( b.Html, "Group" ) );
    b.Submit( "choices", "Group", "g1" );
    Assert.Equal( "g1* g2", Choice( b.Html, "Group" ) );
    // The cart form posts its hidden fields and the event target, but no Group value, so g1 still
    // starred shows that the choice outlives another form's postback.
    b.Submit( "cart", "__EVENTTARGET", "buy" );
    Assert.Equal( "g1* g2", Choice( b.Html, "Group" ) );
  }

  [Fact]
  public void PostBackRulesOfTheSelectedIndex() {
    var b = site.NewBrowser();
    // This Get must come first, because Submit reads the form from the HTML of the last response.
    b.Get( "" );
    Assert.Equal( "g1* g2", Choice( b.Html, "Group" ) );
    // Nothing selected yet (-1): the posted value is taken.
    b.Submit( "choices", "Group", "g2" );
    Assert.Equal( "g1 g2*", Choice( b.Html, "Group" ) );
    // A value that matches no option leaves the stored index.
    b.Submit( "choices", "Group", "none" );
    Assert.Equal( "g1 g2*", Choice( b.Html, "Group" ) );
  }

  [Fact]
  public void CoupledSelectNarrowsToTheChosenValues() {
    var b = site.NewBrowser();
    b.Get( "" );
    Assert.Equal( ( "Red Blue Green", "S M L XL" ), ( Choice( b.Html, "Color" ), Choice( b.Html, "Size" ) ) );
    // Posting both fields at once shows the Size options narrowed to those allowed for Red.
    b.Submit( "choices", "Color", "Red", "Size", "M" );
    Assert.Equal( ( "Red* Blue Green", "S M*" ), ( Choice( b.Html, "Color" ), Choice( b.Html, "Size" ) ) );
    b.Submit( "choices", "Color", "Green" );
    Assert.Equal( "XL", Choice( b.Html, "Size" ) );
    b.Submit( "choices", "Color", "Purple" );
    Assert.Equal( "", Choice( b.Html, "Size" ) );
  }
}
