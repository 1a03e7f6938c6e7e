using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Installs the service for /i and removes it for /u, under the name and display name the
    /// .config gave and the account given by /username= and /password= (LocalSystem without
    /// them).
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            var processInstaller = new ServiceProcessInstaller();
            if (string.IsNullOrEmpty(Program.SERVICE_USER_NAME))
                processInstaller.Account = ServiceAccount.LocalSystem;
            else
            {
                processInstaller.Account = ServiceAccount.User;
                processInstaller.Username = Program.SERVICE_USER_NAME;
                processInstaller.Password = Program.SERVICE_USER_PASSWORD;
            }
            var serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = Program.SERVICENAME;
            serviceInstaller.DisplayName = Program.SERVICEDISPLAYNAME;
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }
    }
}
