/*
 * Checks the text-returning GET calls against a local Peer. It covers how the static
 * RalriTecCookie string is sent and grown, how a cookie passed by value is used, decoding with a
 * named encoding, following a Location header with a second request when RalriTecHttpBool is
 * false, and what a refused connection returns.
 */
using System;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>GET a page as text (HttpGet, HttpGetHasEncoding, RalriTecGet).</summary>
public class GetTests : FreshSession
{
    [Fact]
    public void HttpGet_sends_the_session_cookie_and_appends_each_reply_cookie()
    {
        using (Peer peer = new Peer(c => { c.Response.AppendHeader("Set-Cookie", "sid=7; path=/"); Peer.Send(c, Peer.Echo(c)); }))
        {
            HttpHelper.RalriTecCookie = "a=1; ";
            // Echo shows the Cookie header as a=1, without the trailing "; " of the session
            // string.
            Assert.Equal("GET|a=1||0", HttpHelper.HttpGet(peer.Url));
            // The reply's sid=7 is appended as "sid=7; " with its path attribute dropped.
            Assert.Equal("a=1; sid=7; ", HttpHelper.RalriTecCookie);
            // Nothing removes entries, so the same cookie set again appears twice.
            Assert.Equal("GET|a=1; sid=7||0", HttpHelper.HttpGet(peer.Url));
            Assert.Equal("a=1; sid=7; sid=7; ", HttpHelper.RalriTecCookie);
        }
    }

    [Fact]
    public void HttpGet_with_a_cookie_by_value_sends_it_and_keeps_reply_cookies_in_the_session()
    {
        using (Peer peer = new Peer(c => { c.Response.AppendHeader("Set-Cookie", "sid=7"); Peer.Send(c, Peer.Echo(c)); }))
        {
            string cookie = "b=2";
            // The by-value string is sent but left unchanged; the reply cookie goes into the
            // static session string instead, which FreshSession emptied.
            Assert.Equal("GET|b=2||0", HttpHelper.HttpGet(peer.Url, cookie));
            Assert.Equal("b=2", cookie);
            Assert.Equal("sid=7; ", HttpHelper.RalriTecCookie);
        }
    }

    [Fact]
    public void HttpGetHasEncoding_decodes_the_body_with_the_named_encoding()
    {
        // The peer sends gbk bytes with no charset in any header, so only the encoding named in
        // the call can give back the text.
        using (Peer peer = new Peer(c => Peer.Send(c, Encoding.GetEncoding("gbk").GetBytes("中文"))))
        {
            Assert.Equal("中文", HttpHelper.HttpGetHasEncoding(peer.Url, "gbk"));
        }
    }

    [Fact]
    public void Without_auto_redirect_a_Location_header_is_followed_by_a_second_GET()
    {
        using (Peer peer = new Peer(c =>
        {
            if (c.Request.Url.AbsolutePath == "/to") { Peer.Send(c, "arrived"); return; }
            c.Response.StatusCode = 302;
            // /from gets an absolute Location and any other path gets the relative "/to", so both
            // forms of the header are exercised.
            c.Response.AppendHeader("Location", c.Request.Url.AbsolutePath == "/from" ? c.Request.Url.GetLeftPart(UriPartial.Authority) + "/to" : "/to");
        }))
        {
            HttpHelper.RalriTecHttpBool = false;
            Assert.Equal("arrived", HttpHelper.HttpGet(peer.Url + "from"));
            // Two requests: the 302 from /from and the GET of /to.
            Assert.Equal(2, peer.Requests);
            // A relative Location is taken against the address that answered.
            Assert.Equal("arrived", HttpHelper.HttpGet(peer.Url + "relative"));
        }
    }

    [Fact]
    public void A_refused_connection_returns_the_exception_message()
    {
        string url = Peer.ClosedUrl();
        // The expected message comes from a plain WebRequest to the same closed address, so
        // HttpGet must return the WebException's message unchanged.
        string message = Assert.Throws<System.Net.WebException>(() => System.Net.WebRequest.Create(url).GetResponse()).Message;
        Assert.Equal(message, HttpHelper.HttpGet(url));
    }
}
