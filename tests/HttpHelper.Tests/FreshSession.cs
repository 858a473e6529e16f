/// <summary>
/// HttpHelper keeps its cookies and settings in static fields, so each test class starts from
/// the defaults (with a short timeout); the tests run one at a time.
/// </summary>
public abstract class FreshSession
{
    protected FreshSession()
    {
        HttpHelper.RalriTecCookie = string.Empty;
        HttpHelper.KnsPicCooke = string.Empty;
        HttpHelper.RalriTecHttpTimeOut = 10000;
        HttpHelper.RalriTecHttpBool = true;
    }
}
