/*
 * Sets up the shared document strategy for goods-receipt documents with their header table and
 * outgoing client table.
 */
namespace OBMETRO.SyncTransport.Realization
{
	internal class SKUsReceiptStrategy : DocumentStrategy
	{
		public SKUsReceiptStrategy(SyncTransport transport)
			: base(transport)
		{
			_dhTable = "dhGoodsReceipt";
            _mainClientTableToXml = "skusreceipt";
		}
	}
}
