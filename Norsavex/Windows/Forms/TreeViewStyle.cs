/*
 * Immutable set of tree view display options, with four preset styles and a default picked by
 * operating system version. A style is built either from explicit flags or by copying a base style
 * and overriding only the arguments that are not null.
 */
namespace Norsavex.Windows.Forms
{
	public sealed class TreeViewStyle
	{
		/// <summary>
		/// Xp and Vista have identical flags, as do Win7 and Win8, and the two pairs differ only in
		/// full-row select; every preset hot-tracks, shows plus/minus and root lines, and hides
		/// neither selection nor check boxes.
		/// </summary>
		public static readonly TreeViewStyle Xp = new TreeViewStyle(false, false, true, false, true, true, false);
		public static readonly TreeViewStyle Vista = new TreeViewStyle(false, false, true, false, true, true, false);
		public static readonly TreeViewStyle Win7 = new TreeViewStyle(true, false, true, false, true, true, false);
		public static readonly TreeViewStyle Win8 = new TreeViewStyle(true, false, true, false, true, true, false);


		private readonly bool fullRowSelect;
		private readonly bool hideSelection;
		private readonly bool hotTracking;
		private readonly bool showLines;
		private readonly bool showPlusMinus;
		private readonly bool showRootLines;
		private readonly bool checkBoxes;

		/// <summary>
		/// These defaults differ from the presets: hide selection and lines are on and hot tracking
		/// is off.
		/// </summary>
		public TreeViewStyle(bool fullRowSelect = false, bool hideSelection = true, bool hotTracking = false, bool showLines = true, bool showPlusMinus = true, bool showRootLines = true, bool checkBoxes = false)
		{
			this.fullRowSelect = fullRowSelect;
			this.hideSelection = hideSelection;
			this.hotTracking = hotTracking;
			this.showLines = showLines;
			this.showPlusMinus = showPlusMinus;
			this.showRootLines = showRootLines;
			this.checkBoxes = checkBoxes;
		}

		/// <summary>
		/// Each null argument keeps the base value, so new TreeViewStyle(Win7, checkBoxes: true)
		/// gives Win7's flags with check boxes on; baseStyle is read only for null arguments.
		/// </summary>
		public TreeViewStyle(TreeViewStyle baseStyle,
				bool? fullRowSelect = null, bool? hideSelection = null, bool? hotTracking = null, bool? showLines = null, bool? showPlusMinus = null, bool? showRootLines = null, bool? checkBoxes = null)
		{
			this.fullRowSelect = fullRowSelect ?? baseStyle.FullRowSelect;
			this.hideSelection = hideSelection ?? baseStyle.HideSelection;
			this.hotTracking = hotTracking ?? baseStyle.HotTracking;
			this.showLines = showLines ?? baseStyle.ShowLines;
			this.showPlusMinus = showPlusMinus ?? baseStyle.ShowPlusMinus;
			this.showRootLines = showRootLines ?? baseStyle.ShowRootLines;
			this.checkBoxes = checkBoxes ?? baseStyle.CheckBoxes;
		}

		public bool FullRowSelect => fullRowSelect;

		public bool HideSelection => hideSelection;

		public bool HotTracking => hotTracking;

		public bool ShowLines => showLines;

		public bool ShowPlusMinus => showPlusMinus;

		public bool ShowRootLines => showRootLines;

		public bool CheckBoxes => checkBoxes;

		/// <summary>
		/// Tests run newest first, so a system that passes several checks gets the latest preset
		/// and one that passes none gets Xp.
		/// </summary>
		public static TreeViewStyle Default => OsHelper.IsWin8OrLater ? Win8 : OsHelper.IsWin7OrLater ? Win7 : OsHelper.IsVistaOrLater ? Vista : Xp;
	}
}
