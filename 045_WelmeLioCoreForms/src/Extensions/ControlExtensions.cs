using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Extensions
{
	/// <summary>
	/// Extenstion methods for Windows Standard Controls.
	/// </summary>
	public static class ControlExtensions
	{
		#region double buffer all

		/// <summary>
		/// Make a control and all its children double buffered.
		/// </summary>
		/// <param name="cnrlTarget">Control to modify this and its children.</param>
		public static void MakeAllDoubleBuffered(this Control cnrlTarget)
		{
			// Parent first, then each child's whole subtree depth-first.
			cnrlTarget.EnableDoubleBuffering();

			foreach (Control cnrlChild in cnrlTarget.Controls)
			{
				cnrlChild.MakeAllDoubleBuffered();
			}
		}

		#endregion

		#region set font to system default

		/// <summary>
		/// Replace the default font of a control and its children with the system message box font.
		/// </summary>
		/// <param name="cnrlTarget">Control to modify this and its children.</param>
		public static void ReplaceAllDefaultFonts(this Control cnrlTarget)
		{
			cnrlTarget.ReplaceDefaultFont();

			foreach (Control cnrlChild in cnrlTarget.Controls)
			{
				cnrlChild.ReplaceAllDefaultFonts();
			}
		}

		/// <summary>
		/// Replace a control's default font with the system message box font.
		/// </summary>
		/// <param name="cnrlChild">Control to modify.</param>
		public static void ReplaceDefaultFont(this Control cnrlChild)
		{
			// A form keeps its own font, but ReplaceAllDefaultFonts still visits its children.
			if (cnrlChild is Form)
				return;

			// An exact match on name, size, style and unit takes the message box font whole. The
			// same family at another size or style keeps those and changes only the family:
			// default family 8.25pt bold becomes message box family 8.25pt bold.
			if (Equals(cnrlChild.Font, SystemFonts.DefaultFont))
			{
				cnrlChild.Font = SystemFonts.MessageBoxFont;
			}
			else if (string.Compare(cnrlChild.Font.Name, SystemFonts.DefaultFont.Name, StringComparison.OrdinalIgnoreCase) == 0)
			{
				cnrlChild.Font = new Font(SystemFonts.MessageBoxFont.Name, cnrlChild.Font.Size, cnrlChild.Font.Style, cnrlChild.Font.Unit);
			}
		}

		/// <summary>
		/// Make a single control double buffered.
		/// </summary>
		/// <param name="control">Control to make double buffered.</param>
		public static void EnableDoubleBuffering(this Control control)
		{
			// DoubleBuffered is protected, so it is set by reflection. Looking it up on
			// typeof(Control) finds it for any derived control.
			typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(control, true, null);
		}

		#endregion

		#region control finders

		/// <summary>
		/// Steps down from the owner to the deepest visible child under the cursor. Cursor.Position
		/// is converted into each container's client space because GetChildAtPoint takes client
		/// coordinates. Returns null when the cursor is over no child, even if it is over the owner
		/// itself.
		/// </summary>
		public static Control GetControlUnderMouse(this Control ctrlOwner)
		{
			Control ctrlReturn = null;
			Control ctrlContainer = ctrlOwner;

			while (ctrlContainer != null)
			{
				Point pointMouse = ctrlContainer.PointToClient(Cursor.Position);
				ctrlContainer = ctrlContainer.GetChildAtPoint(pointMouse, GetChildAtPointSkip.Invisible);
				ctrlReturn = (ctrlContainer == null) ? ctrlReturn : ctrlContainer;
			}

			return ctrlReturn;
		}

		/// <summary>
		/// Retrieves the actual active control since ActiveControl only returns the docked control
		/// </summary>
		/// <param name="ctrlOwner"></param>
		/// <returns>Active control</returns>
		public static Control GetActiveControl(this ContainerControl ctrlOwner)
		{
			// Descends while the active control is itself a ContainerControl, returning the
			// innermost active control. Returns null if the owner has none.
			Control ctrlReturn = null;
			ContainerControl ctrlContainer = ctrlOwner;

			while (ctrlContainer != null)
			{
				ctrlReturn = ctrlContainer.ActiveControl == null ? ctrlReturn : ctrlContainer.ActiveControl;
				ctrlContainer = ctrlContainer.ActiveControl as ContainerControl;
			}

			return ctrlReturn;
		}

		#endregion

		#region thread safe invokes

		/// <summary>
		/// Invoke a delegate on the control's thread if required.
		/// </summary>
		/// <param name="control">Invoking control.</param>
		/// <param name="action">Delegate to invoke.</param>
		public static void InvokeIfRequired(this Control control, MethodInvoker action)
		{
			// Before the handle exists, the action is dropped without running. Invoke cannot
			// marshal without a handle. Invoke blocks until the action completes.
			if (!control.IsHandleCreated)
				return;

			if (control.InvokeRequired)
			{
				control.Invoke(action);
			}
			else
			{
				action();
			}
		}

		#endregion

		#region FindControl family

		/// <summary>
		/// Find the direct parent of a certain type starting with the calling <see cref="Control" />.
		/// 
		/// Throws an ArugumentException if the type provided is not an instance of <see cref="Control" />.
		/// 
		/// If the result of this function is assigned to a variable typed on a class derived
		/// from Control, then the parent must be of that same type.  If it is not, an
		/// InvalidCastException is thrown.
		/// </summary>
		/// <typeparam name="T">Type of the parent to find.  This must extened <see cref="Control" />.</typeparam>
		/// <param name="ctrlOwner"><see cref="Control" /> to start.</param>
		/// <returns>The first <see cref="Control" /> parent of a certian type; else null.</returns>
		public static T FindParentOfType<T>(this Control ctrlOwner) where T : Control
		{
			// 'as' gives null when nothing matches. Any match is already a T, because the search
			// tests against typeof(T).
			return _FindParentOfType(ctrlOwner, typeof(T)) as T;
		}

		/// <summary>
		/// Find the direct parent of a certain type starting with the calling <see cref="Control" />.
		/// 
		/// Throws an ArugumentException if the type provided is not an instance of <see cref="Control" />.
		/// 
		/// If the result of this function is assigned to a variable typed on a class derived
		/// from Control, then the parent must be of that same type.  If it is not, an
		/// InvalidCastException is thrown.
		/// </summary>
		/// <param name="ctrlOwner"><see cref="Control" /> to start.</param>
		/// <param name="typeFind">Type of the parent to find.  This must extened <see cref="Control" />.</param>
		/// <returns>The first <see cref="Control" /> parent of a certian type; else null.</returns>
		public static Control FindParentOfType(this Control ctrlOwner, Type typeFind)
		{
			return _FindParentOfType(ctrlOwner, typeFind);
		}

		/// <summary>
		/// Locate a child <see cref="Control" /> of a certain type.
		/// 
		/// Throws an ArugumentException if the type provided is not an instance of <see cref="Control" />.
		/// 
		/// If the result of this function is assigned to a variable typed on a class derived
		/// from Control, then the child must be of that same type.  If it is not, an
		/// InvalidCastException is thrown.
		/// </summary>
		/// <typeparam name="T">Type of the child to find.</typeparam>
		/// <param name="ctrlOwner"><see cref="Control" /> to start.</param>
		/// <param name="bRecurse">True if all children of all child controls should be searched.</param>
		/// <returns>The child of the owning <see cref="Control" />; else null.</returns>
		public static T FindControlOfType<T>(this Control ctrlOwner, bool bRecurse) where T : Control
		{
			// 'as' gives null when nothing matches. Any match is already a T.
			return _FindControlOfType(ctrlOwner, typeof(T), bRecurse) as T;
		}

		/// <summary>
		/// Locate a child <see cref="Control" /> of a certain type.
		/// 
		/// Throws an ArugumentException if the type provided is not an instance of <see cref="Control" />.
		/// 
		/// If the result of this function is assigned to a variable typed on a class derived
		/// from Control, then the child must be of that same type.  If it is not, an
		/// InvalidCastException is thrown.
		/// </summary>
		/// <param name="ctrlOwner"><see cref="Control" /> to start.</param>
		/// <param name="typeFind">Type of the child to find.</param>
		/// <param name="bRecurse">True if all children of all child controls should be searched.</param>
		/// <returns>The child of the owning <see cref="Control" />; else null.</returns>
		public static Control FindControlOfType(this Control ctrlOwner, Type typeFind, bool bRecurse)
		{
			return _FindControlOfType(ctrlOwner, typeFind, bRecurse);
		}

		/// <summary>
		/// Locate all child <see cref="Control" />s of a certain type.
		/// 
		/// Throws an ArugumentException if the type provided is not an instance of <see cref="Control" />.
		/// </summary>
		/// <param name="ctrlOwner"><see cref="Control" /> to start.</param>
		/// <param name="typeFind">Type of the child to find.</param>
		/// <param name="bRecurse">True if all children of all child controls should be searched.</param>
		/// <returns>All children <see cref="Control" />s of the owning <see cref="Control" /> of the specified type; else a 0 length IEnumerable.</returns>
		public static Control[] FindControlsOfType(this Control ctrlOwner, Type typeFind, bool bRecurse)
		{
			List<Control> lstResult = new List<Control>();
			_FindControlsOfType(ctrlOwner, typeFind, bRecurse, lstResult);

			return lstResult.ToArray();
		}

		private static Control _FindParentOfType(Control ctrlOwner, Type typeFind)
		{
			// The search starts at Parent, so the control itself never matches. A null owner gives
			// null.
			if (ctrlOwner == null)
				return null;

			for (Control ctrlParent = ctrlOwner.Parent; ctrlParent != null; ctrlParent = ctrlParent.Parent)
			{
				if (typeFind.IsInstanceOfType(ctrlParent))
				{
					return ctrlParent;
				}
			}

			return null;
		}

		/// <summary>
		/// Depth-first and pre-order: each child is tested before its subtree is searched, and the
		/// first match in that order wins. A matching child is not searched inside. Without
		/// bRecurse, only direct children are tested.
		/// </summary>
		private static Control _FindControlOfType(Control ctrlOwner, Type typeFind, bool bRecurse)
		{
			foreach (Control ctrlChild in ctrlOwner.Controls)
			{
				if (typeFind.IsInstanceOfType(ctrlChild))
				{
					return ctrlChild;
				}
				else if (bRecurse)
				{
					Control ctrlFound = _FindControlOfType(ctrlChild, typeFind, bRecurse);
					if (ctrlFound != null)
						return ctrlFound;
				}
			}

			return null;
		}

		/// <summary>
		/// Unlike the single search, recursion also goes into matching children, so nested matches
		/// are all added, in depth-first pre-order.
		/// </summary>
		private static void _FindControlsOfType(Control ctrlOwner, Type typeFind, bool bRecurse, List<Control> lstResult)
		{
			foreach (Control ctrlChild in ctrlOwner.Controls)
			{
				if (typeFind.IsInstanceOfType(ctrlChild))
				{
					lstResult.Add(ctrlChild);
				}

				if (bRecurse)
				{
					_FindControlsOfType(ctrlChild, typeFind, bRecurse, lstResult);
				}
			}
		}

		#endregion
	}
}
