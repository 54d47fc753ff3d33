using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WelmeLio.Core.WPFGUI.Extensions
{
	public static class UIElementExtensions
	{
		/// <summary>
		/// Walks up from source itself, so this returns true when source is already a T.
		/// </summary>
		public static bool IsInside<T>(this DependencyObject source)
			where T : DependencyObject
		{
			while (source != null)
			{
				if (source is T)
				{
					return true;
				}

				source = source.GetVisualTreeParent();
			}

			return false;
		}

		/// <summary>
		///     Finds a Parent of a given item on the logical tree.
		/// </summary>
		/// <typeparam name="TItem">The type of the queried item.</typeparam>
		/// <typeparam name="TContainer">The type at which the search stops.</typeparam>
		/// <param name="child">A direct or indirect child of the queried item.</param>
		/// <returns>
		///     The first parent item that matches the submitted type parameter.
		///     If not matching item can be found, a null reference is being returned.
		/// </returns>
		public static TItem? FindLogicalParent<TItem, TContainer>(this DependencyObject child)
			where TItem : class
		{
			//get parent item
			if (child == null)
			{
				return null;
			}

			DependencyObject? parentObject = child;

			do
			{
				// The stop check comes before the type check, so an object that is both a
				// TContainer and a TItem returns null.
				if (parentObject is TContainer)
				{
					break;
				}

				if (parentObject is TItem castedObject)
				{
					return castedObject;
				}

				parentObject = LogicalTreeHelper.GetParent(parentObject);
			} while (parentObject != null);

			return null;
		}

		/// <summary>
		/// Unlike the visual searches, this starts at the parent, so the child itself is never
		/// returned.
		/// </summary>
		public static T? FindFrameworkParent<T>(this DependencyObject child) where T : DependencyObject
		{
			//get parent item
			if (child == null)
			{
				return null;
			}

			DependencyObject? currentObject = GetFrameworkParent(child);

			while (currentObject != null)
			{
				//check if the parent matches the type we're looking for
				if (currentObject is T parent)
				{
					return parent;
				}

				currentObject = GetFrameworkParent(currentObject);
			}

			return null;
		}

		/// <summary>
		/// The logical or content parent is preferred, and the visual parent is the fallback. This
		/// lets the walk cross content elements, templates and popups, where one of the two trees
		/// has no link.
		/// </summary>
		private static DependencyObject? GetFrameworkParent(DependencyObject child)
		{
			if (child == null)
			{
				return null;
			}

			if (child is ContentElement contentElement)
			{
				DependencyObject parent = ContentOperations.GetParent(contentElement);
				if (parent != null)
				{
					return parent;
				}

				return (contentElement as FrameworkContentElement)?.Parent;
			}

			if (child is FrameworkElement frameworkElement)
			{
				DependencyObject? parent = frameworkElement.Parent;
				if (parent != null)
				{
					return parent;
				}
			}

			return VisualTreeHelper.GetParent(child);
		}

		/// <summary>
		///     Finds a Parent of a given item on the visual tree.
		/// </summary>
		/// <typeparam name="TItem">The type of the queried item.</typeparam>
		/// <typeparam name="TContainer">The type at which the search stops.</typeparam>
		/// <param name="child">A direct or indirect child of the queried item.</param>
		/// <returns>
		///     The first parent item that matches the submitted type parameter.
		///     If not matching item can be found, a null reference is being returned.
		/// </returns>
		public static TItem? FindVisualParent<TItem, TContainer>(this DependencyObject child)
			where TItem : class
		{
			//get parent item
			if (child == null)
			{
				return null;
			}

			DependencyObject? parentObject = child;

			do
			{
				// The stop check comes before the type check, so an object that is both a
				// TContainer and a TItem returns null.
				if (parentObject is TContainer)
				{
					break;
				}

				if (parentObject is TItem castedObject)
				{
					return castedObject;
				}

				parentObject = GetVisualTreeParent(parentObject);
			} while (parentObject != null);

			return null;
		}

		/// <summary>
		///     Finds a Parent of a given item on the visual tree.
		/// </summary>
		/// <typeparam name="T">The type of the queried item.</typeparam>
		/// <param name="child">A direct or indirect child of the queried item.</param>
		/// <returns>
		///     The first parent item that matches the submitted type parameter.
		///     If not matching item can be found, a null reference is being returned.
		/// </returns>
		public static T? FindVisualParent<T>(this DependencyObject child) where T : class
		{
			//get parent item
			if (child == null)
			{
				return null;
			}

			DependencyObject? parentObject = child;

			do
			{
				// The child itself counts as a match, so this returns the child when it is already
				// a T.
				if (parentObject is T castedObject)
				{
					return castedObject;
				}

				parentObject = GetVisualTreeParent(parentObject);
			} while (parentObject != null);

			return null;
		}

		/// <summary>
		///     Finds a Parent of a given item on the visual tree.
		/// </summary>
		/// <typeparam name="T">The type of the queried item.</typeparam>
		/// <param name="child">A direct or indirect child of the queried item.</param>
		/// <returns>
		///     The first parent item that matches the submitted type parameter.
		///     If not matching item can be found, a null reference is being returned.
		/// </returns>
		public static T? FindVisualParent<T>(this DependencyObject child, Func<DependencyObject, bool> funcFilter)
			where T : class
		{
			//get parent item
			if (child == null)
			{
				return null;
			}

			DependencyObject? parentObject = child;

			do
			{
				// An object must both pass the filter and be a T. An object that passes the filter
				// but has the wrong type is skipped, and the walk continues upward.
				if (funcFilter(parentObject))
				{
					if (parentObject is T castedObject)
					{
						return castedObject;
					}
				}

				parentObject = GetVisualTreeParent(parentObject);
			} while (parentObject != null);

			return null;
		}

		/// <summary>
		/// This is lazy. Ancestors are yielded nearest first, and the walk stops before the first
		/// object for which funcStop returns true. funcStop is called without a null check.
		/// </summary>
		public static IEnumerable<T> IterateVisualParents<T>(this DependencyObject child,
			Func<DependencyObject, bool>? funcStop) where T : class
		{
			if (child == null)
			{
				yield break;
			}

			DependencyObject? parentObject = child;
			do
			{
				if (funcStop(parentObject))
				{
					break;
				}

				if (parentObject is T castedObject)
				{
					yield return castedObject;
				}

				parentObject = GetVisualTreeParent(parentObject);
			} while (parentObject != null);
		}

		/// <summary>
		///     Analyzes the logical tree in order to find all elements of a given
		///     type that are descendants of the <paramref name="dependencyParent" /> item.
		/// </summary>
		/// <typeparam name="T">The type of the queried items.</typeparam>
		/// <param name="dependencyParent">The root element that marks the source of the search. If the source is already of the requested type, it will not be returned by the function.</param>
		/// <returns>
		///     All child items of a given type known by the logical tree.
		/// </returns>
		public static IEnumerable<T> FindLogicalChildren<T>(this DependencyObject dependencyParent)
			where T : DependencyObject
		{
			//check if the parent is realy existing.
			if (dependencyParent != null)
			{
				//enumrate all items in the logical tree of the parent.
				foreach (object child in LogicalTreeHelper.GetChildren(dependencyParent))
				{
					// Logical children can be plain objects such as strings, and only
					// DependencyObjects are descended into. Results come in depth-first pre-order.
					if (child is DependencyObject dependencyChild)
					{
						//check if the item matches the requested type.
						if (dependencyChild is T logicalChild)
						{
							//if so, return it.
							yield return logicalChild;
						}

						//analyze the logical children of the current child item.
						foreach (T subItem in FindLogicalChildren<T>(dependencyChild))
						{
							//if so, return it.
							yield return subItem;
						}
					}
				}
			}
		}

		/// <summary>
		///     Analyzes the visual tree in order to find all elements of a given
		///     type that are descendants of the <paramref name="dependencyParent" /> item.
		/// </summary>
		/// <typeparam name="T">The type of the queried items.</typeparam>
		/// <param name="dependencyParent">The root element that marks the source of the search. If the source is already of the requested type, it will not be returned by the function.</param>
		/// <returns>
		///     All child items of a given type known by the visual tree.
		/// </returns>
		public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject dependencyParent)
			where T : class
		{
			//check if the parent is realy existing.
			if (dependencyParent != null)
			{
				//enumrate all items in the visual tree of the parent.
				for (int index = 0; index < VisualTreeHelper.GetChildrenCount(dependencyParent); index++)
				{
					// The recursion is lazy. Each level of depth adds a nested iterator, so very
					// deep trees cost one enumerator per level.
					DependencyObject dependencyChild = VisualTreeHelper.GetChild(dependencyParent, index);
					if (dependencyChild != null)
					{
						//check if the item matches the requested type.
						if (dependencyChild is T logicalChild)
						{
							//if so, return it.
							yield return logicalChild;
						}

						//analyze the visual children of the current child item.
						foreach (T subItem in FindVisualChildren<T>(dependencyChild))
						{
							//if so, return it.
							yield return subItem;
						}
					}
				}
			}
		}

		/// <summary>
		///     Analyzes the visual tree in order to find all elements of a given
		///     type that are descendants of the <paramref name="dependencyParent" /> item.
		/// </summary>
		/// <typeparam name="T">The type of the queried items.</typeparam>
		/// <param name="dependencyParent">The root element that marks the source of the search. If the source is already of the requested type, it will not be returned by the function.</param>
		/// <returns>
		///     All child items of a given type known by the visual tree that pass the filter.
		/// </returns>
		public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject dependencyParent,
			Func<DependencyObject, bool> funcFilter) where T : DependencyObject
		{
			//check if the parent is realy existing.
			if (dependencyParent != null)
			{
				//enumrate all items in the visual tree of the parent.
				for (int index = 0; index < VisualTreeHelper.GetChildrenCount(dependencyParent); index++)
				{
					DependencyObject dependencyChild = VisualTreeHelper.GetChild(dependencyParent, index);
					if (dependencyChild != null)
					{
						//check if the item matches the requested type.
						if (funcFilter(dependencyChild) && dependencyChild is T logicalChild)
						{
							//if so, return it.
							yield return logicalChild;
						}

						//analyze the visual children of the current child item.
						foreach (T subItem in FindVisualChildren<T>(dependencyChild, funcFilter))
						{
							//if so, return it.
							yield return subItem;
						}
					}
				}
			}
		}

		/// <summary>
		///     Analyzes the logical tree in order to find the first element of a given
		///     type that is a descendant of the <paramref name="dependencyParent" /> item.
		/// </summary>
		/// <typeparam name="T">The type of the queried logical child.</typeparam>
		/// <param name="dependencyParent">The root element that marks the source of the search. If the source is already of the requested type, it will not be returned by the function.</param>
		/// <returns>
		///     The first control of a given type in the descendants.
		/// </returns>
		public static T? FindFirstLogicalChild<T>(this DependencyObject dependencyParent) where T : DependencyObject
		{
			// Only the direct logical children are checked, not deeper descendants.
			if (dependencyParent == null)
			{
				return null;
			}

			foreach (object child in LogicalTreeHelper.GetChildren(dependencyParent))
			{
				if (child is DependencyObject dependencyChild && dependencyChild is T castedChild)
				{
					return castedChild;
				}
			}

			return null;
		}

		/// <summary>
		///     Analyzes the visual tree in order to find an element of a given
		///     type that is a descendant of the <paramref name="dependencyParent" /> item.
		/// </summary>
		/// <typeparam name="T">The type of the queried visual child.</typeparam>
		/// <param name="dependencyParent">The root element that marks the source of the search. If the source is already of the requested type, it will not be returned by the function.</param>
		/// <returns>
		///     The first control of a given type in the descendants.
		/// </returns>
		public static T? FindVisualChild<T>(this DependencyObject dependencyParent) where T : class
		{
			if (dependencyParent == null)
			{
				return null;
			}

			int count = VisualTreeHelper.GetChildrenCount(dependencyParent);
			// A Popup has no visual children of its own, because its content lives in a separate
			// visual tree. The search continues from popup.Child instead.
			if (count == 0 && dependencyParent is System.Windows.Controls.Primitives.Popup popup)
			{
				if (popup.Child == null)
				{
					return null;
				}

				return popup.Child.FindVisualChild<T>();
			}

			// The search is depth-first, so a match deep in an early branch wins over a shallower
			// match in a later branch.
			for (int index = 0; index < count; index++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(dependencyParent, index);

				if (child is T castedChild)
				{
					return castedChild;
				}

				T? childOfChild = FindVisualChild<T>(child);
				if (childOfChild != null)
				{
					return childOfChild;
				}
			}

			return null;
		}

		/// <summary>
		/// Only the direct visual children are checked.
		/// </summary>
		public static T? FindFirstVisualChild<T>(this DependencyObject dependencyParent) where T : DependencyObject
		{
			if (dependencyParent == null)
			{
				return null;
			}

			int count = VisualTreeHelper.GetChildrenCount(dependencyParent);
			for (int index = 0; index < count; index++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(dependencyParent, index);
				if (child is T castedChild)
				{
					return castedChild;
				}
			}

			return null;
		}

		/// <summary>
		///     Analyzes the visual tree in order to find the first element of a given
		///     type that is a descendant of the <paramref name="dependencyParent" /> item that also has
		///     a <see cref="FrameworkElement.Name" /> set to <paramref name="childName" />.
		/// </summary>
		/// <typeparam name="T">The type of the queried item.</typeparam>
		/// <param name="dependencyParent">The root element that marks the source of the search. If the source is already of the requested type, it will not be returned by the function.</param>
		/// <param name="childName">x:Name or Name of child. </param>
		/// <returns>
		///     The first child item that has the given name, <paramref name="childName" />, and type,
		///     <typeparamref name="T" />.
		/// </returns>
		public static T? FindChild<T>(this DependencyObject dependencyParent, string childName)
			where T : DependencyObject
		{
			if (dependencyParent == null)
			{
				return null;
			}

			T? retValue = null;
			int count = VisualTreeHelper.GetChildrenCount(dependencyParent);
			for (int index = 0; index < count; index++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(dependencyParent, index);
				// The search only descends into children that are not T. A T whose name does not
				// match is skipped, and its subtree is never searched.
				if (!(child is T))
				{
					retValue = FindChild<T>(child, childName);

					if (retValue == null)
					{
						continue;
					}

					break;
				}

				// A null or empty childName matches the first T found, whatever its name.
				if (!string.IsNullOrEmpty(childName))
				{
					if (child is not FrameworkElement frameworkElement || frameworkElement.Name != childName)
					{
						continue;
					}
				}

				retValue = (T)child;
				break;
			}

			return retValue;
		}

		/// <summary>
		/// Visual and Visual3D objects use only the visual parent. Other objects, such as content
		/// elements, use the logical parent.
		/// </summary>
		internal static DependencyObject? GetVisualTreeParent(this DependencyObject source)
		{
			if (source == null)
			{
				return null;
			}

			if (source is Visual || source is Visual3D)
			{
				return VisualTreeHelper.GetParent(source);
			}

			return LogicalTreeHelper.GetParent(source);
		}

		/// <summary>
		/// Falls back to the logical parent when a visual has no visual parent, for example the
		/// root of a popup's content.
		/// </summary>
		internal static DependencyObject? GetAncestorParent(this DependencyObject source)
		{
			if (source == null)
			{
				return null;
			}

			if (source is Visual || source is Visual3D)
			{
				DependencyObject? visual = VisualTreeHelper.GetParent(source);
				if (visual != null)
				{
					return visual;
				}
			}

			return LogicalTreeHelper.GetParent(source);
		}
	}
}
