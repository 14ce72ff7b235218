using System;

namespace MindFusion.WinForms.Controls
{
	/// <summary>
	/// The mouse states of a Button.
	/// </summary>
	[Flags]
	public enum ButtonStates
	{
		None = 0,
		Hovered = 1,
		Pushed = 2
	}

	/// <summary>
	/// Which parts of a Button its Draw event paints: all of it, or one extra step of the
	/// button's own painting.
	/// </summary>
	public enum CustomDraw
	{
		None,
		Full,
		Extra1,
		Extra2,
		Extra3
	}
}
