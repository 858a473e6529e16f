/*
 * Sends HTTP GET and POST requests and image downloads through HttpWebRequest, and returns the
 * replies as text, images or streams. Most public overloads are thin wrappers that build a cookie
 * string and call RalriTecGet, RalriTecPost or RalriTecPicture. The wrappers take the cookie
 * string from the caller or from the static session cookie, add the picture cookie, and pass the
 * URL as its own referer, no proxy, and the static timeout and redirect settings. The core methods
 * append every response cookie to the static RalriTecCookie, so later default calls resend it,
 * while RalriTecPicture replaces KnsPicCooke, which every wrapper then adds. The GetHtml overloads
 * follow their own path: a raw Cookie header, gzip unpacking through GetMemoryStream, and charset
 * detection from the page. Failures are caught and come back as the exception message, an empty
 * string or null rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading;

internal class HttpHelper
{
    /// <summary>
    /// Session cookie string shared by all callers, made of "name=value; " pairs that RalriTecGet
    /// and RalriTecPost append after every response. The overloads without a cookie argument send
    /// it, and GetHtml(url) sends it as a raw header when it is non-empty. Nothing here removes
    /// entries, so a cookie set twice appears twice.
    /// </summary>
    public static string RalriTecCookie = string.Empty;
    /// <summary>
    /// Raw Set-Cookie header of the last download made by RalriTecPicture, or null when that
    /// response set none. Every HttpGet, HttpPost and HasEncoding wrapper appends it after a ";"
    /// when it is non-empty.
    /// </summary>
    public static string KnsPicCooke = string.Empty;
    /// <summary>
    /// Default request timeout for the wrappers, in milliseconds as HttpWebRequest.Timeout takes
    /// it, so 300000 is five minutes.
    /// </summary>
    public static int RalriTecHttpTimeOut = 300000;
    /// <summary>
    /// Passed to the core methods as the auto-redirect flag. When it is false, RalriTecGet and
    /// RalriTecPost follow a Location header themselves through HttpGet.
    /// </summary>
    public static bool RalriTecHttpBool = true;
    static WebClient webClient = new WebClient();

    /// <summary>
    /// Performs one GET and returns the body decoded with encoding[0], or with UTF-8 when no
    /// encoding is given. Cookies is a ";"-separated list registered against the Referer address,
    /// which must therefore be an absolute URI. Proxy "" means a direct connection, and
    /// RalriTecTime is in milliseconds. Any exception, such as a null Cookies or a relative
    /// Referer, lands in the catch, and its message is returned in place of the page.
    /// </summary>
    public static string RalriTecGet(String RalriTecUrl, string Cookies, ref string ralriTecCookie
        , string Proxy, string Referer, int RalriTecTime, bool RalriTecBool, params string[] encoding)
    {
        try
        {
            // A fresh container per call, so only the cookies in the Cookies string go out with
            // this request.
            CookieContainer CookieA = new CookieContainer();
            System.Net.HttpWebRequest Http = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(RalriTecUrl);
            if (Proxy != "")
            {
                Http.Proxy = new System.Net.WebProxy(Proxy, true);
            }
            Uri u = new Uri(Referer);
            // For example, "a=1; b=2" splits into "a=1" and " b=2", and each piece is set as a
            // cookie for the Referer host.
            string[] cookiesArr = Regex.Split(Cookies, ";");
            foreach (string cookieStr in cookiesArr)
            {
                CookieA.SetCookies(u, cookieStr.ToString());
            }
            Http.Timeout = RalriTecTime;
            Http.AllowAutoRedirect = RalriTecBool;
            // With auto-redirect on, at most five hops are followed; one more makes GetResponse
            // throw into the catch.
            Http.MaximumAutomaticRedirections = 5;
            Http.ContentType = "application/x-www-form-urlencoded";
            Http.UserAgent = "Mozilla/5.0 (SymbianOS/9.1; U; en-us) AppleWebKit/413 (KHTML, like Gecko) Safari/413";
            Http.Referer = Referer;
            Http.ServicePoint.ConnectionLimit = 300;
            Http.Credentials = CredentialCache.DefaultCredentials;
            Http.ServicePoint.ConnectionLimit = int.MaxValue;
            Http.CookieContainer = CookieA;
            Http.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
            Http.Method = "GET";
            Http.ServicePoint.Expect100Continue = false;
            System.Net.HttpWebResponse HttpWResp = (System.Net.HttpWebResponse)Http.GetResponse();
            Http.KeepAlive = true;
            // Only the first params entry is used for decoding; any further entries are ignored.
            StreamReader sr = new StreamReader(HttpWResp.GetResponseStream(), Encoding.GetEncoding((encoding != null && encoding.Length > 0) ? encoding[0] : "utf-8"));

            string RightPage = sr.ReadToEnd();
            Http.Abort();
            HttpWResp.Close();

            // Each response cookie is added as "name=value; ", so a reply setting sid=7 adds
            // "sid=7; " to the shared string. The whole shared string, not just this reply's
            // cookies, is then handed back through ralriTecCookie.
            foreach (Cookie responseCookie in HttpWResp.Cookies)
            {
                RalriTecCookie += responseCookie.Name + "=" + responseCookie.Value + "; ";
            }
            ralriTecCookie = RalriTecCookie;

            // With auto-redirect off, a Location header is followed once by a separate GET through
            // HttpGet. That GET uses the returned cookie string and the global redirect flag, and
            // its body replaces this response's body.
            if (RalriTecBool == false)
            {
                if (HttpWResp.Headers["Location"] != null)
                {
                    RightPage = HttpGet(new Uri(HttpWResp.ResponseUri, HttpWResp.Headers["Location"]).ToString(), ref ralriTecCookie);
                }
            }
            return RightPage;
        }
        catch (System.Exception e)
        {
            return e.Message;
        }
    }

    /// <summary>
    /// Posts data with the shared session cookie plus the picture cookie, the URL as referer, the
    /// default timeout and redirect setting, and UTF-8 for the reply. Cookies from the response
    /// land in RalriTecCookie.
    /// </summary>
    public static string HttpPost(string url, string data)
    {
        string cookie = RalriTecCookie;
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }

        return RalriTecPost(url, data, cookie, ref RalriTecCookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { "utf-8" });
    }

    /// <summary>
    /// Same as the two-argument overload, but timeOut, in milliseconds, replaces
    /// RalriTecHttpTimeOut.
    /// </summary>
    public static string HttpPost(string url, string data, int timeOut)
    {
        string cookie = RalriTecCookie;
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }

        return RalriTecPost(url, data, cookie, ref RalriTecCookie, "", url, timeOut, RalriTecHttpBool, new string[] { "utf-8" });
    }

    /// <summary>
    /// Sends the caller's cookie string instead of the shared one. Because it is taken by value,
    /// the ref argument only changes a local copy, and response cookies still go to RalriTecCookie.
    /// </summary>
    public static string HttpPost(string url, string data, string cookie)
    {
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }
        return RalriTecPost(url, data, cookie, ref cookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { "utf-8" });
    }
    /// <summary>
    /// The caller's variable keeps the ";" and KnsPicCooke suffix added before sending. Starting
    /// from "a=1" with KnsPicCooke "p=9", it becomes "a=1;p=9", and a second call makes it
    /// "a=1;p=9;p=9". A Location redirect followed inside RalriTecPost also writes into it.
    /// </summary>
    public static string HttpPost(string url, string data, ref string cookie)
    {
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }

        return RalriTecPost(url, data, cookie, ref cookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { "utf-8" });
    }

    /// <summary>
    /// Like HttpPost(url, data), but the reply is decoded with the named encoding; the request body
    /// is still sent as UTF-8 by RalriTecPost.
    /// </summary>
    public static string HttpPostHasEncoding(string url, string data, string encoding)
    {
        string cookie = RalriTecCookie;
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }

        return RalriTecPost(url, data, cookie, ref RalriTecCookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { encoding });
    }
    /// <summary>
    /// Caller's cookie string taken by value, with a named reply encoding; the caller's variable
    /// never changes.
    /// </summary>
    public static string HttpPostHasEncoding(string url, string data, string cookie, string encoding)
    {
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }
        return RalriTecPost(url, data, cookie, ref cookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { encoding });
    }
    /// <summary>
    /// Combines the ref cookie behaviour of HttpPost(url, data, ref cookie) with a named reply
    /// encoding.
    /// </summary>
    public static string HttpPostHasEncoding(string url, string data, ref string cookie, string encoding)
    {
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }

        return RalriTecPost(url, data, cookie, ref cookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { encoding });
    }

    /// <summary>
    /// Starts every thread in the list as a background thread, so none keeps the process alive at
    /// exit, and then empties the caller's list while the threads keep running. A thread that was
    /// already started makes Start throw, which ends the loop before the list is cleared.
    /// </summary>
    public static void HttpPosts(ref List<Thread> tlist)
    {
        for(int i =0; i < tlist.Count; i++)
        {
            tlist[i].IsBackground = true;
            tlist[i].Start();
        }
        tlist.Clear();
    }


    /// <summary>
    /// GET with the shared session cookie plus the picture cookie, decoded as UTF-8. Since
    /// RalriTecCookie is also the ref target, RalriTecGet just writes the grown shared string back
    /// onto itself.
    /// </summary>
    public static string HttpGet(string url)
    {
        string cookie = RalriTecCookie;
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }
        return RalriTecGet(url, cookie, ref RalriTecCookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { "utf-8" });
    }
    /// <summary>
    /// GET with the caller's cookie string. As it is taken by value, only the shared RalriTecCookie
    /// keeps the response cookies.
    /// </summary>
    public static string HttpGet(string url, string cookie)
    {
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }
        return RalriTecGet(url, cookie, ref cookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { "utf-8" });
    }
    /// <summary>
    /// The caller's variable first gets the picture cookie appended. After a successful call it
    /// holds a copy of the whole shared RalriTecCookie, which RalriTecGet assigns to it, so that
    /// suffix is replaced.
    /// </summary>
    public static string HttpGet(string url, ref string cookie)
    {
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }
        return RalriTecGet(url, cookie, ref cookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { "utf-8" });
    }

    /// <summary>
    /// Same as HttpGet(url, ref cookie), but the body is decoded with the named encoding.
    /// </summary>
    public static string HttpGetHasEncoding(string url, ref string cookie, string encoding)
    {
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }
        return RalriTecGet(url, cookie, ref cookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { encoding });
    }
    /// <summary>
    /// GET with the shared cookie, decoded with the named encoding.
    /// </summary>
    public static string HttpGetHasEncoding(string url, string encoding)
    {
        string cookie = RalriTecCookie;
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }

        return RalriTecGet(url, cookie, ref RalriTecCookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { encoding });
    }
    /// <summary>
    /// GET with a by-value cookie string, decoded with the named encoding.
    /// </summary>
    public static string HttpGetHasEncoding(string url, string cookie, string encoding)
    {
        if (!string.IsNullOrEmpty(KnsPicCooke))
        {
            cookie = cookie + ";" + KnsPicCooke;
        }

        return RalriTecGet(url, cookie, ref cookie, "", url, RalriTecHttpTimeOut, RalriTecHttpBool, new string[] { encoding });
    }

    /// <summary>
    /// Downloads an image with the shared session cookie. The cookie result goes into a throwaway
    /// string, so RalriTecCookie itself is not reassigned. A failed request gives null, but a body
    /// that is not an image still throws from Image.FromStream.
    /// </summary>
    public static Image HttpPicture(string url)
    {
        string temp = "";
        Stream pictureStream = RalriTecPicture(url, RalriTecCookie, ref temp, url);
        if (pictureStream != null)
        {
            return System.Drawing.Image.FromStream(pictureStream);
        }
        return null;
    }

    /// <summary>
    /// The cookie result goes into the by-value parameter and is dropped. A failed download gives
    /// null.
    /// </summary>
    public static Image HttpPicture(string url, string cookie)
    {
        Stream pictureStream = RalriTecPicture(url, cookie, ref cookie, url);
        if (pictureStream == null)
        {
            return null;
        }

        return Image.FromStream(pictureStream);
    }

    /// <summary>
    /// After the call, the caller's variable holds the value of the getqqsession response header,
    /// or null when that header is absent, as set by RalriTecPicture. A failed download gives null.
    /// </summary>
    public static Image HttpPicture(string url, ref string cookie)
    {
        Stream pictureStream = RalriTecPicture(url, cookie, ref cookie, url);
        if (pictureStream == null)
        {
            return null;
        }

        return Image.FromStream(pictureStream);
    }

    /// <summary>
    /// Issues a GET and returns the open response stream, which the caller then owns, or null on
    /// any failure. The assignments to ralriTecCookie reach the caller's variable, not the shared
    /// session string RalriTecCookie. As a side effect, the static KnsPicCooke is replaced by the
    /// response's raw Set-Cookie header. No timeout is set, so the HttpWebRequest default applies.
    /// </summary>
    public static Stream RalriTecPicture(String RalriTecUrl, string Cookies, ref string ralriTecCookie, string Referer)
    {
        try
        {
            CookieContainer CookieA = new CookieContainer();
            System.Net.HttpWebRequest Http = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(RalriTecUrl);
            Uri u = new Uri(Referer);
            // A null Cookies means no cookies are sent, whereas RalriTecGet and RalriTecPost end
            // in their catch for a null Cookies.
            if (Cookies != null)
            {
                string[] cookiesArr = Regex.Split(Cookies, ";");
                foreach (string cookieStr in cookiesArr)
                {
                    CookieA.SetCookies(u, cookieStr.ToString());
                }
            }
            Http.ContentType = "application/x-www-form-urlencoded";
            Http.UserAgent = "Mozilla/5.0 (SymbianOS/9.1; U; en-us) AppleWebKit/413 (KHTML, like Gecko) Safari/413";

            Http.CookieContainer = CookieA;
            Http.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
            Http.Method = "GET";
            Http.CookieContainer = CookieA;
            System.Net.HttpWebResponse HttpWResp = (System.Net.HttpWebResponse)Http.GetResponse();
            Stream resData = HttpWResp.GetResponseStream();
            // WebHeaderCollection.Get joins repeated headers with commas, so several cookies from
            // one reply end up in one string.
            KnsPicCooke = HttpWResp.Headers.Get("Set-Cookie");

            // The loop rebuilds name=value pairs, but the next step overwrites the variable with
            // the getqqsession header value.
            ralriTecCookie = "";
            foreach (Cookie responseCookie in HttpWResp.Cookies)
            {
                ralriTecCookie += responseCookie.Name + "=" + responseCookie.Value + "; ";
            }
            ralriTecCookie = HttpWResp.Headers["getqqsession"];
            return resData;
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Performs one POST of RalriTecDate as form data and returns the reply decoded with
    /// encoding[0], or with UTF-8 by default. Cookie parsing, proxy, timeout and redirect flags
    /// work as in RalriTecGet. Response cookies are appended to the static RalriTecCookie but not
    /// copied into ralriTecCookie, which changes only when a Location header is followed. Errors
    /// come back as the exception message.
    /// </summary>
    public static string RalriTecPost(String RalriTecUrl, String RalriTecDate, string Cookies, ref string ralriTecCookie
        , string Proxy, string Referer, int RalriTecTime, bool RalriTecBool, params string[] encoding)
    {
        try
        {
            CookieContainer CookieA = new CookieContainer();
            System.Net.HttpWebRequest Http = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(RalriTecUrl);
            if (Proxy != "")
            {
                Http.Proxy = new System.Net.WebProxy(Proxy, true);
            }
            Uri u = new Uri(Referer);
            string[] cookiesArr = Regex.Split(Cookies, ";");
            foreach (string cookieStr in cookiesArr)
            {
                CookieA.SetCookies(u, cookieStr.ToString());
            }
            Http.Timeout = RalriTecTime;
            Http.AllowAutoRedirect = RalriTecBool;
            Http.MaximumAutomaticRedirections = 5;
            Http.ContentType = "application/x-www-form-urlencoded";
            Http.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.1; WOW64; Trident/5.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E; Zune 4.7; BOIE9;ZHCN)";
            Http.Referer = Referer;
            Http.CookieContainer = CookieA;
            Http.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/x-silverlight, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/x-silverlight-2-b1, */*";
            Http.Method = "POST";
            // Without the 100-Continue handshake, the body goes out right after the headers rather
            // than after a go-ahead from the server.
            Http.ServicePoint.Expect100Continue = false;
            // The body is always UTF-8, whatever reply encoding is chosen. ContentLength is the
            // byte count, not the character count: "a=é" has three characters but four bytes.
            byte[] Getpostdata = Encoding.GetEncoding("UTF-8").GetBytes(RalriTecDate);
            Http.ContentLength = Getpostdata.Length;
            // The request stream must be written and closed before GetResponse, which completes
            // the send and waits for the reply.
            Stream newStream = Http.GetRequestStream();

            newStream.Write(Getpostdata, 0, Getpostdata.Length);
            newStream.Close();
            System.Net.HttpWebResponse HttpWResp = (System.Net.HttpWebResponse)Http.GetResponse();
            Http.KeepAlive = true;
            StreamReader sr = new StreamReader(HttpWResp.GetResponseStream(), Encoding.GetEncoding((encoding != null && encoding.Length > 0) ? encoding[0] : "utf-8"));
            
            string RightPage = sr.ReadToEnd();
            Http.Abort();
            HttpWResp.Close();


            foreach (Cookie responseCookie in HttpWResp.Cookies)
            {
                RalriTecCookie += responseCookie.Name + "=" + responseCookie.Value + "; ";
            }

            // Only with auto-redirect off: the Location target is fetched with GET, not posted
            // again, using and updating the caller's cookie string.
            if (RalriTecBool == false && HttpWResp.Headers["Location"] != null)
            {
                RightPage = HttpGet(new Uri(HttpWResp.ResponseUri, HttpWResp.Headers["Location"]).ToString(), ref ralriTecCookie);
            }
            return RightPage;
        }
        catch (System.Exception e)
        {
            return e.Message;
        }

    }


    /// <summary>
    /// Fetches a page with the given string as a raw Cookie header, unpacks gzip, and picks the
    /// text encoding from the page itself. Any failure returns an empty string.
    /// </summary>
    public static string GetHtml(string url, string cookie)
    {
        HttpWebRequest request = null;
        HttpWebResponse response = null;
        string _contentType = "application/x-www-form-urlencoded";
        string accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/x-silverlight, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/x-silverlight-2-b1, */*";
        string user_agent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.1; WOW64; Trident/5.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E; Zune 4.7; BOIE9;ZHCN)";
        string reffer_url = url;
        try
        {
            #region post
            request = (HttpWebRequest)HttpWebRequest.Create(url);
            // A raw header, rather than a CookieContainer, sends the string exactly as given.
            request.Headers.Add("Cookie", cookie);
            request.ContentType = _contentType;
            request.Referer = reffer_url;
            request.Accept = accept;
            request.AllowAutoRedirect = true;
            request.UserAgent = user_agent;
            request.Method = "GET";
            request.ServicePoint.ConnectionLimit = int.MaxValue;

            response = (HttpWebResponse)request.GetResponse();
            Stream reader = response.GetResponseStream();
            MemoryStream ms = new MemoryStream();
            #endregion;
            #region 解压缩
            // Only a gzip Content-Encoding is unpacked; any other body is copied as it arrives.
            if (response.ContentEncoding != null && response.ContentEncoding.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
            {
                ms = GetMemoryStream(new System.IO.Compression.GZipStream(reader, System.IO.Compression.CompressionMode.Decompress));
            }
            else
            {
                ms = GetMemoryStream(reader);
            }
            #endregion

            string contentType = "UTF-8";
            // The bytes are first read with the system default code page only to find a meta
            // charset. The greedy second group runs to the last quote before the next "<". So
            // <meta charset="gbk"> yields "gbk with its leading quote, and content="text/html;
            // charset=utf-8" yields utf-8.
            Match meta = Regex.Match(System.Text.Encoding.Default.GetString(ms.ToArray()), "<meta([^<]*)charset=([^<]*)[\"']", RegexOptions.IgnoreCase);
            // Without a match, c stays empty and the header charset decides.
            string c = meta.Groups.Count > 1 ? meta.Groups[2].Value.ToLower() : string.Empty;
            // Quotes and semicolons are stripped, and iso-8859-1 is read as gbk.
            c = c.Replace("\"", "").Replace("'", "").Replace(";", "").Replace("iso-8859-1", "gbk");
            // A name of two characters or fewer counts as none, so the HTTP charset is used
            // instead, or UTF-8 when the server gave none.
            if (c.Length > 2)
            {
                contentType = c.Trim();
            }
            else
            {
                if (string.IsNullOrEmpty(response.CharacterSet))
                {
                    contentType = "UTF-8";
                }
                else
                {
                    contentType = response.CharacterSet;
                }
            }
            // An unknown charset name makes GetEncoding throw, which sends control to the catch.
            string result = System.Text.Encoding.GetEncoding(contentType).GetString(ms.ToArray());

            // On a failure, such as an unknown charset, the catch closes the response instead.
            reader.Close();
            request.Abort();
            response.Close();

            return result;
        }
        catch (System.Exception)
        {
            if (response != null)
            {
                response.Close();
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Same fetch and charset detection as GetHtml(url, cookie). In addition, each cookie that the
    /// reply sets is appended to the caller's string as "name=value; ".
    /// </summary>
    public static string GetHtml(string url, ref string cookie)
    {
        HttpWebRequest request = null;
        HttpWebResponse response = null;
        string _contentType = "application/x-www-form-urlencoded";
        string accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/x-silverlight, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/x-silverlight-2-b1, */*";
        string user_agent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.1; WOW64; Trident/5.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E; Zune 4.7; BOIE9;ZHCN)";
        string reffer_url = url;
        try
        {
            #region post
            request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Headers.Add("Cookie", cookie);
            request.ContentType = _contentType;
            request.Referer = reffer_url;
            request.Accept = accept;
            request.AllowAutoRedirect = true;
            request.UserAgent = user_agent;
            request.Method = "GET";
            request.ServicePoint.ConnectionLimit = int.MaxValue;

            response = (HttpWebResponse)request.GetResponse();
            Stream reader = response.GetResponseStream();
            MemoryStream ms = new MemoryStream();
            #endregion;
            #region 解压缩
            if (response.ContentEncoding != null && response.ContentEncoding.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
            {
                ms = GetMemoryStream(new System.IO.Compression.GZipStream(reader, System.IO.Compression.CompressionMode.Decompress));
            }
            else
            {
                ms = GetMemoryStream(reader);
            }
            #endregion

            string contentType = "UTF-8";
            Match meta = Regex.Match(System.Text.Encoding.Default.GetString(ms.ToArray()), "<meta([^<]*)charset=([^<]*)[\"']", RegexOptions.IgnoreCase);
            string c = meta.Groups.Count > 1 ? meta.Groups[2].Value.ToLower() : string.Empty;
            c = c.Replace("\"", "").Replace("'", "").Replace(";", "").Replace("iso-8859-1", "gbk");
            if (c.Length > 2)
            {
                contentType = c.Trim();
            }
            else
            {
                if (string.IsNullOrEmpty(response.CharacterSet))
                {
                    contentType = "UTF-8";
                }
                else
                {
                    contentType = response.CharacterSet;
                }
            }
            string result = System.Text.Encoding.GetEncoding(contentType).GetString(ms.ToArray());

            // response.Cookies stays empty without a CookieContainer on the request, so the
            // reply's Set-Cookie header is read into a fresh container instead.
            CookieContainer replyCookies = new CookieContainer();
            replyCookies.SetCookies(response.ResponseUri, response.Headers["Set-Cookie"] ?? "");
            foreach (Cookie responseCookie in replyCookies.GetCookies(response.ResponseUri))
            {
                cookie += responseCookie.Name + "=" + responseCookie.Value + "; ";
            }

            reader.Close();
            request.Abort();
            response.Close();

            return result;
        }
        catch (System.Exception)
        {
            if (response != null)
            {
                response.Close();
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Fetches with the shared RalriTecCookie as the Cookie header, leaving the header out when the
    /// string is empty. Errors return the exception message rather than an empty string.
    /// </summary>
    public static string GetHtml(string url)
    {
        HttpWebRequest request = null;
        HttpWebResponse response = null;
        string _contentType = "application/x-www-form-urlencoded";
        string accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/x-silverlight, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/x-silverlight-2-b1, */*";
        string user_agent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.1; WOW64; Trident/5.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E; Zune 4.7; BOIE9;ZHCN)";
        string reffer_url = url;
        try
        {
            #region post
            request = (HttpWebRequest)HttpWebRequest.Create(url);
            if (RalriTecCookie != string.Empty)
            {
                request.Headers.Add("Cookie", RalriTecCookie);
            }
            request.ContentType = _contentType;
            request.Referer = reffer_url;
            request.Accept = accept;
            request.UserAgent = user_agent;
            request.Method = "GET";
            request.AllowAutoRedirect = true;
            request.ServicePoint.ConnectionLimit = int.MaxValue;

            response = (HttpWebResponse)request.GetResponse();
            Stream reader = response.GetResponseStream();
            MemoryStream ms = new MemoryStream();
            #endregion;
            #region 解压缩
            if (response.ContentEncoding != null && response.ContentEncoding.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
            {
                ms = GetMemoryStream(new System.IO.Compression.GZipStream(reader, System.IO.Compression.CompressionMode.Decompress));
            }
            else
            {
                ms = GetMemoryStream(reader);
            }
            #endregion

            string contentType = "UTF-8";
            Match meta = Regex.Match(System.Text.Encoding.Default.GetString(ms.ToArray()), "<meta([^<]*)charset=([^<]*)[\"']", RegexOptions.IgnoreCase);
            string c = meta.Groups.Count > 1 ? meta.Groups[2].Value.ToLower() : string.Empty;
            c = c.Replace("\"", "").Replace("'", "").Replace(";", "").Replace("iso-8859-1", "gbk");
            if (c.Length > 2)
            {
                contentType = c.Trim();
            }
            else
            {
                if (string.IsNullOrEmpty(response.CharacterSet))
                {
                    contentType = "UTF-8";
                }
                else
                {
                    contentType = response.CharacterSet;
                }
            }
            string result = System.Text.Encoding.GetEncoding(contentType).GetString(ms.ToArray());


            reader.Close();
            request.Abort();
            response.Close();

            return result;
        }
        catch (System.Exception ex)
        {
            if (response != null)
            {
                response.Close();
            }
            return ex.Message;
        }
    }

    /// <summary>
    /// Fetches like the other GetHtml overloads and also reports in endUrl the address the page
    /// finally came from after automatic redirects. A null or empty cookie sends no Cookie header,
    /// and errors return the exception message.
    /// </summary>
    public static string GetHtml(string url, string cookie, out string endUrl)
    {
        HttpWebRequest request = null;
        HttpWebResponse response = null;
        string _contentType = "application/x-www-form-urlencoded";
        string accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/x-silverlight, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/x-silverlight-2-b1, */*";
        string user_agent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.1; WOW64; Trident/5.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E; Zune 4.7; BOIE9;ZHCN)";
        string reffer_url = url;
        try
        {
            #region post
            request = (HttpWebRequest)HttpWebRequest.Create(url);
            if (!string.IsNullOrEmpty(cookie))
            {
                request.Headers.Add("Cookie", cookie);
            }
            request.ContentType = _contentType;
            request.Referer = reffer_url;
            request.Accept = accept;
            request.UserAgent = user_agent;
            request.Method = "GET";
            request.AllowAutoRedirect = true;
            request.ServicePoint.ConnectionLimit = int.MaxValue;

            response = (HttpWebResponse)request.GetResponse();
            Stream reader = response.GetResponseStream();
            MemoryStream ms = new MemoryStream();
            #endregion;
            #region 解压缩
            if (response.ContentEncoding != null && response.ContentEncoding.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
            {
                ms = GetMemoryStream(new System.IO.Compression.GZipStream(reader, System.IO.Compression.CompressionMode.Decompress));
            }
            else
            {
                ms = GetMemoryStream(reader);
            }
            #endregion

            string contentType = "UTF-8";
            Match meta = Regex.Match(System.Text.Encoding.Default.GetString(ms.ToArray()), "<meta([^<]*)charset=([^<]*)[\"']", RegexOptions.IgnoreCase);
            string c = meta.Groups.Count > 1 ? meta.Groups[2].Value.ToLower() : string.Empty;
            c = c.Replace("\"", "").Replace("'", "").Replace(";", "").Replace("iso-8859-1", "gbk");
            if (c.Length > 2)
            {
                contentType = c.Trim();
            }
            else
            {
                if (string.IsNullOrEmpty(response.CharacterSet))
                {
                    contentType = "UTF-8";
                }
                else
                {
                    contentType = response.CharacterSet;
                }
            }
            string result = System.Text.Encoding.GetEncoding(contentType).GetString(ms.ToArray());
            // ResponseUri reflects followed redirects, so a request to /a that is redirected to /b
            // reports /b.
            endUrl = response.ResponseUri.ToString();

            reader.Close();
            request.Abort();
            response.Close();

            return result;
        }
        catch (System.Exception ex)
        {
            // If the failure came after a response arrived, that response's address is reported;
            // otherwise the requested url is.
            endUrl = response != null ? response.ResponseUri.ToString() : url;
            if (response != null)
            {
                response.Close();
            }
            return ex.Message;
        }
    }

    #region 重新获取httpclient 返回值的MemoryStream
    /// <summary>
    /// Copies a stream into memory 256 bytes at a time until Read returns 0, leaving the source
    /// open for the caller to close. The returned stream is positioned at its end, which does not
    /// matter to the callers because ToArray ignores the position.
    /// </summary>
    private static MemoryStream GetMemoryStream(Stream streamResponse)
    {
        MemoryStream ms = new MemoryStream();
        int Length = 256;
        Byte[] buffer = new Byte[Length];
        int bytesRead = streamResponse.Read(buffer, 0, Length);
        // write the required bytes  
        while (bytesRead > 0)
        {
            ms.Write(buffer, 0, bytesRead);
            bytesRead = streamResponse.Read(buffer, 0, Length);
        }
        return ms;
    }



    #region 异步方法
    /// <summary>
    /// Runs the delegate on a new background thread, so it never holds the process open at exit.
    /// </summary>
    private static void StartThread(ThreadStart start)
    {
        new Thread(start) { IsBackground = true }.Start();
    }

    #endregion
    #endregion
}
