/*
 * Wraps ServiceTypeDTO entries under Types, which stays null until assigned.
 */
using System.Collections.Generic;
using EvroRa.Services;
using Newtonsoft.Json;

namespace EvroRa.DTO
{
    public class ServiceTypeListDTO : BaseDto
    {
        public List<ServiceTypeDTO> Types { get; set; }
    }
}
