/*
 * Pairs one ApplicantDocuments record with two image strings, imgOne and imgTwo.
 */
namespace ZalbeRio.Models
{
    public class ApplicantDocumentModel
    {
       public ApplicantDocuments applicantDocuments { get; set; }
       public string imgOne { get; set; }
       public string imgTwo { get; set; }

    }
}
