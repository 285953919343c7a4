// Stand-in for the DevExpress reporting libraries (XtraPrinting, XtraReports, XtraEditors,
// LookAndFeel): only the types and members that ForcedPrintTool.cs uses. It renders nothing.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
    }
}

namespace DevExpress.XtraPrinting
{
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception) { Exception = exception; }
        public bool Handled { get; set; }
        public Exception Exception { get; private set; }
    }

    public class PrintingSystemBase
    {
        public event ExceptionEventHandler CreateDocumentException;

        /// <summary>Builds the document by calling create; an exception goes to CreateDocumentException.</summary>
        public bool CreateDocument(Action create)
        {
            try
            {
                create();
                return true;
            }
            catch (Exception ex)
            {
                ExceptionEventArgs args = new ExceptionEventArgs(ex);
                if (CreateDocumentException != null)
                    CreateDocumentException(this, args);
                if (!args.Handled)
                    throw;
                return false;
            }
        }
    }

    public class PrintTool : IDisposable
    {
        private readonly PrintingSystemBase printingSystem;

        public PrintTool(PrintingSystemBase printingSystem) { this.printingSystem = printingSystem; }
        public PrintingSystemBase PrintingSystem { get { return printingSystem; } }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
        /// <summary>
        /// Shows nothing in this stub, unlike DevExpress, where ShowPreview opens a print preview
        /// window of the document.
        /// </summary>
        public void ShowPreview(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel) { }
        /// <summary>
        /// Returns null without any dialog, where DevExpress shows the page setup dialog and
        /// returns its result.
        /// </summary>
        public bool? ShowPageSetup() { return null; }
        public void Print() { Print(""); }
        /// <summary>
        /// Sends nothing to a printer in this stub; DevExpress prints the document to the named
        /// printer.
        /// </summary>
        public virtual void Print(string printerName) { }
    }
}

namespace DevExpress.XtraPrintingLinks
{
    // Only imported by ForcedPrintTool.cs; nothing in it is used.
    class NamespaceMarker
    {
    }
}

namespace DevExpress.XtraEditors
{
    public class BaseEdit : Control
    {
        private readonly Repository.RepositoryItem properties;

        public BaseEdit(Repository.RepositoryItem properties) { this.properties = properties; }
        public Repository.RepositoryItem Properties { get { return properties; } }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem
    {
        public BaseEdit CreateEditor() { return new BaseEdit(new RepositoryItem()); }
        /// <summary>
        /// Copies nothing here, unlike DevExpress, where Assign takes over the settings of the
        /// given repository item.
        /// </summary>
        public void Assign(RepositoryItem item) { }
    }
}

namespace DevExpress.XtraReports
{
    using DevExpress.XtraReports.Parameters;
    using DevExpress.XtraReports.UI;

    public interface IReport
    {
        DevExpress.XtraPrinting.PrintingSystemBase PrintingSystemBase { get; }
        IReportPrintTool PrintTool { get; set; }
        event EventHandler<ParametersRequestEventArgs> ParametersRequestSubmit;
        void RaiseParametersRequestSubmit(IList<ParameterInfo> parametersInfo, bool autoShowParametersPanel);
    }
}

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public bool Visible { get; set; }
    }

    public class ParameterInfo
    {
        public ParameterInfo(Parameter parameter, Func<Parameter, Control> createEditor)
        {
            Parameter = parameter;
            Editor = createEditor(parameter);
        }

        public Parameter Parameter { get; private set; }
        public Control Editor { get; private set; }
    }

    public class ParametersRequestEventArgs : EventArgs
    {
        public ParametersRequestEventArgs(IList<ParameterInfo> parametersInfo) { ParametersInfo = parametersInfo; }
        public IList<ParameterInfo> ParametersInfo { get; private set; }
    }
}

namespace DevExpress.XtraReports.Native
{
    using DevExpress.XtraReports.Parameters;

    public static class ParametersRequestService
    {
        public static void OnBeforeShow(IList<ParameterInfo> parametersInfo, IReport report) { }
        public static void OnSubmit(IList<ParameterInfo> parametersInfo, IReport report) { }
    }
}

namespace DevExpress.XtraReports.UserDesigner.Native
{
    // Only imported by ForcedPrintTool.cs; nothing in it is used.
    class NamespaceMarker
    {
    }
}

namespace DevExpress.XtraReports.Design
{
    // Only imported by ForcedPrintTool.cs; nothing in it is used.
    class NamespaceMarker
    {
    }
}

namespace DevExpress.XtraReports.UI
{
    using DevExpress.XtraReports.Parameters;

    public interface IReportPrintTool
    {
        bool ApproveParameters(Parameter[] parameters, bool requestParameters);
        List<ParameterInfo> ParametersInfo { get; }
        void ShowPreview(object lookAndFeel);
        void ShowPreviewDialog(object lookAndFeel);
        void ShowRibbonPreview(object lookAndFeel);
        void ShowRibbonPreviewDialog(object lookAndFeel);
        bool? ShowPageSetupDialog(object lookAndFeel);
        void Print();
        void Print(string printerName);
    }
}
