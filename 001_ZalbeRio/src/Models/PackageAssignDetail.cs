/*
 * Carries one flat set of form values, grouped only by property-name prefix: strings, nullable and
 * plain dates, booleans, doubles and a few enum values, plus version, deletion and audit fields.
 * It holds no logic, so whatever code fills or reads an instance decides validation, formatting
 * and which groups belong together. Nullable dates let an unfilled date stay null, while numeric
 * and boolean fields cannot tell blank from 0 or false.
 */
using System;

namespace ZalbeRio.Models
{
    /// <summary>
    /// A fresh instance has every string and nullable date null, every double 0, every bool false,
    /// Version 0, and each enum property at its zero value.
    /// </summary>
    public class PackageAssignDetail
    {
        //IMMIGRATION
        public string DocumentID { get; set; }
        public PenaltyOfPerjur PenaltyOfPerjur { get; set; }
        public string Signature { get; set; }
        public string A_LastName { get; set; }
        public string A_FirstName { get; set; }
        public string A_MiddleName { get; set; }
        public string A_OtherLastName { get; set; }
        public string A_Address { get; set; }
        public string A_AptNumber { get; set; }
        public string A_CityTown { get; set; }
        public string A_State { get; set; }
        public string A_ZipCode { get; set; }
        /// <summary>
        /// Nullable so an unknown date stays null instead of DateTime.MinValue; the same holds for
        /// every DateTime? property here.
        /// </summary>
        public DateTime? A_DOB { get; set; }
        /// <summary>
        /// Kept as text, so leading zeros and any separators survive exactly as entered; no format
        /// is checked.
        /// </summary>
        public string A_USSSN { get; set; }
        public string A_Email { get; set; }
        public string A_PhoneNumber { get; set; }
        public string A_ALawful { get; set; }
        /// <summary>
        /// Despite its name this holds a nullable date, not a flag.
        /// </summary>
        public DateTime? A_AnAlien { get; set; }
        public string A_AlienOrUSCISNo { get; set; }
        public string A_I94AdmissionNo { get; set; }
        public string A_PassportNo { get; set; }
        public string A_CuntryOfIssue { get; set; }
        public string A_I9Signature { get; set; }
        public DateTime? A_I9SignatureDate { get; set; }
        /// <summary>
        /// Defaults to false; nothing in this class clears or checks the P_ fields below when the
        /// flag is false.
        /// </summary>
        public bool P_IsPerparerOrTranslator { get; set; }
        public string P_Signature { get; set; }
        public DateTime? P_SignatureDate { get; set; }
        public string P_LastName { get; set; }
        public string P_FirstName { get; set; }
        public string P_MiddleName { get; set; }
        public string P_Address { get; set; }
        public string P_CityTown { get; set; }
        public string P_State { get; set; }
        public string P_ZipCode { get; set; }
        /// <summary>
        /// Five parallel slots, MLA, MLAOne, MLATwo, MLB and MLC, each store title, issuing
        /// authority, number and an optional expiration date; no rule here ties which slots are
        /// filled together.
        /// </summary>
        public string MLA_DocumentTitle { get; set; }
        public string MLA_IssuingAuthority { get; set; }
        public string MLA_DocumentNumber { get; set; }
        public DateTime? MLA_ExpirationDate { get; set; }
        public string MLAOne_DocumentTitle { get; set; }
        public string MLAOne_IssuingAuthority { get; set; }
        public string MLAOne_DocumentNumber { get; set; }
        public DateTime? MLAOne_ExpirationDate { get; set; }
        public string MLATwo_DocumentTitle { get; set; }
        public string MLATwo_IssuingAuthority { get; set; }
        public string MLATwo_DocumentNumber { get; set; }
        public DateTime? MLATwo_ExpirationDate { get; set; }
        public string MLB_DocumentTitle { get; set; }
        public string MLB_IssuingAuthority { get; set; }
        public string MLB_DocumentNumber { get; set; }
        public DateTime? MLB_ExpirationDate { get; set; }
        public string MLC_DocumentTitle { get; set; }
        public string MLC_IssuingAuthority { get; set; }
        public string MLC_DocumentNumber { get; set; }
        public DateTime? MLC_ExpirationDate { get; set; }
        public string M_AdditionalInfo { get; set; }
        public DateTime? M_EmpFirstDayEmployment { get; set; }
        public string M_Signature { get; set; }
        public DateTime? M_SignatureDate { get; set; }
        public string M_TitleOfEmployer { get; set; }
        public string M_LastName { get; set; }
        public string M_FirstName { get; set; }
        public string M_BusinessName { get; set; }
        public string M_BusinessAddress { get; set; }
        public string M_CityTown { get; set; }
        public string M_State { get; set; }
        public string M_ZipCode { get; set; }
        /// <summary>
        /// The MR_ block runs through MR_EmployerName and includes MPOP_DocumentNumber, which has a
        /// different prefix but sits among the same fields.
        /// </summary>
        public string MR_LastName { get; set; }
        public string MR_FirstName { get; set; }
        public string MR_MiddleName { get; set; }
        public DateTime? MR_DateOfRehire { get; set; }
        public string MR_DocumentTitle { get; set; }
        public DateTime? MR_ExpirationDate { get; set; }
        public string MPOP_DocumentNumber { get; set; }
        public string MR_Signature { get; set; }
        public DateTime? MR_Date { get; set; }
        public string MR_EmployerName { get; set; }
        /// <summary>
        /// These MEWEC values are strings, so arithmetic on them requires parsing and this class
        /// accepts any text; the four bool flags after them default to false.
        /// </summary>
        public string MEWEC_PersonalExemption { get; set; }
        public string MEWEC_MarriedExemptionSpouse { get; set; }
        public string MEWEC_QualifiedDependents { get; set; }
        public string MEWEC_TotaExemptionsClaimed { get; set; }
        public string MEWEC_AdditionaPpayPeriod { get; set; }
        public bool MEWEC_HeadOfHousehold { get; set; }
        public bool MEWEC_SpouseBlind { get; set; }
        public bool MEWEC_Blind { get; set; }
        public bool MEWEC_FullTimeStudent { get; set; }
        public string MEWEC_Signature { get; set; }
        public DateTime? MEWEC_Date { get; set; }


