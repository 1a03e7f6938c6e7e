/*
 * Sets up the shared document strategy for return-to-supplier documents, naming their header table
 * and the client table written to XML.
 */
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    class ReturnToSupplierStrategy : DocumentStrategy
    {
        public ReturnToSupplierStrategy(SyncTransport transport) :
            base(transport)
        {
            _dhTable = "dhReturnToSupplier";
            _mainClientTableToXml = "returntosupplier";
        }
    }
}
