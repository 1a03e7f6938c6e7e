using System;
namespace GalriTec
{
	// The kinds of log rows; the value is the row's image index in LogListBox's image list.
	public enum LogStringType
	{
		Info,
		Warning,
		Error,
		Debug
	}

	public delegate void LogListBoxEventHandler(object sender, LogListBoxEvantArgs e);
}
