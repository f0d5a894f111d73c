/*
 * Pairs employee, package and document identifiers with a creation time, signature, notes, status
 * and the full PackageAssignDetail record for that document.
 */
using System;

namespace ZalbeRio.Models
{
    public class PackageAssignDocumentStatusResponse
    {
        public string EmployeeID { get; set; }
        public string PackageID { get; set; }
        public string DocumentID { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Signature { get; set; }
        public PackageAssignDetail PackageAssignDetail { get; set; }
        public string Notes { get; set; }
        public OnbordingDocumentStatus onbordingDocumentStatus { get; set; }
    }
}
