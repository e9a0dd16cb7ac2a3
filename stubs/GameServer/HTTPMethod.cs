// Stand-in for the REST client library's request methods (shared by RESTClient and CLogicClients)
namespace REST
{
    public enum HTTPMethod
    {
        GET,
        POST,
        PUT,
        PATCH,
        DELETE,
        HTTPMethod_POST = POST,
        HTTPMethod_PUT = PUT
    }
}
