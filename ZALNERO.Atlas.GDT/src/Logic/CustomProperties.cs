/*
 * Keeps one lazily created instance per settings type T, whose Default object is stored as XML in
 * the GDT data folder. The first read of Settings runs the protected constructor: it creates the
 * folder if needed, sets the static FullPath and calls Load. When Load gives null (no file, or any
 * read or deserialize error), a new T made by its parameterless constructor becomes Default and is
 * saved, so the file exists afterwards. Save writes Default back to FullPath and catches every
 * exception.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ZALNERO.Atlas.Tools;

namespace ZALNERO.Atlas.GDT.Logic
{
    public class CustomProperties<T>
        where T : class
    {
        /// <summary>
        /// Static fields of a generic class are separate for each closed type, so every T gets its
        /// own cached instance.
        /// </summary>
        private static CustomProperties<T> settings;
        private readonly string filename;
        private readonly string path;

        protected CustomProperties()
        {
            path = GdtTools.GdtFolderPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // For GDTSettings this gives "GDTSettings.xml".
            filename = string.Format("{0}.xml", typeof(T).Name);
            FullPath = Path.Combine(path, filename);

            Default = Load(FullPath);
            if (Default != null)
            {
                return;
            }

            Default = (T)Activator.CreateInstance(typeof(T));
            Save();
        }

        /// <summary>
        /// Static, so it is shared by everything using the same T; the constructor sets it and Save
        /// writes to it.
        /// </summary>
        public static string FullPath { get; set; }

        public T Default { get; private set; }

        public static CustomProperties<T> Settings
        {
            get { return settings ?? (settings = new CustomProperties<T>()); }
        }

        private static T Load(string xmlFile)
        {
            try
            {
                if (!File.Exists(xmlFile))
                {
                    return default(T);
                }

                var xmlSerializer = new XmlSerializer(typeof(T));
                // With DTD processing prohibited, a file containing a DTD makes the reader throw,
                // and the catch turns that into a null result.
                using (XmlReader xmlReader = new XmlTextReader(xmlFile) { DtdProcessing = DtdProcessing.Prohibit })
                {
                    return (T)xmlSerializer.Deserialize(xmlReader);
                }
            }
            catch (Exception)
            {
                HelperMethods.BreakIfDebuggerIsAttached();
                return default(T);
            }
        }

        public void Save()
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                using (XmlWriter xw = new XmlTextWriter(FullPath, Encoding.UTF8))
                {
                    serializer.Serialize(xw, Default);
                }
            }
            catch (Exception)
            {
                HelperMethods.BreakIfDebuggerIsAttached();
            }
        }
    }
}
