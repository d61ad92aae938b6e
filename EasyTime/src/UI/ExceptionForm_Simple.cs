using System.Drawing;
using System.Windows.Forms;

namespace EasyTime.UI {
	/// <summary>
	/// Tells the user that an unexpected error happened and that its details went to the log file.
	/// </summary>
	internal class ExceptionForm_Simple : Form {
		public ExceptionForm_Simple() {
			Text = Application.ProductName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(360, 100);

			Label message = new Label();
			message.Text = "An unexpected error happened. Its details were written to the log file, and the application will now close.";
			message.SetBounds(12, 12, 336, 45);

			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(273, 65, 75, 23);

			Controls.Add(message);
			Controls.Add(okButton);
			AcceptButton = okButton;
		}
	}
}
