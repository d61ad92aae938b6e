using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EasyTime.DAL;
using EasyTime.Net;
using EasyTime.UI.Controls;

namespace EasyTime.UI {
	/// <summary>
	/// The main window: the chosen report of the current user for a period.
	/// </summary>
	internal class ReportForm : Form {
		private const int REPORT_ENTRIES = 0;
		private const int REPORT_TOTALS = 1;
		private const int REPORT_PERIODS = 2;

		private Database db = new Database(Utils.ConnectionString);
		private TagsController tagsController = new TagsController(Utils.ConnectionString);
		private List<Tag> tags;

		private ThemedHeaderPanel header;
		private DateTimePicker dateFrom;
		private DateTimePicker dateTo;
		private NumericUpDown minimumDuration;
		private ComboBox durationUnit;
		private ComboBox reportType;
		private ComboBox tagBox;
		private CheckBox onlySelected;
		private NumericUpDown olderThanInDays;
		private DataGridViewImageColumn iconColumn;
		// A transparent picture for the programs with no icon.
		private static readonly Bitmap noIcon = new Bitmap(1, 1);
		private DataGridView grid;
		private Label totalLabel;

		public ReportForm(ReadOnlyCollection<string> args) {
			InitializeComponent();
		}

		private void InitializeComponent() {
			Text = Application.ProductName;
			ClientSize = new Size(900, 560);

			header = new ThemedHeaderPanel();
			header.AreaStyle = ThemedHeaderPanelAreaStyle.Large;
			header.CaptionText = "Journal of " + Environment.UserName;
			header.Dock = DockStyle.Top;

			dateFrom = new DateTimePicker();
			dateFrom.Format = DateTimePickerFormat.Short;
			dateFrom.Width = 110;
			dateTo = new DateTimePicker();
			dateTo.Format = DateTimePickerFormat.Short;
			dateTo.Width = 110;

			minimumDuration = new NumericUpDown();
			minimumDuration.Width = 80;
			minimumDuration.Maximum = int.MaxValue;
			durationUnit = new ComboBox();
			durationUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			durationUnit.Items.AddRange(new object[] { "seconds", "percent" });
			durationUnit.SelectedIndex = 0;

			reportType = new ComboBox();
			reportType.DropDownStyle = ComboBoxStyle.DropDownList;
			reportType.Width = 170;
			reportType.Items.AddRange(new object[] { "Journal entries", "Totals by application", "Active periods" });
			reportType.SelectedIndex = REPORT_ENTRIES;

			FlowLayoutPanel filterPanel = NewPanel(
				NewLabel("From"), dateFrom, NewLabel("To"), dateTo,
				NewLabel("Minimum duration"), minimumDuration, durationUnit, reportType,
				NewButton("Show", delegate { ShowReport(); }));

			tagBox = new ComboBox();
			tagBox.DisplayMember = "Label";
			tagBox.Width = 150;
			onlySelected = new CheckBox();
			onlySelected.Text = "Only selected records";
			onlySelected.AutoSize = true;
			olderThanInDays = new NumericUpDown();
			olderThanInDays.Width = 60;
			olderThanInDays.Maximum = 36500;
			olderThanInDays.Value = 30;
			FlowLayoutPanel commandPanel = NewPanel(
				NewLabel("Tag"), tagBox,
				NewButton("Assign", delegate { AssignTag(); }),
				NewButton("Clear", delegate { ClearTag(); }),
				NewButton("Delete", delegate { DeleteTag(); }),
				NewButton("Export", delegate { Export(); }), onlySelected,
				NewButton("Delete entries older than", delegate { DeleteOldEntries(); }), olderThanInDays, NewLabel("days"),
				NewButton("Check for updates", delegate { CheckForUpdates(); }));

			grid = new DataGridView();
			grid.Dock = DockStyle.Fill;
			grid.ReadOnly = true;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			grid.MultiSelect = true;
			grid.CellFormatting += Grid_CellFormatting;
			iconColumn = new DataGridViewImageColumn();
			iconColumn.HeaderText = "";
			grid.Columns.Add(iconColumn);

			totalLabel = NewLabel("");
			totalLabel.Dock = DockStyle.Bottom;

			// Docked from the last added to the first: header, filters, commands, total, then the
			// grid fills the rest.
			Controls.Add(grid);
			Controls.Add(totalLabel);
			Controls.Add(commandPanel);
			Controls.Add(filterPanel);
			Controls.Add(header);

			Load += delegate {
				LoadTags();
				ShowReport();
			};
		}

