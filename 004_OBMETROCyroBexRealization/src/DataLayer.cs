/*
 * Keeps one source and one destination transport plugin and reads from the source or sends to the
 * destination on the business layer's behalf. The constructor registers the instance as an
 * observer of a publish subject, which carries all of its log entries and transport messages. Each
 * message is a SubjectState whose DstName attribute addresses a log sink or a transport by plugin
 * name. Both transports start null, so SetPlugin must set them before GetData or SetData is used.
 * SwapTransport exchanges their roles.
 */
using System;
using OBMETRO.CyroBex.Specification;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.CyroBex.Realization
{
    public class DataLayer : IObserver
    {
        private ITransport _dstTransport;

        private ISubjectState _observerState;

        private IPublishSubject _publishSubject;

        private ITransport _srcTransport;
        private IPluginFactory _thePluginFactory;

        /// <summary>
        /// Конструктор класса, назначает наблюдателем объект класса
        /// </summary>
        public DataLayer(IPublishSubject publishSubject)
        {
            // Registers this instance with the subject before keeping the subject in a field.
            publishSubject.Attach(this);
            _publishSubject = publishSubject;
            _thePluginFactory = null;
            _dstTransport = null;
            _srcTransport = null;
        }

        #region IObserver Members

        /// <summary>
        /// Метод возвращает результат работы на ближайшего транспорта
        /// </summary>
        public object GetData(object objects)
        {
            // Needs a source transport set through SetPlugin; while the field is null this throws
            // NullReferenceException.
            return _srcTransport.GetData(objects);
        }

        /// <summary>
        /// Метод передает данные для результирующего транспорта
        /// </summary>
        public bool SetData(object buffer)
        {
            // Returns the destination transport's result unchanged; needs a destination transport
            // to be set.
            return _dstTransport.SendData(buffer);
        }

        /// <summary>
        /// Обновляет состояние наблюдателя
        /// </summary>
        public void Update()
        {
            // Pulls the subject's current state when notified and keeps it in _observerState.
            _observerState = _publishSubject.GetState();
        }

        #endregion

        /// <summary>
        /// Caches the factory singleton; GetTransport needs this to have run first.
        /// </summary>
        protected void GetFactory()
        {
            _thePluginFactory = PluginFactory.GetUniqueInstance();
        }

        protected object GetTransport(string type)
        {
            return _thePluginFactory.CreatePlugin(type);
        }

        #region Work with log

        public virtual void Log(LogLevel level, string message)
        {
            Log(level, message, null);
        }

        /// <summary>
        /// Sends a log entry through the subject rather than writing it directly. SrcName and
        /// DstName route the entry to the log, and the Exception attribute is added only when one
        /// is given.
        /// </summary>
        public virtual void Log(LogLevel level, string message, Exception ex)
        {
            var blSubjectState = new SubjectState();

            blSubjectState.SetAttribute("SrcName", "DataLayer");
            blSubjectState.SetAttribute("DstName", "Log");
            blSubjectState.SetAttribute("Level", level);
            blSubjectState.SetAttribute("Message", message);
            if (ex != null)
            {
                blSubjectState.SetAttribute("Exception", ex);
            }

            _publishSubject.SetState(blSubjectState);
        }
        #endregion

        #region Send and get request to transport

        /// <summary>
        /// Отправляет сообщение заданному транспорту
        /// </summary>
        /// <param name="transportType">тип транспорта</param>
        public void SendMessageToTransport(ISubjectState subjectState, PluginType transportType)
        {
            // Addresses the message to the chosen transport by plugin name. When that transport is
            // not set, the message is dropped and nothing is published. Other plugin types are
            // published with whatever DstName the state already has.
            switch (transportType)
            {
                case PluginType.Source:
                    if (_srcTransport != null)
                    {
                        subjectState.SetAttribute("DstName", ((IPlugin)_srcTransport).Name);
                    }
                    else
                    {
                        return;
                    }
                    break;
                case PluginType.Destination:
                    if (_dstTransport != null)
                    {
                        subjectState.SetAttribute("DstName", ((IPlugin)_dstTransport).Name);
                    }
                    else
                    {
                        return;
                    }
                    break;
            }

            _publishSubject.SetState(subjectState);
        }

        /// <summary>
        /// Получает ответ от транспорта, которая содержит результат
        /// </summary>
        public object GetResultFromTransport(ISubjectState subjectState, PluginType transportType)
        {
            // Same addressing as SendMessageToTransport, but null stands for both a missing
            // transport and an empty reply.
            switch (transportType)
            {
                case PluginType.Source:
                    if (_srcTransport != null)
                    {
                        subjectState.SetAttribute("DstName", ((IPlugin)_srcTransport).Name);
                    }
                    else
                    {
                        return null;
                    }
                    break;
                case PluginType.Destination:
                    if (_dstTransport != null)
                    {
                        subjectState.SetAttribute("DstName", ((IPlugin)_dstTransport).Name);
                    }
                    else
                    {
                        return null;
                    }
                    break;
            }

            return _publishSubject.GetResult(subjectState);
        }
        #endregion
        /// <summary>
        /// Метод устанавливает реализующий класс транспорта для работы с данными
        /// </summary>
        public bool SetPlugin(object plugin, PluginType type)
        {
            // A null plugin is only a warning and counts as success, and the transport set earlier
            // stays in place.
            if (plugin == null)
            {
                Log(LogLevel.Warn, ResourcesManager.Instance().GetMember("cyroBex", "PluginIsNull", true));
                return true;
            }

            // A plugin is stored only if it implements ITransport. Otherwise, or for any other
            // plugin type, the method returns false without changing the fields.
            switch (type)
            {
                case PluginType.Source:
                    if (plugin is ITransport)
                        _srcTransport = (ITransport)plugin;
                    else
                    {
                        Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("cyroBex", "PluginNotImplementInterfaceITransport", true), ((IPlugin)plugin).Name));
                        return false;
                    }
                    break;
                case PluginType.Destination:
                    if (plugin is ITransport)
                        _dstTransport = (ITransport)plugin;
                    else
                    {
                        Log(LogLevel.Error, String.Format(ResourcesManager.Instance().GetMember("cyroBex", "PluginNotImplementInterfaceITransport", true), ((IPlugin)plugin).Name));
                        return false;
                    }
                    break;
                default:
                    return false;
            }
            Log(LogLevel.Debug, String.Format(ResourcesManager.Instance().GetMember("cyroBex", "SetPluginOk", true), ((IPlugin)plugin).Name));
            return true;
        }

        /// <summary>
        /// After a swap, GetData reads from the former destination and SetData writes to the former
        /// source.
        /// </summary>
        public void SwapTransport()
        {
            var buffer = _srcTransport;
            _srcTransport = _dstTransport;
            _dstTransport = buffer;
        }
    }
}
