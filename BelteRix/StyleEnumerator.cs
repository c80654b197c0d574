/*
 * Walks a StylesBase array by index. The cursor starts before the first element, and MoveNext
 * advances it until it reaches the array length. Current throws InvalidOperationException before
 * the first MoveNext or after the end. StyleEventArgs carries a style key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelteRix
{
	public class StyleEnumerator : IEnumerator<StylesBase>
	{
		private StylesBase[] styleArr;
		private int Cursor;

		public StylesBase Current => CurrentStyle;
		private StylesBase CurrentStyle
		{
			get
			{
				if (Cursor < 0 || Cursor == styleArr.Length)
				{
					throw new InvalidOperationException();
				}

				return styleArr[Cursor];
			}
		}
		object IEnumerator.Current => CurrentStyle;

		public StyleEnumerator(StylesBase[] styleArr)
		{
			this.styleArr = styleArr;
			Cursor = -1;
		}

		public bool MoveNext()
		{
			if (Cursor < styleArr.Length)
			{
				Cursor++;
			}
			// Once the cursor is at the end, further calls leave it at Length and keep returning
			// false.
			return Cursor != styleArr.Length;
		}

		public void Reset()
		{
			Cursor = -1;
		}

		#region IDisposable Support
		private bool disposedValue;

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}

	public class StyleEventArgs : EventArgs
	{
		public string StyleKey { get; }

		public StyleEventArgs(string styleKey)
		{
			this.StyleKey = styleKey;
		}
	}
}
