/*
 * Abstract base for writers that receive business objects as DataSets. Each object has its table
 * names trimmed, is passed through a shared DataProcessingContext, and has its rows counted per
 * table. Close raises the Closed event, sends any collected inner IDs to the transport, logs the
 * counts unless closing for an error, and then resets the path, counters and previous object name.
 * After a successful Close, calling Close again throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;

using OBMETRO.SharedInterfaces.Realization;
using OBMETRO.SharedInterfaces.Specification;



namespace OBMETRO.SyncTransport.Realization
{
    abstract class ObjectWriter
    {
        public ObjectWriter(SyncTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Sums the row counts of every table counted since the last Close. It is 0 once Close has
        /// cleared the counters.
        /// </summary>
        public int TotalCount
        {
            get
            {
                int count = 0;
                foreach (KeyValuePair<string, int> p in _counters)
                    count += p.Value;

                return count;
            }
        }

        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
            }
        }

        /// <summary>
        /// File name of _currentPath without its directory or extension. This is the value passed
        /// to Closed handlers.
        /// </summary>
        protected string Path
        {
            get
            {
                return System.IO.Path.GetFileNameWithoutExtension(_currentPath);
            }
        }

        protected string _prevBOName;

        public string FileName
        {
            get
            {
                return _currentPath;
            }
        }

        /// <summary>
        /// A true errorReason skips the count log. If a Closed handler or the message send throws,
        /// the error is logged and false is returned, with no state reset and _closed still false.
        /// </summary>
        public virtual bool Close(bool errorReason)
        {
            if (_closed)
                throw (new Exception(ResourcesManager.Instance().
                    GetMember("solriTor", "ObjectWriterClosed", true)));

            try
            {
                OnClosed(Path, errorReason);
            }
            catch (Exception ex)
            {
                _transport.Log(LogLevel.Error,ex.Message,ex);
                return false;
            }

            if ((!errorReason) && (_counters.Count > 0))
            {
                _transport.Log(LogLevel.Info,string.Format(ResourcesManager.Instance().
                    GetMember("solriTor", "NumberOfSavedObjects", true), _currentPath));
                foreach (KeyValuePair<string, int> p in _counters)
                    _transport.Log(LogLevel.Info,string.Format("{0} - {1}", p.Key, p.Value));
            }

            _currentPath = null;
            _prevBOName = null;
            _counters.Clear();
            // A collection, a wait for finalizers, then a second collection, so objects finalized
            // in between are also reclaimed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            _closed = true;
            return true;
        }

        /// <summary>
        /// The base version only records the group name; the other parameters are there for
        /// overrides.
        /// </summary>
        public virtual bool Init(SyncGroup syncGrp, string workDir, ObjectWriter.InsertToLog insertToLog, bool useReWriteFlag)
        {
            _groupName = syncGrp.Name;
            return true;
        }

        public virtual bool WriteObjects(Object BisObject)
        {
            // Casting null gives null, so the check below still catches it; an object that is not
            // a DataSet throws InvalidCastException here.
            _busObj =(DataSet)BisObject;
            if (BisObject == null)
            {
                _transport.Log(LogLevel.Error,ResourcesManager.Instance().
                    GetMember("solriTor", "SchemaOfBussinesObjectIsNullWriter", true));
                return false;
            }
            int lenth;
            foreach (DataTable dt in _busObj.Tables)
            {
                // Strips a leading DataSet name plus one separator character. For example, with
                // DataSetName "Order", table "Order_Lines" gives index 0 and becomes "Lines". A
                // table named exactly "Order", or with the name found later on, is left unchanged.
                lenth = dt.TableName.IndexOf(_busObj.DataSetName);
                if (lenth != -1) {
                    if (lenth == 0 && dt.TableName.Length > _busObj.DataSetName.Length) {
                        dt.TableName = dt.TableName.Substring(_busObj.DataSetName.Length+1);
                    }
                }
            }
            if (((DataSet)BisObject).Tables.Count == 0)
            {
                _transport.Log(LogLevel.Error,ResourcesManager.Instance().
                    GetMember("solriTor", "SchemaOfBussinesObjectIsEmptyWriter", true));
                return false;
            }
            // Created on first use and reused for later objects; only PathFile and Init are
            // refreshed on each call.
            if (_processingContext == null)
                _processingContext = new DataProcessingContext(_transport);

            _processingContext.PathFile = this.FileName;
            _processingContext.Init(_busObj.DataSetName);
            _busObj = (DataSet)_processingContext.ProcessingToXml(_busObj);

            // Only the first table of the processed DataSet is counted, keyed by its name, so
            // repeated objects accumulate under one entry.
            if (!_counters.ContainsKey(_busObj.Tables[0].TableName))
                _counters.Add(_busObj.Tables[0].TableName, 0);

            _counters[_busObj.Tables[0].TableName] += _busObj.Tables[0].Rows.Count;

            return true;
        }

        public delegate bool InsertToLog(string path, bool errorReason);

        private DataProcessingContext _processingContext;

        protected string _currentPath;

        protected bool _closed;

        protected SyncTransport _transport;

        protected DataSet _busObj;

        private Dictionary<string, int> _counters = new Dictionary<string, int>();

        public long TotalBytes;

        private string _groupName;

        public event InsertToLog Closed;


        /// <summary>
        /// IDs filled by derived writers. If any are present at close, they are sent to the
        /// transport as a message with DstName set to "obmetro_MSSQLTransport".
        /// </summary>
        protected List<long> _innerIDs = new List<long>();
        private void OnClosed(string path, bool errorReason)
        {
            // Copying the event to a local means the null check and the call use the same
            // delegate.
            InsertToLog handler = Closed;
            if (handler != null)
            {
                handler.Invoke(path, errorReason);
            }

            if (_innerIDs.Count > 0)
            {
                ISubjectState state = new SubjectState();
                state.SetAttribute("DstName", "obmetro_MSSQLTransport");
                state.SetAttribute("DocumentsFlushed", _innerIDs);
                _transport.SendMessage(state);
            }
        }
    }
}
