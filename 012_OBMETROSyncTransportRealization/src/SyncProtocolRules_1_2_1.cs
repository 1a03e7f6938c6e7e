/*
 * Holds the sync groups of the protocol rules and builds from them a DataSet named Confirmations
 * that describes confirmation records. Every object with XmlUseConfirm contributes to a table
 * named after its confirm element. Objects sharing an element name merge into one table, which
 * holds the code and outer-code columns plus any extra confirm fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace OBMETRO.SyncTransport.Realization
{
    public class SyncProtocolRules_1_2_1 : List<SyncGroup>
    {

        public object GetConfirmDSSchema()
        {
            DataSet dsConfirm = new DataSet("Confirmations");

            foreach (var syncGroup in this)
            foreach (var syncObject in syncGroup.Objects) {
                // Objects that do not use confirmation add nothing.
                if (!syncObject.XmlUseConfirm) continue;
                
                DataTable dt;
                if (!dsConfirm.Tables.Contains(syncObject.XmlConfirmElementName))
                {
                    dt = new DataTable(syncObject.XmlConfirmElementName);
                    dt.Columns.Add(new DataColumn(syncObject.XmlConfirmChicagoCodeElementName));
                    dt.Columns.Add(new DataColumn(syncObject.XmlConfirmOuterCodeElementName));
                    // The element names are stored in ExtendedProperties only when the table is
                    // first created; later objects with other column names add columns but leave
                    // these values unchanged.
                    dt.ExtendedProperties.Add("XmlConfirmChicagoCodeElementName", syncObject.XmlConfirmChicagoCodeElementName);
                    dt.ExtendedProperties.Add("XmlConfirmOuterCodeElementName",syncObject.XmlConfirmOuterCodeElementName);
                    dsConfirm.Tables.Add(dt);
                }
                else
                {
                    dt = dsConfirm.Tables[syncObject.XmlConfirmElementName];
                    if(!dt.Columns.Contains(syncObject.XmlConfirmChicagoCodeElementName))
                        dt.Columns.Add(new DataColumn(syncObject.XmlConfirmChicagoCodeElementName));
                    if (!dt.Columns.Contains(syncObject.XmlConfirmOuterCodeElementName))
                        dt.Columns.Add(new DataColumn(syncObject.XmlConfirmOuterCodeElementName));
                }

                // Empty and already present extra field names are skipped. Each added column takes
                // MaxLength from the TXTLength of the table field with that XML name.
                foreach (var column in from field in syncObject.ConfirmAdditionalFields where field != string.Empty where !dt.Columns.Contains(field) let tableField = syncObject.Table.GetFieldByXMLName(field) select new DataColumn {ColumnName = field, MaxLength = tableField.TXTLength}) {
                    dt.Columns.Add(column);
                }
            }

            return dsConfirm;
        }
    }
}
