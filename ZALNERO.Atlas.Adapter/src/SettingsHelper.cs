/*
 * Stores named values as one XML-serialized list per scope. The Local list lives in a file; each
 * other scope is a single text value on the Atlas service, under a key built from the scope. Every
 * call loads the whole list afresh and nothing is cached, so a write reads the list, replaces the
 * named entry, serializes the list and stores it back. Values pass both ways through the
 * TypeDescriptor converter of their type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Adapter
{
    /// <summary>
    /// Keeps settings as lists of Setting, one list a scope: Local in a file of this computer, the
    /// others on the server (Application for this application, User for the logged-in user,
    /// Database for everyone). Values are written and read in the invariant culture.
    /// </summary>
    public class SettingsHelper : ISettingsHelper
    {
        /// <summary>
        /// Shared by all instances and scopes, since every scope stores the same
        /// List&lt;Setting&gt; shape.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<Setting>));
        private readonly IAtlasAdapter adapter;
        private readonly string applicationName;
        private readonly string localFile;

        public SettingsHelper(IAtlasAdapter adapter, string applicationName, string localFile)
        {
            this.adapter = adapter;
            this.applicationName = applicationName;
            this.localFile = localFile;
        }

        public event EventHandler<string> DatabaseSettingsChanged;

        public bool Exists(string name, SettingScope scope)
        {
            return Load(scope).Any(s => s.Name == name);
        }

        /// <summary>The stored value converted to T, or default(T) when there is none.</summary>
        public T GetSetting<T>(string name, SettingScope scope)
        {
            var value = Load(scope).FirstOrDefault(s => s.Name == name)?.Value;
            // A missing name and a stored null both give default(T). For example, GetSetting<int>
            // gives 42 for a stored "42" and gives 0 when the name is missing.
            return value == null ? default(T) : (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }

        public void SetSetting(object sender, string name, SettingScope scope, object value)
        {
            var settings = Load(scope);
            settings.RemoveAll(s => s.Name == name);
            // RemoveAll before Add keeps at most one entry per name, so a second write replaces
            // the first.
            settings.Add(new Setting(name, value == null ? null : TypeDescriptor.GetConverter(value).ConvertToInvariantString(value)));
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                Serializer.Serialize(writer, settings);
                if (scope == SettingScope.Local)
                {
                    // A relative localFile is resolved against the current directory, and its
                    // folder is created before the file is written.
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localFile)));
                    File.WriteAllText(localFile, writer.ToString());
                }
                else
                {
                    ((AtlasService)adapter.Service).SetValue(Key(scope), writer.ToString());
                }
            }

            // Raised only after the store has returned; if writing throws, no event is raised.
            if (scope == SettingScope.Database)
            {
                DatabaseSettingsChanged?.Invoke(sender, name);
            }
        }

        private List<Setting> Load(SettingScope scope)
        {
            var text = scope == SettingScope.Local
                ? (File.Exists(localFile) ? File.ReadAllText(localFile) : null)
                : ((AtlasService)adapter.Service).GetValue(Key(scope));
            // When there is no file or no server value, an empty list is returned, so Exists gives
            // false and GetSetting gives default.
            return text == null ? new List<Setting>() : (List<Setting>)Serializer.Deserialize(new StringReader(text));
        }

        private string Key(SettingScope scope)
        {
            switch (scope)
            {
                case SettingScope.Application:
                    return "Settings/Application/" + applicationName;
                // The key follows the user id at the moment of the call, so after a change of user
                // the same name reads another list. Local never reaches this method, and Database
                // takes the default branch.
                case SettingScope.User:
                    return "Settings/User/" + adapter.Service.CurrentUserId.ToString(CultureInfo.InvariantCulture);
                default:
                    return "Settings/Database";
            }
        }
    }
}
