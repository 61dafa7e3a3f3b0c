/*
 * Small numeric helpers: clamping, inclusive random integers from one shared Random, a random
 * true/false pattern with a guaranteed minimum of trues, and a random position inside a screen.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace RenviLix
{
	public static class MathExtension
	{
		public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
		{
			bool isBelowMin = val.CompareTo(min) < 0;
			T result;
			if (isBelowMin)
			{
				result = min;
			}
			else
			{
				bool isAboveMax = val.CompareTo(max) > 0;
				if (isAboveMax)
				{
					result = max;
				}
				else
				{
					result = val;
				}
			}
			return result;
		}

		/// <summary>
		/// The upper bound is made inclusive by passing endValue + 1, so GetRandomValue(1, 100) can
		/// return 100.
		/// </summary>
		public static int GetRandomValue(this int startValue, int endValue)
		{
			bool isRandomUnset = randomNumber == null;
			if (isRandomUnset)
			{
				randomNumber = new Random();
			}
			return randomNumber.Next(startValue, endValue + 1);
		}

		/// <summary>
		/// Returns totalCount values with at least desireCount trues, after capping desireCount at
		/// totalCount. While free slots exceed the trues still owed, each slot is a draw that is
		/// true for 51 of its 100 values; once the two are equal, the rest are forced true. For
		/// example, asking for 2 of 4 after two false draws forces the last two true.
		/// </summary>
		public static List<bool> GenerateRandomBoolList(int desireCount, int totalCount)
		{
			List<bool> list = new List<bool>();
			try
			{
				bool isDesireOverTotal = desireCount > totalCount;
				if (isDesireOverTotal)
				{
					desireCount = totalCount;
				}
				int trueCount = 0;
				for (int i = 1; i <= totalCount; i++)
				{
					bool hasSpareSlots = totalCount - list.Count > desireCount - trueCount;
					if (hasSpareSlots)
					{
						bool isTrueDrawn = GetRandomValue(1, 100) >= 50;
						if (isTrueDrawn)
						{
							list.Add(true);
							trueCount++;
						}
						else
						{
							list.Add(false);
						}
					}
					else
					{
						list.Add(true);
						trueCount++;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
			}
			return list;
		}

		/// <summary>
		/// Picks a top-left point so that an item of the given size lies inside the screen
		/// rectangle. The size must fit, or Random.Next throws on the reversed bounds.
		/// </summary>
		public static Point GetRandomPosition(Size size, MainWindowViewModel.ScreenInfo screen)
		{
			Rect screenRectFromScreenInfo = DpiHelper.GetScreenRectFromScreenInfo(screen);
			int x = GetRandomValue((int)screenRectFromScreenInfo.Left, (int)(screenRectFromScreenInfo.Right - size.Width));
			int y = GetRandomValue((int)screenRectFromScreenInfo.Top, (int)(screenRectFromScreenInfo.Bottom - size.Height));
			return new Point(x, y);
		}

		private static Random randomNumber;
	}
}
