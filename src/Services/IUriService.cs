/*
 * Contract that builds a page URI from a pagination filter and a route.
 */
using AIAgentServer.Helpers.Filters;


namespace AIAgentServer.Services;

public interface IUriService
{
    public Uri GetPageUri(PaginationFilter filter, string route);
}
