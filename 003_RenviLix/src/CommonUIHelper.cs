using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RenviLix
{
	internal class CommonUIHelper
	{
		/// <summary>
		/// Collects every visual ancestor of type T, nearest first, and returns an empty list for a
		/// root element. Errors are logged, not thrown.
		/// </summary>
		public static List<DependencyObject> FindAllParent<T>(DependencyObject element)
		{
			List<DependencyObject> list = new List<DependencyObject>();
			try
			{
				DependencyObject parent = VisualTreeHelper.GetParent(element);
				bool flag = parent != null;
				if (flag)
				{
					bool flag2 = parent is T;
					if (flag2)
					{
						list.Add(parent);
					}
					list.AddRange(CommonUIHelper.FindAllParent<T>(parent));
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(1, "Error : {0}", new object[]
				{
					ex.ToString()
				});
			}
			return list;
		}
	}
}
