/*
 * Pairs a Guid with a name; ToString returns the name, so string conversions show it.
 */
using System;

namespace ZalbeRio.Models
{
    public class CC
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public override string ToString()
        {
            return this.Name;
        }
    }
}
