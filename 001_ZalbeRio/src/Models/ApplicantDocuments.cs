/*
 * Describes one applicant document: its identity, note, rejection and submission flags, data with
 * its type, and whether an upload is required.
 */
namespace ZalbeRio.Models
{
    public class ApplicantDocuments
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }
        public bool Is_Rejected { get; set; }
        public bool Is_Submited { get; set; }
        public string Data { get; set; }
        public string DataType { get; set; }
        /// <summary>
        /// Both enum properties here are nullable, so an unset value stays null instead of taking
        /// the enum's default.
        /// </summary>
        public UploadDocumentType? UploadType { get; set; }
        public bool IsUploadRequired { get; set; }
        public string imageSource { get; set; }
        public OnbordingDocumentStatus? status { get; set; }

    }
}
