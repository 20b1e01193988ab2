namespace ZALNERO.Atlas.UI
{
	/// <summary>
	/// Handles the event raised when a new patient is added
	/// </summary>
	public delegate void NewPatientHandler();
}
