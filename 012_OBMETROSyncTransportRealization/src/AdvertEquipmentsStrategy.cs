/*
 * Configures the shared document strategy with the header table and outgoing client table for
 * advertising-equipment documents.
 */
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
	internal class AdvertEquipmentsStrategy : DocumentStrategy
	{
		public AdvertEquipmentsStrategy(SyncTransport transport)
			: base(transport)
		{
			_dhTable = "dhAdvertEquipment";
            _mainClientTableToXml = "advertequipment";
		}
	}
}
