using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Documents;
using System.Windows.Media;

namespace RenviLix
{
	/// <summary>
	/// Builds a FormattedText that copies a FlowDocument's per-run formatting, so rich text can be
	/// measured.
	/// </summary>
	public static class FlowDocumentExtensions
	{
		/// <summary>
		/// Yields each Run and Paragraph when its closing tag is reached. Runs therefore come in
		/// document order, and each paragraph comes after its last run. Other elements are skipped.
		/// </summary>
		private static IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc)
		{
			TextPointer position = doc.ContentStart;
			while (position != null && position.CompareTo(doc.ContentEnd) <= 0)
			{
				if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd)
				{
					Run run = position.Parent as Run;
					if (run != null)
					{
						yield return run;
					}
					else
					{
						Paragraph paragraph = position.Parent as Paragraph;
						if (paragraph != null)
						{
							yield return paragraph;
						}
					}
				}
				position = position.GetNextContextPosition(LogicalDirection.Forward);
			}
			yield break;
		}

		/// <summary>
		/// GetText and the loop below walk the same sequence, so each run's offset matches its
		/// place in the text. The document-level font and brush are the base, and each run
		/// overrides its own range. A null doc throws.
		/// </summary>
		public static FormattedText GetFormattedText(this FlowDocument doc, Visual visual)
		{
			bool flag = doc == null;
			if (flag)
			{
				throw new ArgumentNullException("doc");
			}
			string text = FlowDocumentExtensions.GetText(doc);
			FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, doc.FlowDirection, new Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch), doc.FontSize, doc.Foreground, VisualTreeHelper.GetDpi(visual).PixelsPerDip);
			int num = 0;
			IEnumerator<TextElement> enumerator = FlowDocumentExtensions.GetRunsAndParagraphs(doc).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Run run = enumerator.Current as Run;
					bool flag2 = run != null;
					if (flag2)
					{
						int length = run.Text.Length;
						formattedText.SetFontFamily(run.FontFamily, num, length);
						formattedText.SetFontStyle(run.FontStyle, num, length);
						formattedText.SetFontWeight(run.FontWeight, num, length);
						formattedText.SetFontSize(run.FontSize, num, length);
						formattedText.SetForegroundBrush(run.Foreground, num, length);
						formattedText.SetFontStretch(run.FontStretch, num, length);
						formattedText.SetTextDecorations(run.TextDecorations, num, length);
						num += length;
					}
					else
					{
						// A paragraph end stands for the newline that GetText inserted. With "Hi"
						// and "Yo" in two paragraphs, the second run starts at offset 2 +
						// NewLine.Length.
						num += Environment.NewLine.Length;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return formattedText;
		}

		private static string GetText(FlowDocument doc)
		{
			StringBuilder stringBuilder = new StringBuilder();
			IEnumerator<TextElement> enumerator = FlowDocumentExtensions.GetRunsAndParagraphs(doc).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TextElement text = enumerator.Current;
					Run run = text as Run;
					stringBuilder.Append((run != null) ? run.Text : Environment.NewLine);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return stringBuilder.ToString();
		}
	}
}
