/*
 * Registers the invoice manager as an automatically starting Windows service under LocalSystem,
 * with its service and display names suffixed by the configured sub-service name. The constructor
 * creates a named mutex and sets up the installers only when it creates that mutex, so an instance
 * finding it already present adds no installers.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Threading;

namespace Taumas
{
    /// <summary>
    /// Instalador del servicio de Windows del manager de facturas.
    /// </summary>
    [RunInstaller(true)]
    public class ManagerInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        public ManagerInstaller()
        {
            bool createdNew;
            new Mutex(true, "Manager-EvbevioInstaller", out createdNew);
            if (createdNew)
            {
                InitializeComponent();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();

            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller.Password = null;
            serviceProcessInstaller.Username = null;

            serviceInstaller.StartType = ServiceStartMode.Automatic;
            serviceInstaller.Description = "Manager de Facturas Evbevio";
            serviceInstaller.DisplayName = "Soluciones Ejemplo: InnovaADM Manager" + Norletia.ConfigForm.nameSubService;
            serviceInstaller.ServiceName = "Manager-Evbevio" + Norletia.ConfigForm.nameSubService;

            Installers.AddRange(new Installer[] { serviceProcessInstaller, serviceInstaller });
        }
    }
}
