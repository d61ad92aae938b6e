using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace EasyTime.UI.Controls {
	public class BevelLineDesigner : ControlDesigner {
		public BevelLineDesigner() {}
		/// <summary>
		/// Returns the base rules unchanged, so the bevel line resizes and moves in the designer
		/// like any other control.
		/// </summary>
		public override SelectionRules SelectionRules {
			get {
				return base.SelectionRules;
			}
		}
	}
}
