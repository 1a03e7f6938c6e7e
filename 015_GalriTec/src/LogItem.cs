/*
 * Stores one log entry with its message, timestamp and type, and renders it through a date-time
 * pattern with the message embedded.
 */
using System;
using System.Windows.Forms;
namespace GalriTec
{
	#region LogItem
	public class LogItem
	{
		private LogStringType _type;
		private string _message;
		private DateTime _dateTime;

		public LogItem(string message, DateTime dateTime, LogStringType type)
		{
			_type = type;
			_dateTime = dateTime;
			_message = message;
		}
		public LogStringType Type
		{
			get
			{
				return _type;
			}
		}
		public string Message
		{
			get
			{
				return _message;
			}
		}

		public string FormattedMessage(string MsgFormat)
		{
			// The placeholder becomes a marker before date formatting so message text is never
			// read as format characters; newlines become spaces.
			return _dateTime.ToString(MsgFormat.Replace("%Msg%", "_!!_")).Replace("_!!_", _message.Replace("\n", " "));
		}
	}
	#endregion
}
