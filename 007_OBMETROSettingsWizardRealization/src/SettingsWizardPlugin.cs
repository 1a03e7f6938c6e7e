/*
 * Registers this plugin as an observer on the host's publisher and, on each notification, opens a
 * modal sync wizard when the published state is addressed to this assembly's name and carries a
 * ShowMTSyncWizard attribute. The publisher is stored in a static field, so Update does nothing
 * until Init has run with a non-null host.
 */
using System.Windows.Forms;
using OBMETRO.SettingsWizard;

namespace OBMETRO.SettingsWizard.Realization
{
    using System;
    using System.Reflection;
    using SharedInterfaces.Specification;

    public class SettingsWizardPlugin : IPlugin, IObserver
    {
        /// <summary>
        /// Simple assembly name, also returned by Name and matched against the DstName attribute in
        /// Update.
        /// </summary>
        public static readonly string AssemblyName = Assembly.GetAssembly(typeof (SettingsWizardPlugin)).GetName().Name;
        private static IPublishSubject _publishSubject = null;

        public object Configure( object owner )
        {
            return null;
        }

        public void Init(IHostEnviroment host)
        {
            if (host != null)
            {
                _publishSubject = host.publisher;
                host.publisher.Attach(this);
            }
        }

        public string Name
        {
            get
            {
                return AssemblyName;
            }
        }

        public string Type
        {
            get
            {
                return GetType().ToString();
            }
        }

        public void UnLoad()
        {
        }

        public object Version
        {
            get
            {
                return Assembly.GetAssembly( GetType() ).GetName().Version;
            }
        }

        public void Update()
        {
            // Notifications arriving before Init, or after an Init with a null host, are ignored.
            if( _publishSubject == null )
            {
                return;
            }

            ISubjectState state = _publishSubject.GetState();
            // ShowMTSyncWizard is only tested for presence; its value is never read.
            if (state.GetAttribute("DstName") != null &&
                (string)state.GetAttribute( "DstName") == Name &&
                state.GetAttribute("ShowMTSyncWizard") != null)
            {
                MtSyncForm wizardForm = new MtSyncForm();
                // ShowDialog blocks Update until the user closes the wizard.
                wizardForm.ShowDialog();
            }
        }
    }
}
