namespace ZALNERO.Atlas.GDT.Logic
{
    /// <summary>
    /// InsuranceType defines the different types of insurance of patients.
    /// </summary>
    public enum InsuranceType
    {
        /// <summary>
        /// The members start at 1, so default(InsuranceType), which is 0, matches no named member.
        /// </summary>
        Member = 1,
        FamilyInsurance = 2,
        Pensionist = 3
    }
}
