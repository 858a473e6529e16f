using System;

/// <summary>
/// Calls HttpHelper on the address given on the command line: a GET, or a POST when form data
/// follows the address. Prints the reply and the session cookie string.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: example URL [FORM-DATA]");
            return 2;
        }
        string reply = args.Length > 1 ? HttpHelper.HttpPost(args[0], args[1]) : HttpHelper.HttpGet(args[0]);
        Console.WriteLine(reply);
        Console.WriteLine("RalriTecCookie: " + HttpHelper.RalriTecCookie);
        return 0;
    }
}
