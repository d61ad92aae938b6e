using System.Collections.Generic;
using System.Windows.Forms;

namespace EasyTime {
	/// <summary>
	/// Holds one shared icon dictionary for the process, keyed by string. The dictionary is not
	/// locked, so concurrent writers would need their own synchronisation.
	/// </summary>
	internal class IconsCache {
		//Static instance. This needs to be a different line to the definition including the new keyword to
		//ensure ordering if instance is used within the allocator (see http://msdn.microsoft.com/en-us/library/ms998558.aspx#singletonpatterns_topic6)
		private static readonly IconsCache instance;

		//Return the single instance
		public static IconsCache Instance {
			get {
				return instance;
			}
		}

		private Dictionary<string, System.Drawing.Icon> icons = new Dictionary<string, System.Drawing.Icon>();

		public Dictionary<string, System.Drawing.Icon> Icons {
			get { return icons; }
		}

		//Static constructor to initialise the Singleton instance
		static IconsCache() {
			// Runs once before the first access to Instance, so every caller gets the same cache.
			instance = new IconsCache();
		}

		/// <summary>
		/// Private so the only instance is the one made by the static constructor.
		/// </summary>
		private IconsCache() { }
	}
}
