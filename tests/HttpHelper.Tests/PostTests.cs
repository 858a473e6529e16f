/*
 * Checks POST calls against a Peer. The form body goes out as UTF-8 with its byte count as
 * Content-Length, and reply cookies join RalriTecCookie. The by-ref overload sends the caller's
 * cookie joined with KnsPicCooke. With RalriTecHttpBool false, a 302 is followed by a GET with no
 * body, and a 403 reply yields text naming the status.
 */
using Xunit;

/// <summary>POST form data (HttpPost, HttpPostHasEncoding, RalriTecPost).</summary>
public class PostTests : FreshSession
{
    [Fact]
    public void HttpPost_sends_the_body_as_UTF8_with_its_byte_count_and_keeps_reply_cookies()
    {
        using (Peer peer = new Peer(c => { c.Response.AppendHeader("Set-Cookie", "sid=7; path=/"); Peer.Send(c, Peer.Echo(c)); }))
        {
            // é takes two bytes in UTF-8, so "a=é" is 4 bytes, the Content-Length that Echo
            // reports, and not its 3 characters.
            Assert.Equal("POST||a=é|4", HttpHelper.HttpPost(peer.Url, "a=é"));
            Assert.Equal("sid=7; ", HttpHelper.RalriTecCookie);
        }
    }

    [Fact]
    public void HttpPost_by_ref_leaves_the_picture_cookie_suffix_in_the_callers_variable()
    {
        using (Peer peer = new Peer())
        {
            HttpHelper.KnsPicCooke = "p=9";
            string cookie = "a=1";
            // The request carries "a=1; p=9", while the caller's variable afterwards holds
            // "a=1;p=9" with no space.
            Assert.Equal("POST|a=1; p=9|x=1|3", HttpHelper.HttpPost(peer.Url, "x=1", ref cookie));
            Assert.Equal("a=1;p=9", cookie);
        }
    }

    [Fact]
    public void Without_auto_redirect_a_relative_Location_is_fetched_with_GET()
    {
        using (Peer peer = new Peer(c =>
        {
            if (c.Request.Url.AbsolutePath == "/to") { Peer.Send(c, Peer.Echo(c)); return; }
            c.Response.StatusCode = 302;
            c.Response.AppendHeader("Location", "/to");
        }))
        {
            HttpHelper.RalriTecHttpBool = false;
            // Echo at /to reports a GET with no cookie, an empty body and length 0, so neither the
            // POST method nor the form data reach the redirect target.
            Assert.Equal("GET|||0", HttpHelper.HttpPost(peer.Url + "from", "x=1"));
        }
    }

    [Fact]
    public void A_server_error_returns_the_exception_message()
    {
        using (Peer peer = new Peer(c => c.Response.StatusCode = 403))
        {
            // Only the status number is checked, because the rest of the message text comes from
            // the framework.
            Assert.Contains("403", HttpHelper.HttpPostHasEncoding(peer.Url, "x=1", "gbk"));
        }
    }
}
