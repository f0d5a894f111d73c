/*
 * Identifies menu and navigation entries for customer and employee screens. Every value is given
 * explicitly, so moving a member does not change its number, and Unknown is the zero default.
 */
namespace ZalbeRio.Models
{
    public enum MenuType
    {
        Unknown = 0,
        CustomerHome = 1,
        OrderHistory = 2,
        LogOut = 3,
        EmployeeHome = 4,
        OrderList = 5,
        OrderCreate = 6,
        Order = 7,
        TimeConfirmations = 8,
        CallRenreFen = 9,
        JobList = 10,
        JobHistory = 11,
        AvailableJobs = 12,
        AvailableJobList = 13,
        Notifications = 14,
        Leave = 15,
        HRMail = 16,
        DeleteAccount = 17,
        ProfilePage = 18,
        Document = 19,

    }
}
