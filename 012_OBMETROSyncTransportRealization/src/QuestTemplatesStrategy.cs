/*
 * On import, gives each questtemplates_item row whose code is null or empty a new Guid, so every
 * item ends with a code; outbound data passes through unchanged.
 */
using System;
using System.Data;
using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
    class QuestTemplatesStrategy : DataProcessingStrategy
    {
        public QuestTemplatesStrategy(SyncTransport transport) : base(transport) { }

        internal override object ProcessingFromXml(object obj)
        {
            DataTable item = ((DataSet)obj).Tables["questtemplates_item"];
            foreach (DataRow it in item.Rows)
            {
                // DBNull converts to an empty string here, so null codes are replaced as well.
                if (string.IsNullOrEmpty(it["code"].ToString()))
                {
                    it["code"] = Guid.NewGuid();
                }
            }
            return obj;
        }

        internal override object ProcessingToXml(object obj)
        {
            return obj;
        }
    }
}
