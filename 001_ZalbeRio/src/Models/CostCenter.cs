/*
 * Identifies a cost center by Guid and carries its name.
 */
using System;

namespace ZalbeRio.Models
{
    public class CostCenter
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
