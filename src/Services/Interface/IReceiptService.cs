/*
 * Declares listing, saving and deleting receipts, each async inside a ServiceResponse, plus
 * reading the categories.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.Commands;
using EvroRa.DTO;

namespace EvroRa.Services.Interface
{
    public interface IReceiptService
    {
        Task<ServiceResponse<ReceiptListResponseDTO>> GetAll(ReceiptListCommand receiptListCommand);
        /// <summary>
        /// GetCategory alone is synchronous and returns the list directly.
        /// </summary>
        List<ReceiptCategoryDTO> GetCategory();
        Task<ServiceResponse<ReceiptDataDto>> SaveReceipt(ReceiptDataDto receipt);
        Task<ServiceResponse<bool>> DeleteReceipt(DeleteReceiptCommand deleteReceiptCommand);
    }
}
