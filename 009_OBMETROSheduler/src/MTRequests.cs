using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

using OBMETRO.SharedInterfaces.Realization;

using SharedInterfaces.Realization;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Static registry of exchange requests keyed by lower-cased route, plus a wait queue of agents
    /// held back while the session limit is reached; all state is process-wide and guarded by
    /// locking the two dictionaries themselves.
    /// </summary>
    public class MTRequests
    {
        //!список на выгрузку
        static Dictionary<string, KeyValuePair<ExchangeType, string>> _requestList = new Dictionary<string, KeyValuePair<ExchangeType, string>>();

        //! Очередь запросов от агентов
        static Dictionary<string, DateTime> _waitQueue = new Dictionary<string, DateTime>();

        //! Время таймаута контекста агента в очереди - максимальное время, сколько агент может ждать обработки своего запроса; через это время запрос отвергается и дальше сервисом Планировщика не обрабатывается
        static TimeSpan _fivemin = new TimeSpan(0, 5, 0);
        //! Время таймаута агента - клиент перестаёт ждать окончательного ответа от бизнес-сервиса
        static TimeSpan _clientTimeout = new TimeSpan(0, 10, 0);

        //! Zаградительный штырь - дата для сравнения в очереди контекстов агентов (только через Q можно пройти дальше!)
        static DateTime _topQ = DateTime.MaxValue;
        //! Время выполнения задачи выходом из очереди первого элемента
        static DateTime _sleepyTopQ = DateTime.MaxValue;
        //! Обновляет ограждение очереди (забор перед ждущими контекстами)
        static void UpdateTopQ()
        {
            //подтормаживание
            var dictNotLessTopQ = _waitQueue.Where(waiting => waiting.Value >= _topQ).AsEnumerable().OrderBy(waiting => waiting.Value);

            // Takes the earliest waiting time at or after the current fence; with an empty or
            // fully earlier queue the fence drops to now, so the next newcomer stamped with now
            // can pass.
            if(dictNotLessTopQ.Any())
            {
                var firstWaitAfterQ = dictNotLessTopQ.First();
                _topQ = firstWaitAfterQ.Value;
            }
            else
                _topQ = DateTime.Now;
        }

        /// <summary>
        /// Blocks the caller for up to ten minutes while the limit is full, then adds the request;
        /// throws if the route is already registered, times out, or misses its turn.
        /// </summary>
        public static void Register(string context, ExchangeType type, bool priority, string outPath = null)
        {
            int requestListCount = 0;

            lock(_requestList)
            {
                // Keys are lower-cased, so routes differing only in case count as duplicates here;
                // the wait queue below uses the context as given.
                if(_requestList.ContainsKey(context.ToLower()))
                {
                    throw new ArgumentException(string.Format("Request for route '{0}' already registered.", context));
                }

                requestListCount = _requestList.Count;
            }

            // Priority requests and a limit of zero or less skip the queue entirely. The count is
            // read outside the queue lock, so it may be stale by the time the agent enqueues.
            if(!priority && SheduleSettings.Instance.AgentLimit > 0 && requestListCount >= SheduleSettings.Instance.AgentLimit)
            {
                //! Добавляем в очередь ожидания, если список уже полон и выставлен лимит на сессии
                DateTime timeout = DateTime.MinValue;

                lock(_waitQueue)
                {
                    UpdateTopQ();

                    if(_waitQueue.ContainsKey(context))
                    {
                        // Re-registration of a context already waiting: an entry before the fence
                        // is moved forward rather than left behind it.
                        TimeSpan diff = _topQ - _waitQueue[context];
                        //! Проверка условия здесь на случай переноса даты
                        if(_waitQueue[context] < _topQ)
                        {
                            //! Всё, что старше пяти минут, смещаем на пять минут вперёд - т.е. в 'подтормаживание'
                            //! Всё, что свежее пяти минут, переносим на текущее время + 5мин. - в постоянное 'подтормаживание'
                            if(Math.Abs(diff.TotalSeconds) < Math.Abs(_fivemin.TotalSeconds))
                            {
                                // Entry within five minutes of the fence: fence 10:00 and entry
                                // 09:57 gives 10:05, one wait period behind the front.
                                _waitQueue[context] = _topQ + _fivemin;
                            }
                            else
                                _waitQueue[context] = DateTime.Now;
                        }
                        else
                            LogAdapter.Log(LogLevel.Debug, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("brasaLix", "RestoreQueueOrder"), context, _waitQueue[context].ToString()));
                    }
                    else
                        _waitQueue.Add(context, DateTime.Now);

                    // The agent's own ticket; it passes only when the fence equals this value
                    // exactly.
                    timeout = _waitQueue[context];
                    LogAdapter.Log(LogLevel.Debug, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("brasaLix", "EnqueueAgent"), context, timeout));

                    foreach(var qCntxt in _waitQueue)
                        LogAdapter.Log(LogLevel.Debug, "Sheduler", string.Format("{0} / {1}", qCntxt.Key, qCntxt.Value));
                }

                int pollInterval = 5;
                bool dequeued = false;

                // Ten minutes at five-second polls gives 120 attempts before the timeout below.
                for(int i = 0; i < _clientTimeout.TotalSeconds / pollInterval; i++)
                {
                    lock(_waitQueue)
                    {
                        LogAdapter.Log(LogLevel.Debug, "Sheduler", "Топ очереди: " + _topQ.ToString() + "; я " + context + " / " + timeout.ToString());

                        if(!_waitQueue.ContainsKey(context))
                        {
                            //! Негоже ж без очереди правилам
                            LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("brasaLix", "AmbContextQueue"), context));
                            // Restores the entry if something removed it while waiting, with a
                            // fresh time, though the ticket captured earlier is kept for
                            // comparison.
                            _waitQueue.Add(context, DateTime.Now);
                        }

                        lock(_requestList)
                        {
                            requestListCount = _requestList.Count;
                        }

                        UpdateTopQ();

                        // The queue only moves while a session slot is free; with no free slot the
                        // agent just sleeps out the poll.
                        if(requestListCount < SheduleSettings.Instance.AgentLimit)
                        {
                            TimeSpan diff = _topQ - timeout;

                            //! Если наше время на самом старте очереди
                            if (Math.Abs(diff.TotalSeconds) == 0)
                            {
                                LogAdapter.Log(LogLevel.Debug, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("brasaLix", "DequeueAgent"), context, _topQ));
                                _waitQueue.Remove(context);
                                UpdateTopQ();
                                _sleepyTopQ = DateTime.MaxValue;
                                dequeued = true;
                                break;
                            }

                            // Fence more than five minutes past the ticket means this agent was
                            // skipped; it leaves the queue and the client gets a fault.
                            if (timeout < _topQ && (_topQ - timeout) > _fivemin)
                            {
                                LogAdapter.Log(LogLevel.Debug, "Sheduler", string.Format("Контекст {0} / {1} пропустил свою очередь; выход", context, timeout));
                                _waitQueue.Remove(context);
                                throw new FaultException(ResourcesManager.Instance().GetMember("brasaLix", "QueueTimeoutAgent"));
                            }
                            // Starts a stall timer shared by all waiting agents; after two poll
                            // intervals (10 s) without the front entry leaving, the fence is
                            // forced forward.
                            if (_sleepyTopQ == DateTime.MaxValue)
                                _sleepyTopQ = DateTime.Now;
                            else
                            {
                                TimeSpan sleepdiff = (DateTime.Now - _sleepyTopQ);
                                if (sleepdiff.TotalSeconds > pollInterval * 2)
                                {
                                    var prev = _topQ;
                                    // Strictly later than the fence, so the stalled front entry is
                                    // passed over; an empty result lets the fence fall on this
                                    // agent's own ticket.
                                    var dictNotLessTopQ = _waitQueue.Where(waiting => waiting.Value > _topQ).AsEnumerable().OrderBy(waiting => waiting.Value);
                                    if (dictNotLessTopQ.Any())
                                    {
                                        var firstWaitAfterQ = dictNotLessTopQ.First();
                                        _topQ = firstWaitAfterQ.Value;
                                    }
                                    else
                                        _topQ = timeout;

                                    LogAdapter.Log(LogLevel.Warn, "Sheduler", string.Format(ResourcesManager.Instance().GetMember("brasaLix", "NewQueueTop"), _topQ, prev));

                                    _sleepyTopQ = DateTime.MaxValue;
                                }
                            }
                        }   
                    }

                    // Sleeps outside the lock so other agents and removals can proceed.
                    Thread.Sleep(pollInterval * 1000);
                }

                if (!dequeued)
                    throw new TimeoutException(ResourcesManager.Instance().GetMember("brasaLix", "QueueTimeoutAgent"));
            }
            {
                //! Добавляет запрос в список на выгрузку
                {
                    // Second duplicate check because another caller may have registered the same
                    // route while this one waited.
                    lock(_requestList)
                    {
                        //! Чтобы не добавлять еще один раз контекст в список выгрузки, уже добавленный до того, как агент занял очередь.
                        if(_requestList.ContainsKey(context.ToLower()))
                        {
                            throw new ArgumentException(string.Format("Request for route '{0}' already registered.", context));
                        }

                        _requestList.Add(context.ToLower(), new KeyValuePair<ExchangeType, string>(type, outPath));
                    }
                }
            }
        }

        /// <summary>
        /// Убрать маршрут из списка заявок.
        /// </summary>
        /// <param name="context">Маршрут.</param>
        public static void UnRegisterIfExists(string context)
        {
            lock(_requestList)
            {
                if(_requestList.ContainsKey(context.ToLower()))
                {
                    _requestList.Remove(context.ToLower());
                }
            }

            // Also drops a waiting entry, so an agent still polling for this context re-adds
            // itself with a warning on its next poll.
            lock(_waitQueue)
            {
                if(_waitQueue.ContainsKey(context))
                {
                    _waitQueue.Remove(context);
                }
            }
        }

        /// <summary>
        /// Проверить, есть ли маршрут в списке.
        /// </summary>
        /// <param name="context">Маршрут.</param>
        /// <returns>True - ессть, иначе - False.</returns>
        public static bool Contains(string context)
        {
            lock(_requestList)
            {
                return _requestList.ContainsKey(context.ToLower());
            }
        }

        /// <summary>
        /// Является ли операция который задает маршрут типом загрузки.
        /// </summary>
        /// <param name="context">Маршрут.</param>
        /// <param name="type">Тип.</param>
        /// <returns>True - является, иначе - False.</returns>
        public static bool IsSameRequestTypeForContext(string context, ExchangeType type)
        {
            if(Contains(context) == false)
            {
                return false;
            }

            // Contains and this lookup take the lock separately; a removal between them makes the
            // indexer throw.
            lock(_requestList)
            {
                if((_requestList[context.ToLower()].Key == type))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Получить папку для полной выгрузки.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The directory.</returns>
        public static string GetRequestOutPath(string context)
        {
            if(Contains(context) == false)
            {
                return null;
            }

            // Only difference and full-download requests yield a folder; other types return null
            // even when a path was stored.
            lock(_requestList)
            {
                if(_requestList[context.ToLower()].Key == ExchangeType.Difference)
                {
                    return _requestList[context.ToLower()].Value;
                }

                if(_requestList[context.ToLower()].Key == ExchangeType.FullDownload)
                {
                    return _requestList[context.ToLower()].Value;
                }
            }

            return null;
        }
    }
}
