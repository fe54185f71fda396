/*
 * Holds paging parameters, defaulting to page 1 with 20 items per page.
 */
using System.ComponentModel.DataAnnotations;

namespace AIAgentServer.Helpers.Filters
{
    public class PaginationFilter
    {
        public PaginationFilter()
        {
            this.PageNumber = 1;
            this.PageSize = 20;
        }
        public PaginationFilter(int pageNumber, int pageSize)
        {
            // Page numbers below 1 become 1, so 0 or -3 gives 1; pageSize is kept as given, even
            // zero or negative.
            this.PageNumber = pageNumber < 1 ? 1 : pageNumber;
            this.PageSize = pageSize;
        }
        public int PageNumber { get; set; } = 1;
        public int PageSize { get; set; } = 20;
    }
}
