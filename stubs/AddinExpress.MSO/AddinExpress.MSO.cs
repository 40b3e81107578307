// A small working replacement of the Add-in Express library (AddinExpress.MSO), which no registry here
// serves: the types and members that the add-in module and its designer use, and the entry points a
// host needs to connect a module to the Outlook stand-in and to click its ribbon buttons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public enum ADXRibbons { msrOutlookMailRead, msrOutlookExplorer }

    public enum ADXOfficeHostApp { ohaOutlook }

    public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);

    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);

    public delegate void ADXOlItemContextMenu_EventHandler(object sender, object commandBar, object target);

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public interface IRibbonControl
    {
    }

    public abstract class ADXAddinModule : Component
    {
        private const string AddinsKey = @"Software\Microsoft\Office\Outlook\Addins\";

        public static ADXAddinModule CurrentInstance { get; private set; }
        public object HostApplication { get; private set; }
        public string AddinName { get; set; }
        public string Description { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }

        public abstract IContainer GetContainer();

        /// <summary>
        /// The ribbon controls live only in the module here, so no host menu keeps any to remove.
        /// </summary>
        public virtual void UninstallControls()
        {
        }

        public static void ADXRegister(Type t)
        {
            using (ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(t))
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AddinsKey + Marshal.GenerateProgIdForType(t)))
            {
                key.SetValue("FriendlyName", module.AddinName);
                key.SetValue("Description", module.Description);
                key.SetValue("LoadBehavior", 3);
            }
        }

        public static void ADXUnregister(Type t)
        {
            using (ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(t))
                module.UninstallControls();
            Registry.CurrentUser.DeleteSubKeyTree(AddinsKey + Marshal.GenerateProgIdForType(t), false);
        }

        /// <summary>
        /// Called by the host that loads the module: each ADXOutlookAppEvents in the container
        /// receives the application's events from then on.
        /// </summary>
        public void OnConnection(object application)
        {
            HostApplication = application;
            CurrentInstance = this;
            foreach (Component component in GetContainer().Components)
                (component as ADXOutlookAppEvents)?.Hook((Outlook.Application)application);
        }

        /// <summary>
        /// An exception from the add-in is written as one line, and the host goes on.
        /// </summary>
        internal static void CallAddin(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("add-in failed: " + e.GetType().Name + ": " + e.Message.Split('\n')[0]);
            }
        }
    }

    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        public event ADXOlInspector_EventHandler InspectorActivate;
        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
        public event ADXOlItemContextMenu_EventHandler ItemContextMenuDisplay;

        internal void Hook(Outlook.Application application)
        {
            application.InspectorActivate += inspector =>
                ADXAddinModule.CallAddin(() => InspectorActivate?.Invoke(this, inspector, null));
            application.ExplorerSelectionChange += explorer =>
                ADXAddinModule.CallAddin(() => ExplorerSelectionChange?.Invoke(this, explorer));
            application.ItemContextMenuDisplay += selection =>
                ADXAddinModule.CallAddin(() => ItemContextMenuDisplay?.Invoke(this, null, selection));
        }
    }

    /// <summary>
    /// Each control joins the container it is created with, where a host finds it.
    /// </summary>
    public class ADXRibbonControl : Component, IRibbonControl
    {
        public ADXRibbonControl(IContainer container)
        {
            container.Add(this);
        }

        public string Id { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public string InsertAfterIdMso { get; set; }
        public Color ImageTransparentColor { get; set; }
        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) : base(container)
        {
        }

        public string IdMso { get; set; }
    }

    public class ADXRibbonGroup : ADXRibbonControl
    {
        public ADXRibbonGroup(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonButton : ADXRibbonControl
    {
        public ADXRibbonButton(IContainer container) : base(container)
        {
        }

        public string ImageMso { get; set; }
        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public object Tag { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>
        /// A click on the ribbon: OnClick is raised with this button as sender, as onAction does.
        /// </summary>
        public void Click()
        {
            ADXAddinModule.CallAddin(() => OnClick?.Invoke(this, this, false));
        }
    }

    public class ADXRibbonLabel : ADXRibbonControl
    {
        public ADXRibbonLabel(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonContextMenu : ADXRibbonControl
    {
        public ADXRibbonContextMenu(IContainer container) : base(container)
        {
        }

        public List<string> ContextMenuNames { get; } = new List<string>();
    }

    public class ADXRibbonMenuSeparator : ADXRibbonControl
    {
        public ADXRibbonMenuSeparator(IContainer container) : base(container)
        {
        }
    }
}
