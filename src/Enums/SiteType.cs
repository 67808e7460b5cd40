namespace EvroRa.Enums
{
    /// <summary>
    /// The kind of reimbursement site an employer runs; Payroll adds reimbursements to the
    /// paycheck.
    /// </summary>
    public enum SiteType
    {
        Payroll
    }
}
