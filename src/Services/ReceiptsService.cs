using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.Commands;
using EvroRa.DTO;
using EvroRa.Services.Interface;
using Newtonsoft.Json.Linq;

namespace EvroRa.Services
{
    /// <summary>
    /// The member's receipt folder at the server. The calls that get no command carry the
    /// signed-in member's session.
    /// </summary>
    public class ReceiptsService : RestService<ReceiptsService>, IReceiptService
    {
        private readonly IAccountService _accountService;

        public ReceiptsService(IAccountService accountService)
        {
            _accountService = accountService;
        }

        public Task<ServiceResponse<ReceiptListResponseDTO>> GetAll(ReceiptListCommand receiptListCommand) => Respond<ReceiptListResponseDTO>(receiptListCommand, "receipts/list");

        /// <summary>
        /// The receipt categories; the caller waits for them, so the call runs off its thread.
        /// </summary>
        public List<ReceiptCategoryDTO> GetCategory()
        {
            return Task.Run(() => Respond<List<ReceiptCategoryDTO>>(WithSession(new JObject()), "receipts/categories")).GetAwaiter().GetResult()?.Response;
        }

        public Task<ServiceResponse<ReceiptDataDto>> SaveReceipt(ReceiptDataDto receipt) => Respond<ReceiptDataDto>(WithSession(JObject.FromObject(receipt)), "receipts/save");

        public Task<ServiceResponse<bool>> DeleteReceipt(DeleteReceiptCommand deleteReceiptCommand) => Respond<bool>(deleteReceiptCommand, "receipts/delete");

        private JObject WithSession(JObject command)
        {
            command["jobId"] = _accountService.CurrentUser?.SelectedEmployer?.EmployeeID;
            command["sessionId"] = _accountService.CurrentUser?.SessionID;
            return command;
        }
    }
}
