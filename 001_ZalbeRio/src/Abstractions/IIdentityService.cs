/*
 * Holds the signed-in user's names, emails, id, user type and status flags. It offers setters that
 * take a JWT string or an EmployeeSelf model, and a Clear method.
 */
using System;

namespace ZalbeRio.Abstractions
{
    public interface IIdentityService
    {

        string EmployeeType { get; }
        string CustomerType { get; }

        string FirstName { get; }
        string LastName { get; }
        string[] EmailAddresses { get; }
        System.Guid Id { get; }
        string UserType { get; }
        void SetSelf(Models.EmployeeSelf self);

        void SetClaims(string jwt);

        bool IsCustomer{ get; }
        bool IsEmployee { get; }
        bool IsActive { get; }
        bool IsPending { get; }

        void Clear();
    }
}
