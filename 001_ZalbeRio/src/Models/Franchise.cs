/*
 * Franchise lists CostCenter entries, while FranchiseResult lists CC entries and overrides
 * ToString.
 */
using System;
using System.Collections.Generic;

namespace ZalbeRio.Models
{
    public class Franchise
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public IEnumerable<CostCenter> CostCenters { get; set; }
    }

    public class FranchiseResult
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public IEnumerable<CC> CostCenters { get; set; }

        /// <summary>
        /// Returns Name, so any text rendering shows the name; a null Name gives null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
