using System.Collections.Generic;

namespace EvroRa.DTO
{
    /// <summary>
    /// A named list of login responses, so a JSON array can be deserialized straight into it.
    /// </summary>
    public class HSIDLoginsDTO : List<HSIDLoginDTO>
    {
    }
}
