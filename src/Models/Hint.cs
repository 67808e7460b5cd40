/*
 * Plain property bag for a hint record; every field, including Deleted and Version, is a string.
 */
using System;
namespace EvroRa.Models
{
    public class Hint
    {
        public string Name { get; set; }

        public string Deleted { get; set; }

        public string Description { get; set; }

        public string Id { get; set; }

        public string TypeId { get; set; }

        public string Version { get; set; }
    }
}
