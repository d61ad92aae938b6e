namespace EasyTime {
	/// <summary>
	/// Settings for an export. By default every record is exported, because the flag starts false.
	/// </summary>
	public class ExportOptions {
		public bool ExportOnlySelectedRecords {
			get;
			set;
		}
	}
}
