/*
 * Checks image downloads against a Peer that serves a 3×2 PNG and also sets a pic cookie and a
 * getqqsession header. HttpPicture returns the decoded image and stores the Set-Cookie value in
 * KnsPicCooke, which a later HttpGet to another server sends. The by-ref overload leaves the
 * getqqsession value in the caller's string. All three overloads give null when the connection is
 * refused.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

/// <summary>Download an image (HttpPicture, RalriTecPicture).</summary>
public class PictureTests : FreshSession
{
    static void SendPng(System.Net.HttpListenerContext c)
    {
        using (Bitmap bitmap = new Bitmap(3, 2))
        using (MemoryStream png = new MemoryStream())
        {
            bitmap.Save(png, ImageFormat.Png);
            c.Response.ContentType = "image/png";
            // Two separate headers let each test tell which one an overload keeps.
            c.Response.AppendHeader("Set-Cookie", "pic=9; path=/");
            c.Response.AppendHeader("getqqsession", "qs=5");
            Peer.Send(c, png.ToArray());
        }
    }

    [Fact]
    public void HttpPicture_returns_the_image_and_later_calls_send_its_cookie()
    {
        using (Peer peer = new Peer(SendPng))
        using (Peer echo = new Peer())
        {
            Image image = HttpHelper.HttpPicture(peer.Url);
            Assert.Equal(new Size(3, 2), image.Size);
            // KnsPicCooke holds the whole Set-Cookie value with its path attribute, unlike the
            // trimmed entries in RalriTecCookie.
            Assert.Equal("pic=9; path=/", HttpHelper.KnsPicCooke);
            // The echo peer never sets cookies, so the cookie it receives can only have come from
            // KnsPicCooke.
            Assert.Equal("GET|pic=9; path=/||0", HttpHelper.HttpGet(echo.Url));
        }
    }

    [Fact]
    public void HttpPicture_by_ref_leaves_the_getqqsession_header_in_cookie()
    {
        using (Peer peer = new Peer(SendPng))
        {
            string cookie = "a=1";
            Assert.NotNull(HttpHelper.HttpPicture(peer.Url, ref cookie));
            // The caller's a=1 is replaced by the header value, not appended to.
            Assert.Equal("qs=5", cookie);
        }
    }

    [Fact]
    public void HttpPicture_gives_null_for_a_failed_download()
    {
        Assert.Null(HttpHelper.HttpPicture(Peer.ClosedUrl()));
        Assert.Null(HttpHelper.HttpPicture(Peer.ClosedUrl(), "a=1"));
        string cookie = "a=1";
        Assert.Null(HttpHelper.HttpPicture(Peer.ClosedUrl(), ref cookie));
    }
}
