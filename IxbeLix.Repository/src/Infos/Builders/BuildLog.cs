/*
 * Keeps build log lines in a list that is read back as an array snapshot or joined with newlines;
 * text can also be added onto the last line.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos.Builders
{
	internal class BuildLog
	{
		private List<string> _items = new List<string>();

		public IEnumerable<string> Items { get { return _items.ToArray(); } }

		/// <summary>
		/// On an empty log the text becomes the first line, so appending never fails.
		/// </summary>
		public void AppendToPreviousLine(string text)
		{
			if (_items.Count == 0)
			{
				_items.Add(text);
			}
			else
			{
				_items[_items.Count - 1] += text;
			}
		}

		public void WriteLine(string text)
		{
			_items.Add(text);
		}

		public override string ToString()
		{
			return string.Join(System.Environment.NewLine, _items);
		}
	}
}
