/*
 * Measures tree item widths: the item is formatted to text with the tree's formatter or a default,
 * measured on one line with a Graphics created from the tree, and padded by spacing, check-box and
 * image sizes. A context built from another holds no settings and forwards every measurement to
 * it.
 */
using Norsavex.Drawing;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
	internal sealed class TreeViewMeasureContext : IDisposable
	{
		private readonly TreeView owner;
		/// <summary>
		/// When set, owner, formatter and sizes stay unset and CalculateWidth forwards here.
		/// </summary>
		private readonly TreeViewMeasureContext context;
		private readonly Norsavex.ComponentModel.IFormatter formatter;
		private readonly Int32 textSpacing;
		private readonly Int32 imageSize;
		private readonly Int32 checkBoxSize;

		private Graphics graphics;

		private TreeViewMeasureContext(TreeView owner, Int32 imageSize, Int32 checkBoxSize)
		{
			this.owner = owner;
			this.formatter = owner.Formatter ?? FormatterImpl.Default;
			this.textSpacing = owner.ItemSpacing;
			this.imageSize = imageSize;
			this.checkBoxSize = checkBoxSize;
		}

		private TreeViewMeasureContext(TreeViewMeasureContext context)
		{
			this.context = context;
		}

		~TreeViewMeasureContext()
		{
			Dispose(false);
		}

		private Graphics Graphics
		{
			// Created on first measurement and kept until Dispose.
			get { return graphics ?? (graphics = owner.CreateGraphics()); }
		}

		public TreeViewMeasureResult CalculateWidth(Object obj)
		{
			if (context != null)
			{
				return context.CalculateWidth(obj);
			}

			return CalculateWidthCore(obj);
		}

		private TreeViewMeasureResult CalculateWidthCore(Object obj)
		{
			String text = formatter.Format(obj);
			Size size = Graphics.MeasureText(text, owner.Font, default(Boolean?), TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding);

			// Spacing is added on both sides of each present part: with text 50, spacing 2, check
			// box 13 and image 16, the width is 50+17+20+4 = 91.
			if (checkBoxSize > 0)
			{
				size.Width += checkBoxSize + (textSpacing << 1);
			}

			if (imageSize > 0)
			{
				size.Width += imageSize + (textSpacing << 1);
			}

			return new TreeViewMeasureResult(text, size.Width + (textSpacing << 1));
		}

		private void Dispose(Boolean disposing)
		{
			// A forwarding context never creates a Graphics, so disposing it leaves the wrapped
			// context's Graphics open.
			if (disposing && graphics != null)
			{
				graphics.Dispose();
				graphics = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public static TreeViewMeasureContext Create(TreeView treeView, Int32 imageSize, Int32 checkBoxSize)
		{
			return new TreeViewMeasureContext(treeView, imageSize, checkBoxSize);
		}

		public static TreeViewMeasureContext Create(TreeViewMeasureContext context)
		{
			return new TreeViewMeasureContext(context);
		}
	}
}
