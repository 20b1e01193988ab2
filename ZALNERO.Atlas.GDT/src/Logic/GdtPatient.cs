/*
 * Holds patient data taken from one parsed GdtSet. Each property comes from the first line with
 * the matching code, trimmed, and a code missing from the set leaves the property null. The
 * parameterless constructor leaves every property unset so the object can be filled by hand.
 */
using System;

namespace ZALNERO.Atlas.GDT.Logic
{
    internal class GdtPatient
    {
        public GdtPatient()
        {
        }

        public GdtPatient(GdtSet set)
        {
            PatientNumber = set.GetContent(GdtCode.PatientNumber)?.Trim();
            FirstName = set.GetContent(GdtCode.FirstName)?.Trim();
            LastName = set.GetContent(GdtCode.LastName)?.Trim();
            // Day-first content ddMMyyyy becomes yyyyMMdd followed by six zeros; content that
            // fails the date check becomes fourteen zeros, and a missing field stays null.
            BirthDate = GdtTools.GdtDateToISO8601DateTime(set.GetContent(GdtCode.BirthDate))?.Trim();
            Insurer = set.GetContent(GdtCode.Insurer)?.Trim();
            InsuranceNumber = set.GetContent(GdtCode.InsuranceNumber)?.Trim();
            Address = set.GetContent(GdtCode.Address)?.Trim();
            Address2 = set.GetContent(GdtCode.Address2)?.Trim();
            Gender gender;
            // Enum.TryParse accepts member names and also any integer text, even one with no
            // defined member; a failed parse or a missing field leaves Gender null.
            if (Enum.TryParse(set.GetContent(GdtCode.Gender), out gender))
            {
                Gender = gender;
            }

            ZipCode = set.GetContent(GdtCode.ZipCode)?.Trim();
            City = set.GetContent(GdtCode.City)?.Trim();
            Phone = set.GetContent(GdtCode.Telephone)?.Trim();
            Mobile = set.GetContent(GdtCode.Mobile)?.Trim();
            Email = set.GetContent(GdtCode.Email)?.Trim();
            Physician = set.GetContent(GdtCode.Physician)?.Trim();
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PatientNumber { get; set; }

        public string BirthDate { get; set; }

        public string InsuranceNumber { get; set; }

        public string Address { get; set; }

        public string Address2 { get; set; }

        public Gender? Gender { get; set; }

        public string ZipCode { get; set; }

        public string City { get; set; }

        public string Mobile { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Physician { get; set; }

        public string Insurer { get; set; }
    }
}
