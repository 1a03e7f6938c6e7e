/*
 * Host plugin that exposes the STDBase adapter as a transport. GetData loads every .db file of a
 * directory into a DataSet, and SendData writes a DataSet's tables back out as files. The
 * directory arrives through the observer path: Init attaches the plugin to the host publisher, and
 * Update takes it from a published state whose DstName matches this plugin's Name. Init must run
 * before Update, GetData, SendData or Log, since all of them reach the host through
 * _hostEnviroment. Errors are reported by publishing a state addressed to "Log" on the same
 * publisher.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.IO;
using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;
using OBMETRO.STDBaseTransport.Specification;

namespace OBMETRO.STDBaseTransport.Realization
{
    public class STDBaseTransport : IPlugin, IObserver, ITransport
    {
        /// <summary>
        /// Set only by Update. While it is empty, GetData and SendData return without touching any
        /// file.
        /// </summary>
        private string _sourceDirectoryName = "";
        private STDBaseAdapter _adapter;
        private IHostEnviroment _hostEnviroment;
        private ConfigForm _configForm;
        /// <summary>
        /// Counts started GetData calls. After the first call, every later call returns null.
        /// </summary>
        private int CallCount=0;

        #region Конструкторы
        public STDBaseTransport()
        {
            // The adapter gets this instance, so its errors go through Log below.
            _adapter = new STDBaseAdapter( this);
        }

        public STDBaseTransport(string workDirPath)
        {
            _adapter = new STDBaseAdapter( this, workDirPath);
        }
        #endregion

        #region Методы             

        /// <summary>
        /// Forwards to the adapter, so setting it appends a backslash and creates the directory.
        /// GetData and SendData overwrite it with the source directory on each call.
        /// </summary>
        public string WorkDirPath
        {
            get { return _adapter.WorkDirPath; }
            set { _adapter.WorkDirPath = value; }
        }

        #endregion

         // абстрактые методы и свойства для всех плагинов Host`а
        #region IPlugin Члены

        public object Configure(object owner)
        {
            // A new form is made on every call. It is shown modally only when an owner is passed,
            // and it is returned either way.
            _configForm = new ConfigForm();
            if (owner != null)
            {
                _configForm.ShowDialog();
            }
            return _configForm;
        }

        public void Init(IHostEnviroment host)
        {
            // Registers this plugin for Update calls. The stored host is later used to read states
            // and to publish log messages.
            host.publisher.Attach(this);
            _hostEnviroment = host;
        }

        public string Name
        {
            // The assembly's simple name. Update matches DstName against it, and Log uses it as
            // the sender.
            get { return System.Reflection.Assembly.GetAssembly(this.GetType()).GetName().Name; }
        }

        public string Type
        {
            get { return this.GetType().ToString(); }
        }


        public void UnLoad()
        {
        }
        public object Version
        {
            get { return System.Reflection.Assembly.GetAssembly(this.GetType()).GetName().Version; }
        }

        #endregion

        #region IObserver Members

        public void Update()
        {
            ISubjectState LocalState = _hostEnviroment.publisher.GetState();
            // All three checks must pass. A state for another plugin, or one without a directory,
            // leaves the current directory unchanged. For example, DstName equal to Name with
            // SetWorkDirectory "D:\in" sets the directory to "D:\in".
            if (LocalState.GetAttribute("DstName") != null &&
                    LocalState.GetAttribute("DstName").ToString().Equals(this.Name) &&
                    LocalState.GetAttribute("SetWorkDirectory") != null)
            {
                _sourceDirectoryName = LocalState.GetAttribute("SetWorkDirectory").ToString();
            }
        }

           #endregion

        #region ITransport Members

             public object GetData(object tablesArray)
        {
            if (CallCount > 0 || string.IsNullOrEmpty(_sourceDirectoryName))
            {
                return null;
            }
            // The count goes up before reading, so even a first call that fails blocks every later
            // call.
            CallCount++;

            DataSet resDataSet=null;

            DirectoryInfo dirPath = new DirectoryInfo(_sourceDirectoryName);

            // Listing happens outside the try, so a missing or unreadable directory throws to the
            // caller instead of returning null.
            IEnumerable<FileInfo> fileBaseList = dirPath.EnumerateFiles("*.db");
            List<string> fileBaseListNames = new List<string>();

            foreach(FileInfo fi in fileBaseList)
            {
                string fn = fi.Name;
                // Drops the extension. For example, "orders.db" gives "orders", which the adapter
                // turns back into "<dir>\orders.db".
                string fileName = fn.Remove(fn.LastIndexOf(@"."));
                fileBaseListNames.Add(fileName);
            }

            // Set after listing. This also adds the trailing backslash the adapter needs to
            // rebuild each file path.
            _adapter.WorkDirPath =_sourceDirectoryName;
            try
            {
                // ReadDataSet catches its own errors, so the result is a DataSet, possibly with
                // only some of the tables.
                resDataSet = _adapter.ReadDataSet(fileBaseListNames);
            }
            catch(Exception)
            {
                return null;
            }
            return resDataSet;
        }

        public bool SendData(object Buffer)
        {
             DataSet dataSet=null;
             try
            {
                // A Buffer of another type fails the cast and returns false. A null Buffer casts
                // to null, and FillDataSet then fails inside its own try and returns false.
                dataSet = (DataSet)Buffer;
            }
            catch (Exception)
            {
                return false;
            }

            if (string.IsNullOrEmpty(_sourceDirectoryName))
            {
                return false;
            }
            _adapter.WorkDirPath = _sourceDirectoryName;
             // Unlike GetData, this has no call limit. Each call rewrites the file of every named
             // table.
             return _adapter.FillDataSet(dataSet);
        }
        #endregion

        #region Журнали

        /// <summary>
        /// Метод, который записывает данные в лог-файл
        /// </summary>
        /// <param name="Level">Уровень</param>
        /// <param name="Message">Сообщение</param>
        public virtual void Log(LogLevel Level, string Message)
        {
            // Записываем в лог-файл
            Log(Level, Message, null);
        }

        /// <summary>
        /// Метод, который записывает данные в лог-файл
        /// </summary>
        /// <param name="Level">Уровень</param>
        /// <param name="Message">Сообщение</param>
        /// <param name="Ex">Вложенное исключение</param>
        public virtual void Log(LogLevel Level, string Message, Exception Ex)
        {
            // Создаём состояние
            SubjectState state = new SubjectState();
            // The sender is this plugin's Name, and the DstName "Log" addresses the message to the
            // logger rather than to a transport.
            state.SetAttribute("SrcName", this.Name);
            state.SetAttribute("DstName", "Log");
            
            state.SetAttribute("Level", Level);
            state.SetAttribute("Message", Message);
            // The Exception attribute is present only when one is given, so receivers must allow
            // it to be missing.
            if (Ex != null)
                state.SetAttribute("Exception", Ex);
            
            // Записываем данные в протокол
            
            if (_hostEnviroment.publisher != null)
            {
                // Publishes through the host stored by Init, so Init must have run first.
                _hostEnviroment.publisher.SetState(state);
            }
        }

        /// <summary>
        /// Метод, который записывает данные в лог-файл
        /// </summary>
        /// <param name="Level">Уровень</param>
        /// <param name="Message">Сообщение</param>
        /// <param name="ErrorCode">Ошибка OBMETRO</param>
        public virtual void Log(LogLevel Level, string Message, ObmetroErrorCode ErrorCode)
        {
            // Записываем в лог-файл
            Log(Level, Message, null, ErrorCode);
        }

        /// <summary>
        /// Метод, который записывает данные в лог-файл
        /// </summary>
        /// <param name="Level">Уровень</param>
        /// <param name="Message">Сообщение</param>
        /// <param name="Ex">Вложенное исключение</param>
        /// <param name="ErrorCode">Ошибка OBMETRO</param>
        public virtual void Log(LogLevel Level, string Message, Exception Ex, ObmetroErrorCode ErrorCode)
        {
            // Создаём состояние
            SubjectState state = new SubjectState();
            state.SetAttribute("SrcName", this.Name);
            state.SetAttribute("DstName", "Log");
           
            state.SetAttribute("Level", Level);
            state.SetAttribute("Message", Message);
            // Otherwise the same state as the overload without an error code.
            state.SetAttribute("ObmetroErrorCode", ErrorCode);
            if (Ex != null)
                state.SetAttribute("Exception", Ex);

            // Записываем данные в протокол
            if (_hostEnviroment.publisher != null)
            {
                _hostEnviroment.publisher.SetState(state);
            }
        }

        #endregion

    }
}
