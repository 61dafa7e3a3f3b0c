/*
 * Renders a WPF FlowDocument into one FormattedText. GetText flattens the document into run text
 * in order, with a newline at each paragraph end. GetFormattedText walks the same sequence again
 * and applies each run's font, size, brush and decorations to its character range. Both depend on
 * GetRunsAndParagraphs yielding elements in the same order so that the offsets line up with the
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Documents;
using System.Windows.Media;

namespace RenviLix
{
	public static class FlowDocumentExtensions
	{
		/// <summary>
		/// Steps through the document's context positions and, wherever the next symbol closes an
		/// element, yields that element if it is a Run or Paragraph. Spans, line breaks and other
		/// elements add nothing themselves, but runs inside them are still yielded, and each
		/// paragraph comes after its own runs.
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

		public static FormattedText GetFormattedText(this FlowDocument doc, Visual visual)
		{
			if (doc == null)
			{
				throw new ArgumentNullException("doc");
			}
			string text = FlowDocumentExtensions.GetText(doc);
			FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, doc.FlowDirection, new Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch), doc.FontSize, doc.Foreground, VisualTreeHelper.GetDpi(visual).PixelsPerDip);
			int offset = 0;
			IEnumerator<TextElement> enumerator = FlowDocumentExtensions.GetRunsAndParagraphs(doc).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Run run = enumerator.Current as Run;
					if (run != null)
					{
						// The run's formatting overrides the document-wide defaults given to the
						// constructor, for exactly the characters that GetText took from this run.
						int length = run.Text.Length;
						formattedText.SetFontFamily(run.FontFamily, offset, length);
						formattedText.SetFontStyle(run.FontStyle, offset, length);
						formattedText.SetFontWeight(run.FontWeight, offset, length);
						formattedText.SetFontSize(run.FontSize, offset, length);
						formattedText.SetForegroundBrush(run.Foreground, offset, length);
						formattedText.SetFontStretch(run.FontStretch, offset, length);
						formattedText.SetTextDecorations(run.TextDecorations, offset, length);
						offset += length;
					}
					else
					{
						// A paragraph end occupies Environment.NewLine in the text, so the offset
						// advances by its length; with two paragraphs holding "Hi" and "Yo", the
						// second run starts at offset 4.
						offset += Environment.NewLine.Length;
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
					Run run = enumerator.Current as Run;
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
