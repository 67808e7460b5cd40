/*
 * Wraps a PBADTO as pbaData, with BaseCommand's employee and session identifiers.
 */
using EvroRa.DTO;

namespace EvroRa
{
    public class PbaCommand : BaseCommand
    {
        public PBADTO pbaData { get; set; }
    }
}
