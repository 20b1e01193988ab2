using System.Collections.ObjectModel;
using System.Data.Services.Common;

namespace ZALNERO.Atlas.Adapter.DataService
{
    /// <summary>
    /// The entity types of the Atlas data service, with the members the program uses. Dates are
    /// kept in the stored text form yyyyMMddHHmmss.
    /// </summary>
    [DataServiceKey("Id")]
    public partial class Patient
    {
        public int Id { get; set; }
        public string Pid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string BirthDate { get; set; }
        public int? Gender { get; set; }
        public string Address { get; set; }
        public string Address2 { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Telephone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Insurer { get; set; }
        public string InsuranceNumber { get; set; }
        public string Physician { get; set; }
        public int? ClinicId { get; set; }
        public int? ImageId { get; set; }
        public string CreateDate { get; set; }
        public string UpdateDate { get; set; }
        /// <summary>The patient's picture (ImageId).</summary>
        public File Files { get; set; }
    }

    [DataServiceKey("Id")]
    public partial class Session
    {
        public int Id { get; set; }
        public int PatientId { get; set; }
        public string Name { get; set; }
        public string CreateDate { get; set; }
        public string UpdateDate { get; set; }
    }

    [DataServiceKey("Id")]
    public partial class User
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public int? ExaminerId { get; set; }
        public Examiner Examiner { get; set; }
        public Collection<Group> Groups { get; set; } = new Collection<Group>();
    }

    [DataServiceKey("Id")]
    public partial class Examiner
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Initials { get; set; }
        public int? ClinicId { get; set; }
    }

    [DataServiceKey("Id")]
    public partial class Clinic
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    [DataServiceKey("Id")]
    public partial class Group
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A permission code: the kinds of object (PermissionObject bits) it grants rights on.</summary>
    [DataServiceKey("Id")]
    public partial class Permission
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Code { get; set; }
    }

    /// <summary>The rights (Crud bits) that a group has through a permission code.</summary>
    [DataServiceKey("Id")]
    public partial class PermissionGroup
    {
        public int Id { get; set; }
        public int GroupId { get; set; }
        public int PermissionId { get; set; }
        public int Crud { get; set; }
    }

    /// <summary>An audit entry.</summary>
    [DataServiceKey("Id")]
    public partial class Log
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int Crud { get; set; }
        public int PermissionObjectId { get; set; }
        public int ObjectId { get; set; }
        public string Message { get; set; }
        public string CreateDate { get; set; }
    }
}

namespace ZALNERO.Atlas.Adapter.DataService
{
    /// <summary>A hearing test of a session; Image holds XAML text of a ResourceDictionary.</summary>
    [DataServiceKey("Id")]
    public partial class Test
    {
        public int Id { get; set; }
        public int SessionId { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
    }

    /// <summary>The ear a test result is for: Side is UNDEFINED, LEFT, RIGHT or BOTH.</summary>
    [DataServiceKey("Id")]
    public partial class TestEar
    {
        public int Id { get; set; }
        public int TestId { get; set; }
        public string Side { get; set; }
    }

    /// <summary>The outcome of a test: Status is UNDEFINED, PASS, REFER, COULD_NOT_TEST, INVALID, NOT_REQUIRED or ABORT.</summary>
    [DataServiceKey("Id")]
    public partial class TestStatus
    {
        public int Id { get; set; }
        public int TestId { get; set; }
        public string Status { get; set; }
    }

    /// <summary>A stored file, such as a patient's picture.</summary>
    [DataServiceKey("Id")]
    public partial class File
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public byte[] Image { get; set; }
    }
}
