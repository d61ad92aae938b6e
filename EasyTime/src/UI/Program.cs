using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Design;
using System.Security.Principal;
using System.Diagnostics;
using System.Security;
using System.Data.SqlClient;
using Microsoft.VisualBasic.ApplicationServices;


namespace EasyTime.UI {
	static class Program {
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) {
			Application.SetCompatibleTextRenderingDefault(false);
			PCJournalApplication app = new PCJournalApplication();
			app.Run(args);
		}
	}
	
	internal class PCJournalApplication : WindowsFormsApplicationBase {
		private Recorder recorder;

		/// <summary>
		/// The log folder under common application data is created before the listener opens the
		/// file, since the listener cannot create missing directories.
		/// </summary>
		public PCJournalApplication() {
			//setup trace listener in case of errors
			string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Properties.Settings.Default.LogFile);
			if (!File.Exists(logFile)) {
				Directory.CreateDirectory(Path.GetDirectoryName(logFile));
			}

			Trace.Listeners.Add(new TextWriterTraceListener(logFile, "LogTraceListener"));
			// Every unhandled exception is logged, shown to the user and then ends the
			// application.
			UnhandledException += new Microsoft.VisualBasic.ApplicationServices.UnhandledExceptionEventHandler(QwikTimeApplication_UnhandledException);

			// A second launch hands its arguments to the running instance through
			// StartupNextInstance, whose handler does nothing, so later arguments are ignored.
			this.IsSingleInstance = true;
			this.EnableVisualStyles = true;

			this.StartupNextInstance += new StartupNextInstanceEventHandler(PCJournalApplication_StartupNextInstance);
			this.MinimumSplashScreenDisplayTime = 2000;
		}

		protected override void OnCreateMainForm() {
			// Only the first instance's command-line arguments reach the report form.
			MainForm = new ReportForm(CommandLineArgs);
			recorder = new Recorder(Utils.ConnectionString);
			recorder.Start();
		}

		protected override void OnShutdown() {
			recorder.Stop();
			base.OnShutdown();
		}

		void PCJournalApplication_StartupNextInstance(object sender, StartupNextInstanceEventArgs eventArgs) {
		}

		void QwikTimeApplication_UnhandledException(object sender, Microsoft.VisualBasic.ApplicationServices.UnhandledExceptionEventArgs e) {
			HandleException(e.Exception, true);
			e.ExitApplication = true;
		}

		#region exception handling functions
		/// <summary>
		/// Writes the full exception with a timestamp and flushes at once so the entry survives if
		/// the process exits next. The dialog shows only when alertUser is true.
		/// </summary>
		internal static void HandleException(Exception e, bool alertUser) {
			//pass exception to trace listener
			Trace.Write(
				string.Format("{0} {1}", e.ToString(), Environment.NewLine),
				string.Format("TimeStamp:{0} Severity:ERROR Details:{1}", DateTime.Now.ToString(), Environment.NewLine)
			);
			Trace.Flush();

			if (alertUser) {
				ExceptionForm_Simple exceptionForm = new ExceptionForm_Simple();
				exceptionForm.ShowDialog();
			}
		}
		#endregion
	}
}
