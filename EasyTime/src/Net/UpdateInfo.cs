using System;
using System.Collections.Generic;

namespace EasyTime.Net {
	internal class UpdateInfo {

		private List<string> availableFiles;
		private string appVersion;

		public string ApplicationVersion {
			get { return appVersion; } 
		}
				
		public List<string> AvailableFiles {
			get { return availableFiles; }
		}

		/// <summary>
		/// Rejects a null or empty version, wrapping the argument error in a
		/// TypeInitializationException, so callers must catch that type rather than
		/// ArgumentException. The file list is kept as passed, null included.
		/// </summary>
		public UpdateInfo(string appVersion, List<string> availableFiles) {
			if (appVersion == null) {
				throw new TypeInitializationException("EasyTime.Net.UpdateInfo", new ArgumentNullException("appVersion"));
			}

			if (appVersion.Length == 0) {
				throw new TypeInitializationException("EasyTime.Net.UpdateInfo", new ArgumentException("Parameter [appVersion] cannot be empty."));
			}

			this.appVersion = appVersion;
			this.availableFiles = availableFiles;
		}
	}
}
