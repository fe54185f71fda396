/*
 * Builds an absolute link to one page of a list from the current request's scheme and host, the
 * route, and the filter's page number and size.
 */
using AIAgentServer.Helpers.Filters;
using Microsoft.AspNetCore.WebUtilities;

namespace AIAgentServer.Services;

/// <summary>
/// Builds paging links on the scheme and host of the current request.
/// </summary>
public class UriService : IUriService
{
    private readonly IHttpContextAccessor _httpContextAccessor;

    public UriService(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    public Uri GetPageUri(PaginationFilter filter, string route)
    {
        // Needs an active request; outside one, HttpContext is null and this throws.
        var request = _httpContextAccessor.HttpContext!.Request;
        var endpoint = $"{request.Scheme}://{request.Host.ToUriComponent()}{route}";
        endpoint = QueryHelpers.AddQueryString(endpoint, "pageNumber", filter.PageNumber.ToString());
        endpoint = QueryHelpers.AddQueryString(endpoint, "pageSize", filter.PageSize.ToString());
        return new Uri(endpoint);
    }
}
