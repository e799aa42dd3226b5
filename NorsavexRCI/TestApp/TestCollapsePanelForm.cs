/*
 * Keeps collapse and visibility flags for a left and a right panel. Collapsing one side hides the
 * other side's collapse control. Visibility changes are raised as keyed events stored through the
 * base form's handler methods. The form passes itself to AssignContext, so its own properties act
 * as that context.
 */
using System;

using System.Windows.Forms;

using Norsavex.Drawing;
using Norsavex.RCI.UI;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.TestApp
{
	internal class TestCollapsePanelForm : FormBase
	{
		/// <summary>
		/// These static keys are shared by all instances, and each instance files its handlers
		/// under them through AddEventHandler.
		/// </summary>
		private static readonly EventKey LeftCollapseVisibleChangedEventKey = new EventKey( "LeftCollapseVisibleChanged" );
		private static readonly EventKey RightCollapseVisibleChangedEventKey = new EventKey( "RightCollapseVisibleChanged" );

		private bool leftCollapsed;
		private bool rightCollapsed;

		/// <summary>
		/// Both collapse controls start visible, matching both panels starting uncollapsed.
		/// </summary>
		private bool leftCollapseVisible = true;
		private bool rightCollapseVisible = true;

		public TestCollapsePanelForm() :
			base( new LayoutDataProvider( typeof( TestCollapsePanelForm ) ) )
		{
			AssignContext( this );
		}

		public bool LeftCollapsed
		{
			get
			{
				return leftCollapsed;
			}
			set
			{
				// Only a real change flips the opposite control. For example, setting
				// LeftCollapsed to true sets RightCollapseVisible to false and raises its event,
				// and setting it back to false shows the control again.
				if( leftCollapsed != value )
				{
					leftCollapsed = value;
					RightCollapseVisible = !value;
				}
			}
		}

		public bool RightCollapsed
		{
			get
			{
				return rightCollapsed;
			}
			set
			{
				if( rightCollapsed != value )
				{
					rightCollapsed = value;
					LeftCollapseVisible = !value;
				}
			}
		}

		public bool LeftCollapseVisible
		{
			get
			{
				return leftCollapseVisible;
			}
			set
			{
				// The equality check keeps repeated sets of the same value from raising
				// LeftCollapseVisibleChanged again.
				if( leftCollapseVisible != value )
				{
					leftCollapseVisible = value;
					OnLeftCollapseVisibleChanged( EventArgs.Empty );
				}
			}
		}

		public bool RightCollapseVisible
		{
			get
			{
				return rightCollapseVisible;
			}
			set
			{
				if( rightCollapseVisible != value )
				{
					rightCollapseVisible = value;
					OnRightCollapseVisibleChanged( EventArgs.Empty );
				}
			}
		}
		private void OnLeftCollapseVisibleChanged( EventArgs e )
		{
			RaiseEvent( LeftCollapseVisibleChangedEventKey, e );
		}

		private void OnRightCollapseVisibleChanged( EventArgs e )
		{
			RaiseEvent( RightCollapseVisibleChangedEventKey, e );
		}

		public event EventHandler LeftCollapseVisibleChanged
		{
			add
			{
				AddEventHandler( LeftCollapseVisibleChangedEventKey, value );
			}
			remove
			{
				RemoveEventHandler( LeftCollapseVisibleChangedEventKey, value );
			}
		}

		public event EventHandler RightCollapseVisibleChanged
		{
			add
			{
				AddEventHandler( RightCollapseVisibleChangedEventKey, value );
			}
			remove
			{
				RemoveEventHandler( RightCollapseVisibleChangedEventKey, value );
			}
		}
	}

}
