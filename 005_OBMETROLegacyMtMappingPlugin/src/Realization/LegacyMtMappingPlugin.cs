/*
 * Holds the constants and instance fields shared by the other parts of this partial plugin class:
 * the mapping mode, the source version, the Mt2 and Mt3 objects, distributor and store identifiers
 * and the host environment. Deriving from MarshalByRefObject lets a host in another application
 * domain call the plugin by reference.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using OBMETRO.SharedInterfaces.Specification;
using System.Runtime.CompilerServices;

namespace OBMETRO.LegacyMtMappingPlugin.Realization
{
    /// <summary>
    /// Класс реализующий плагин и интерфейс IMappingPlugin
    /// </summary>
    public partial class LegacyMtMappingPlugin : MarshalByRefObject, IMappingPlugin, IPlugin, IObserver
    {
        #region Declarations
        /// <summary>
        /// The agent and supervisor constants have the same values, 1 and 2, for both employees and
        /// positions.
        /// </summary>
        private const int idEmployeeAgent = 1;
        private const int idEmployeeSv = 2;
        
        private const int idPositionAgent = 1;
        private const int idPositionSv = 2;
        private const int idCurrency = 1;
        private int idRoute;
        private bool isPackageMode;

        //=========================================================================
        private MappingMode _mapMode;

        private global::LegacyMtMappingPlugin.MtVersion _srcMtVersion;

        Mt2 _mt2db;
        Mt3 _mt3db;

        bool _isDistributorDefined;
        int _idDistributor;

        long idDefaultStore;
        #endregion Declarations
        //=========================================================================

        #region IPlugin

        IHostEnviroment _hostEnviroment;

        #endregion IPlugin
    }
}
