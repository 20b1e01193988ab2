/*
 * Maps readable names to the four-character GDT field codes that GdtLine cuts from characters 4 to
 * 7 of each record line. GdtParser compares line codes with GdtType to start a new record,
 * GdtSet.GetGdtString looks for LengthOfFile, and GdtPatient reads its properties by these codes.
 * The members are static fields rather than const, so they cannot serve as case labels in a switch
 * statement.
 */
namespace ZALNERO.Atlas.GDT.Logic
{
    public static class GdtCode
    {
        public static string SoftwareManufacturer = "0102";

        public static string SoftwareName = "0103";

        public static string SoftwareVersion = "0132";

        public static string Insurer = "0202";

        public static string Physician = "0212";

        /// <summary>
        /// GdtPatient reads the first line with this code, trimmed, as the patient number.
        /// </summary>
        public static string PatientNumber = "3000";

        public static string PatientPrefix = "3100"; //(i.e. "Ph.D.")

        public static string LastName = "3101";

        public static string FirstName = "3102";

        /// <summary>
        /// Content of this field is day-first with eight digits; GdtTools converts it to a
        /// year-first string and back.
        /// </summary>
        public static string BirthDate = "3103";

        public static string Title = "3104"; //(i.e. "Mr." or "Ms.")

        public static string InsuranceNumber = "3105";

        public static string Address2 = "3106";

        public static string Address = "3107";

        public static string TypeOfInsurance = "3108"; //(public or private)

        /// <summary>
        /// GdtPatient parses this content with Enum.TryParse into its Gender enum; text that does
        /// not parse leaves Gender null.
        /// </summary>
        public static string Gender = "3110";

        public static string ZipCode = "3112";

        public static string City = "3113";

        public static string Mobile = "3618";

        public static string Email = "3619";

        public static string Height = "3622";

        public static string Weight = "3623";

        public static string Telephone = "3626";

        public static string Language = "3628";

        public static string DayOfTreatment = "6200";

        public static string TimeOfTreatment = "6201";

        public static string CurrentDiagnose = "6205"; //(subject of investigation)

        public static string Result = "6220";

        public static string ResultFromDevice = "6221";

        public static string NumberAdditionalLines = "6226";

        public static string Comments = "6227";

        public static string ResultTableText = "6228"; //(e.g. thd-values)

        public static string AttributeArchiveFile = "6302";

        public static string FileFormat = "6303";

        public static string FileContentInformation = "6304";

        public static string FileReference = "6305";

        /// <summary>
        /// A line with this code starts each record: GdtParser opens a new set at every occurrence
        /// after the first, and GdtSet.IsValid requires exactly one such line, placed first.
        /// </summary>
        public static string GdtType = "8000";

        /// <summary>
        /// When a set has no line with this code, GdtSet.GetGdtString inserts one as the second
        /// line, holding a five-digit total length.
        /// </summary>
        public static string LengthOfFile = "8100";

        public static string GdtIdReceiver = "8315";

        public static string GdtIdSender = "8316";

        public static string Instrument = "8402";

        public static string RequestedTestId = "8410";

        public static string TestName = "8411";

        public static string TestStatus = "8418";

        public static string ResultValue = "8420";

        public static string ResultUnit = "8421";

        public static string TestMaterialId = "8428";

        public static string TestMaterialIndex = "8429"; //(e.g. number of ear)

        public static string TestMaterialName = "8430"; //(e.g. ear)

        public static string TestMaterialSpecification = "8431"; //(e.g. left)

        public static string TestDate = "8432";

        public static string DateUnits = "8437"; //(e.g. frequency in Hz)

        public static string DataValues = "8438"; //(e.g. 1000 for frequency in Hz)

        public static string TestTime = "8439";

        public static string StandardValueText = "8460"; //(e.g. text for normal-hearing or pathological result)

        public static string StandardValueLowerThreshold = "8461"; //(e.g. 0)

        public static string StandardValueUpperThreshold = "8462"; //(e.g. 25)

        public static string TestNotes = "8470";

        public static string ResultsText = "8480"; //(in case of ABR: e.g. clinical results text)

        public static string Signature = "8990";

        public static string CharacterSet = "9206";

        public static string GdtVersion = "9218";
    }
}