        /// <summary>
        /// Starts at 0 and nothing in this class changes it; callers that need versioning must set
        /// it.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// A flag only: setting it true leaves every other field intact.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// CreatedOn and UpdatedOn are non-nullable, unlike the form dates, so an unset value reads
        /// as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }
        public OnbordingMaritalStatus EWC_MaritalStatus { get; set; }
        public bool EWC_TwoJobsTotoal { get; set; }
        /// <summary>
        /// The EWC amounts are doubles, so an empty entry and an entered 0 are indistinguishable.
        /// </summary>
        public double EWC_QualifyingChildren { get; set; }
        public double EWC_OtherDependents { get; set; }
        /// <summary>
        /// Stored on its own: this class does not derive it from EWC_QualifyingChildren and
        /// EWC_OtherDependents, so setting those two leaves this value unchanged.
        /// </summary>
        public double EWC_QualifyingDependentTotal { get; set; }
        public double EWC_OtherIncome { get; set; }
        public double EWC_Deductions { get; set; }
        public double EWC_ExtraWithholding { get; set; }
        public double EWC_TwoJobs { get; set; }
        public double EWC_ThreeJobsA { get; set; }
        public double EWC_ThreeJobsB { get; set; }
        public double EWC_ThreeJobsC { get; set; }
        public double EWC_PayPeriodsPerYear { get; set; }
        public double EWC_DivideAnnualAmount { get; set; }
        public double EWC_DWOne { get; set; }
        public double EWC_DWTwo { get; set; }
        public double EWC_DWThree { get; set; }
        public double EWC_DWFour { get; set; }
        public double EWC_DWFive { get; set; }
        public string EWC_NameAddress { get; set; }
        public string EWC_EIN { get; set; }
        public DateTime? EWC_EmployeeDate { get; set; }
        public string EWC_EmployeeSignature { get; set; }
        /// <summary>
        /// Four account slots AIA1 to AIA4 share the same shape except the deposit amount, which is
        /// a string in slots 1 and 2 but a double in slots 3 and 4, so code treating all four alike
        /// must convert per slot.
        /// </summary>
        public string AIA1_AccountType { get; set; }
        public string AIA1_RoutingNo { get; set; }
        public string AIA1_AccountNo { get; set; }
        public string AIA1_DepositAmount { get; set; }
        public double AIA1_PercentAmount { get; set; }
        public string AIA2_AccountType { get; set; }
        public string AIA2_RoutingNo { get; set; }
        public string AIA2_AccountNo { get; set; }
        public string AIA2_DepositAmount { get; set; }
        public double AIA2_PercentAmount { get; set; }
        public string AIA3_AccountType { get; set; }
        public string AIA3_RoutingNo { get; set; }
        public string AIA3_AccountNo { get; set; }
        public double AIA3_DepositAmount { get; set; }
        public double AIA3_PercentAmount { get; set; }
        public string AIA4_AccountType { get; set; }
        public string AIA4_RoutingNo { get; set; }
        public string AIA4_AccountNo { get; set; }
        public double AIA4_DepositAmount { get; set; }
        public double AIA4_PercentAmount { get; set; }
        public DateTime? AI_EmployeeDate { get; set; }
        public string AI_EmployeeSignature { get; set; }
        public DateTime? AI_ManagerDate { get; set; }
        public string AI_ManagerSignature { get; set; }
        /// <summary>
        /// Four deduction account entries kept as plain strings, separate from the AIA slots above;
        /// nothing links them by index.
        /// </summary>
        public string AI_DeductionAccount1 { get; set; }
        public string AI_DeductionAccount2 { get; set; }
        public string AI_DeductionAccount3 { get; set; }
        public string AI_DeductionAccount4 { get; set; }
        public string PDF_Address2 { get; set; }
        public string PDF_Address3 { get; set; }
        public string PDF_County { get; set; }
        public string PDF_Country { get; set; }
        /// <summary>
        /// Enum property; an unset instance holds the Gender value numbered 0.
        /// </summary>
        public Gender PDF_Gender { get; set; }
        public DateTime? PDF_MaritalStatusEffectiveDate { get; set; }
        public string PDFEC_FullName { get; set; }
        public string PDFEC_Relationship { get; set; }
        public string PDFEC_EmailOrAddress { get; set; }
        public string PDFEC_PhoneAreaCode { get; set; }
        public string PDFEC_PhoneDialNo { get; set; }
        public string PDFEC_Address1 { get; set; }
        public string PDFEC_Address2 { get; set; }
        public string PDFEC_Address3 { get; set; }
        public string PDFEC_City { get; set; }
        public string PDFEC_State { get; set; }
        public string PDFEC_Country { get; set; }
        public string PDFEC_ZipCode { get; set; }
        public DateTime? PDFEC_EmployeeDate { get; set; }
        public string PDFEC_EmployeeSignature { get; set; }
        public string PDFPI_GradeCode { get; set; }
        public string PDFPI_CompanyCode { get; set; }
        public string PDFPI_CategoryCode { get; set; }
        public string PDFPI_RateType { get; set; }
        public string PDFPI_Flsa { get; set; }
        /// <summary>
        /// PDFPA rates are doubles defaulting to 0, while PDFPF_PayFrequency is free text, so no
        /// pay period count is derived from it here.
        /// </summary>
        public double PDFPA_DailyAmount { get; set; }
        public double PDFPA_HourlyRate { get; set; }
        public double PDFPA_PayPeriodRate { get; set; }
        public string PDFPF_PayFrequency { get; set; }
        public DateTime? PDFAS_ManagerDate { get; set; }
        public string PDFAS_ManagerSignature { get; set; }
    }
}
