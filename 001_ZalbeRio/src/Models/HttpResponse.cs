/*
 * Base of the response wrappers, holding a Result flag and error data that HasErrors summarises.
 */
using System.Collections.Generic;

namespace ZalbeRio.Models
{
    public class HttpResponse
    {
        public bool Result;
        public PackageAssignDocumentStatusResponse response;

        public bool HasErrors
        {
            // With ModelErrors null, the ?. gives null and null > 0 is false, so only Error
            // counts.
            get { return Error != null || ModelErrors?.Count > 0; }
        }

        public Dictionary<string, Error> ModelErrors { get; set; }

        public Error Error { get; set; }
    }
}
