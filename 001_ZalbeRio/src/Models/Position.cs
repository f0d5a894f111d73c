/*
 * Minimal record pairing a Guid identifier with a title string.
 */
using System;

namespace ZalbeRio.Models
{
    public class Position
    {
        public Guid Id { get; set; }

        public string Title { get; set; }
    }
}
