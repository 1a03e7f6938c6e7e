/*
 * Serializes access to a file across processes through a named global mutex whose access rule
 * grants everyone full control. Create derives the mutex name from the path with LightMutexString
 * and acquires it with a timeout (120000 ms by default). It returns a locker whose Dispose
 * releases the mutex, so Create and Dispose belong on the same thread, since a mutex is owned by
 * the thread that acquired it. The static helpers build mutex names and probe mutexes without
 * holding them: TryMutex checks without blocking, TryMutex2 waits for another party's mutex to
 * appear and be released, and CheckMutexExists polls until a mutex exists.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using SharedInterfaces.Realization;
using System.IO;
using OBMETRO.SharedInterfaces;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Обеспечивает синхронизацию к реплицируемым файлам
    /// </summary>
    public class ObmetroLocker : IDisposable
    {
        /// <summary>
        /// Мютекс для синхронизации доступа к файлам лога репликации
        /// </summary>
        private Mutex _mutexReplicationLog;

        private bool _disposed = false;

        /// <summary>
        /// This holds the mutex name built from the path, not the path itself.
        /// </summary>
        private string _path;

        /// <summary>
        /// Создает локер с таймаутом по умолчанию
        /// </summary>
        public static ObmetroLocker Create(string path)
        {
            return Create(path, 120000);
        }

        /// <summary>
        /// Создает локер с указанным таймаутом
        /// </summary>
        public static ObmetroLocker Create(string path, int timeOut)
        {
            ObmetroLocker locker = new ObmetroLocker(path);
            // When Lock throws, the caller gets the exception and never receives the locker.
            locker.Lock(timeOut);
            return locker;
        }

        private ObmetroLocker(string path)
        {
            _path = LightMutexString(path);
        }

        private void Lock(int timeOut)
        {
            MutexSecurity mSec = new MutexSecurity();
            MutexAccessRule rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl, AccessControlType.Allow);
            mSec.AddAccessRule(rule);

            bool createdNew;
            // initiallyOwned is true, so if createdNew comes back true this thread already owns
            // the mutex and no wait is needed.
            _mutexReplicationLog = new Mutex(true, _path, out createdNew, mSec);
            try
            {
                if (!createdNew)
                    if (!_mutexReplicationLog.WaitOne(timeOut, false))
                    {
                        // On the first timeout a second handle is opened and waited on once more,
                        // so the worst case is twice the timeout, for example 240000 ms with the
                        // default.
                        _mutexReplicationLog = new Mutex(true, _path, out createdNew, mSec);
                        if (!createdNew)
                            if (!_mutexReplicationLog.WaitOne(timeOut, false))
                            {
                                _mutexReplicationLog.Close();
                                _mutexReplicationLog = null;

                                // The locker is never handed back to the caller here, so its
                                // finalizer is suppressed.
                                GC.SuppressFinalize(this);
                                throw new TimeoutException(string.Format(ResourcesManager.Instance().GetMember("obmetro_SharedInterfaces"
                                    , "UnableToChangeFile", true), _path));
                            }
                    }
            }
            catch (AbandonedMutexException) 
            {
            }
        }

        private void UnLock()
        {
            if (_mutexReplicationLog != null)
            {
                try
                {
                    // ReleaseMutex throws ApplicationException when the calling thread does not
                    // own the mutex, which happens if Dispose runs on a different thread than
                    // Create. That exception is logged and rethrown.
                    _mutexReplicationLog.ReleaseMutex();
                    _mutexReplicationLog.Close();
                }
                catch (AbandonedMutexException)
                { 
                }
                catch (ApplicationException appExc)
                {
                    LogAdapter.Log(LogLevel.Error, "ObmetroLocker", string.Format("Ошибка при освобождении мютекса {0}", _path), appExc);
                    throw;
                }
                catch (Exception exc)
                {
                    LogAdapter.Log(LogLevel.Error, "ObmetroLocker", string.Format("Ошибка при освобождении мютекса {0}", _path), exc);
                    throw;
                }
            }
        }


        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // The finalizer passes false and never releases the mutex, because the finalizer
            // thread cannot own it. A second Dispose call does nothing.
            if (!_disposed && disposing)
            {
                UnLock();
            }

            if (disposing)
            {
                // В подобном случае не будем будет дергать код финализации.
                // Такая тактика позволит минимизировать количество обращений мусорщика.
                // Мусорщику нет необходимости финализировать закрытый объект
                GC.SuppressFinalize(this);
            }

            _disposed = true;
        }

        ~ObmetroLocker()
        {
            Dispose(false);
        }

        #region Mutex string 

        /// <summary>
        /// For example, with mutexId "task", addCOname false and full true, the result is
        /// "Global\\" followed by FacadeMutexName + "_task", lowercased. The prefix itself is added
        /// after lowercasing and stays as written.
        /// </summary>
        public static string CreateMutexString(string mutexId, bool addCOname, bool full)
        {
            if (addCOname)
            {
                //Просто заглушка. Если надо намутить локи в двух CO сразу, то надо заморачиваться, иначе страдает производительность движения
                mutexId = ObmetroHelper.GetDistrNameByID(1) + "/" + mutexId;
            }

            return (full ? "Global\\" : string.Empty) + string.Format("{0}_{1}", ObmetroHelper.FacadeMutexName, mutexId).ToLower();
        }

        public static string LightMutexString(string id)
        {
            // Backslashes in a mutex name are reserved for the namespace prefix, so path
            // separators become underscores. For example, on Windows "C:\\data\\log" becomes
            // "Global\\c:_data_log". A null id throws.
            return "Global\\" + id.Replace(Path.DirectorySeparatorChar, '_').ToLower();
        }

        public static bool TryMutex(string mutexId)
        {
            MutexSecurity mSec = new MutexSecurity();
            MutexAccessRule rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl, AccessControlType.Allow);
            mSec.AddAccessRule(rule); 
            
            while (true)
            {
                Mutex mutex = null;
                try
                {
                    bool createdNew;
                    // The mutex is opened, or created if absent, without taking ownership. A
                    // zero-timeout wait then returns false at once if another holder has it, and
                    // otherwise the mutex is released immediately, so true only means it was free
                    // at that moment.
                    mutex = new Mutex(false, mutexId, out createdNew, mSec);
                    if (!mutex.WaitOne(0, false))
                        return false;

                    mutex.ReleaseMutex();
                    return true;
                }
                catch (AbandonedMutexException exc)
                {
                    // An abandoned wait hands ownership to this thread, so the mutex is released
                    // and the loop retries the check.
                    Mutex abandoned = exc.Mutex ?? mutex;
                    if (abandoned != null)
                    {
                        abandoned.ReleaseMutex();
                    }
                }
            }
        }

        public static void TryMutex2(int timeoutTotal, int timeoutAfter, string mutexId)
        {
            Mutex mutex = null;
            bool mutexWasNotFirst = false;

            // Each pass sleeps one second, so timeoutTotal and timeoutAfter work as counts of
            // seconds.
            for (int i = 0; i < timeoutTotal; i++)
            {
                try
                {
                    if (mutex == null)
                    {
                        mutex = Mutex.OpenExisting(mutexId);
                        mutexWasNotFirst = true;
                    }
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    LogAdapter.Log(LogLevel.Debug, "ObmetroHelper", "Ожидаю создания мютекса " + mutexId, "");
                    mutex = null;
                }
                catch (Exception exc)
                {
                    LogAdapter.Log(LogLevel.Debug, "ObmetroHelper", "Ошибка захвата мютекса " + mutexId, "", exc);
                    throw;
                }

                // If the mutex has not appeared once more than timeoutAfter passes have run, the
                // method returns quietly, treating the mutex as never created.
                if (mutex == null && !mutexWasNotFirst && i > timeoutAfter)
                {
                    LogAdapter.Log(LogLevel.Debug, "ObmetroHelper", "Мютекс " + mutexId + " не был создан");
                    return; //Таймаут ожидания создания
                }

                if (mutex != null)
                {
                    LogAdapter.Log(LogLevel.Debug, "ObmetroHelper", "Пытаюсь захватить мютекс " + mutexId);

                    // The wait uses only the time left. For example, with timeoutTotal 60 and the
                    // mutex found at i = 3, it waits up to 57000 ms, then throws if the mutex is
                    // still held.
                    if (!mutex.WaitOne((timeoutTotal - i) * 1000))
                    {
                        throw new Exception(string.Format(ResourcesManager.Instance().GetMember("obmetro_MSSQLTransport"
                            , "TimeoutWaitingTask", true), mutexId));
                    }

                    mutex.ReleaseMutex();
                    LogAdapter.Log(LogLevel.Debug, "ObmetroHelper", "Освобождаю мютекс " + mutexId);
                    return; //Мютекс дождались
                }

                if (mutex == null && mutexWasNotFirst)
                    break;

                Thread.Sleep(1000);
            }

        }

        public static bool CheckMutexExists(string mutexId, int waitTimeSeconds = 15)
        {
            TimeSpan waitTime = TimeSpan.FromSeconds(waitTimeSeconds);
            DateTime start = DateTime.Now;

            bool ok = false;

            // This is a do-while, so at least one attempt is made even with waitTimeSeconds 0.
            // With the default of 15, it makes about fifteen tries one second apart.
            do
            {
                try
                {
                    // The opened handle is not kept; only the fact that the mutex exists matters.
                    // Exceptions other than not-found propagate.
                    Mutex.OpenExisting(mutexId);
                    ok = true;
                    break;
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    Thread.Sleep(1000);
                }
            }
            while (DateTime.Now - start < waitTime);


            return ok;
        }


        #endregion
    }
}
