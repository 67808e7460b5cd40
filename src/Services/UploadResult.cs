using System.Collections.Generic;
using EvroRa.Models;

namespace EvroRa.Services
{
    /// <summary>
    /// The documents an upload could not send.
    /// </summary>
    public class UploadResult
    {
        public List<ClaimDocument> Failed { get; } = new List<ClaimDocument>();
    }
}
