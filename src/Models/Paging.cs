/*
 * Holds a current page number and a page size.
 */
namespace EvroRa.Models
{
    public class Paging
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
