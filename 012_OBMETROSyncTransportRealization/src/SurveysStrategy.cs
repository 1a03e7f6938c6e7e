/*
 * Removes incoming surveys that refer to an unknown question template row, then runs the shared
 * document processing. Each survey's items are matched to it by body_Id against survey_Id. The
 * first item whose template row code resolves to no id in refQstTemplatesRows logs a warning
 * naming the survey and the code, and marks the survey for removal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using OBMETRO.SharedInterfaces.Realization;

namespace OBMETRO.SyncTransport.Realization
{
	internal class SurveysStrategy : DocumentStrategy
	{
		public SurveysStrategy(SyncTransport transport)
			: base(transport)
		{
			_dhTable = "dhSurvey";
        	_mainClientTableToXml = "survey";
		}

        internal override object ProcessingFromXml(object obj)
        {
            List<DataRow> l1 = new List<DataRow>();
            // The column used to name a survey in the log is chosen once, from the first table of
            // the set: outercode if present, else code, and it stays empty if neither exists.
            if (string.IsNullOrEmpty(_columnOutercodeName))
            {
                if (((System.Data.DataSet)obj).Tables[0].Columns.Contains("outercode"))
                {
                    _columnOutercodeName = "outercode";
                }
                else if (((System.Data.DataSet)obj).Tables[0].Columns.Contains("code"))
                {
                    _columnOutercodeName = "code";
                }
            }
            if ((((System.Data.DataSet)obj).Tables["surveys_item"] != null) && (((System.Data.DataSet)obj).Tables["surveys_survey"] != null))
            {
                foreach (DataRow row in ((System.Data.DataSet)obj).Tables["surveys_survey"].Rows)
                {
                    // The filter compares body_Id with the survey id as quoted text.
                    DataRow[] items = ((System.Data.DataSet)obj).Tables["surveys_item"].Select("body_Id = '" + row["survey_Id"].ToString() + "'");

                    foreach (DataRow item in items)
                    {
                        object templateRowId = base.GetFieldValue("refQstTemplatesRows", "outercode", "id", item["qsttemplaterowcode"], ((System.Data.DataSet)obj).Tables["surveys_item"], "qsttemplaterowcode");
                        // A template row id of 0 counts as not found, and Convert.ToInt64 also
                        // turns null into 0.
                        if (Convert.ToInt64(templateRowId) == 0)
                        {
                            l1.Add(row);
                            _transport.Log(OBMETRO.SharedInterfaces.Realization.LogLevel.Warn,
                                string.Format(ResourcesManager.Instance().GetMember("solriTor", "QstTemplateRowNotFound", true),
                                    row[_columnOutercodeName],
                                    item["qsttemplaterowcode"]));
                            // One missing template row is enough; break stops checking further
                            // items and keeps the survey from being listed twice.
                            break;
                        }
                    }
                }
                // Removal is deferred until all surveys have been scanned, since Rows cannot
                // change during enumeration.
                foreach (DataRow row in l1)
                {
                    ((System.Data.DataSet)obj).Tables["surveys_survey"].Rows.Remove(row);
                }
                ((System.Data.DataSet)obj).AcceptChanges();
            }
            return base.ProcessingFromXml(obj);
        }
	}
}
