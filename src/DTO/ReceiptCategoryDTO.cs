/*
 * A receipt category's Id and Name as plain strings, with no base class.
 */
namespace EvroRa.DTO
{
    public class ReceiptCategoryDTO
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
