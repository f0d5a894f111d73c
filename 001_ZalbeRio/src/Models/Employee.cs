/*
 * Plain data shapes for employee records sent to and from a server: an application form, an
 * onboarding request, the employee's own status, and a dashboard summary. The Self and Summary
 * wrappers derive from HttpResponse, so each carries the shared Result flag and error fields next
 * to its payload. None of these types hold logic.
 */
using System;


namespace ZalbeRio.Models
{
    public class EmployeeApplication
    {
        public Guid FranchiseId { get; set; }

        public Guid CostCenterId { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string ZipCode { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }
    }

    public class EmployeeOnBoardRequest
    {
        public string EmailAddress { get; set; }
        public string EmployeeNumber { get; set; }
    }

    /// <summary>
    /// Holds the franchise id as a string, while EmployeeApplication holds it as a Guid.
    /// </summary>
    public class EmployeeSelf
    {
        public bool Active { get; set; }

        public bool Pending { get; set; }

        public string Status { get; set; }

        public bool IsDisabled { get; set; }

        public string FranchiseId { get; set; }

        public string FranchiseNumber { get; set; }

        public string EmployeeNumber { get; set; }
    }

    public class EmployeeSelfResponse : HttpResponse
    {
        public EmployeeSelf Self { get; set; }
    }

    /// <summary>
    /// Same wrapper shape as EmployeeSelfResponse, but its payload is a CustomerDetails.
    /// </summary>
    public class CustomerSelfResponse : HttpResponse
    {
        public CustomerDetails Self { get; set; }
    }

    public class EmployeeSummary
    {
        public JobOrder NextJob { get; set; }
        public int TodaysJobsCount { get; set; }
        public int UpcomingJobsCount { get; set; }
        public int OverdueTimeslipsCount { get; set; }
        public int UnReadNotificationsCount { get; set; }
    }

    public class EmployeeSummaryResponse : HttpResponse
    {
        public EmployeeSummary Summary { get; set; }
    }
}
