/*
 * Sets up the shared document strategy for other-turnover documents, naming their header table and
 * the client table written to XML.
 */
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    class OtherTurnoverStrategy : DocumentStrategy
    {
        public OtherTurnoverStrategy(SyncTransport transport) :
            base(transport)
        {
            _dhTable = "dhOtherTurnover";
            _mainClientTableToXml = "otherturnover";
        }
    }
}
