/*
 * Kinds of uploaded identity document, numbered from PermanentResident at zero to Other at four.
 */
namespace ZalbeRio.Models
{
    public enum UploadDocumentType
    {
        PermanentResident = 0,
        Passport,
        Id,
        SocialSecurity,
        Other
    }
}