		private static FlowLayoutPanel NewPanel(params Control[] controls) {
			FlowLayoutPanel panel = new FlowLayoutPanel();
			panel.Dock = DockStyle.Top;
			panel.AutoSize = true;
			panel.Controls.AddRange(controls);
			return panel;
		}

		private static Button NewButton(string text, EventHandler click) {
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			button.Click += click;
			return button;
		}

		private static Label NewLabel(string text) {
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.Padding = new Padding(0, 6, 0, 0);
			return label;
		}

		/// <summary>
		/// Shows the chosen report from the start of the first day to the end of the last. A
		/// period with no entries gives no table, and then an empty report.
		/// </summary>
		private void ShowReport() {
			DateTime from = dateFrom.Value.Date;
			DateTime to = dateTo.Value.Date.AddDays(1).AddTicks(-1);
			bool minDurationIsPercent = durationUnit.SelectedIndex == 1;
			int totalTimeInSeconds = 0;
			DataTable table;

			switch (reportType.SelectedIndex) {
				case REPORT_TOTALS:
					table = db.GetTotalsForPeriod(from, to, (int)minimumDuration.Value, minDurationIsPercent, Environment.UserName, out totalTimeInSeconds);
					break;
				case REPORT_PERIODS:
					table = db.GetActivePeriods(from, to, Environment.UserName);
					foreach (DataRow row in table.Rows) {
						totalTimeInSeconds += Utils.TimeSpanToSeconds(new TimeSpan(Convert.ToInt64(row["date_ended"]) - Convert.ToInt64(row["date_started"])));
					}
					break;
				default:
					table = db.GetEntriesForPeriod(from, to, (int)minimumDuration.Value, minDurationIsPercent, Environment.UserName, out totalTimeInSeconds);
					break;
			}

			grid.DataSource = table;
			// The icon shows beside the image name, in the reports that have one.
			iconColumn.Visible = grid.Columns.Contains("image_name");
			if (iconColumn.Visible) {
				LoadIcons();
				iconColumn.DisplayIndex = grid.Columns["image_name"].DisplayIndex;
			}
			grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
			totalLabel.Text = "Total time: " + TimeSpan.FromSeconds(totalTimeInSeconds);
		}

		/// <summary>
		/// Shows the cached icon of the row's program, the tick columns as dates or durations, and
		/// the duration in seconds as a duration.
		/// </summary>
		private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
			if (e.ColumnIndex == iconColumn.Index) {
				Icon icon;
				IconsCache.Instance.Icons.TryGetValue(Convert.ToString(grid.Rows[e.RowIndex].Cells["image_name"].Value), out icon);
				e.Value = icon == null ? noIcon : icon.ToBitmap();
				return;
			}
			if (!(e.Value is long)) {
				return;
			}

			long value = (long)e.Value;
			switch (grid.Columns[e.ColumnIndex].DataPropertyName) {
				case "date_started":
				case "date_ended":
					e.Value = new DateTime(value).ToString();
					break;
				case "total_time":
					e.Value = TimeSpan.FromSeconds(Utils.TimeSpanToSeconds(new TimeSpan(value))).ToString();
					break;
				case "duration":
					e.Value = TimeSpan.FromSeconds(value).ToString();
					break;
				default:
					return;
			}
			e.FormattingApplied = true;
		}

