// Stand-in for the Facebook SDK for Unity's FB class and its delegates: no Facebook here, so the user is
// never signed in. Init completes; every call answers its callback with an FBResult whose Error says so.
using Facebook;
using UnityEngine;

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public sealed class FB
{
    private const string NOT_SIGNED_IN = "Not signed in to Facebook";

    public static bool IsLoggedIn
    {
        get { return false; }
    }

    public static void Init(InitDelegate onInitComplete)
    {
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        Fail(callback);
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback)
    {
        Fail(callback);
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
    {
        Fail(callback);
    }

    public static void GetDeepLink(FacebookDelegate callback)
    {
        Fail(callback);
    }

    public static void AppRequest(string message, string[] to, string filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
    {
        Fail(callback);
    }

    /// <summary>
    /// Shows no feed dialog, unlike the SDK, which opens one for the user to post.
    /// </summary>
    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference)
    {
    }

    private static void Fail(FacebookDelegate callback)
    {
        if (callback != null)
        {
            callback(new FBResult(string.Empty, NOT_SIGNED_IN));
        }
    }
}
