// Stand-in for the Facebook SDK for Unity's Facebook.HttpMethod.
namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
