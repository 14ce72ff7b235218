using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace MindFusion.WinForms.Controls
{
	/// <summary>
	/// Provides data for drawing a button.
	/// </summary>
	public sealed class ButtonDrawEventArgs : EventArgs
	{
		private ButtonStates state;
		private Graphics graphics;
		private Rectangle bounds;

		/// <summary>
		/// Initializes a new instance of the ButtonDrawEventArgs class.
		/// </summary>
		public ButtonDrawEventArgs(
			ButtonStates state, Graphics graphics, Rectangle bounds)
		{
			// The values are set only here and exposed through getters alone, so every handler of
			// one event sees the same state, surface and bounds.
			this.state = state;
			this.graphics = graphics;
			this.bounds = bounds;
		}

		/// <summary>
		/// Gets a Graphics instance that can be used to draw the button.
		/// </summary>
		public Graphics Graphics
		{
			get { return graphics; }
		}

		/// <summary>
		/// Gets the Bounds of the button.
		/// </summary>
		public Rectangle Bounds
		{
			get { return bounds; }
		}

		/// <summary>
		/// Gets the current state of the button.
		/// </summary>
		public ButtonStates State
		{
			get { return state; }
		}

		/// <summary>
		/// Draws the focus rectangle around the button.
		/// </summary>
		public void DrawFocus()
		{
			// Draws over the same Graphics and bounds given to the constructor, so the focus
			// rectangle lands on the area where the button itself is painted.
			MindFusion.Drawing.FocusPainter.Draw(graphics, bounds);
		}
	}
}
