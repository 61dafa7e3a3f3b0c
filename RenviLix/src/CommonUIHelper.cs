/*
 * Collects a WPF element's visual-tree ancestors of type T by recursing upward, nearest first; if
 * a step throws, the error is logged and the matches found so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RenviLix
{
	internal class CommonUIHelper
	{
		public static List<DependencyObject> FindAllParent<T>(DependencyObject element)
		{
			List<DependencyObject> list = new List<DependencyObject>();
			try
			{
				DependencyObject parent = VisualTreeHelper.GetParent(element);
				if (parent != null)
				{
					if (parent is T)
					{
						list.Add(parent);
					}
					list.AddRange(CommonUIHelper.FindAllParent<T>(parent));
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
			}
			return list;
		}
	}
}
