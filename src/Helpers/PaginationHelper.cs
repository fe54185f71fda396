/*
 * Builds a paged response around one page of items, derives the page count from the total, and
 * asks the URI service for next, previous, first and last page links on the given route.
 */
using AIAgentServer.Helpers.Filters;
using AIAgentServer.Helpers.Wrappers;
using AIAgentServer.Services;

namespace AIAgentServer.Helpers
{
    public static class PaginationHelper
    {
        public static PagedResponse<List<T>> CreatePagedResponse<T>(List<T> pagedData, PaginationFilter validFilter, int totalRecords, IUriService uriService, string route)
        {
            var response = new PagedResponse<List<T>>(pagedData, validFilter.PageNumber, validFilter.PageSize);
            // Ceiling division: 25 records at size 10 give 3 pages, and 0 records give 0 pages, so
            // LastPage then targets page 0.
            var totalPages = (int)Math.Ceiling((double)totalRecords / validFilter.PageSize);
            // Next links only from page 1 up to the page before the last.
            response.NextPage = validFilter.PageNumber >= 1 && validFilter.PageNumber < totalPages
                ? uriService.GetPageUri(new PaginationFilter(validFilter.PageNumber + 1, validFilter.PageSize), route) : null;
            // Previous links only from page 2 through the last page, so pages past the end get
            // none.
            response.PreviousPage = validFilter.PageNumber - 1 >= 1 && validFilter.PageNumber <= totalPages
                ? uriService.GetPageUri(new PaginationFilter(validFilter.PageNumber - 1, validFilter.PageSize), route) : null;
            response.FirstPage = uriService.GetPageUri(new PaginationFilter(1, validFilter.PageSize), route);
            response.LastPage = uriService.GetPageUri(new PaginationFilter(totalPages, validFilter.PageSize), route);
            response.TotalPages = totalPages;
            response.TotalRecords = totalRecords;
            return response;
        }
    }
}
