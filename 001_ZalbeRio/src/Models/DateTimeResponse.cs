/*
 * Extends HttpResponse with the one DateTime value a request returns.
 */
using System;

namespace ZalbeRio.Models
{
    public class DateTimeResponse : HttpResponse
    {
        public DateTime DateTime { get; set; }
    }
}
