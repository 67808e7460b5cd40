/*
 * Declares one upload of a claim's documents, given the claim and charge ids, an INavigation and
 * the caller's names.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.Models;
using Xamarin.Forms;

namespace EvroRa.Services
{
    public interface IUploadService
    {
        Task<UploadResult> Upload(string claimId, string chargeId, List<ClaimDocument> documents, INavigation navigation, string callerViewModel, string callerMethod);
    }
}
