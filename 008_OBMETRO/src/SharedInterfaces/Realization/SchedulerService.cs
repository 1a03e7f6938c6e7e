/*
 * Moves replication data between a node's synchronization folder and the zip archives exchanged
 * with a shuttle transport. UnpackConsolidationReplic keeps a copy of an incoming archive, unpacks
 * it and copies each known XML file into the sync folder. Most of those copies run under a named
 * lock per replication rule, and out flags report what was loaded. packConsolidationReplic can
 * wait for new data in the chicago subfolder, through a FileSystemWatcher or a per-node event kept
 * in the shared SendQ2 dictionary. It then stages changed files in a temp folder, zips them into
 * history and returns the archive path. Both methods prune zip history by age.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Threading;
using System.Timers;
using System.Reflection;
using System.Xml.Linq;
using SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Realization;

namespace SharedInterfaces.Realization
{
	public class SchedulerService
	{

		/// <summary>
		/// Deletes each *.zip directly in folder whose last write is more than days days old,
		/// measured in fractional days. With days = 7, a file written 7.5 days ago is deleted and
		/// one written 6.9 days ago is kept. Directory.GetFiles throws if folder does not exist.
		/// </summary>
		private static void CleanHistory(string folder, int days)
		{
			LogAdapter.Log(LogLevel.Info, "Service", string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "CleanFolderHistory"), folder, days));
			foreach (var fileS in Directory.GetFiles(folder, "*.zip"))
			{
				string fileName = Path.GetFullPath(fileS);
				FileInfo fileI = new FileInfo(fileName);
				if ((DateTime.Now - fileI.LastWriteTime).TotalDays > days)
				{
					File.Delete(fileName);
				}
			}
		}

		/// <summary>
		/// Per-node entries keyed by node id. packConsolidationReplic locks this dictionary before
		/// reading an entry's Trigger and Group, and clears Group after consuming it. When a node
		/// has no entry, the event-based wait returns null.
		/// </summary>
		public static Dictionary<long, SendQEntry> SendQ2 = new Dictionary<long, SendQEntry>();

		/// <summary>
		/// Распаковывает пришедший Шаттлом файл zip.
		/// Распаковывает полученные данные из архива и копирует в папки.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="syncFolderPath">папка, где находится вся база для репликации при синхронизации</param>
		/// <param name="replicPath">файл zip, который пришел шаттлом</param>
		/// <param name="nodeId">id дистрибьютора для поиска настроек</param>
		public static void UnpackConsolidationReplic(ulong session, string syncFolderPath, string replicPath, long nodeId, out bool loadRegs, out bool loadRests, out bool loadDebts, out bool loadRefs, out bool loadDocs, out bool loadConfirms)
		{
			// All flags start false, so a throw or a missing file leaves them false. Each flag
			// turns true only after its own copy has succeeded.
			loadRegs = loadRefs = loadDocs = loadRests = loadDebts = loadConfirms = false;

			string forChicagoDir = Path.Combine(syncFolderPath, "history", "toChicago");
			if (!Directory.Exists(forChicagoDir))
				Directory.CreateDirectory(forChicagoDir);

			try
			{
				// The history copy is best-effort; a failure is swallowed and unpacking continues.
				File.Copy(replicPath, Path.Combine(forChicagoDir, Path.GetFileName(replicPath)), true);
			}
			catch (Exception) { }

			CleanHistory(forChicagoDir,
						 Settings.Instance<SyncTransportSettings>(nodeId,
																  DEMode.None).ShuttleHistoryClean);

			//очищаем папку для полученных файлов additions
			ObmetroHelper.CleanDir(Path.Combine(syncFolderPath, "additions"),
							   Settings.Instance<SyncTransportSettings>(nodeId,
																		DEMode.None).ShuttleAdditionsClean);
			// распаковываем Replic во временный каталог
			string unpRep;
			// A path that exists as a file is unpacked with the node's FTP archive password. Any
			// other path is used as an already unpacked directory.
			if (!Directory.Exists(replicPath) && File.Exists(replicPath))
			{
				Archiver arch = new Archiver(Settings.Instance<FTPTransportSettings>((long)nodeId, DEMode.None).ArchivePassword);
				using (FileStream fs = new FileStream(replicPath, FileMode.Open))
				{
					unpRep = arch.DecompressToDirectory(fs, null);
				}
				// Archiver reports failure through archEx rather than by throwing. An empty result
				// path also counts as failure, and a stored exception is rethrown in preference to
				// the generic message.
				if (arch.archEx != null || string.IsNullOrEmpty(unpRep))
				{
					throw (arch.archEx == null ?
						new Exception(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ErrorUnpackReplic"), session, nodeId)) :
						arch.archEx);
				}
			}
			else
			{
				unpRep = replicPath;
			}

			// The finally block passes the unpacked folder to ObmetroHelper.EmptyDir and deletes
			// the incoming archive file, whether or not the copies succeed. When replicPath is a
			// directory, unpRep is that same directory.
			try
			{
				string strPath = Path.Combine(unpRep, "client");
			LogAdapter.Log(LogLevel.Debug, "Shuttle", string.Format("[{0}] Приняты файлы от дистрибьютора {1}", session, nodeId));
			if (Directory.Exists(strPath))
			{
				foreach (string tFile in Directory.GetFiles(strPath))
					LogAdapter.Log(LogLevel.Debug, "Shuttle", string.Format("[{0}] {1}", session, Path.GetFileName(tFile)));
			}
			else
				LogAdapter.Log(LogLevel.Debug, "Shuttle", string.Format("[{0}] Пустой архив", session));

			// In DranotraMode the whole unpacked tree is copied over the sync folder, with no
			// locks and no flags set. Otherwise each file type is handled separately below.
			if (!SheduleSettings.Instance.DranotraMode)
			{
				// Lock names are this node prefix, then "/", then the rule name read from the
				// node's schedule settings for that import kind.
				string mutexNamePrefix = ObmetroLocker.CreateMutexString(nodeId.ToString(), true, false) + "/";
				string dest = string.Empty;
				string sour = string.Empty;
				// Each of the next four blocks copies one file under its rule lock, created with a
				// 5000 timeout argument. A failure is logged only when both source and destination
				// exist, that is when an existing file could not be replaced; the flag stays
				// false.
				try
				{
					dest = Path.Combine(syncFolderPath, "registers.xml");
					sour = Path.Combine(strPath, "registers.xml");
					if (File.Exists(sour))
					{
						string ru = SheduleSettings.ReplRule(nodeId, "ImportRegisters");
						using (ObmetroLocker.Create(mutexNamePrefix + ru, 5000))
						{
							File.Copy(sour, dest, true);
						}
						// The flag is set only after the copy has finished and the lock has been
						// released.
						loadRegs = true;
					}
				}
				catch (Exception ex)
				{
					if (File.Exists(sour) && File.Exists(dest))
					{
						LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format("Ошибка при попытке заместить файл {0}: {1}", dest, ex.Message));
					}
				}
				// импорт остатков
				try
				{
					dest = Path.Combine(syncFolderPath, "rests.xml");
					sour = Path.Combine(strPath, "rests.xml");
					if (File.Exists(sour))
					{
						string ru = SheduleSettings.ReplRule(nodeId, "ImportRests");
						using (ObmetroLocker.Create(mutexNamePrefix + ru, 5000))
						{
							File.Copy(sour, dest, true);
						}
						loadRests = true;
					}
				}
				catch (Exception ex)
				{
					if (File.Exists(sour) && File.Exists(dest))
					{
						LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format("Ошибка при попытке заместить файл {0}: {1}", dest, ex.Message));
					}
				}

				// импорт задолжностей
				try
				{
					dest = Path.Combine(syncFolderPath, "debts.xml");
					sour = Path.Combine(strPath, "debts.xml");
					if (File.Exists(sour))
					{
						string ru = SheduleSettings.ReplRule(nodeId, "ImportDebts");
						using (ObmetroLocker.Create(mutexNamePrefix + ru, 5000))
						{
							File.Copy(sour, dest, true);
						}
						loadDebts = true;
					}
				}
				catch (Exception ex)
				{
					if (File.Exists(sour) && File.Exists(dest))
					{
						LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format("Ошибка при попытке заместить файл {0}: {1}", dest, ex.Message));
					}
				}

				try
				{
					dest = Path.Combine(syncFolderPath, "references.xml");
					sour = Path.Combine(strPath, "references.xml");
					if (File.Exists(sour))
					{
						string ru = SheduleSettings.ReplRule(nodeId, "ImportRefs");
						using (ObmetroLocker.Create(mutexNamePrefix + ru, 5000))
						{
							File.Copy(sour, dest, true);
						}
						loadRefs = true;
					}
				}
				catch (Exception ex)
				{
					if (File.Exists(sour) && File.Exists(dest))
					{
						LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format("Ошибка при попытке заместить файл {0}: {1}", dest, ex.Message));
					}
				}


				// These two copies are silent and best-effort: a missing source throws and is
				// ignored, and no flag is set.
				try
				{
					File.Copy(Path.Combine(strPath, "userdata.xml"), Path.Combine(syncFolderPath, "userdata.xml"), true);
				}
				catch { }

				try
				{
					File.Copy(Path.Combine(strPath, "logdataexchangeaudit.xml"), Path.Combine(syncFolderPath, "logdataexchangeaudit.xml"), true);
				}
				catch { }

				try
				{
					// The distributor's shuttle log lies at the archive root, not under client. It
					// is stored under DistributorLogs with the node id in its name, for example
					// st_shuttle_42.log for node 42.
					string fn = string.Format("st_shuttle_{0}.log", nodeId);
					string destPath = Path.Combine(syncFolderPath, "DistributorLogs");
					if (!Directory.Exists(destPath))
						Directory.CreateDirectory(destPath);

					File.Copy(Path.Combine(unpRep, fn), Path.Combine(destPath, fn), true);
				}
				catch { }

				// импорт документов
				bool docsExistsInSource = false;
				// All documents are handled under one ImportDocs lock. Each documents*.xml is
				// copied into the client subfolder and then registered in filelog.xml under
				// "client". FilelogHelper.Touch runs before any Insert.
				try
				{
					string ru = SheduleSettings.ReplRule(nodeId, "ImportDocs");
					using (ObmetroLocker.Create(mutexNamePrefix + ru, 5000))
					{
						dest = Path.Combine(syncFolderPath, "filelog.xml");
						string[] files = Directory.GetFiles(strPath, "documents*.xml");
						// This flag is set before any copy, so a later failure is logged only when
						// documents were present. If strPath is missing, GetFiles throws first and
						// nothing is logged.
						docsExistsInSource = files.Length != 0;

						string sourceDocs = Path.Combine(syncFolderPath, "client");
						if (!Directory.Exists(sourceDocs))
						{
							Directory.CreateDirectory(sourceDocs);
						}

						FilelogHelper.Touch(syncFolderPath, "filelog.xml", "fileslog", "chicago", "client");

						foreach (string fullFile in files)
						{
							string file = Path.GetFileName(fullFile);
							dest = Path.Combine(sourceDocs, file);
							File.Copy(Path.Combine(strPath, file), dest, true);

							// dest is pointed back at filelog.xml so that an Insert failure is
							// reported against the log rather than the document just copied.
							dest = Path.Combine(syncFolderPath, "filelog.xml");
							FilelogHelper.Insert(syncFolderPath, "filelog.xml", Path.GetFileNameWithoutExtension(fullFile), "client");
						}

						loadDocs = files.Length != 0;
					}
				}
				catch (Exception ex)
				{
					if (docsExistsInSource)
					{
						LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format("Ошибка при попытке заместить файл {0}: {1}", dest, ex.Message));
					}
				}

				// import confirms
				try
				{
					// Confirmations follow the same copy-then-register pattern into the
					// confirmation folder and confirmationslog.xml, without a lock. Errors are
					// ignored, and if a later file fails, loadConfirms stays false even though
					// earlier files were copied.
					string[] files = Directory.GetFiles(strPath, "confirmation*.xml");
					string confirmsDestPath = Path.Combine(syncFolderPath, "confirmation");
					if (!Directory.Exists(confirmsDestPath))
						Directory.CreateDirectory(confirmsDestPath);

					FilelogHelper.Touch(syncFolderPath, "confirmationslog.xml", "confirmationslog", "confirmations", "chicago");

					foreach (string fullFile in files)
					{
						string file = Path.GetFileName(fullFile);
						File.Copy(Path.Combine(strPath, file), Path.Combine(confirmsDestPath, file), true);
						FilelogHelper.Insert(syncFolderPath, "confirmationslog.xml", Path.GetFileNameWithoutExtension(fullFile), "confirmations");
					}

					loadConfirms = files.Length != 0;
				}
				catch
				{
				}

				// копируем папку additions
				try
				{
					// The additions folder was cleaned at the start with the ShuttleAdditionsClean
					// setting, so this copy refills it from the archive.
					ObmetroHelper.CopyDir(Path.Combine(unpRep, "additions"),
									  Path.Combine(syncFolderPath, "additions"), true);
				}
				catch (Exception) { }
			}
			else
			{
				ObmetroHelper.CopyDir(unpRep, syncFolderPath, true);
			}

		}
		finally
		{
			if (!string.IsNullOrEmpty(unpRep))
			{
				ObmetroHelper.EmptyDir(unpRep, true);
			}
			if (!Directory.Exists(replicPath) && File.Exists(replicPath))
			{
				File.Delete(replicPath);
			}

		}
	}

	/// <summary>
	/// Выбираются файлы из папки "chicago" синхронизационного каталога, из-которых формируется файл синхронизации для отправки клиенту шаттлом.
	/// </summary>
	/// <param name="session"></param>
	/// <param name="nodeId"></param>
	/// <returns>Путь к zip архиву, который нужно передать в Шаттл</returns>
	public static string packConsolidationReplic(ulong session, string syncFolderPath, string replicPath, long nodeId, bool longSession, out List<string> processedDocs, int timeout)
	{
		// Output is staged under a random subfolder of the temp path. Files go into its chicago
		// subfolder, and the whole random folder is zipped at the end.
		string tempPath = Path.Combine(ObmetroHelper.GetTempPath(), Path.GetRandomFileName());
		string destPath = Path.Combine(tempPath, "chicago");

		string sourcePath = Path.Combine(syncFolderPath, "chicago");
		string nodeIdStr = nodeId.ToString();

		// All three export rule names are required. Missing any of them throws before any waiting,
		// and the message names the node's SheduleSettings.config path.
		string refRule = SheduleSettings.ReplRule((int)nodeId, "ExportRefs");
		string docRule = SheduleSettings.ReplRule((int)nodeId, "ExportDocs");
		string regRule = SheduleSettings.ReplRule((int)nodeId, "ExportRegisters");

		string errorPath = Path.GetFullPath(Path.Combine("Synchronization", "Config", nodeIdStr, "SheduleSettings.config"));
		if (string.IsNullOrEmpty(refRule))
			throw new Exception(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "RuleNotFound"), session, nodeId, "ExportRefs", errorPath));
		if (string.IsNullOrEmpty(regRule))
			throw new Exception(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "RuleNotFound"), session, nodeId, "ExportRegisters", errorPath));
		if (string.IsNullOrEmpty(docRule))
			throw new Exception(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "RuleNotFound"), session, nodeId, "ExportDocs", errorPath));

		// Relative paths of the tracked files. els holds those treated as unchanged, and a tracked
		// file missing from els is eligible for copying in a pass.
		string[] files = new string[] { 
					"chicago" + Path.DirectorySeparatorChar + "references.xml", 
					"chicago" + Path.DirectorySeparatorChar + "registers.xml",
					"chicago" + Path.DirectorySeparatorChar + "userdata.xml",
					"filelog.xml"
				};
		List<string> els = new List<string>();

		// Export lock names are built from the facade mutex name, the distributor name for id 1,
		// the node id and then a rule name. This differs from the import prefix.
		string ldbnameBase =
			ObmetroHelper.FacadeMutexName + "_" +
			ObmetroHelper.GetDistrNameByID(1) + "/" +
			nodeIdStr + "/";

		try
		{
			if (!Directory.Exists(sourcePath))
				Directory.CreateDirectory(sourcePath);
		}
		catch { }

		// A tracked file stays out of els, so it is sent at once, only if it exists, a stamp is
		// recorded and its disk write time is more than 1 s after that stamp. Example: stamp
		// 10:00:00 and disk 10:00:05 give 5 s, so the file is sent. A missing file or a missing
		// stamp puts it into els. Without longSession els stays empty, so every existing file is
		// copied in one pass.
		if (longSession)
		{
			// сделаем так, чтобы первая выборка проходила по времени последнего изменения файлов, а не по времени изменения файла на диске
			foreach (string fileT in files)
			{
				string fullFileT = Path.Combine(syncFolderPath, fileT);
				if (File.Exists(fullFileT))
				{
					TimeSpan ts = new FileInfo(fullFileT).LastWriteTime - FileTimeStamp.LastWrite(syncFolderPath, fileT);
					if (ts.TotalSeconds > 1 && FileTimeStamp.LastWrite(syncFolderPath, fileT) != DateTime.MinValue)
						continue;
				}
				els.Add(fileT);
			}
		}

		// timeout is in seconds, so 60 becomes 60000 ms. i holds the elapsed milliseconds since
		// startTime.
		int resultTimeout = timeout * 1000; //в мс
		DateTime startTime = DateTime.Now;
		int i = 0;

		{
			string resultFile;

			// The body runs once unless longSession is set. In a long session it repeats while
			// destPath has no top-level files and the elapsed time is under the timeout.
			do
			{
				i = Convert.ToInt32((DateTime.Now - startTime).TotalMilliseconds);

				resultFile = string.Empty;
				// Waiting happens only when every tracked file is in els, meaning nothing is
				// pending yet. Otherwise the pass goes straight to copying.
				if (els.Count == files.Length)
				{
					FileSystemWatcher fsw = null;
					WaitForChangedResult result = new WaitForChangedResult();
					if (SheduleSettings.Instance.UseMonitoring)
					{
						// The watcher records the name of the last changed *.xml in the chicago
						// folder. The loop polls once a second until the timeout, or until the
						// change hits a tracked file or is a document* file while filelog.xml is
						// still tracked.
						fsw = new FileSystemWatcher(sourcePath, "*.xml");
						fsw.NotifyFilter = NotifyFilters.LastWrite;
						fsw.EnableRaisingEvents = true;
						fsw.Changed += new FileSystemEventHandler(delegate(Object s, FileSystemEventArgs e)
							{
								result.Name = Path.GetFileName(e.Name);
							});
						try
						{
							while (true)
							{
								Thread.Sleep(1000);
								i = Convert.ToInt32((DateTime.Now - startTime).TotalMilliseconds);
								if (i >= resultTimeout)
								{
									// The temp folder is emptied before the TimeoutException, so
									// no staging is left behind.
									if (Directory.Exists(tempPath))
										ObmetroHelper.EmptyDir(tempPath, true);
									throw new TimeoutException(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "NoNewData"), session, nodeId));
								}
								if (!string.IsNullOrEmpty(result.Name))
								{
									if (els.Any(s => Path.GetFullPath(Path.Combine(syncFolderPath, s)).ToLower() == Path.GetFullPath(Path.Combine(sourcePath, result.Name)).ToLower())
										|| (els.Contains("filelog.xml") && Path.GetFileName(result.Name).StartsWith("document"))
										)
									{
										break;
									}
								}
							}
						}
						finally
						{
							fsw.EnableRaisingEvents = false;
						}
						resultFile = result.Name;
					}
					else
					{
						// The node's Trigger event is waited on in 1 s slices, and a signal ends
						// the wait. A node without a SendQ2 entry makes the method return null
						// with processedDocs null.
						AutoResetEvent evtr;
						lock (SchedulerService.SendQ2)
						{
							if (!SchedulerService.SendQ2.ContainsKey(nodeId))
							{
								processedDocs = null;
								return null;
							}

							evtr = SchedulerService.SendQ2[nodeId].Trigger;
						}
						bool eventFlag = false;
						while (true)
						{
							eventFlag = evtr.WaitOne(1000);
							i = Convert.ToInt32((DateTime.Now - startTime).TotalMilliseconds);
							if (i >= resultTimeout)
							{
								LogAdapter.Log(LogLevel.Debug, "Shuttle", string.Format("Ожидание данных для {0} завершено", nodeId));
								if (Directory.Exists(tempPath))
									ObmetroHelper.EmptyDir(tempPath, true);
								throw new TimeoutException(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "NoNewData"), session, nodeId));
							}

							if (eventFlag)
							{
								break;
							}

							if (!string.IsNullOrEmpty(resultFile))
							{
								if (els.Any(s => Path.GetFullPath(Path.Combine(syncFolderPath, s)).ToLower() == Path.GetFullPath(Path.Combine(sourcePath, resultFile)).ToLower())
									|| (els.Contains("filelog.xml") && Path.GetFileName(resultFile).StartsWith("document"))
									)
								{
									break;
								}
							}
						}
						if (eventFlag)
						{
							lock (SchedulerService.SendQ2)
							{
								// The entry's Group is mapped to a file by comparing it with the
								// rule names. For example, a Group equal to docRule gives
								// "filelog.xml", which the next step removes from els so pending
								// documents are collected. An unmatched Group leaves resultFile
								// empty, and clearing Group stops one signal from being mapped
								// twice.
								if (SchedulerService.SendQ2[nodeId].Group == refRule)
									resultFile = "references.xml";
								else if (SchedulerService.SendQ2[nodeId].Group == regRule)
									resultFile = "registers.xml";
								else if (SchedulerService.SendQ2[nodeId].Group == docRule)
									resultFile = "filelog.xml";
								SchedulerService.SendQ2[nodeId].Group = string.Empty;
							}
						}
					}
					// A document change in watcher mode, or a filelog signal in event mode,
					// unblocks documents. Any other name unblocks chicago/<name> in lower case,
					// and a name not in els is simply not removed.
					if (Path.GetFileName(resultFile).StartsWith("document") || (!SheduleSettings.Instance.UseMonitoring && resultFile == "filelog.xml"))
						els.Remove("filelog.xml");
					else
					{
						try
						{
							els.Remove("chicago" + Path.DirectorySeparatorChar + Path.GetFileName(resultFile).ToLower());
						}
						catch { }
				}
				}



				Directory.CreateDirectory(destPath);

				List<string> filelogEntries = new List<string>();



                // Documents are collected only when filelog.xml is not in els, under the docRule
                // lock with a 180*1000 argument. Each entry that FilelogHelper.NotProcessed
                // returns for "chicago" is copied flat into destPath. A sibling images folder with
                // the same suffix is copied too: documents_17.xml gives the suffix "_17" and the
                // folder images_17.
                if (!els.Contains("filelog.xml"))
                {
                    try
                    {
                        using (ObmetroLocker.Create(ldbnameBase + docRule,
                            180 * 1000))
                        {
                            foreach (string fileloged in FilelogHelper.NotProcessed(syncFolderPath,
                                "filelog.xml",
                                "chicago"))
                            {
                                File.Copy(fileloged, Path.Combine(destPath, Path.GetFileName(fileloged)));
                                filelogEntries.Add(fileloged);

                                string biscarddir = Path.GetDirectoryName(fileloged);
                                string appendix = Path.GetFileName(fileloged)
                                    .Replace("documents", "")
                                    .Replace(".xml", "");
                                string imgdata = Path.Combine(biscarddir, "images" + appendix);
                                if (!string.IsNullOrEmpty(appendix) && Directory.Exists(imgdata))
                                {
                                    ObmetroHelper.CopyDir(imgdata,
                                        Path.Combine(destPath, "images" + appendix));
                                }
                            }
                        }
                    }
                    catch (Exception) { LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "FileWaitTimedout"), session, Path.Combine(sourcePath, "filelog.xml"))); }
                }
                // processedDocs receives the source paths and is reassigned on every pass, so only
                // the last pass's list is returned.
                processedDocs = filelogEntries;

                if (!els.Contains("chicago" + Path.DirectorySeparatorChar + "references.xml")
                    && File.Exists(Path.Combine(sourcePath, "references.xml")))
                {
                    // Additional locker by exchange database
                    try
                    {
                        // The lock wait argument drops from 180*1000 to 30*1000 when documents
                        // were already staged in this pass.
                        using (ObmetroLocker.Create(ldbnameBase + refRule,
                            filelogEntries.Count() > 0 ? (30 * 1000) : (180 * 1000)))
                        {
                            File.Copy(Path.Combine(sourcePath, "references.xml"), Path.Combine(destPath, "references.xml"));
                        }
                    }
                    catch (Exception) { LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "FileWaitTimedout"), session, Path.Combine(sourcePath, "references.xml"))); }
                }


                if (!els.Contains("chicago" + Path.DirectorySeparatorChar + "registers.xml")
                    && File.Exists(Path.Combine(sourcePath, "registers.xml")))
                {
                    // Additional locker by exchange database
                    try
                    {
                        LogAdapter.Log(LogLevel.Debug, "Sheduler", "chicago" + Path.DirectorySeparatorChar + "registers.xml exits " + File.Exists(Path.Combine(sourcePath, "registers.xml")));
                        // The shorter wait also applies when references.xml was staged in this
                        // pass.
                        using (ObmetroLocker.Create(ldbnameBase + regRule,
                            filelogEntries.Count() > 0 || File.Exists(Path.Combine(destPath, "references.xml")) ? (30 * 1000) : (180 * 1000)))
                        {
                            File.Copy(Path.Combine(sourcePath, "registers.xml"), Path.Combine(destPath, "registers.xml"));
                        }
                    }
                    catch (Exception) { LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "FileWaitTimedout"), session, Path.Combine(sourcePath, "registers.xml"))); }
                }

                // userdata.xml is copied without any lock.
                if (!els.Contains("chicago" + Path.DirectorySeparatorChar + "userdata.xml")
                    && File.Exists(Path.Combine(sourcePath, "userdata.xml")))
                {
                    try
                    {
                        File.Copy(Path.Combine(sourcePath, "userdata.xml"), Path.Combine(destPath, "userdata.xml"));
                    }
                    catch (Exception) { LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "FileWaitTimedout"), session, Path.Combine(sourcePath, "userdata.xml"))); }
                }

            } while (longSession && Directory.GetFiles(destPath).Count() == 0 && i < resultTimeout);
		}

		// Only top-level files count, so copied image folders alone do not make a package. With no
		// files, staging is cleared and a TimeoutException is thrown.
		string[] filesReady = Directory.GetFiles(destPath);

		if (filesReady.Count() == 0)
		{
			if (Directory.Exists(tempPath))
				ObmetroHelper.EmptyDir(tempPath, true);
			throw new TimeoutException(string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "NoNewData"), session, nodeId));
		}

		string historyDir = Path.Combine(syncFolderPath, "history", "fromChicago");
		if (!Directory.Exists(historyDir))
			Directory.CreateDirectory(historyDir);

		Archiver arch = new Archiver(Settings.Instance<FTPTransportSettings>((long)nodeId, DEMode.None).ArchivePassword);
		// The archive is named with a timestamp to the second plus a random number from 0 to 999,
		// which keeps archives made in the same second apart.
		arch.arcFullName = Path.Combine(historyDir, string.Format("{0}_{1}.zip", DateTime.Now.ToString("yyyyMMddHHmmss"), new Random().Next(1000)));
		arch.CompressDirectory(tempPath);
		LogAdapter.Log(LogLevel.Info, "Shuttle", string.Format(ResourcesManager.Instance().GetMember("obmetro_Sheduler", "ReplicCreated"), session, nodeId, Path.GetFileName(arch.arcFullName)));
		foreach (string tFile in filesReady)
			LogAdapter.Log(LogLevel.Debug, "Shuttle", string.Format("[{0}] {1}", session, Path.GetFileName(tFile)));

		// Pruning runs after the new archive is written into fromChicago.
		CleanHistory(historyDir,
					 Settings.Instance<SyncTransportSettings>(nodeId,
															  DEMode.None).ShuttleHistoryClean);
		// Stamps are updated for each tracked chicago file not left in els, and filelog.xml is
		// skipped. A later long session compares disk write times against these stamps.
		foreach (string file in files)
		{
			if (!els.Contains(file) && (file != "filelog.xml") && (file != "confirmationslog.xml"))
				FileTimeStamp.Update(syncFolderPath, file);
		}

		// Returns the full path of the new archive in history/fromChicago.
		return arch.arcFullName;
	}
	}
}
