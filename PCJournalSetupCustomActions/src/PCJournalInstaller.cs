using System;
using System.Security.AccessControl;
using System.IO;
using System.Security.Policy;
using System.Security;
using System.Security.Principal;
using System.ComponentModel;
using System.Data.SQLite;
using System.Configuration.Install;

namespace PCJournal.Setup.CustomActions {
	/// <summary>
	/// Discovered by the installer tooling through this attribute; without it the AfterInstall
	/// handler never runs.
	/// </summary>
	[RunInstaller(true)]
	public class PCJournalInstaller : Installer {

		/// <summary>
		/// Both the tag check and the table creation open this same database under the shared data
		/// folder, so it must match the path granted in AfterInstall.
		/// </summary>
		private static string connString = string.Format(@"Data Source={0}\Miamicoder\EasyTime\easytime.sqlite;password=YOUR_DB_PASSWORD",
			Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

		public PCJournalInstaller() {
			AfterInstall += new InstallEventHandler(PCJournalInstaller_AfterInstall);
		}

		void PCJournalInstaller_AfterInstall(object sender, InstallEventArgs e) {
			string folder = string.Format(@"{0}\Miamicoder\EasyTime",
					Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

			// The built-in users group under its name on this system, which may be localized.
			string groupName = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)).Value;
			string file = Path.Combine(folder, "easytime.sqlite");
			// Grants the file before the folder, and before the upgrade opens it; GetAccessControl
			// throws if the database file does not exist yet, which aborts the step.
			AddFileSecurity(file, groupName, FileSystemRights.FullControl, AccessControlType.Allow);

			AddDirectorySecurity(folder, groupName, FileSystemRights.FullControl, AccessControlType.Allow);

			// Runs after the permission changes, so a failure here leaves the grants in place.
			UpgradeDatabase();
		}

		private void UpgradeDatabase() {
			//Add any tables that may not exist yet.
			if (!TableExists("JournalEntries_Tags")) {
				ExecuteDatabaseCommand(@"
                        -- JournalEntries_Tags table
                        CREATE TABLE [JournalEntries_Tags] (
                            [id] integer PRIMARY KEY NOT NULL,
                            [journal_entry_id] integer NOT NULL,
                            [tag_id] integer NOT NULL
                        );
                ");
			}

			// Each table is checked and created on its own, so a rerun after a partial upgrade
			// adds only the missing one.
			if (!TableExists("Tags")) {
				ExecuteDatabaseCommand(@"
                        -- Tags table
                        CREATE TABLE [Tags] (
                            [id] integer PRIMARY KEY NOT NULL,
                            [label] nvarchar(150) NOT NULL,
                            [user] nvarchar(96) NOT NULL
                        );
                ");
			}
		}

		/// <summary>
		/// This function checks for the existing of the
		/// specified table.
		/// </summary>
		/// <parameter name="tableName">String containing the name of the table to check for.</parameter>
		/// <returns>Boolean true if the table exists and false if the table can't be found in the Sqlite database.</returns>
		private bool TableExists(string tableName) {
			if (tableName == null)
				throw new ArgumentNullException("tableName");
			if (tableName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "tableName");

			bool tableExists = false;

			using (SQLiteConnection conn = new SQLiteConnection(connString)) {
				//Create the database command that we'll
				//use to check for the existance of the
				//table.
				using (SQLiteCommand comm = new SQLiteCommand()) {
					//Create the command text that we'll use to check
					//for the existence of the table.
					string cSql = @"SELECT count(*)
                                   FROM sqlite_master
                                   WHERE (name = @name)";
					comm.CommandText = cSql;
					comm.CommandType = System.Data.CommandType.Text;
					comm.Parameters.AddWithValue("@name", tableName);
					comm.Connection = conn;

					//Open the connection and execute the
					//select statement, receiving an integer value back indicatng
					//wether the specified table was found or not.
					conn.Open();

					object value = comm.ExecuteScalar();

					// ExecuteScalar returns DBNull only when there is no value; count(*) always
					// yields a number, so this guards a case the query does not produce.
					if (value != DBNull.Value) {
						int count = Convert.ToInt32(value);

						//If the value returned is 1 (true) then we know
						//that the table exists.
						if (1 == count) {
							tableExists = true;
						}
					}
				}
			}

			return tableExists;
		}

		/// <summary>
		/// Opens a fresh connection for each statement; there is no transaction around the separate
		/// CREATE commands.
		/// </summary>
		private static void ExecuteDatabaseCommand(string updateCommand) {
			if (updateCommand == null) {
				throw new ArgumentNullException("updateCommand");
			}
			if (updateCommand.Length == 0) {
				throw new ArgumentException("Argument cannot be empty.", "updateCommand");
			}

			using (SQLiteConnection conn = new SQLiteConnection(connString)) {
				using (SQLiteCommand comm = new SQLiteCommand()) {
					comm.CommandText = updateCommand;
					comm.CommandType = System.Data.CommandType.Text;
					comm.Connection = conn;

					conn.Open();
					comm.ExecuteNonQuery();
				}
			}
		}

		static void AddFileSecurity(string fileName, string account,
			FileSystemRights rights, AccessControlType controlType) {
			// Get a FileSecurity object that represents the
			// current security settings.
			FileSecurity fSecurity = File.GetAccessControl(fileName);

			// Add the FileSystemAccessRule to the security settings.
			fSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));

			// Set the new access settings.
			File.SetAccessControl(fileName, fSecurity);
		}

		/// <summary>
		/// Adds an allow rule to the existing ACL rather than replacing it, so repeated installs
		/// merge with earlier grants.
		/// </summary>
		static void AddDirectorySecurity(string FileName, string Account, FileSystemRights Rights, AccessControlType ControlType) {
			// Create a new DirectoryInfo object.
			DirectoryInfo dInfo = new DirectoryInfo(FileName);

			// Get a DirectorySecurity object that represents the 
			// current security settings.
			DirectorySecurity dSecurity = dInfo.GetAccessControl();

			// Add the FileSystemAccessRule to the security settings. 
			dSecurity.AddAccessRule(new FileSystemAccessRule(Account,
																							Rights,
																							ControlType));

			// Set the new access settings.
			dInfo.SetAccessControl(dSecurity);
		}
	}
}
