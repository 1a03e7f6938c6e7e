using System.Collections;
using OBMETRO.SharedInterfaces.Specification;

namespace SharedInterfaces.Realization
{
    /// <summary>
    /// Класс - издатель задач. По совместительству является одиночкой.
    /// </summary>
    public class ObmetroPublisher : System.MarshalByRefObject, IPublishSubject
    {
        /// <summary>
        /// Свойство для получения издателя
        /// </summary>
        public static ObmetroPublisher Instance
        {
            get { return GetUniqueInstance(); }
        }

        private static ObmetroPublisher _instance;

        /// <summary>
        /// Инициализация экземпляра
        /// </summary>
        public static ObmetroPublisher GetUniqueInstance()
        {
            // The lazy check is not locked, so two threads calling first at once may each create
            // an instance.
            return _instance ?? (_instance = new ObmetroPublisher());
        }

        /// <summary>
        /// Список объектов-наблюдателей
        /// </summary>
        private readonly ArrayList _listObservers = new ArrayList();

        /// <summary>
        /// Состояние рассылки
        /// </summary>
        private ISubjectState _subjectState;

        /// <summary>
        /// Результирующий объект
        /// </summary>
        private object _result;

        /// <summary>
        /// Конструктор
        /// </summary>
        private ObmetroPublisher()
        { }

        /// <summary>
        /// Подключить нового наблюдателя
        /// </summary>
        /// <param name="observer">Объект наблюдателя</param>
        public void Attach(IObserver observer)
        {
            // A duplicate attach is ignored, so each observer is notified once per call.
            if (_listObservers.Contains(observer) == false) _listObservers.Add(observer);
        }
        /// <summary>
        /// Удалить наблюдателя
        /// </summary>
        /// <param name="observer">Объект наблюдателя</param>
        public void Detach(IObserver observer)
        {
            if (_listObservers.Contains(observer) == true) _listObservers.Remove(observer);
        }

        /// <summary>
        /// Установить состояние объекта. и разослать всем подключенными наблюдателям для информирования о новых событиях в системе
        /// </summary>
        /// <param name="state">Состояние</param>
        public void SetState(ISubjectState state)
        {
            _subjectState = state;
            ToNotify(state);
        }
        /// <summary>
        /// Отправляет и возвращает данные
        /// использовать в случаях если нужно получить данные синхронно с последующей обработкой их
        /// </summary>
        /// <param name="state">что нужно отправить</param>
        public object GetResult(ISubjectState state)
        {
            // Observers answer through ResponseMessage during ToNotify; if none does, null is
            // returned.
            _result = null;
            _subjectState = state;
            ToNotify(state);

            return _result;
        }
        public void ResponseMessage(object result)
        {
            _result = result;
        }

        public void ResponseMessage(object result, string needDelKey)
        {
            _result = result;
            // Removes the key from the current state so later observers in the same broadcast no
            // longer see it.
            _subjectState.SetAttribute(needDelKey, null);
            _subjectState.RemoveAttribute(needDelKey);
        }

        /// <summary>
        /// Получить состояние
        /// </summary>
        /// <returns>Состояние</returns>
        public ISubjectState GetState()
        {
            return _subjectState;
        }

        /// <summary>
        /// Разослать всем подключенными наблюдателям для информирования о новых событиях в системе
        /// </summary>
        /// <param name="state">состояние</param>
        public void ToNotify(ISubjectState state)
        {
            // Retries the whole broadcast when the observer list changes during enumeration,
            // rethrowing after the sixth failure; observers run again from the start on each
            // retry.
            for (var i = 0; _listObservers != null && _listObservers.Count > 0; i++)
            {
                try
                {
                    foreach (IObserver observer in _listObservers)
                    {
                        // Restores the state in case an observer's Update set another one through
                        // this publisher.
                        if (_subjectState != state)
                        {
                            _subjectState = state;
                        }
                        observer.Update();
                    }

                    break;
                }
                catch (System.InvalidOperationException e)
                {
                    if (i >= 5) throw e;
                }
            }
        }
    }
}
