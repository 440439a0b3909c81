/*
 * Builds the application through Prism's MEF bootstrapper. The MEF catalog is filled with the app,
 * controller, service and UI module assemblies, and module definitions are loaded from
 * configuration. The Shell is then resolved from the container and becomes the hidden main window.
 * Prism calls these overrides itself during Run: catalogs first, then the container, and the shell
 * after it.
 */
namespace solvivio.gripper.app
{
    using solvivio.gripper.controllers;
    using Microsoft.Practices.Prism.MefExtensions;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Windows;

    public class BootStrapper : MefBootstrapper
    {
        [Export(typeof(Microsoft.Practices.Prism.Modularity.ModuleCatalog))]
        Microsoft.Practices.Prism.Modularity.ModuleCatalog moduleCatalog = new Microsoft.Practices.Prism.Modularity.ModuleCatalog();
        protected override DependencyObject CreateShell()
        {

            return this.Container.GetExportedValue<Shell>();
        }

        protected override void InitializeShell()
        {
            // Showing the window once makes WPF load it before it is hidden, so the app starts
            // with only the tray icon visible.
            Application.Current.MainWindow = (Window)this.Shell;
            Application.Current.MainWindow.Show();
            Application.Current.MainWindow.Hide();
        }
        protected override void ConfigureAggregateCatalog()
        {
            // The base call adds Prism's own MEF parts; each added assembly lets MEF discover its
            // exports, such as Shell, ShellViewModel and the gripper controller.
            base.ConfigureAggregateCatalog();     

            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(BootStrapper).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(SolvivioGripperController).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(solvivio.gripper.service.SolvivioXmlRpcService).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(solvivio.gripper.module.service.ServiceUIModule).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(solvivio.gripper.module.grippers.GrippersUIModule).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(solvivio.gripper.module.teaching.TeachingUIModule).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(solvivio.gripper.module.toolbar.ToolbarUIModule).Assembly));
        }

        protected override Microsoft.Practices.Prism.Modularity.IModuleCatalog CreateModuleCatalog()
        {
            // ConfigurationModuleCatalog reads module definitions from the application
            // configuration file, and this instance replaces the field's initial catalog.
            moduleCatalog = new Microsoft.Practices.Prism.Modularity.ConfigurationModuleCatalog();
            return moduleCatalog;
        }
    }
}
