/*
 * Ties a print tool to one report so that parameter requests are answered in code and
 * document-creation errors appear as a notification. The constructor registers the tool as the
 * report's PrintTool and subscribes to two events. Dispose removes both subscriptions only while
 * the report still points at this tool. When ApproveParameters is asked to request values, it
 * rebuilds the list of visible parameters and submits them in Process. The exceptionWasShown flag
 * limits notifications to one per submission, because every parameter submit clears it again.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UserDesigner.Native;
using DevExpress.XtraEditors.Repository;
using System.Windows.Forms;
using DevExpress.XtraReports.Design;

namespace DevExpress.XtraReports.UI {
    public class ForcedPrintTool : PrintTool, IReportPrintTool, IDisposable {
        IReport report;
        List<ParameterInfo> parametersInfo = new List<ParameterInfo>();
        bool exceptionWasShown;
        public IReport Report { get { return report; } }
        /// <summary>
        /// Dispose(true) sets report to null, so after disposal this reads true and Report returns
        /// null.
        /// </summary>
        bool IsDisposed { get { return report == null; } }
        public ForcedPrintTool(IReport report) : base(report.PrintingSystemBase) {
            if(report == null)
            {
     FenviNia.AppHelper.WriteLog("Reporte nulo");
    throw new ArgumentNullException();
            }
            this.report = report;
            // Dispose compares report.PrintTool with this tool. If a later tool replaces it here,
            // this tool's Dispose leaves the event subscriptions in place.
            this.report.PrintTool = this;
            report.ParametersRequestSubmit += Report_ParametersRequestSubmit;
            report.PrintingSystemBase.CreateDocumentException += OnCreateDocumentException;
                   }
        void Report_ParametersRequestSubmit(object sender, ParametersRequestEventArgs e) {
            // Clearing the flag on each submit lets the first creation error of the next run show
            // again.
            exceptionWasShown = false;
                   }
        void OnCreateDocumentException(object sender, ExceptionEventArgs args) {
            // Skipping an exception that is already handled leaves it to whichever handler claimed
            // it. Setting Handled then tells later handlers that this one has taken it.
            if(args.Handled) return;
            args.Handled = true;
            ShowException(args.Exception);
                   }
        void ShowException(Exception ex) {
            // Once one exception has been shown, later ones are dropped until
            // Report_ParametersRequestSubmit clears the flag.
            if(exceptionWasShown) return;
            exceptionWasShown = true;
            FenviNia.AppHelper.ShowNotification( ex.Message, true );
                   }
        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(report != null && report.PrintTool == this) {
                    report.ParametersRequestSubmit -= Report_ParametersRequestSubmit;
                    report.PrintingSystemBase.CreateDocumentException -= OnCreateDocumentException;
                    report.PrintTool = null;
                }
                // The field is cleared even when another tool now owns the report, so IsDisposed
                // becomes true either way.
                report = null;
            }
            base.Dispose(disposing);
        }
        bool IReportPrintTool.ApproveParameters(Parameter[] parameters, bool requestParameters) {
            UpdateParametersInfo(parameters);
            ParametersRequestService.OnBeforeShow(parametersInfo, report);
            // Submission needs both the request flag and at least one visible parameter. With all
            // parameters hidden, the list is empty and the method returns true without calling
            // Process.
            if(requestParameters && parametersInfo.Count > 0)
                return Process();
            return true;
                   }
        bool Process() {
            Report.RaiseParametersRequestSubmit(parametersInfo, false);
            ParametersRequestService.OnSubmit(parametersInfo, Report);
            // Process has no failure path and always reports approval.
            return true;
                   }
        void UpdateParametersInfo(Parameter[] parameters) {
            parametersInfo.Clear();
            foreach (Parameter parameter in parameters) {
                parametersInfo.Add(new ParameterInfo(parameter, CreateParameterEditor));
            }
            // The loop runs backwards so that RemoveAt never shifts an index still to be visited.
            // For example, with three entries and index 1 hidden, removing it at i=1 leaves index
            // 0 in place.
            for(int i = parametersInfo.Count - 1; i >= 0; i--) {
                if(!parametersInfo[i].Parameter.Visible)
                    parametersInfo.RemoveAt(i);
            }
        }

        System.Windows.Forms.Control CreateParameterEditor(Parameter obj) {
            RepositoryItem item = new RepositoryItem();
            // The editor is created from a fresh RepositoryItem and then given that same item's
            // property values.
            DevExpress.XtraEditors.BaseEdit editor = item.CreateEditor();
            editor.Properties.Assign(item);
            return editor;
        }

        List<ParameterInfo> IReportPrintTool.ParametersInfo {
            get {
                return parametersInfo;
            }
        }
        void IReportPrintTool.ShowPreview(object lookAndFeel) {
            ShowPreview((DevExpress.LookAndFeel.UserLookAndFeel)lookAndFeel);
        }
        void IReportPrintTool.ShowPreviewDialog(object lookAndFeel) {
        }

        void IReportPrintTool.ShowRibbonPreview(object lookAndFeel) {
        }

        void IReportPrintTool.ShowRibbonPreviewDialog(object lookAndFeel) {
        }
        Nullable<bool> IReportPrintTool.ShowPageSetupDialog(object lookAndFeel) {
            return ShowPageSetup();
        }
        void IReportPrintTool.Print() {
            Print();
        }
        void IReportPrintTool.Print(string printerName) {
            Print(printerName);
        }
    }
}
