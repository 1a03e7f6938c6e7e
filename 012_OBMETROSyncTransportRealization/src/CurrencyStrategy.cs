/*
 * Reports the incoming base currency to the transport: the first currencies_currency row whose
 * isbasecurrency is "1" sends its code, and the data set passes through unchanged in both
 * directions.
 */
using System.Linq;
using System.Data;

using SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    internal class CurrencyStrategy : DataProcessingStrategy
    {
        internal CurrencyStrategy(SyncTransport transport) : base(transport) { }

        internal override object ProcessingFromXml(object obj)
        {
            if (((DataSet)obj).Tables["currencies_currency"] == null)
            {
                return obj;
            }

            foreach (DataRow row in ((DataSet)obj).Tables["currencies_currency"].Rows
                .Cast<DataRow>()
                .Where(row => row["isbasecurrency"].ToString() == "1"))
            {
                // The break stops after the first base currency, so later rows marked "1" are
                // ignored; the code column must hold a string for the cast.
                _transport.SendBaseCurrency((string)row["code"]);
                break;
            }

            return obj;
        }

        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }
    }
}
