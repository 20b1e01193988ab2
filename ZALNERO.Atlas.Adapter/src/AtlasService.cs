using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Adapter
{
    /// <summary>
    /// Client of the Atlas coordination service: the shared state (user, clinic, patient,
    /// session), the registered applications, broadcasts, stored values and the change events.
    /// </summary>
    public class AtlasService : IAtlasService, IAtlasServiceSettings
    {
        private readonly Uri serviceUri;

        public AtlasService(Uri serviceUri)
        {
            this.serviceUri = serviceUri;
        }

        public int CurrentUserId => StateValue(nameof(CurrentUserId));

        public int CurrentClinicId => StateValue(nameof(CurrentClinicId));

        public int CurrentPatientId
        {
            get => StateValue(nameof(CurrentPatientId));
            set => Send("PUT", "state/" + nameof(CurrentPatientId), value.ToString(CultureInfo.InvariantCulture));
        }

        public int CurrentSessionId
        {
            get => StateValue(nameof(CurrentSessionId));
            set => Send("PUT", "state/" + nameof(CurrentSessionId), value.ToString(CultureInfo.InvariantCulture));
        }

        public IEnumerable<IApplication> Applications =>
            XElement.Parse(Send("GET", "applications", null)).Elements("application").Select(e => new Application(e)).ToList();

        public string DsnString => GetValue("DsnString");

        public void BroadCast(string message)
        {
            Send("POST", "broadcast", message);
        }

        public T GetInterface<T>() where T : class
        {
            return this as T;
        }

        /// <summary>A stored value, or null when there is none.</summary>
        public string GetValue(string key)
        {
            try
            {
                return Send("GET", "values/" + Uri.EscapeDataString(key), null);
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        public void SetValue(string key, string value)
        {
            Send("PUT", "values/" + Uri.EscapeDataString(key), value);
        }

        /// <summary>The events after the given number, and whether the database is connected.</summary>
        internal XElement GetEvents(int after)
        {
            return XElement.Parse(Send("GET", "events?after=" + after.ToString(CultureInfo.InvariantCulture), null));
        }

        private int StateValue(string name)
        {
            return (int?)XElement.Parse(Send("GET", "state", null)).Attribute(name) ?? 0;
        }

        private string Send(string method, string path, string body)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                var uri = new Uri(serviceUri, path);
                return body == null ? client.DownloadString(uri) : client.UploadString(uri, method, body);
            }
        }

        private class Application : IApplication
        {
            public Application(XElement element)
            {
                Guid = (Guid)element.Attribute(nameof(Guid));
                ApplicationName = (string)element.Attribute(nameof(ApplicationName));
                LocalizedNames = element.Elements("name").ToDictionary(n => (string)n.Attribute("culture"), n => n.Value);
                ExecutablePath = (string)element.Attribute(nameof(ExecutablePath));
                AllowSwitchPatient = (bool?)element.Attribute(nameof(AllowSwitchPatient)) ?? true;
                IsConnected = (bool?)element.Attribute(nameof(IsConnected)) ?? false;
                HasUnsavedData = (bool?)element.Attribute(nameof(HasUnsavedData)) ?? false;
            }

            public Guid Guid { get; }

            public string ApplicationName { get; }

            public IDictionary<string, string> LocalizedNames { get; }

            public string ExecutablePath { get; }

            public bool AllowSwitchPatient { get; }

            public bool IsConnected { get; }

            public bool HasUnsavedData { get; }
        }
    }
}
