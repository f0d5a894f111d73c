/*
 * Backs one onboarding document page. A status check loads any form data the server kept, and the
 * page binds its fields to one shared PackageAssignDetail record, directly or through string date
 * and index properties that write into it. FormOf classifies the document by its name, which
 * decides the validator and which signature fields the send stamps with the typed name and today's
 * date. Field checks return null or a message, and the validators chain them with ?? so the first
 * failing check is the one reported. Each service call sets IsBusy for its duration and clears it
 * in a finally block, even when the call throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Backs one onboarding document: asks whether it is already signed, holds the fields of the
    /// HTML forms (I-9, W-4, M-4, ADP) in one PackageAssignDetail, checks them and sends the
    /// signature by name only, with the form, or with two photos of an ID.
    /// </summary>
    public class DocumentPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Used with the invariant culture both to parse the typed dates and to format loaded ones,
        /// so a date loaded from the server parses back to the same value.
        /// </summary>
        public const string DateFormat = "MM/dd/yyyy";

        /// <summary>
        /// Both are taken from App.Current in the constructor, so this view model can only be built
        /// once the app and its services exist.
        /// </summary>
        readonly App app;
        readonly IApiService apiService;
        /// <summary>
        /// Starts as an empty record so the date setters and index getters have a record to use
        /// before any server data arrives; LoadForm replaces it.
        /// </summary>
        private PackageAssignDetail packageAssignDetail = new PackageAssignDetail();
        /// <summary>
        /// The three date text fields are set directly by LoadForm, which bypasses the setters'
        /// parsing.
        /// </summary>
        private string id1_Selected;
        private string id2_Selected;
        private string dateOfBirth;
        private string expirationDate;
        private string maritalDate;
        /// <summary>
        /// Starts true, so the bank account numbers are masked until the user toggles them.
        /// </summary>
        private bool isPassword = true;

        /// <summary>
        /// Other covers documents with no form to check and no form signature fields to fill.
        /// </summary>
        private enum DocumentForm
        {
            Other,
            M4,
            I9,
            W4,
            DirectDeposit,
            PersonalData
        }

        /// <summary>
        /// Passes no navigation, so Navigation stays null.
        /// </summary>
        public DocumentPageViewModel() : base(null)
        {
            this.app = App.Current;
            this.apiService = app.Services.ApiService;
        }

        /// <summary>
        /// The form fields bind to this record's members; it is sent whole with the form.
        /// </summary>
        public PackageAssignDetail PackageAssignDetail
        {
            // Only LoadForm replaces the record; announcing the change makes bindings to its
            // members read the new record.
            get => packageAssignDetail;
            private set
            {
                packageAssignDetail = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// First ID type picked for the ID upload; the page compares it with "Perm. Resident Card"
        /// and "Passport".
        /// </summary>
        public string Id1_Selected
        {
            get => id1_Selected;
            set
            {
                id1_Selected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The second ID type picked for the upload; nothing else reads it here.
        /// </summary>
        public string Id2_Selected
        {
            get => id2_Selected;
            set
            {
                id2_Selected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The date entries hold MM/DD/YYYY text; each keeps its PackageAssignDetail date in step
        /// (null while the text is not a whole date).
        /// </summary>
        public string DateOfBirth
        {
            get => dateOfBirth;
            set
            {
                // The text is kept as typed and the record gets the parsed value. Partial text
                // such as "03/0" sets A_DOB to null until it forms a whole date.
                dateOfBirth = value;
                PackageAssignDetail.A_DOB = ParseDate(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The record's A_AnAlien date follows this text the same way.
        /// </summary>
        public string ExpirationDate
        {
            get => expirationDate;
            set
            {
                expirationDate = value;
                PackageAssignDetail.A_AnAlien = ParseDate(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The record's PDF_MaritalStatusEffectiveDate follows this text.
        /// </summary>
        public string MaritalDate
        {
            get => maritalDate;
            set
            {
                maritalDate = value;
                PackageAssignDetail.PDF_MaritalStatusEffectiveDate = ParseDate(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Picker index of the I-9 citizenship status (-1 = none; 0 = ACitizen ... 3 = AnAlien).
        /// </summary>
        public int CitizenshipIndex
        {
            // The picker index is the enum value minus one: a stored value of 2 shows index 1, and
            // a stored value of 0 shows -1, no selection.
            get => (int)PackageAssignDetail.PenaltyOfPerjur - 1;
            set
            {
                // Math.Max turns any index below -1 into -1, so -5 still stores the value 0, which
                // reads back as no selection.
                PackageAssignDetail.PenaltyOfPerjur = (PenaltyOfPerjur)(Math.Max(value, -1) + 1);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Picker index of the W-4 filing status (-1 = none; 0 = SingleMarried ... 2 = HeadHousehold).
        /// </summary>
        public int FilingStatusIndex
        {
            // Same mapping as CitizenshipIndex: enum value 3 shows index 2.
            get => (int)PackageAssignDetail.EWC_MaritalStatus - 1;
            set
            {
                PackageAssignDetail.EWC_MaritalStatus = (OnbordingMaritalStatus)(Math.Max(value, -1) + 1);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When true, ValidateI9 also requires the preparer's fields.
        /// </summary>
        public bool IsPreparerOrTranslator
        {
            get => PackageAssignDetail.P_IsPerparerOrTranslator;
            set
            {
                PackageAssignDetail.P_IsPerparerOrTranslator = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether the bank account numbers are masked.
        /// </summary>
        public bool IsPassword
        {
            get => isPassword;
            set
            {
                isPassword = value;
                OnPropertyChanged();
                // The toggle text is computed from IsPassword, so it is announced too.
                OnPropertyChanged(nameof(PasswordToggleText));
            }
        }

        public string PasswordToggleText => IsPassword ? "Show Account Numbers" : "Hide Account Numbers";

        public void TogglePasswordVisibility()
        {
            IsPassword = !IsPassword;
        }

        /// <summary>
        /// Always gives a status: with no answer from the server the document counts as not signed
        /// yet (Assigned), so it can still be signed. Form data kept by the server is shown again.
        /// </summary>
        public async Task<HttpResponse> CheckIfDocumentIsAlreadySignedAndSubmitted(ApplicantDocuments document)
        {
            // Set before anything awaits; the finally block clears it even if the service throws.
            IsBusy = true;
            Title = document.Name;
            try
            {
                // A null reply becomes an empty response, so the lines below never test for null.
                var result = await apiService.CheckIfDocumentIsAlreadySignedAndSubmitted(document) ?? new HttpResponse();
                if (result.response == null)
                {
                    // The placeholder carries only the document's Id; its other fields keep their
                    // defaults.
                    result.response = new PackageAssignDocumentStatusResponse { DocumentID = document.Id };
                }
                // Form data the server kept replaces the current record; without it, whatever the
                // user has entered stays.
                if (result.response.PackageAssignDetail != null)
                {
                    LoadForm(result.response.PackageAssignDetail);
                }
                // No alert is shown here; the caller reads the status from the returned response.
                return result;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Null when the form of this document may be sent, else the first problem found.
        /// </summary>
        public string ValidateDocument(ApplicantDocuments document)
        {
            // Other gives null, so a document with no form always passes.
            switch (FormOf(document))
            {
                case DocumentForm.I9:
                    return ValidateI9();
                case DocumentForm.W4:
                    return ValidateW4();
                case DocumentForm.M4:
                    return ValidateM4();
                case DocumentForm.DirectDeposit:
                    return ValidateDirectDeposit();
                case DocumentForm.PersonalData:
                    return ValidatePersonalData();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sends the form: DocumentID is the document's Id, Signature and the form's own employee
        /// signature are the typed name (document.Note), dated today.
        /// </summary>
        public async Task<HttpResponse> SignAndSubmitDocumentGovernment(ApplicantDocuments document)
        {
            // The bound record itself is filled in, so the stamped fields stay set even when the
            // send fails.
            var detail = PackageAssignDetail;
            var name = document.Note;
            var today = DateTime.Today;
            detail.DocumentID = document.Id;
            detail.Signature = name;
            switch (FormOf(document))
            {
                case DocumentForm.I9:
                    detail.A_I9Signature = name;
                    detail.A_I9SignatureDate = today;
                    break;
                case DocumentForm.W4:
                    // The dependent total is worked out at send time: 4000 for children plus 500
                    // for others gives 4500.
                    detail.EWC_QualifyingDependentTotal = detail.EWC_QualifyingChildren + detail.EWC_OtherDependents;
                    detail.EWC_EmployeeSignature = name;
                    detail.EWC_EmployeeDate = today;
                    break;
                case DocumentForm.M4:
                    detail.MEWEC_Signature = name;
                    detail.MEWEC_Date = today;
                    break;
                case DocumentForm.DirectDeposit:
                    detail.AI_EmployeeSignature = name;
                    detail.AI_EmployeeDate = today;
                    break;
                case DocumentForm.PersonalData:
                    detail.PDFEC_EmployeeSignature = name;
                    detail.PDFEC_EmployeeDate = today;
                    break;
            }

            // Set only after the record is filled, just around the network call.
            IsBusy = true;
            try
            {
                var response = await apiService.SignAndSubmitDocumentGovernment(detail);
                // The true/false result is not used here. Alerts are shown, and the caller decides
                // from the returned response.
                await ShowErrorsAsync(response);
                return response;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Signs a plain document with the typed name the page put in document.Note.
        /// </summary>
        public async Task<HttpResponse> SignAndSubmitDocument(ApplicantDocuments document)
        {
            IsBusy = true;
            try
            {
                // The document goes as it is, with the typed name the page put in Note.
                var response = await apiService.SignAndSubmitDocument(document);
                await ShowErrorsAsync(response);
                return response;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Uploads the two ID photos (as base64) shown by the page's images.
        /// </summary>
        public async Task<HttpResponse> SignAndSubmitDocumentWithImages(ApplicantDocuments document, Image imageOne, Image imageTwo)
        {
            IsBusy = true;
            try
            {
                // An image that is null or whose source is neither a stream nor an existing file
                // is sent as an empty string.
                var one = await ToBase64(imageOne?.Source);
                var two = await ToBase64(imageTwo?.Source);
                var response = await apiService.SignAndSubmitDocumentWithImages(document, one, two);
                await ShowErrorsAsync(response);
                return response;
            }
            finally
            {
                IsBusy = false;
            }
        }

        // Field checks: each gives null when the field is fine (an empty field is left to
        // ValidateDocument), else the message to show.

        public bool W4FORMEitherZeroOrMultipleOf2000()
        {
            // For example, 6000 passes, while 3000 and -2000 fail.
            return IsZeroOrMultipleOf(PackageAssignDetail.EWC_QualifyingChildren, 2000);
        }

        /// <summary>
        /// For example, 1500 passes and 750 fails.
        /// </summary>
        public bool W4FORMEitherZeroOrMultipleOf500()
        {
            return IsZeroOrMultipleOf(PackageAssignDetail.EWC_OtherDependents, 500);
        }

        public string MEWEC_PersonalExemptionCommand()
        {
            // The value is trimmed first, so " 2 " passes; an empty value passes here, and
            // ValidateM4 requires it separately.
            return CheckChoice(PackageAssignDetail.MEWEC_PersonalExemption, "Personal exemption can only be 1 or 2.", "1", "2");
        }

        public string MEWEC_MarriedExemptionSpouseCommand()
        {
            // Nothing makes this field required, so an empty spouse exemption always passes.
            return CheckChoice(PackageAssignDetail.MEWEC_MarriedExemptionSpouse, "Spouse exemption can only be 4 or 5.", "4", "5");
        }

        public string MEWEC_QualifiedDependentsCommand()
        {
            var value = PackageAssignDetail.MEWEC_QualifiedDependents;
            // Only plain digits pass: "3" passes and "3.5" fails.
            return string.IsNullOrEmpty(value) || value.All(char.IsDigit) ? null : "Qualified dependents can only be a number.";
        }

        public string ZipCodeApplicantUnfocusedCommand()
        {
            // "02139" passes and "02139-1234" fails; the same rule applies to the preparer and
            // emergency contact zip codes.
            return CheckZipCode(PackageAssignDetail.A_ZipCode);
        }

        public string ZipCodePreparerUnfocusedCommand()
        {
            return CheckZipCode(PackageAssignDetail.P_ZipCode);
        }

        public string ZipCodeEmergencyUnfocusedCommand()
        {
            return CheckZipCode(PackageAssignDetail.PDFEC_ZipCode);
        }

        public string SSNUnFocusedCommand()
        {
            var ssn = PackageAssignDetail.A_USSSN;
            // Non-digits are dropped before counting, so "123-45-6789" passes as 9 digits.
            return string.IsNullOrEmpty(ssn) || Digits(ssn).Length == 9 ? null : "SSN should be 9 digits.";
        }

        public string DateOfBirthUnFocussed()
        {
            // The date of birth may be today but not later.
            return CheckDate(DateOfBirth, PackageAssignDetail.A_DOB, "Date of Birth", false);
        }

        public string ExpirationDateUnFocussed()
        {
            // The expiration date may be today but not earlier.
            return CheckDate(ExpirationDate, PackageAssignDetail.A_AnAlien, "Expiration Date", true);
        }

        public string MaritalDateUnFocussed()
        {
            // Empty passes; a typed date may not be later than today.
            return CheckDate(MaritalDate, PackageAssignDetail.PDF_MaritalStatusEffectiveDate, "Marital Status Date", false);
        }

        /// <summary>
        /// A-Number/USCIS number of an alien authorized to work.
        /// </summary>
        public string UNICUnFocussed()
        {
            // Empty passes; a typed number must be 7 to 9 digits after an optional leading A.
            return CheckUscisNumber(PackageAssignDetail.A_AlienOrUSCISNo);
        }

        /// <summary>
        /// A-Number/USCIS number of a lawful permanent resident.
        /// </summary>
        public string UNICUnFocussedLaw()
        {
            return CheckUscisNumber(PackageAssignDetail.A_ALawful);
        }

        private string ValidateI9()
        {
            var d = PackageAssignDetail;
            // ?? stops at the first message, so the user sees problems in this order. Zip code and
            // date of birth are checked for presence before format, while SSN and phone are
            // optional but must be well formed when entered. The citizenship status then decides
            // the extra checks: a lawful resident needs a USCIS number, and an alien goes through
            // ValidateAlien. Preparer fields are required only when the preparer flag is set.
            return Required(d.A_LastName, "Last Name")
                ?? Required(d.A_FirstName, "First Name")
                ?? Required(d.A_Address, "Address")
                ?? Required(d.A_CityTown, "City or Town")
                ?? Required(d.A_State, "State")
                ?? Required(d.A_ZipCode, "Zip Code") ?? ZipCodeApplicantUnfocusedCommand()
                ?? Required(DateOfBirth, "Date of Birth") ?? DateOfBirthUnFocussed()
                ?? SSNUnFocusedCommand()
                ?? CheckPhone(d.A_PhoneNumber)
                ?? (d.PenaltyOfPerjur == PenaltyOfPerjur.None ? "Please select your Citizenship Status." : null)
                ?? (d.PenaltyOfPerjur == PenaltyOfPerjur.ALawful ? Required(d.A_ALawful, "the USCIS Number") ?? UNICUnFocussedLaw() : null)
                ?? (d.PenaltyOfPerjur == PenaltyOfPerjur.AnAlien ? ValidateAlien() : null)
                ?? (d.P_IsPerparerOrTranslator ? ValidatePreparer() : null);
        }

        private string ValidateAlien()
        {
            var d = PackageAssignDetail;
            // At least one of the three numbers must be entered; whitespace-only counts as empty.
            if (string.IsNullOrWhiteSpace(d.A_AlienOrUSCISNo) && string.IsNullOrWhiteSpace(d.A_I94AdmissionNo) && string.IsNullOrWhiteSpace(d.A_PassportNo))
            {
                return "Please enter a USCIS Number, an I-94 Admission Number or a Foreign Passport Number.";
            }
            // The expiration date and USCIS number are checked only when entered. The country of
            // issuance is required only when a passport number is present.
            return ExpirationDateUnFocussed()
                ?? UNICUnFocussed()
                ?? (string.IsNullOrWhiteSpace(d.A_PassportNo) ? null : Required(d.A_CuntryOfIssue, "the Country of Issuance"));
        }

        private string ValidatePreparer()
        {
            var d = PackageAssignDetail;
            // Each preparer field is required, and the zip code must also be 5 digits.
            return Required(d.P_LastName, "the Preparer Last Name")
                ?? Required(d.P_FirstName, "the Preparer First Name")
                ?? Required(d.P_Address, "the Preparer Address")
                ?? Required(d.P_CityTown, "the Preparer City or Town")
                ?? Required(d.P_State, "the Preparer State")
                ?? Required(d.P_ZipCode, "the Preparer Zip Code") ?? ZipCodePreparerUnfocusedCommand();
        }

        private string ValidateW4()
        {
            // The filing status is required; the two dependent amounts already default to numbers,
            // so only their multiples are checked.
            if (PackageAssignDetail.EWC_MaritalStatus == OnbordingMaritalStatus.None)
            {
                return "Please select your Filing Status.";
            }
            if (!W4FORMEitherZeroOrMultipleOf2000())
            {
                return "Qualifying Children Amount can only be zero or a multiple of 2000.";
            }
            if (!W4FORMEitherZeroOrMultipleOf500())
            {
                return "Other Dependents Amount can only be zero or a multiple of 500.";
            }
            return null;
        }

        private string ValidateM4()
        {
            var d = PackageAssignDetail;
            // The personal exemption must be present and be 1 or 2; the spouse exemption and
            // qualified dependents are checked only when entered.
            return Required(d.MEWEC_PersonalExemption, "the Personal Exemption") ?? MEWEC_PersonalExemptionCommand()
                ?? MEWEC_MarriedExemptionSpouseCommand()
                ?? MEWEC_QualifiedDependentsCommand();
        }

        private string ValidateDirectDeposit()
        {
            var d = PackageAssignDetail;
            // Account 2 counts as in use once its type, routing number or account number has any
            // text; a deposit amount alone does not turn on its checks.
            var secondAccount = !string.IsNullOrEmpty(d.AIA2_AccountType) || !string.IsNullOrWhiteSpace(d.AIA2_RoutingNo) || !string.IsNullOrWhiteSpace(d.AIA2_AccountNo);
            return Required(d.AIA1_AccountType, "the Account 1 Type")
                ?? CheckAccount(d.AIA1_RoutingNo, d.AIA1_AccountNo, d.AIA1_DepositAmount, "Account 1")
                ?? (secondAccount ? Required(d.AIA2_AccountType, "the Account 2 Type") ?? CheckAccount(d.AIA2_RoutingNo, d.AIA2_AccountNo, d.AIA2_DepositAmount, "Account 2") : null);
        }

        private string ValidatePersonalData()
        {
            var d = PackageAssignDetail;
            return MaritalDateUnFocussed()
                ?? Required(d.PDFEC_FullName, "the Emergency Contact Name")
                ?? Required(d.PDFEC_Relationship, "the Emergency Contact Relationship")
                ?? Required(d.PDFEC_PhoneDialNo, "the Emergency Contact Phone") ?? CheckPhone(d.PDFEC_PhoneDialNo)
                ?? ZipCodeEmergencyUnfocusedCommand();
        }

        private static string CheckAccount(string routingNo, string accountNo, string depositAmount, string account)
        {
            // The routing number must be exactly 9 characters, all digits, so spaces make it fail:
            // "123 456 789" is rejected.
            if (string.IsNullOrWhiteSpace(routingNo) || routingNo.Length != 9 || !routingNo.All(char.IsDigit))
            {
                return account + " Routing Number should be 9 digits.";
            }
            // The account number is required and may be any length, as long as it holds only
            // digits.
            if (string.IsNullOrWhiteSpace(accountNo) || !accountNo.All(char.IsDigit))
            {
                return account + " Number should be digits only.";
            }
            // The deposit amount is optional. When given, it must parse with invariant rules,
            // which allow thousands separators, and must not be negative: "1,250.50" passes, while
            // "-5" and "abc" fail.
            if (!string.IsNullOrWhiteSpace(depositAmount) && !(double.TryParse(depositAmount, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) && amount >= 0))
            {
                return account + " Deposit Amount should be a number.";
            }
            return null;
        }

        /// <summary>
        /// Which form section the page shows, decided by the same name tests in the same order as
        /// DocumentPage.ReferenceStackLayoutToDocument.
        /// </summary>
        private static DocumentForm FormOf(ApplicantDocuments document)
        {
            // A null document or name becomes empty text, which matches nothing and gives Other.
            var name = document?.Name ?? string.Empty;
            // The first entry the name contains wins, so the order matters: a name containing both
            // "Information" and "I-9" is classed as Other. The ordinal Contains test is
            // case-sensitive, so "i-9" does not match.
            string[] order = { "Policy", "Background", "Information", "M-4", "Discriminatory", "I-9", "W-4", "Handbook", "Driver", "Waiver", "ADP Direct Deposit", "ADP Personal Data" };
            switch (order.FirstOrDefault(name.Contains))
            {
                case "M-4":
                    return DocumentForm.M4;
                case "I-9":
                    return DocumentForm.I9;
                case "W-4":
                    return DocumentForm.W4;
                case "ADP Direct Deposit":
                    return DocumentForm.DirectDeposit;
                case "ADP Personal Data":
                    return DocumentForm.PersonalData;
                default:
                    return DocumentForm.Other;
            }
        }

        private void LoadForm(PackageAssignDetail detail)
        {
            // The setter announces only the record. The derived properties are announced below so
            // their bindings read the new values.
            PackageAssignDetail = detail;
            // The backing fields are set directly so the setters do not parse them again;
            // formatting with DateFormat keeps the text in the form ParseDate accepts.
            dateOfBirth = detail.A_DOB?.ToString(DateFormat, CultureInfo.InvariantCulture);
            expirationDate = detail.A_AnAlien?.ToString(DateFormat, CultureInfo.InvariantCulture);
            maritalDate = detail.PDF_MaritalStatusEffectiveDate?.ToString(DateFormat, CultureInfo.InvariantCulture);
            OnPropertyChanged(nameof(DateOfBirth));
            OnPropertyChanged(nameof(ExpirationDate));
            OnPropertyChanged(nameof(MaritalDate));
            OnPropertyChanged(nameof(CitizenshipIndex));
            OnPropertyChanged(nameof(FilingStatusIndex));
            OnPropertyChanged(nameof(IsPreparerOrTranslator));
        }

        private static async Task<string> ToBase64(ImageSource source)
        {
            Stream stream = null;
            // Only stream and existing-file sources are read; any other source gives an empty
            // string.
            if (source is StreamImageSource streamSource)
            {
                stream = await streamSource.Stream(CancellationToken.None);
            }
            else if (source is FileImageSource fileSource && File.Exists(fileSource.File))
            {
                stream = File.OpenRead(fileSource.File);
            }
            if (stream == null)
            {
                return string.Empty;
            }
            // Disposes whichever stream was opened, after the copy.
            using (stream)
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                // Every 3 bytes become 4 base64 characters, so a 3-byte image gives 4 characters.
                return Convert.ToBase64String(memory.ToArray());
            }
        }

        private static DateTime? ParseDate(string text)
        {
            // Only text in exactly this format with a real calendar date parses: null and
            // "02/30/1990" both give null. The parsed value carries no time of day.
            return DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : (DateTime?)null;
        }

        private static string CheckDate(string text, DateTime? date, string label, bool mustBeFuture)
        {
            // Empty text passes here; whether the date is required is left to the caller's
            // Required check.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            // Text is present, but the setter could not parse it.
            if (date == null)
            {
                return label + " should be a valid date (MM/DD/YYYY).";
            }
            // The parsed date has no time, so a date equal to today passes both direction checks.
            if (mustBeFuture && date < DateTime.Today)
            {
                return label + " cannot be in the past.";
            }
            if (!mustBeFuture && date > DateTime.Today)
            {
                return label + " cannot be in the future.";
            }
            return null;
        }

        private static string CheckZipCode(string zipCode)
        {
            return string.IsNullOrEmpty(zipCode) || (zipCode.Length == 5 && zipCode.All(char.IsDigit)) ? null : "Zip Code should be 5 digits.";
        }

        private static string CheckPhone(string phone)
        {
            // Only digits are counted, so "(555) 123-4567" passes with 10 digits.
            return string.IsNullOrEmpty(phone) || Digits(phone).Length == 10 ? null : "Phone Number should be 10 digits.";
        }

        private static string CheckUscisNumber(string number)
        {
            if (string.IsNullOrEmpty(number))
            {
                return null;
            }
            // One leading A or a is dropped: "A123456789" leaves 9 digits and passes, while
            // "A12345" leaves 5 and fails.
            var digits = number.StartsWith("A", StringComparison.OrdinalIgnoreCase) ? number.Substring(1) : number;
            return digits.Length >= 7 && digits.Length <= 9 && digits.All(char.IsDigit) ? null : "USCIS Number should be 7 to 9 digits.";
        }

        private static string CheckChoice(string value, string message, params string[] allowed)
        {
            // The value is trimmed before comparing, and the comparison is exact text.
            return string.IsNullOrEmpty(value) || allowed.Contains(value.Trim()) ? null : message;
        }

        private static bool IsZeroOrMultipleOf(double amount, double step)
        {
            // 4000 % 2000 is 0 and passes; 2500 % 2000 is 500 and fails; negative amounts fail.
            return amount >= 0 && amount % step == 0;
        }

        private static string Required(string value, string label)
        {
            // Whitespace-only text counts as empty, giving messages such as "Please enter Last
            // Name.".
            return string.IsNullOrWhiteSpace(value) ? "Please enter " + label + "." : null;
        }

        private static string Digits(string text)
        {
            // char.IsDigit also accepts decimal digits from other scripts, so those count toward
            // the lengths above too.
            return new string(text.Where(char.IsDigit).ToArray());
        }
    }
}
