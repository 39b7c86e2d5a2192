/*
 * Runs start.sh under bash on two free loopback ports with the tests' app mounted as an extra app.
 * It polls the root until it answers OK, then copies a module assembly and the shop data file into
 * that app. Each Browser keeps its own cookies and its last response, so form posts can be
 * chained. Parallel test runs are off, so tests that share the one site process run one after
 * another.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>The shop site started by ../start.sh on free loopback ports, with app/ served at /t/.</summary>
public sealed class Site : IDisposable {
  readonly Process process;
  public readonly string Root;

  public Site() {
    // Going four levels up from an output folder such as tests/bin/Debug/<framework>/ reaches the
    // repository root, where start.sh and site/ are looked for.
    string repo = Path.GetFullPath( Path.Combine( AppContext.BaseDirectory, "../../../.." ) );
    Root = "http://127.0.0.1:" + FreePort() + "/";
    var start = new ProcessStartInfo( "bash", Path.Combine( repo, "start.sh" ) ) { RedirectStandardOutput = true, RedirectStandardError = true };
    start.Environment["PORT"] = new Uri( Root ).Port.ToString();
    start.Environment["FCGI_PORT"] = FreePort().ToString();
    // The value maps the virtual path /t to the tests/app folder.
    start.Environment["EXTRA_APPS"] = "/t:" + Path.Combine( repo, "tests/app" );
    process = Process.Start( start );
    // The empty handlers, together with the asynchronous reads, drain the redirected pipes so the
    // child never stalls on a full buffer.
    process.OutputDataReceived += ( s, e ) => { };
    process.ErrorDataReceived += ( s, e ) => { };
    process.BeginOutputReadLine();
    process.BeginErrorReadLine();
    using var client = new HttpClient();
    for ( int i = 0; ; i++ ) {
      try {
        // Result wraps a connection failure in an AggregateException.
        if ( client.GetAsync( Root ).Result.StatusCode == HttpStatusCode.OK ) break;
      }
      catch ( AggregateException ) when ( i < 300 && !process.HasExited ) {
      }
      Thread.Sleep( 1000 );
    }
    Directory.CreateDirectory( Path.Combine( repo, "tests/app/bin" ) );
    Directory.CreateDirectory( Path.Combine( repo, "tests/app/App_Data" ) );
    // Overwriting replaces copies left behind by an earlier run.
    File.Copy( Path.Combine( repo, "site/bin/Quaretix.InShop.Modules.dll" ), Path.Combine( repo, "tests/app/bin/Quaretix.InShop.Modules.dll" ), true );
    File.Copy( Path.Combine( repo, "site/App_Data/shop.xml" ), Path.Combine( repo, "tests/app/App_Data/shop.xml" ), true );
  }

  static int FreePort() {
    // Port 0 makes the system choose a free port, which is released again when the listener stops.
    var listener = new TcpListener( IPAddress.Loopback, 0 );
    listener.Start();
    int port = ( (IPEndPoint)listener.LocalEndpoint ).Port;
    listener.Stop();
    return port;
  }

  public void Dispose() {
    // Killing the whole tree also ends the servers that the bash script started.
    process.Kill( true );
  }

  /// <summary>A browser signed in at the sign-in stand-in and sent back to the site.</summary>
  public Browser SignIn( string login ) {
    var b = NewBrowser();
    // The return address tells the sign-in page where to send the browser after the login form is
    // posted.
    b.Get( "openid/Default.aspx?openid.return_to=" + WebUtility.UrlEncode( Root ) );
    b.Submit( "login", "login", login );
    return b;
  }

  /// <summary>A browser of its own: cookies kept, redirects followed.</summary>
  public Browser NewBrowser() {
    return new Browser( Root );
  }
}

/// <summary>
/// Stateful HTTP client for tests; Submit and Form work on the HTML of the last Get or post.
/// </summary>
public class Browser {
  readonly HttpClient client;
  public HttpResponseMessage Response;
  public string Html;

  public Browser( string root ) {
    // The cookie container keeps the session across requests, and redirects are followed by
    // default, so Response holds the final page.
    client = new HttpClient( new HttpClientHandler { CookieContainer = new CookieContainer() } ) { BaseAddress = new Uri( root ) };
  }

  public string Get( string url ) {
    return Read( client.GetAsync( url ).Result );
  }

  /// <summary>Posts the form's fields (hidden ones and those given) to its action.</summary>
  public string Submit( string formId, params string[] fields ) {
    var values = Fields( Form( formId ) );
    // Arguments come in name-value pairs, and a given name overrides a hidden field of the same
    // name.
    for ( int i = 0; i < fields.Length; i += 2 ) values[fields[i]] = fields[i + 1];
    string action = WebUtility.HtmlDecode( Attribute( Form( formId ), "action" ) );
    // An empty action posts back to the URL of the last request.
    if ( action == "" ) action = Response.RequestMessage.RequestUri.ToString();
    var content = new FormUrlEncodedContent( values );
    // A GET form sends the encoded fields as the query string instead.
    if ( Attribute( Form( formId ), "method" ) == "get" ) return Get( action + "?" + content.ReadAsStringAsync().Result );
    return Read( client.PostAsync( action, content ).Result );
  }

  string Read( HttpResponseMessage response ) {
    Response = response;
    return Html = response.Content.ReadAsStringAsync().Result;
  }

  public string Form( string id ) {
    // The id must be the first attribute after the form tag's name.
    var m = Regex.Match( Html, "<form id=\"" + id + "\".*?</form>", RegexOptions.Singleline );
    Assert.True( m.Success, "no form " + id + " in " + Html );
    return m.Value;
  }

  public static Dictionary<string, string> Fields( string html ) {
    // Duplicate hidden names keep the first value.
    return Regex.Matches( html, "<input [^>]*type=['\"]hidden['\"][^>]*>" ).GroupBy( m => Attribute( m.Value, "name" ) )
      .ToDictionary( g => g.Key, g => WebUtility.HtmlDecode( Attribute( g.First().Value, "value" ) ) );
  }

  public static string Attribute( string html, string name ) {
    // The backreference closes on the same quote that opened the value; for example, "
    // action='/a'" gives /a, and an absent attribute gives an empty string.
    return Regex.Match( html, " " + name + "=(['\"])(.*?)\\1" ).Groups[2].Value;
  }
}
