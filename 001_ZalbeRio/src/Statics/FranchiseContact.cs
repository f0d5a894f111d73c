namespace ZalbeRio.Statics
{
    /// <summary>
    /// The signed-in user's franchise, filled by the account status call.
    /// </summary>
    public static class FranchiseContact
    {
        public static string FranhiseId { get; set; }

        public static string FranchiseNumber { get; set; }

        public static string EmployeeNumber { get; set; }
    }
}
