/*
 * Keeps an in-memory, user-facing history of GDT processing events and mirrors most of them to the
 * application log. Each public Log method formats a localized message from Resources and passes it
 * to LogMessage. LogMessage stamps the message with the current date and time and appends it
 * through AddEntry, which raises PropertyChanged for Entries so a bound view can refresh. Most
 * methods also write a technical line to ILog at Warn or Verbose level, often with identifiers the
 * history text leaves out. Entries are only appended; nothing here removes them.
 */
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.GDT.Logic;
using ZALNERO.Atlas.Interface;
using ZALNERO.Atlas.Log;
using ZALNERO.Atlas.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Resources = GDT.Localization.Resources;

namespace ZALNERO.Atlas.GDT.Model
{
	public class HistoryModel : IHistoryModel, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Each tuple holds the timestamp text, the localized message and the related record id,
		/// with id 0 when no record applies.
		/// </summary>
		private readonly List<Tuple<string, string, int>> entries;
		private readonly ILog log;

		/// <summary>
		/// Exposes the live list, not a copy, so readers see later additions.
		/// </summary>
		public IEnumerable<Tuple<string, string, int>> Entries => entries;

		public HistoryModel()
		{
			log = LogManager.GetLog();
			entries = new List<Tuple<string, string, int>>();
		}

		private void AddEntry(Tuple<string, string, int> entry)
		{
			entries.Add(entry);
			// Raised after every append with the name Entries; the event does not say which entry
			// was added.
			OnPropertyChanged(nameof(Entries));
		}

		public void LogInvalidGdtSet(GdtType gdtType)
		{
			// The enum is cast to int, so both the log and the history show its numeric value.
			log.Warn("GDT handling of file type {0} failed.", (int)gdtType);
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_HandlingFileType, (int)gdtType));
		}

		public void LogNotStrictlyValidGdtSet(GdtSet gdtSet)
		{
			// Only the first line whose IsValid is false is reported. For example, if the third
			// and seventh lines are invalid, only the third line's Line text appears. With no
			// invalid line, the generic invalid-file message is used, and nothing goes to ILog.
			GdtLine invalidLine = gdtSet.GdtLines.FirstOrDefault(x => !x.IsValid);
			LogMessage(invalidLine != null ? String.Format(Resources.HistoryModel_InfoFormat_InvalidLine, invalidLine.Line) : string.Format(Resources.HistoryModel_Info_InvalidFile));
		}

		public void LogImport(Patient patient)
		{
			// The log line uses patient.Pid, while the history entry stores patient.Id as the
			// related id; the update, select and export methods split them the same way.
			log.Verbose("GDT imported patient, ID: {0}, Name: {1} {2}.", patient.Pid, patient.FirstName, patient.LastName);
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_ImportPatient, patient.FirstName, patient.LastName), patient.Id);
		}

		public void LogUpdate(Patient patient)
		{
			log.Verbose("GDT updated patient details, ID: {0}, Name: {1} {2}.", patient.Pid, patient.FirstName, patient.LastName);
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_UpdatePatientDetails, patient.FirstName, patient.LastName), patient.Id);
		}

		public void LogSelect(Patient patient)
		{
			log.Verbose("GDT selected patient, ID: {0}, Name: {1} {2}.", patient.Pid, patient.FirstName, patient.LastName);
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_SelectedPatient, patient.FirstName, patient.LastName), patient.Id);
		}

		public void LogSelect(Session session)
		{
			log.Verbose("GDT selected session, ID: {0}, Name: {1}.", session.Id, session.Name);
			// For sessions, the history text shows CreateDate and Name rather than the id, which
			// is carried in the tuple instead.
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_SelectedSession, session.CreateDate, session.Name), session.Id);
		}

		public void LogExport(Patient patient)
		{
			log.Verbose("GDT exported patient, ID: {0}, Name: {1} {2}.", patient.Pid, patient.FirstName, patient.LastName);
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_ExportedPatient, patient.FirstName, patient.LastName), patient.Id);
		}

		public void LogExport(Session session)
		{
			log.Verbose("GDT exported session, ID: {0}, Name: {1}.", session.Id, session.Name);
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_ExportedSession, session.CreateDate, session.Name), session.Id);
		}

		public void LogOpen(IApplication application)
		{
			// The history shows the name localized for the current UI culture, whereas the log
			// records the raw ApplicationName.
			var localizedName = HelperMethods.GetLocalizedApplicationName(application, CultureInfo.CurrentUICulture);
			log.Verbose("GDT opened application, Name: {0}.", application.ApplicationName);
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_OpenedApplication, localizedName));
		}

		public void LogNoGdtLabelMatch(string label)
		{
			log.Warn("GDT unable to find application matching label: {0}.", label);
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_NoApplicationFoundMatchingLabel, label));
		}

		public void LogNoSupportedApplicationMatch(Guid? applicationId, Guid? moduleId)
		{
			// The explicit placeholder is needed because a null Guid? would otherwise format as an
			// empty string. Only the log gets the GUIDs; the history message includes neither.
			string applicationIdStr = applicationId == null ? "<NULL>" : applicationId.ToString();
			string moduleIdStr = moduleId == null ? "<NULL>" : moduleId.ToString();
			log.Warn("GDT unable to find application/module matching GUID: {0}/{1}.", applicationIdStr, moduleIdStr);
			LogMessage(string.Format(Resources.HistoryModel_Info_NoApplicationFoundSupportingMeasurementType));
		}

		public void LogMeasurementNotFound(int patientId, string dateTime)
		{
			log.Warn("GDT unable to find measurement for patient: {0} with time stamp: {1}.", patientId, dateTime);
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_MeasurementNotFound, patientId, dateTime));
		}

		public void LogErrorWritingGdtResponse(Session session)
		{
			// Logged at Verbose, not at Warn like the other failure paths.
			log.Verbose("GDT unable to write saved session, ID: {0}, Name: {1}.", session.Id, session.Name);
			LogMessage(string.Format(Resources.HistoryModel_InfoFormat_UnableToWriteSession, session.CreateDate, session.Name), session.Id);
		}

		public void LogInvalidGdtFile()
		{
			log.Warn("GDT file content is invalid.");
			LogMessage(string.Format(Resources.HistoryModel_Info_GdtFileIsInvalid));
		}

		public void LogMessage(string message, int id = 0)
		{
			// The short date and short time come from the current culture and are joined with " -
			// ". Callers with no related record get id 0.
			AddEntry(new Tuple<string, string, int>($"{DateTime.Now.ToShortDateString()} - {DateTime.Now.ToShortTimeString()}", message, id));
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
