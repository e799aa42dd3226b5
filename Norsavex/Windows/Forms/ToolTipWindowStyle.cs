/*
 * Holds tooltip window style switches as bool properties, all false at first, and packs them into
 * a style bit mask through ToInt.
 */
#region

using System.ComponentModel;

#endregion


namespace Norsavex.Windows.Forms
{
	public class
		ToolTipWindowStyle
	{
		private const bool AlwaysTipDefault    = false;
		private const bool NoPrefixDefault     = false;
		private const bool NoAnimateDefault    = false;
		private const bool NoFadeDefault       = false;
		private const bool BalloonDefault      = false;
		private const bool CloseDefault        = false;
		private const bool UseVisualStyleDefault = false;

		/// <summary>
		/// Each DefaultValue matches its initializer, so a designer sees a new instance as holding
		/// only default values.
		/// </summary>
		[DefaultValue(AlwaysTipDefault)]
		public bool AlwaysTip { get; set; } = AlwaysTipDefault;

		[DefaultValue(NoPrefixDefault)]
		public bool NoPrefix { get; set; } = NoPrefixDefault;

		[DefaultValue(NoAnimateDefault)]
		public bool NoAnimate { get; set; } = NoAnimateDefault;

		[DefaultValue(NoFadeDefault)]
		public bool NoFade { get; set; } = NoFadeDefault;

		[DefaultValue(BalloonDefault)]
		public bool Balloon { get; set; } = BalloonDefault;

		[DefaultValue(CloseDefault)]
		public bool Close { get; set; } = CloseDefault;

		[DefaultValue(UseVisualStyleDefault)]
		public bool UseVisualStyle { get; set; } = UseVisualStyleDefault;

		/// <summary>
		/// Each switch that is on adds its own distinct bit, so the order of the checks does not
		/// matter. Example: Balloon and Close on give 0x40 | 0x80 = 0xC0; all off give 0; all on
		/// give 0x1F3.
		/// </summary>
		public
			int ToInt()
		{
			// Bit values of the Win32 tooltip TTS_ window styles.
			const int BALLOON          = 0x0040;
			const int         CLOSE    = 0x0080;
			const int ALWAYSTIP        = 0x0001;
			const int NOANIMATE        = 0x0010;
			const int NOFADE           = 0x0020;
			const int NOPREFIX         = 0x0002;
			const int TTS_USEVISUALSTYLE = 0x0100;

			var
				dwStyle =  0;
			if (this.AlwaysTip)
			{
				 dwStyle |= ALWAYSTIP;
			}
			if (this.NoPrefix)
			{
				 dwStyle |= NOPREFIX;
			}
			if (this.NoAnimate)
			{
				 dwStyle |= NOANIMATE;
			}
			if (this.NoFade)
			{
				 dwStyle |= NOFADE;
			}
			if (this.Balloon)
			{
				 dwStyle |= BALLOON;
			}
			if (this.Close)
			{
				 dwStyle |= CLOSE;
			}
			if (this.UseVisualStyle)
			{
				 dwStyle |= TTS_USEVISUALSTYLE;
			}

			return  dwStyle;
		} //:int ToInt
	}
}