		/// <summary>
		/// Exports the report shown to the file and type chosen in the dialog.
		/// </summary>
		private void Export() {
			using (SaveFileDialog dialog = new SaveFileDialog()) {
				dialog.Filter = "CSV files (*.csv)|*.csv|HTML files (*.html)|*.html";
				if (dialog.ShowDialog(this) == DialogResult.OK) {
					ExportOptions options = new ExportOptions();
					options.ExportOnlySelectedRecords = onlySelected.Checked;
					// The filter's index counts from 1, FileExtensions from 0, in the same order.
					ReportExporter.Export(grid, dialog.FileName, (FileExtensions)(dialog.FilterIndex - 1), options);
				}
			}
		}

		/// <summary>
		/// Caches the icon of each program of the user that is not cached yet; a program with no
		/// icon is cached as null.
		/// </summary>
		private void LoadIcons() {
			foreach (DataRow row in db.GetApplicationNames(Environment.UserName).Rows) {
				string imageName = row[0].ToString();
				if (imageName.Length > 0 && !IconsCache.Instance.Icons.ContainsKey(imageName)) {
					IconsCache.Instance.Icons[imageName] = IconExtractor.ExtracIconFromFile(imageName, Handle);
				}
			}
		}

		private void DeleteOldEntries() {
			string question = string.Format("Delete the entries older than {0} days?", olderThanInDays.Value);
			if (MessageBox.Show(this, question, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
				db.DeleteOldEntries((int)olderThanInDays.Value);
				ShowReport();
			}
		}

		private void CheckForUpdates() {
			ApplicationUpdateChecker checker = new ApplicationUpdateChecker(Properties.Settings.Default.UpdateUrl, Application.ProductName, Application.ProductVersion);
			checker.UpdateCheckComplete += UpdateChecker_UpdateCheckComplete;
			checker.Run();
		}

		/// <summary>
		/// Tells the user the error, or the new version and its files, or that the version is current.
		/// </summary>
		private void UpdateChecker_UpdateCheckComplete(object sender, UpdateCheckCompleteEventArgs e) {
			UpdateInfo info = e.UpdateInformation;
			string message = "This version, " + Application.ProductVersion + ", is current.";
			if (e.Error != null) {
				message = "The check for updates failed: " + e.Error.Message;
			} else if (info != null && info.ApplicationVersion != Application.ProductVersion) {
				message = string.Format("Version {0} is available. Its files: {1}", info.ApplicationVersion, string.Join(", ", info.AvailableFiles));
			}
			MessageBox.Show(this, message, Text);
		}

		private void LoadTags() {
			tags = tagsController.GetTagsForUser(Environment.UserName);
			tagBox.Items.Clear();
			tagBox.Items.AddRange(tags.ToArray());
		}

		/// <summary>
		/// Puts the typed or chosen tag on the selected journal entries; a label not in the list
		/// becomes a new tag.
		/// </summary>
		private void AssignTag() {
			string label = tagBox.Text.Trim();
			if (label.Length == 0 || !grid.Columns.Contains("tag")) {
				return;
			}

			Tag tag = new Tag(int.MinValue, label);
			if (tagsController.TagExists(label, tags)) {
				tag = tags.Find(delegate(Tag item) { return item.Label == label; });
			}
			tagsController.AssignTagToRows(tag, grid.SelectedRows);
			grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
			LoadTags();
		}

		private void ClearTag() {
			if (grid.Columns.Contains("tag")) {
				tagsController.ClearTagForRows(grid.SelectedRows);
				LoadTags();
			}
		}

		/// <summary>
		/// Deletes the chosen tag, after asking, and shows the report without it.
		/// </summary>
		private void DeleteTag() {
			Tag tag = tagBox.SelectedItem as Tag;
			if (tag == null) {
				return;
			}

			int count = db.GetJournalEntriesIdsForTag(tag.Id).Count;
			string question = string.Format("Delete the tag \"{0}\"? {1} entries carry it.", tag.Label, count);
			if (MessageBox.Show(this, question, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
				tagsController.DeleteTag(tag.Id);
				tagBox.Text = "";
				LoadTags();
				ShowReport();
			}
		}
	}
}
