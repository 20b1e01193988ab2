namespace ZALNERO.Atlas.UI.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.6.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Category1,Category2,Category3,Category4,Category5,Category6,Category7")]
        public string CategoryDefaultFields {
            get {
                return ((string)(this["CategoryDefaultFields"]));
            }
            set {
                this["CategoryDefaultFields"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name,CreateDate,UpdateDate,Examiner.Name,Module.ModuleName,Patient.FirstName,Patient" +
            ".LastName,Stage")]
        public string SessionObjectFields {
            get {
                return ((string)(this["SessionObjectFields"]));
            }
            set {
                this["SessionObjectFields"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name,Initials,WorkMobile,WorkEmail,WorkPhone,Email,Pid,Remarks,Department,Title,Clin" +
            "ic,ImageId,IsEvaluator,WorkDirect,CountryId,Telephone,Fax,Address,Address2,ZipC" +
            "ode,State,County,UniqueId,ClinicId,CreateDate,UpdateDate,City")]
        public string ExaminerObjectFields {
            get {
                return ((string)(this["ExaminerObjectFields"]));
            }
            set {
                this["ExaminerObjectFields"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Username,Password,WindowsLogon,IsEnabled")]
        public string UserObjectFields {
            get {
                return ((string)(this["UserObjectFields"]));
            }
            set {
                this["UserObjectFields"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name,CreateDate,UpdateDate,PatientId,ExaminerId")]
        public string SessionFieldStrings {
            get {
                return ((string)(this["SessionFieldStrings"]));
            }
            set {
                this["SessionFieldStrings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SessionField {
            get {
                return ((string)(this["SessionField"]));
            }
            set {
                this["SessionField"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Files,Name,Address,Address2,ZipCode,City,State,County,CountryId,Telephone,Fax,Email," +
            "VatNo,Remarks,UniqueId,CreateDate,UpdateDate,Id,XmlInfo,ImageId,Examiners,Patie" +
            "nts")]
        public string ClinicObjectFields {
            get {
                return ((string)(this["ClinicObjectFields"]));
            }
            set {
                this["ClinicObjectFields"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name,CreateDate,UpdateDate,PatientId,ExaminerId")]
        public string SessionSearchFieldStrings {
            get {
                return ((string)(this["SessionSearchFieldStrings"]));
            }
            set {
                this["SessionSearchFieldStrings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Sessions,Reports,Files,Clinic,ImageId,XmlInfo,ClinicId,Id,UniqueId,CreateDate,Upda" +
            "teDate,BirthDate,Pid,Insurer,InsuranceNumber,IsInsured,BillingNumber,AlternatePi" +
            "d,MothersName,FirstName,LastName,Initials,Occupation,Address,Address2,ZipCode,Ci" +
            "ty,State,County,Municipal,CountryId,Telephone,Fax,Mobile,Email,Remarks,IsImporte" +
            "d,ImportSource,Physician,ReferredBy,Category1,Category2,Category3,Category4,Cate" +
            "gory5,Category6,Category7,IsActive,TrackingId,IsTracked,ExpectedBirthDate,Gender" +
            ",AdjustedAge")]
        public string PatientObjectFields {
            get {
                return ((string)(this["PatientObjectFields"]));
            }
            set {
                this["PatientObjectFields"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public float SearchLatency {
            get {
                return ((float)(this["SearchLatency"]));
            }
        }
    }
}
