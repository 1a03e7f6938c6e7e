/*
 * Turns command-line switches into an exchange action and a data-exchange mode, checks that the
 * combination is allowed, and then either submits the job to a remote scheduler or runs it in this
 * process. Main first sets up crash logging and the working directory and loads localized
 * messages. It then parses switches, maps -action and -det through GetCyroBexActionMode and
 * GetDeMode, and applies a rule set for each action. If the remoting config registers a well-known
 * client type, the task goes to that object and Main returns. Otherwise a CyroBexFacade is
 * created, initialised and given either a CO transfer or a replication task. The static
 * _obmetroFacade and _resultCode carry state between these stages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Runtime.Remoting;
using Client.Properties;
using OBMETRO.CyroBex.Realization;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using SharedInterfaces.Realization;
using DEMode = OBMETRO.SharedInterfaces.Realization.DEMode;

namespace CH_OBMETRO_Client
{
	/// <summary>
	/// Entry point of the command-line client. It validates the action and exchange mode, hands the
	/// job to a remote scheduler when one is configured, and otherwise runs it locally through
	/// CyroBexFacade. The process exit code is a ObmetroErrorCode value.
	/// </summary>
	class Client
	{
		/// <summary>
		/// Serves three roles: the event-log source name, the logger category, and the resource
		/// section used for every localized message lookup below.
		/// </summary>
		private const string PluginName = "obmetro_Client";
  
		/// <summary>
		/// Set only on the local path after the remote check falls through, so it stays null when
		/// the task is sent to the scheduler.
		/// </summary>
		private static CyroBexFacade _obmetroFacade;
  
		/// <summary>
		/// Starts as NoError and is overwritten by the remote result, the CO transfer or
		/// StartReplication. Main returns its value on those paths.
		/// </summary>
		private static ObmetroErrorCode _resultCode = ObmetroErrorCode.NoError;


		/// <summary>
		/// Handler for AppDomain.UnhandledException. It writes the full ToString of the thrown
		/// object, then its Message and StackTrace as two more entries when it is an Exception.
		/// </summary>
		[STAThread]  // .net Framework устанавливает атрибут потока [STAThread] для основного потока и потока, в котором запускается Application.Run, если потоку не задан другой атрибут. 
		static void Unhandled(object sender, UnhandledExceptionEventArgs e)
		{
			var eventLog = new EventLog();
			try
			{
				// Registers the source in the Application log the first time it is needed. If this
				// or a write throws, the catch below sends the failure to LogAdapter instead, so
				// the handler does not throw in turn.
				if (!EventLog.SourceExists(PluginName))
					EventLog.CreateEventSource(PluginName, "Application");

				eventLog.Source = PluginName;
				eventLog.WriteEntry(e.ExceptionObject.ToString(), EventLogEntryType.Error);
				if (e.ExceptionObject is Exception)
				{
					eventLog.WriteEntry(((Exception) e.ExceptionObject).Message, EventLogEntryType.Error);
					eventLog.WriteEntry(((Exception) e.ExceptionObject).StackTrace, EventLogEntryType.Error);
				}
			}
			catch (Exception ex)
			{
				LogError(ex.Message, ex);
			}
		}

		[STAThread]  // .net Framework устанавливает атрибут потока STAThread для основного потока и потока, в котором запускается Application.Run, если потоку не задан другой атрибут. 
		static int Main(string[] args)
		{
      
			// Captured first so that the facade constructor and the WorkingTime figure in the
			// finally block both measure from process start.
			DateTime procStartTime = DateTime.Now;
      
			LogAdapter.LogPerformance (PerformanceStatus.Start, "StartExecutingTask", "Старт выполнения задания.");

			var currentDomain = AppDomain.CurrentDomain;
			// Registered before any argument handling, so a crash anywhere after this point
			// reaches the event log.
			currentDomain.UnhandledException += new UnhandledExceptionEventHandler(Unhandled);
			// Releases the shared LogAdapter instance when the process ends, after every return
			// path of Main has finished logging.
			currentDomain.ProcessExit += delegate(object s, EventArgs e)
			                             {
			                             	LogAdapter.Instance.Dispose();
			                             };
      
			// Switches the working directory to the program's folder (the config folder), so relative files such as
			// Localizations.xml resolve when the tool is started from elsewhere. This must run
			// before the ResourcesManager check below.
			var currentDir = Path.GetDirectoryName(ObmetroHelper.GetConfigPath());
			if (currentDir != null && currentDir != Environment.CurrentDirectory)
				Environment.CurrentDirectory = currentDir;
      
			// Every later message is looked up through ResourcesManager, so without it nothing can
			// be reported. That is why this one message is hard-coded, and the exit code is
			// GetDataError.
			if (ResourcesManager.Instance() == null)
			{
				LogError("Cannot locate 'Localizations.xml' or file is corrupted. Programm will be terminated.");
				return (int) ObmetroErrorCode.GetDataError;
			}

			// Running with no arguments prints help but still exits with ConsoleArgsError, not
			// NoError.
			if (args.Length == 0)
			{
				Log(LogLevel.Debug, "Start with no parameters.");
				ShowHelp();
				return (int) ObmetroErrorCode.ConsoleArgsError;
			}

			// Count is the number of switches the parser recognised, so arguments it does not
			// recognise as switches can leave it at zero.
			var arguments = new SoftwareUpdateUI.Arguments(args);
			if (arguments.Count == 0)
			{
				LogError(ResourcesManager.Instance().GetMember(PluginName, "SomeCountOfArguments"));
				ShowHelp();
				return (int) ObmetroErrorCode.ConsoleArgsError;
			}
			// -? prints help. If other switches are given too, an error is also logged. The exit
			// code is ConsoleArgsError either way.
			if (arguments["?"] != null)
			{
				if (arguments.Count > 1)
					LogError(ResourcesManager.Instance().GetMember(PluginName, "SomeCountOfArguments"));
				ShowHelp();
				return (int) ObmetroErrorCode.ConsoleArgsError;
			}
			// Null when -action is absent, which is rejected in the else branch below. An
			// unrecognised value gives CyroBexActionMode.NotDefined, which falls into the default case.
			var action = GetCyroBexActionMode(arguments["action"]);
			// Returns None both when -det is missing and when its value is unknown. Each action
			// case below then replaces None with that action's default mode.
			var mode = GetDeMode(arguments["det"]); //устанвливаем режим работы
			var group = arguments["group"] ?? string.Empty; //группа документов
			// -1 is the "no context node" marker that the checks below compare against.
			var contextNodeID = (long) -1;
			var contextID = arguments["contextid"] ?? string.Empty;
			var settings = arguments["settings"] ?? string.Empty;
			var inPath = arguments["inpath"] ?? string.Empty;
			var outPath = arguments["outpath"] ?? string.Empty;
			var syncProtocolRulesPath = string.Empty;
			var mappingRulePath = string.Empty;
			var dbVersion = string.Empty;

			long contextNodeIdLong;
			// The numeric node id comes from -contextNodeID when it parses as a long, otherwise
			// from -contextid when that is numeric. For example, "-contextid 42" alone gives 42,
			// while "-contextid ABC" leaves -1 but keeps "ABC" as contextID for the MT modes. The
			// mode stored in AppDomain data is the value before action defaults are applied, so it
			// can be None.
			if (!string.IsNullOrEmpty(arguments["contextNodeID"]) || !string.IsNullOrEmpty(contextID))
			{
				if (long.TryParse(arguments["contextNodeID"], out contextNodeIdLong))
				{
					AppDomain.CurrentDomain.SetData("contextNodeId", contextNodeIdLong);
					contextNodeID = contextNodeIdLong;
				}
				else if (long.TryParse(contextID, out contextNodeIdLong))
				{
					AppDomain.CurrentDomain.SetData("contextNodeId", contextNodeIdLong);
					contextNodeID = contextNodeIdLong;
				}
				AppDomain.CurrentDomain.SetData("DEMode", mode);
			}

			if (action != null)
			{
				switch (action)
				{
						// send defaults to Synchronization and accepts six modes. A group is
						// required for Synchronization, Confirmation and ExchangeCO, and a numeric
						// context node for Synchronization, Confirmation and ReplicationForSync.
						// The MT and STDB modes need both -contextid and -outpath.
						case CyroBexActionMode.MakeAndSend:
						if (mode == DEMode.None) mode = DEMode.Synchronization;
						if (mode != DEMode.Confirmation && mode != DEMode.Synchronization && mode != DEMode.ReplicationForSync && mode != DEMode.SynchronizationMT && mode != DEMode.SynchronizationSTDB && mode != DEMode.ExchangeCO)
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectArgumentOfDataExchange"));
							ShowHelp();
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						if (mode != DEMode.ReplicationForSync)
							if ((mode == DEMode.Synchronization || mode == DEMode.Confirmation || mode == DEMode.ExchangeCO) && string.IsNullOrEmpty(group))
							{
								LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentGroup"));
								ShowHelp();
								return (int) ObmetroErrorCode.ConsoleArgsError;
							}
						// Unlike most checks here, a missing context node is logged without
						// printing help.
						if ((mode == DEMode.Synchronization || mode == DEMode.Confirmation || mode == DEMode.ReplicationForSync) && contextNodeID == -1)
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentContextNodeID"));
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						if (mode == DEMode.SynchronizationMT || mode == DEMode.SynchronizationSTDB)
						{
							if (string.IsNullOrEmpty(contextID))
							{
								
								LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentContextID"));
								return (int) ObmetroErrorCode.ConsoleArgsError;
							}
							if (string.IsNullOrEmpty(outPath))
							{
								LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentOutPath"));
								return (int) ObmetroErrorCode.ConsoleArgsError;
							}
						}
					break;

						// get follows the send rules, except that SynchronizationMT needs neither
						// -contextid nor -outpath. For STDB the two missing-argument messages go
						// straight to Console.Error rather than through the logger.
						case CyroBexActionMode.GetAndUpdate:
						if (mode == DEMode.None) mode = DEMode.Synchronization;
						if (mode != DEMode.Confirmation && mode != DEMode.Synchronization && mode != DEMode.ReplicationForSync && mode != DEMode.SynchronizationMT && mode != DEMode.SynchronizationSTDB && mode != DEMode.ExchangeCO)
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectArgumentOfDataExchange"));
							ShowHelp();
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						if ((mode == DEMode.Synchronization || mode == DEMode.Confirmation || mode == DEMode.ExchangeCO) && string.IsNullOrEmpty(group))
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentGroup"));
							ShowHelp();
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						if ((mode == DEMode.Synchronization || mode == DEMode.ReplicationForSync || mode == DEMode.Confirmation) && contextNodeID == -1)
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentContextNodeID"));
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						if (string.IsNullOrEmpty(contextID) && (mode == DEMode.SynchronizationSTDB))
						{
							Console.Error.WriteLine(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentContextID"));
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						if (string.IsNullOrEmpty(outPath) && (mode == DEMode.SynchronizationSTDB))
						{
							Console.Error.WriteLine(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentOutPath"));
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
					break;

						// full_send defaults to SynchronizationMT. Synchronization and
						// ReplicationForSync get the SetCorrectMode message, and every mode other
						// than MT and STDB is rejected. Both remaining modes then require
						// -contextid and -outpath.
						case CyroBexActionMode.Full:
						if (mode == DEMode.None)
						{
							mode = DEMode.SynchronizationMT;
						}
						else
							if (mode.Equals(DEMode.Synchronization) || mode.Equals(DEMode.ReplicationForSync))
							{
								LogError(ResourcesManager.Instance().GetMember(PluginName, "SetCorrectMode"));
								return (int) ObmetroErrorCode.ConsoleArgsError;
							}
							else if (!mode.Equals(DEMode.SynchronizationMT) && !mode.Equals(DEMode.SynchronizationSTDB))
							{
								LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectArgumentOfDataExchange"));
								ShowHelp();
								return (int) ObmetroErrorCode.ConsoleArgsError;
							}
						if (mode == DEMode.SynchronizationMT || mode == DEMode.SynchronizationSTDB)
						{
							if (string.IsNullOrEmpty(contextID))
							{
								LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentContextID"));
								return (int) ObmetroErrorCode.ConsoleArgsError;
							}
							if (string.IsNullOrEmpty(outPath))
							{
								LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentOutPath"));
								// A missing -outpath here exits with UndefinedError, not
								// ConsoleArgsError as elsewhere.
								return (int) ObmetroErrorCode.UndefinedError;
							}
						}
						else if ((mode == DEMode.None && arguments.Count == 2 || mode != DEMode.None && arguments.Count == 3) && string.IsNullOrEmpty(group))
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectCountArgumentsOfCommandLine"));
							ShowHelp();
							return (int)ObmetroErrorCode.ConsoleArgsError;
						}
					break;

						// send_end and full_send_end share one rule: only SynchronizationMT is
						// allowed, defaulting to it, and -contextid is required. -outpath is not
						// checked.
						case CyroBexActionMode.SendEnd:
						case CyroBexActionMode.FullSendEnd:
						if (mode == DEMode.None)
						{
							mode = DEMode.SynchronizationMT;
						}
						else if (!mode.Equals(DEMode.SynchronizationMT))
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectArgumentOfDataExchange"));
							ShowHelp();
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						if (string.IsNullOrEmpty(contextID))
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentContextID"));
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
					break;
						// send_fail uses the same rule as send_end: SynchronizationMT only, with
						// -contextid required.
						case CyroBexActionMode.SendFail:
						if (mode == DEMode.None)
						{
							mode = DEMode.SynchronizationMT;
						}
						else if (!mode.Equals(DEMode.SynchronizationMT))
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectArgumentOfDataExchange"));
							ShowHelp();
							return (int)ObmetroErrorCode.ConsoleArgsError;
						}
						if (string.IsNullOrEmpty(contextID))
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentContextID"));
							return (int)ObmetroErrorCode.ConsoleArgsError;
						}
						break;
						// make_only follows the same SynchronizationMT-only rule with -contextid
						// required.
						case CyroBexActionMode.MakeWithoutSend:
						if (mode == DEMode.None)
						{
							mode = DEMode.SynchronizationMT;
						}
						else if (!mode.Equals(DEMode.SynchronizationMT))
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectArgumentOfDataExchange"));
							ShowHelp();
							return (int)ObmetroErrorCode.ConsoleArgsError;
						}
						if (string.IsNullOrEmpty(contextID))
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "NotSpecifiedArgumentContextID"));
							return (int)ObmetroErrorCode.ConsoleArgsError;
						}
						break;
						// The service actions accept no switch besides -action, so even -det makes
						// Count exceed 1 and is rejected. Each action then fixes its own mode:
						// check_config uses Synchronization, ftp_config uses ReplicationForSync,
						// mtsync_wizard uses None, and both update actions use SynchronizationMT.
						case CyroBexActionMode.CheckConfig:
						if (arguments.Count > 1)
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectCountArgumentsOfCommandLine"));
							ShowHelp();
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						mode = DEMode.Synchronization;
						break;
						case CyroBexActionMode.FtpConfig:
						if (arguments.Count > 1)
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectCountArgumentsOfCommandLine"));
							ShowHelp();
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						mode = DEMode.ReplicationForSync;
						break;
						case CyroBexActionMode.MTSyncWizard:
						if (arguments.Count > 1)
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectCountArgumentsOfCommandLine"));
							ShowHelp();
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						mode = DEMode.None;
						break;
						case CyroBexActionMode.UpdateMTLocalStorage:
						if (arguments.Count > 1)
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectCountArgumentsOfCommandLine"));
							ShowHelp();
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						mode = DEMode.SynchronizationMT;
						break;
						case CyroBexActionMode.UpdateMTExtensions:
						if (arguments.Count > 1)
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectCountArgumentsOfCommandLine"));
							ShowHelp();
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						mode = DEMode.SynchronizationMT;
						break;
					// Reached for CyroBexActionMode.NotDefined, that is, any -action text
					// GetCyroBexActionMode does not know. The raw text is quoted in the message.
					default:
					{
						LogError(string.Format(ResourcesManager.Instance().GetMember(PluginName, "IncorrectValueOfParam"), "action", arguments["action"]));
						ShowHelp();
						return (int) ObmetroErrorCode.ConsoleArgsError;
					}
				}
				// These three optional paths are read only for these four modes. In every other
				// mode they stay empty but are still passed to the facade.
				if (mode == DEMode.Synchronization || mode == DEMode.SynchronizationMT || mode == DEMode.SynchronizationSTDB || mode == DEMode.Confirmation)
				{
					syncProtocolRulesPath = arguments["syncProtocolRulesPath"] ?? string.Empty;
					mappingRulePath = arguments["mappingRulePath"] ?? string.Empty;
					dbVersion = arguments["dbVersion"] ?? string.Empty;
				}
			}
			else
			{
				LogError(ResourcesManager.Instance().GetMember(PluginName, "IncorrectCountArgumentsOfCommandLine"));
				ShowHelp();
				return (int) ObmetroErrorCode.ConsoleArgsError;
			}

			// remoute call
			try
			{
				// The file name is appended directly to GetConfigPath, so the path resolves only
				// if that value ends with a directory separator.
				RemotingConfiguration.Configure(ObmetroHelper.GetConfigPath() + "obmetro_Client.exe.config");
				var types = RemotingConfiguration.GetRegisteredWellKnownClientTypes();
				// With no registered well-known client type, execution falls through to the local
				// run below. When several are registered, only the first URL is used.
				if (types.Length != 0)
				{
					string url = types[0].ObjectUrl;
					// Connection failures from the returned proxy can surface when GetRemTask is
					// called, and are caught below as RemoteTaskError.
					var shedObj = (IRemoteSheduler) Activator.GetObject(typeof (IRemoteSheduler), url);
					var task = new OBMETRO.SharedInterfaces.Realization.Task();
					// The scheduler's action is parsed from the raw -action text as an enum name,
					// ignoring case.
					if (!Enum.TryParse(arguments["action"], true, out task.action))
					{
						// Because this parse uses the raw text and not GetCyroBexActionMode, an
						// action that passed local validation is still rejected here if it is not
						// also a name in task.action's enum.
						LogError(string.Format(ResourcesManager.Instance().GetMember(PluginName, "IncorrectRemouteAction"), arguments["action"]));
						return (int) ObmetroErrorCode.ConsoleArgsError;
					}
					task.groupName = group;
					// The mode travels as its enum name, for example "SynchronizationMT".
					task.groupType = mode.ToString();
					task.isRemoute = true;
					// The node id is sent as text, "-1" when no numeric node was given, paired
					// with the -settings value.
					task.ContextNodeID = new List<ContextNode> {new ContextNode(contextNodeID.ToString(), settings)};
					// GetRemTask's boolean maps to NoError or RemoteTaskError. The remote path
					// skips all facade setup and returns right after logging.
					_resultCode = shedObj.GetRemTask(task, contextNodeID, settings) ? ObmetroErrorCode.NoError : ObmetroErrorCode.RemoteTaskError;

					Log(LogLevel.Debug, _resultCode == ObmetroErrorCode.NoError ? ResourcesManager.Instance().GetMember(PluginName, "CompletedSuccessfully") : ResourcesManager.Instance().GetMember(PluginName, "Failure"));
					return (int) _resultCode;
				}
			}
			catch (Exception ex)
			{
				LogError(ex.Message, ex);
				return (int) ObmetroErrorCode.RemoteTaskError;
			}

			try
			{
				// дадим возможность диагностировать, с какими параметрами запущен выполняемый файл для каждого задания
				var argums = args.Aggregate(string.Empty, (current, param) => current + param + " ");
				argums = argums.TrimEnd(' ');

				Log(LogLevel.Debug, string.Format(ResourcesManager.Instance().GetMember(PluginName, "ClientRunParam"), argums));

				// The second constructor argument is false for the MT and STDB modes and true for
				// all others.
				if (mode == DEMode.SynchronizationMT || mode == DEMode.SynchronizationSTDB)
					_obmetroFacade = new CyroBexFacade(procStartTime, false);
				else
					_obmetroFacade = new CyroBexFacade(procStartTime, true);

				// action is non-null here because the else branch above returns when -action is
				// missing.
				if (!_obmetroFacade.InitPlugin(action.Value, mode))
				{
					if (!string.IsNullOrEmpty(_obmetroFacade.Error))
						Log(LogLevel.Error, _obmetroFacade.Error);
					Log(LogLevel.Error, ResourcesManager.Instance().GetMember(PluginName, "Failure"));
					return (int) ObmetroErrorCode.FacadeInitError;
				}
			}
			catch (Exception exception)
			{
				// If the error can be logged, FacadeInitError is returned. Only
				// when logging itself throws is the original exception rethrown.
				var isHandled = false;
				try
				{
					LogError(ResourcesManager.Instance().GetMember(PluginName, "ErrorCreationStaticVariable"), exception);
					isHandled = true;
				}
				catch {}
				if (!isHandled) throw;
				return (int) ObmetroErrorCode.FacadeInitError;
			}

			try
			{
				if (mode == DEMode.ExchangeCO)
				{
					if (arguments["url"] != null)
					{
						if (action==CyroBexActionMode.MakeAndSend)
						{
							// The timeout defaults to 5. A non-numeric -timeout makes
							// Convert.ToInt32 throw, which the outer catch turns into
							// ConsoleArgsError.
							_resultCode = _obmetroFacade.SendToCO(group, arguments["url"], arguments["timeout"] != null ? Convert.ToInt32(arguments["timeout"]) : 5);							
						}
						else if (action==CyroBexActionMode.GetAndUpdate)
						{
							_resultCode = _obmetroFacade.GetFromCO(group, arguments["url"], arguments["timeout"] != null ? Convert.ToInt32(arguments["timeout"]) : 5);
						} else
						{
							// Validation lets ExchangeCO through only for send and get. Any other
							// action ends here with ConsoleArgsError and no log entry.
							_resultCode = ObmetroErrorCode.ConsoleArgsError;
						}
					}
					else
					{
						LogError(ResourcesManager.Instance().GetMember(PluginName, "URLMissing"));
						_resultCode = ObmetroErrorCode.ConsoleArgsError;
					}
				}
				else
				{
					if (mode == DEMode.Synchronization)
					{
						// Synchronization runs only when the facade reports Sync or ReplAndSync as
						// the enabled systems.
						if (_obmetroFacade.Systems != EnabledSystems.Sync && _obmetroFacade.Systems != EnabledSystems.ReplAndSync)
						{
							LogError(ResourcesManager.Instance().GetMember(PluginName, "ReplicationPluginsNotLoad"));
							return (int) ObmetroErrorCode.ConsoleArgsError;
						}
						// Only MakeAndSend configures the facade and a date interval. SetDEMode
						// runs before NeedInterval and the date lookups.
						if (action == CyroBexActionMode.MakeAndSend)
						{
							_obmetroFacade.SetDEMode(mode, contextNodeID, settings, syncProtocolRulesPath, mappingRulePath, dbVersion);

							// NeedInterval gives three results: null aborts with ConsoleArgsError,
							// true computes the interval below, and false sends without one.
							var checkInt = _obmetroFacade.NeedInterval(group);
							if (!checkInt.HasValue)
								return (int) ObmetroErrorCode.ConsoleArgsError;
							if (checkInt.HasValue && (bool) checkInt)
							{
								// вычисляем даты начала и конца интервала отбора при выгрузке и загрузке.
								// обязательно укажите -fromdate если отбор по дате
								_obmetroFacade.FromDate = arguments["fromdate"] != null ? Convert.ToDateTime(arguments["fromdate"]) : _obmetroFacade.GetLastDate(group); // Дата ограничения отбора транспортабельных объекто снизу

								// удаляем все до начала дня
								_obmetroFacade.FromDate = new DateTime(_obmetroFacade.FromDate.Year, _obmetroFacade.FromDate.Month, _obmetroFacade.FromDate.Day, 0, 0, 0);

								// -todate defaults to the current time. Both dates go through
								// Convert.ToDateTime, and text it cannot parse throws into the
								// outer catch.
								_obmetroFacade.ToDate = arguments["todate"] != null ? Convert.ToDateTime(arguments["todate"]) : DateTime.Now; // Дата, ограничивающая отбор сверху.
								// Three rejections follow: an end before the start, an end later
								// than a fresh DateTime.Now (so a future -todate fails), and a
								// start before 1 January 1900. The start has already been cut to
								// midnight, so 15:30 on a day becomes 00:00 that day before these
								// comparisons.
								if (_obmetroFacade.ToDate < _obmetroFacade.FromDate)
								{
									LogError(ResourcesManager.Instance().GetMember(PluginName, "DateToShouldBeLaterThanFrom"));
									return (int) ObmetroErrorCode.ConsoleArgsError;
								}
								if (_obmetroFacade.ToDate > DateTime.Now)
								{
									LogError(ResourcesManager.Instance().GetMember(PluginName, "DateToShouldBeLaterThanCurrent"));
									return (int) ObmetroErrorCode.ConsoleArgsError;
								}
								if (_obmetroFacade.FromDate < new DateTime(1900, 1, 1))
								{
									LogError(ResourcesManager.Instance().GetMember(PluginName, "DateToShouldBeEarlier"));
									return (int) ObmetroErrorCode.ConsoleArgsError;
								}
							}
						}
					}
					ReplicationTask replicationTask;
					// MT and STDB build a task from -mtVersion, the contextid text and both paths.
					// Other modes use the group, the numeric node and the settings.
					if (mode == DEMode.SynchronizationMT || mode == DEMode.SynchronizationSTDB)
					{
						replicationTask = new ReplicationSyncMtTask(mode, false, action.Value, arguments["mtVersion"] ?? "",
																																contextID, inPath, outPath);
					}
					else
					{
						replicationTask = new ReplicationSyncTask(action.Value, mode, false, group, contextNodeID, settings);	// создаем таск репликации в режиме синхронизации
					}
					// The last argument is true unless a -noAutoloadConfirms switch is present,
					// whatever its value.
					_resultCode = _obmetroFacade.StartReplication(replicationTask, syncProtocolRulesPath, mappingRulePath,	// и запускаем на выполнение
																										dbVersion, arguments["noAutoloadConfirms"] == null);
				}
				// A NoError result still exits with UndefinedError when the facade has recorded an
				// Error text.
				if (_resultCode == ObmetroErrorCode.NoError)
				{
					if (!string.IsNullOrEmpty(_obmetroFacade.Error))
					{
						Log(LogLevel.Error, _obmetroFacade.Error);
						Log(LogLevel.Error, ResourcesManager.Instance().GetMember(PluginName, "InCourseOfWorkWereErrors")); //Выполнение завершено с ошибками.
						return (int) ObmetroErrorCode.UndefinedError;
					}
					Log(LogLevel.Debug, ResourcesManager.Instance().GetMember(PluginName, "CompletedSuccessfully")); //Выполнение успешно завершено.
					return (int) _resultCode;
				}
				// On failure the facade's Error text is logged at Error level when present, and
				// the exit code is whatever StartReplication or the CO call returned.
				if (!string.IsNullOrEmpty(_obmetroFacade.Error))
					Log(LogLevel.Error, _obmetroFacade.Error);
				Log(LogLevel.Debug, ResourcesManager.Instance().GetMember(PluginName, "Failure")); //Выполнение не удалось.
				return (int) _resultCode;
			}
			catch (Exception ex)
			{
				// Any exception in the run, including bad -timeout or date text, is reported as
				// ConsoleArgsError with the resource text prefixed to the message.
				LogError(ResourcesManager.Instance().GetMember(PluginName, "ErrorInitializingObjects") + ex.Message, ex);
				return (int) ObmetroErrorCode.ConsoleArgsError;
			}
			finally
			{
				// Runs on every exit from the try block above, including the early returns in the
				// date checks. Memory figures use integer division by 1024 twice, so 157286400
				// bytes is logged as 150 MB.
				if (global::Client.Properties.Settings.Default.ShowProcessInfo)
				{
					var process = Process.GetCurrentProcess();
					LogAdapter.Log(LogLevel.Debug, "ShowProcessInfo",
																string.Format("TotalProcessorTime = {0} sec; PrivilegedProcessorTime = {1} sec; UserProcessorTime = {2} sec; " +
                                  "PeakWorkingSet64 = {3} MB; PeakVirtualMemorySize64 = {4} MB; PeakPagedMemorySize64 = {5} MB; " +
                                  "WorkingTime = {6} sec",
																							process.TotalProcessorTime.TotalSeconds,
                              process.PrivilegedProcessorTime.TotalSeconds,
                              process.UserProcessorTime.TotalSeconds,
                              process.PeakWorkingSet64 / 1024 / 1024,
                              process.PeakVirtualMemorySize64 / 1024 / 1024,
                              process.PeakPagedMemorySize64 / 1024 / 1024,
                              (DateTime.Now - procStartTime).TotalSeconds
                             ));
				}
			}
		}

		#region Logger

		/// <summary>
		/// Routes all client messages through LogAdapter under the fixed PluginName category, with
		/// the same final flag as LogError.
		/// </summary>
		private static void Log(LogLevel level, string message, Exception exception = null)
		{
			LogAdapter.Log(level, PluginName, message, exception, true);
		}

		/// <summary>
		/// Error-level form of Log, used for every validation failure in Main.
		/// </summary>
		private static void LogError(string message, Exception exception = null)
		{
			LogAdapter.Log(LogLevel.Error, PluginName, message, exception, true);
		}

		#endregion

		#region Method for command line Client

		//список параметров, которые можно указывать в командной строке с описаниями
		private static void ShowHelp()
		{
			Console.Out.WriteLine("");
			// Prints the resource entries UseObmetro_Client1 through UseObmetro_Client49 in order, so all
			// 49 must exist in the localization file.
			for (var i = 1; i <= 49; i++)
			{
				Console.Out.WriteLine(ResourcesManager.Instance().GetMember(PluginName, "UseObmetro_Client" + i));
			}
		}


		/// <summary>
		/// Returns a nullable value so Main can tell a missing -action (count error) from an
		/// unknown one (NotDefined, invalid-value error).
		/// </summary>
		private static CyroBexActionMode? GetCyroBexActionMode(string actionString)
		{
			if (string.IsNullOrEmpty(actionString))
				return null;
			// Matching is case-insensitive. "send_end" maps to the engine's SendEnd and
			// "full_send_end" to its FullSendEnd.
			switch (actionString.ToLower())
			{
				case "send":
					return CyroBexActionMode.MakeAndSend;
				case "get":
					return CyroBexActionMode.GetAndUpdate;
				case "full_send":
					return CyroBexActionMode.Full;
				case "send_end":
					return CyroBexActionMode.SendEnd;
				case "full_send_end":
					return CyroBexActionMode.FullSendEnd;
				case "send_fail":
					return CyroBexActionMode.SendFail;
				case "make_only":
					return CyroBexActionMode.MakeWithoutSend;
				case "check_config":
					return CyroBexActionMode.CheckConfig;
				case "ftp_config":
					return CyroBexActionMode.FtpConfig;
				case "mtsync_wizard":
					return CyroBexActionMode.MTSyncWizard;
				case "update_mt_local_storage":
					return CyroBexActionMode.UpdateMTLocalStorage;
				case "update_mt_extensions":
					return CyroBexActionMode.UpdateMTExtensions;
				default:
					return CyroBexActionMode.NotDefined;
			}
		}

		/// <summary>
		/// Names are compared in lower case, so "SynchronizationMT" and "synchronizationmt" both
		/// match. Because unknown text also yields None, a misspelled -det behaves like no -det,
		/// and the action's default mode applies.
		/// </summary>
		private static DEMode GetDeMode(string mode)
		{
			if (string.IsNullOrEmpty(mode))
				return DEMode.None;
			switch (mode.ToLower())
			{
				case "confirmation":
					return DEMode.Confirmation;
				case "synchronization":
					return DEMode.Synchronization;
				case "replicationforsync":
					return DEMode.ReplicationForSync;
				case "synchronizationmt":
					return DEMode.SynchronizationMT;
				case "synchronizationstdb":
					return DEMode.SynchronizationSTDB;
				case "exchangeco":
					return DEMode.ExchangeCO;
				default:
					return DEMode.None;
			}
		}

		#endregion
	}
}
