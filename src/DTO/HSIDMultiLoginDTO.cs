using System.Collections.Generic;

namespace EvroRa.DTO
{
    /// <summary>
    /// Same shape as HSIDLoginsDTO: a named list of login responses.
    /// </summary>
    public class HSIDMultiLoginDTO : List<HSIDLoginDTO>
    {
    }
}
