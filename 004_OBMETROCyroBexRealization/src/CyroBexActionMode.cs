namespace OBMETRO.CyroBex.Realization
{
	/// <summary>
	/// Define the supported modes of action for the Core.
	/// <para>-<b>MakeAndSend:</b></para>
	/// <para>This will generate source-files and map metadata for each node-log
	/// and then try to make a connection to the server using the specified protocol 
	/// in the settings file, if succesfull, the files wil be sent.</para>
	/// <para>-<b>GetAndUpdate:</b></para>
	/// <para> This will connect using the specified protocol in the settings and
	/// check the server-logs for new or modified nodes, if it finds any, it will
	/// get the metadata for each and then download/apply the file to the mapped path.</para>
	/// <para>-<b>Full:</b></para>
	/// <para>Do the MakeAndSend and the GetAndUpdate at the same time.</para>
	/// <para>-<b>CheckConfig:</b></para>
	/// <para>This prompts OBMETRO to check the configured modules (source, mapping and destination),
	/// and returns a error report, containing information about the connection status etc.</para>
	/// <para>-<b>SendEnd:</b></para>
	/// <para>This step is one step before MakeAndSend, and is mainly used in FTP connections.
	/// This acction lets OBMETRO send his parting data packet for FTP replication at
	/// local side</para>
	/// <para>-<b>FullSendEnd:</b></para>
	/// <para>This is a special action where OBMETRO sends his parting data packet for FTP
	/// replication at local side and performs replication at remote side. This action is
	/// FTP protocol specific.</para>
	/// <para>-<b>SendFail:</b></para>
	/// <para>This action is one step before MakeAndSend. 
	/// This is a special action where OBMETRO sends failure message to remote side, packaging
	/// existing failed nodes, if any. This action is FTP protocol specific.</para>
	/// </summary>
	public enum CyroBexActionMode
	{		
		//The core will try to generate and send data to the specified
		//DataEntity using the DataSource.
		MakeAndSend = 1,

		//The core will try to receive data from the specified
		//DataEntity using the DataDestination.
		GetAndUpdate = 2,

		//The core will make a full replication, choosing the appropiate
		//steps to do.
		Full = 3,

		//Check the configuration of the specified plugins.
		CheckConfig = 4,

		//CheckConfig FTP plugin
		FtpConfig = 5,

		//The core will perform a node rollback to the version given.
		Rollback = 6,

		//Do a end FTP replication step
		SendEnd = 7,

		//Do a end FTP and full replicationn steps
		FullSendEnd = 8,

        //Do a failed nodes fetch for FTP protocol
        SendFail = 9,

        //Create sync files and delete any orphan RI files, if required.
        MakeWithoutSend = 10,


        // Run Multitenant Synchronization Application
        MTSyncWizard = 11,

        // Update MT Local Storage
        UpdateMTLocalStorage = 12,

        // Updates the Extension list based on the Extension Manager configuration
        UpdateMTExtensions = 13,

        // Not defined
	    NotDefined = 14

	}
}
