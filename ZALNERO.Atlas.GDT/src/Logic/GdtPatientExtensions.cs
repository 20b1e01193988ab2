/*
 * Compares and merges patient data parsed from an exchange file with a stored Patient record.
 * AreEqual checks the two records field by field, and CopyTo writes parsed values onto the stored
 * record. Both pass gender through ToAtlasGender, so the stored integer code is compared and
 * assigned the same way. Field names differ in two pairs: Phone goes to Telephone and
 * PatientNumber goes to Pid.
 */
using ZALNERO.Atlas.Adapter.DataService;

namespace ZALNERO.Atlas.GDT.Logic
{
    internal static class GdtPatientExtensions
    {
        /// <summary>
        /// Both null gives true, one null gives false. Otherwise the result is true when every
        /// field is equal.
        /// </summary>
        public static bool AreEqual(this GdtPatient gdtPatient, Patient patient)
        {
            if (gdtPatient == null && patient == null)
            {
                return true;
            }

            if (gdtPatient == null || patient == null)
            {
                return false;
            }

            // The expression negates "any field differs", so evaluation stops at the first unequal
            // field. A null parsed field counts as different from a non-null stored value. For
            // example, a parsed City of null against a stored "Bonn" gives false. CopyTo keeps
            // "Bonn" in that case, so comparing the same pair again after CopyTo still gives
            // false.
            return !(
                patient.FirstName != gdtPatient.FirstName ||
                patient.LastName != gdtPatient.LastName ||
                patient.BirthDate != gdtPatient.BirthDate ||
                patient.Gender != gdtPatient.Gender.ToAtlasGender() ||
                patient.Address != gdtPatient.Address ||
                patient.Address2 != gdtPatient.Address2 ||
                patient.City != gdtPatient.City ||
                patient.InsuranceNumber != gdtPatient.InsuranceNumber ||
                patient.Insurer != gdtPatient.Insurer ||
                patient.Mobile != gdtPatient.Mobile ||
                patient.Telephone != gdtPatient.Phone ||
                patient.Email != gdtPatient.Email ||
                patient.Physician != gdtPatient.Physician ||
                patient.ZipCode != gdtPatient.ZipCode ||
                patient.Pid != gdtPatient.PatientNumber);
        }

        /// <summary>
        /// Null fields keep the existing value.
        /// </summary>
        public static void CopyTo(this GdtPatient gdtPatient, Patient patient)
        {
            patient.FirstName = gdtPatient.FirstName ?? patient.FirstName;
            patient.LastName = gdtPatient.LastName ?? patient.LastName;
            patient.BirthDate = gdtPatient.BirthDate ?? patient.BirthDate;
            // Gender is always overwritten, so a set without a parseable gender clears the stored
            // one.
            patient.Gender = gdtPatient.Gender.ToAtlasGender();
            // Each ?? keeps the stored value only when the parsed value is null. An empty string
            // is not null, so it overwrites the stored value.
            patient.Address = gdtPatient.Address ?? patient.Address;
            patient.Address2 = gdtPatient.Address2 ?? patient.Address2;
            patient.City = gdtPatient.City ?? patient.City;
            patient.InsuranceNumber = gdtPatient.InsuranceNumber ?? patient.InsuranceNumber;
            patient.Insurer = gdtPatient.Insurer ?? patient.Insurer;
            patient.Mobile = gdtPatient.Mobile ?? patient.Mobile;
            patient.Telephone = gdtPatient.Phone ?? patient.Telephone;
            patient.Email = gdtPatient.Email ?? patient.Email;
            patient.Physician = gdtPatient.Physician ?? patient.Physician;
            patient.ZipCode = gdtPatient.ZipCode ?? patient.ZipCode;
            patient.Pid = gdtPatient.PatientNumber ?? patient.Pid;
        }

        /// <summary>
        /// Man maps to 1 and Woman to 0. Any other value, or null, maps to null.
        /// </summary>
        public static int? ToAtlasGender(this Gender? gender)
        {
            // The (int?) casts give the nested conditional a nullable result type, which lets null
            // be one of its branches.
            return gender == null ? null :
                (gender.Value == Gender.Man ? (int?)1 : (gender.Value == Gender.Woman ? (int?)0 : null));
        }
    }
}
