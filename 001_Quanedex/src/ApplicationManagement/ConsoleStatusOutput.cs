/*
 * Prints TaskStatus progress to the console, one row per target path. On a terminal, a report for
 * a path already shown rewrites that path's row in place and then puts the cursor back. With
 * redirected output, each report becomes a new 80-column line. One lock serializes all reports
 * because cursor moves and the path-to-row table are shared.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace Quanedex.ApplicationManagement
{
	/// <summary>
	/// Erhält einen Ausgabepfad-Handler, der den Fortschritt in der Konsole ausgibt
	/// </summary>
	public class ConsoleStatusOutput : IProgress<TaskStatus>
	{
		private int _lineCount;

		public void Report(TaskStatus value)
		{
			lock (_reportLock)
			{
				if (_isInteractive)
				{
					ReportInteractive(value);
				}
				else
				{
					ReportNoninteractive(value);
				}
			}
		}

		private void ReportNoninteractive(TaskStatus value)
		{
			Print(value);
			Console.WriteLine();
		}
		
		private void ReportInteractive(TaskStatus value)
		{
			var path = value.TargetPath ?? string.Empty;
			if (_pathToLineNumber.TryGetValue(path, out var lineNumber))
			{
				var finalCursorTop = Console.CursorTop;
				// Rows are counted back from the current cursor row. With three tracked paths and
				// an update for path index 0, offset is 2, so the row two above the cursor is
				// blanked and rewritten. A row that has scrolled above the top is clamped to row
				// 0.
				var offset = _lineCount - lineNumber - 1;
				var lineTop = finalCursorTop - offset;
				if (lineTop < 0)
					lineTop = 0;
				Console.SetCursorPosition(0, lineTop);
				Console.Write(new string(' ', Console.WindowWidth - 1));
				Console.SetCursorPosition(0, lineTop);
				Print(value);
				Console.SetCursorPosition(0, finalCursorTop);
			}
			else
			{
				// A path not seen before, including a null path tracked as the empty string, takes
				// the next row index and is printed at the cursor.
				_pathToLineNumber.Add(path, _lineCount++);
				Print(value);
			}
		}

		private void Print(TaskStatus value)
		{
			int width = _isInteractive ? Console.WindowWidth : 80;
			var progressInfo = new StringBuilder();
			if (value.Description != null)
				progressInfo.Append(value.Description);

			if (value.Progress.HasValue)
			{
				if (progressInfo.Length > 0)
					progressInfo.Append(' ');
				progressInfo.Append('(').Append(value.Progress.Value).Append(" %");
				// Byte counts appear only when both completed and total are known, and the rate
				// only together with them.
				if (value.DownloadCompletedBytes.HasValue)
				{
					if (value.DownloadTotalBytes.HasValue)
					{
						progressInfo.Append(", ").AppendSize(value.DownloadCompletedBytes.Value).Append(" von ").AppendSize(value.DownloadTotalBytes.Value);
						if (value.DownloadBytesPerSecond != null)
							progressInfo.Append(", ").AppendSize(value.DownloadBytesPerSecond.Value).Append("/s");
					}
				}
				progressInfo.Append(')');
			}

			if (value.TargetPath == null)
			{
				Console.Write(SetLength(progressInfo.ToString(), width));
				Console.Out.Flush();
				return;
			}
			
			// The path gets a third of the width, then a bar, then the rest; at width 80 that is
			// 26 + 1 + 53 columns.
			var pathWidth = width / 3;
			Console.Write(SetLength(value.TargetPath, pathWidth));
			Console.Write('|');
			Console.Write(SetLength(progressInfo.ToString(), width - pathWidth - 1));
			Console.Out.Flush();
		}

		/// <summary>
		/// Pads or cuts the text to exactly len characters, so "abcdefgh" at len 6 becomes
		/// "abc...".
		/// </summary>
		private static string SetLength(string s, int len)
		{
			if (s.Length <= len)
				return s.PadRight(len);
			else
				return s.Substring(0, len - 3) + "...";
		}

		private readonly Dictionary<string, int> _pathToLineNumber = new Dictionary<string, int>();
		private readonly object _reportLock = new object();
		private readonly bool _isInteractive = !Console.IsOutputRedirected;
	}
}
