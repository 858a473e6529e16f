/*
 * Drives the four GetHtml overloads against a local Peer and checks the text they return. The
 * cases are: a gzip-packed reply comes back unpacked; a charset in a meta tag decides the decoding
 * over the Content-Type one; an unusable charset yields an empty string from one overload and the
 * error message from GetHtml(url); the endUrl overload reports where a redirect ended; and the
 * by-ref overload appends reply cookies to the caller's string. Most expectations are Echo's
 * "method|cookie|body|length" record, so each assertion reads what the server actually received.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

/// <summary>Fetch a page with gzip and charset detection (the four GetHtml overloads).</summary>
public class GetHtmlTests : FreshSession
{
    /// <summary>
    /// Builds a Peer whose every reply carries the given Content-Type and the page encoded with the
    /// named encoding, so a test sets what the header claims and which bytes arrive separately.
    /// </summary>
    static Peer Serving(string contentType, string page, string encoding)
    {
        return new Peer(c =>
        {
            c.Response.ContentType = contentType;
            Peer.Send(c, Encoding.GetEncoding(encoding).GetBytes(page));
        });
    }

    [Fact]
    public void GetHtml_unpacks_gzip_and_sends_the_cookie_string_as_given()
    {
        using (Peer peer = new Peer(c =>
        {
            MemoryStream packed = new MemoryStream();
            using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress))
            {
                byte[] page = Encoding.UTF8.GetBytes(Peer.Echo(c));
                gzip.Write(page, 0, page.Length);
            }
            // This header is the only sign that the body is compressed, so the page reads
            // correctly only if GetHtml unpacks it.
            c.Response.AppendHeader("Content-Encoding", "gzip");
            // ToArray runs after the gzip using block has closed, so the compressed stream's final
            // block is already in packed.
            Peer.Send(c, packed.ToArray());
        }))
        {
            // The expected text is Echo's record after unpacking: a GET, the cookie string exactly
            // as passed with nothing added, an empty body and length 0.
            Assert.Equal("GET|x=1;y||0", HttpHelper.GetHtml(peer.Url, "x=1;y"));
        }
    }

    /// <summary>
    /// The page bytes are gbk in every row. Row 1's header says utf-8 while its meta says gbk. Row
    /// 2 has no header charset and names iso-8859-1 in the http-equiv form. Row 3 names gbk only in
    /// the header. Equality with the source text holds only when the bytes were decoded as gbk.
    /// </summary>
    [Theory]
    [InlineData("text/html; charset=utf-8", "<meta charset=\"gbk\">中文", "gbk")]
    [InlineData("text/html", "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\">中文", "gbk")]
    [InlineData("text/html; charset=gbk", "<p>中文</p>", "gbk")]
    public void The_meta_charset_wins_over_the_HTTP_charset(string contentType, string page, string encoding)
    {
        using (Peer peer = Serving(contentType, page, encoding))
        {
            Assert.Equal(page, HttpHelper.GetHtml(peer.Url, ""));
        }
    }

    [Fact]
    public void An_unknown_charset_gives_an_empty_string_and_GetHtml_url_gives_the_message()
    {
        using (Peer peer = Serving("text/html", "<meta charset=\"no-such-set\">", "utf-8"))
        {
            Assert.Equal("", HttpHelper.GetHtml(peer.Url, ""));
            // The expected message is taken from Encoding.GetEncoding itself, so the check does
            // not depend on the runtime's wording.
            string message = Assert.ThrowsAny<System.ArgumentException>(() => Encoding.GetEncoding("no-such-set")).Message;
            Assert.Equal(message, HttpHelper.GetHtml(peer.Url));
        }
    }

    [Fact]
    public void GetHtml_with_endUrl_reports_the_address_reached_and_the_requested_one_on_error()
    {
        using (Peer peer = new Peer(c =>
        {
            // Any path but /b is answered with a redirect to /b on the same authority, so a
            // request for /a ends at /b.
            if (c.Request.Url.AbsolutePath == "/b") { Peer.Send(c, Peer.Echo(c)); return; }
            c.Response.Redirect(c.Request.Url.GetLeftPart(System.UriPartial.Authority) + "/b");
        }))
        {
            string endUrl;
            // Echo at /b still shows the cookie s=1, so the cookie is sent again on the request
            // that follows the redirect.
            Assert.Equal("GET|s=1||0", HttpHelper.GetHtml(peer.Url + "a", "s=1", out endUrl));
            Assert.Equal(peer.Url + "b", endUrl);
            string closed = Peer.ClosedUrl();
            // A refused connection gives a non-empty error text, and endUrl falls back to the
            // address that was requested.
            Assert.NotEqual("", HttpHelper.GetHtml(closed, null, out endUrl));
            Assert.Equal(closed, endUrl);
        }
    }

    [Fact]
    public void GetHtml_by_ref_appends_the_reply_cookies_to_the_callers_string()
    {
        using (Peer peer = new Peer(c =>
        {
            // Only the root path sets cookies, so the later request to /none covers a reply with
            // no Set-Cookie.
            if (c.Request.Url.AbsolutePath == "/")
            {
                c.Response.AppendHeader("Set-Cookie", "h=5; path=/");
                c.Response.AppendHeader("Set-Cookie", "h2=6; expires=Wed, 01 Jan 2031 00:00:00 GMT; path=/");
            }
            Peer.Send(c, Peer.Echo(c));
        }))
        {
            string cookie = "h0=1";
            Assert.Equal("GET|h0=1||0", HttpHelper.GetHtml(peer.Url, ref cookie));
            // Each reply cookie is appended as name=value plus "; " straight after h0=1 with no
            // separator; the path and expires attributes are dropped.
            Assert.Equal("h0=1h=5; h2=6; ", cookie);
            // A reply that sets no cookie still gives its page and leaves the string alone.
            Assert.StartsWith("GET|h0=1h=5; h2=6;", HttpHelper.GetHtml(peer.Url + "none", ref cookie));
            Assert.Equal("h0=1h=5; h2=6; ", cookie);
        }
    }
}
