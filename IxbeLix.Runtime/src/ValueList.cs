using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Runtime.Engine.Data;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Defines a list of valid values alongside display text for user presentation.
	/// </summary>
	[Serializable]
	public class ValueList : IEnumerable<ValueListItem>, ICollection
	{
		/// <summary>
		/// Parsing happens once, here: the constructor copies the parser's lazy sequence into a
		/// list. Any unexpected-character exception is therefore raised while the ValueList is
		/// being built.
		/// </summary>
		internal static ValueList Parse(string encodedValueListText)
		{
			return new ValueList(ValueList.Parser.Parse(encodedValueListText));
		}
		#region New Overloads
		/// <summary>
		/// Creates a new ValueList from the provided set of values. 
		/// </summary>
		/// <param name="values">An enumeration of values</param>
		/// <returns></returns>
		public static ValueList New(IEnumerable<string> values)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			// Each value becomes a value-only item, so its DisplayText falls back to the value
			// itself.
			var items = values.Select(v => new ValueListItem(v));
			return new ValueList(items);
		}

		internal static ValueList New(IEnumerable<KeyValuePair<string, string>> values)
		{
			var items = values.Select(v => new ValueListItem(v.Key, v.Value));
			return new ValueList(items);
		}

		/// <summary>
		/// Creates a new ValueList from pairs of values and display texts.
		/// </summary>
		/// <param name="values">An enumeration of values</param>
		/// <param name="displayTexts">An enumeration of display texts</param>
		/// <returns></returns>
		public static ValueList New(IEnumerable<string> values, IEnumerable<string> displayTexts)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			if (displayTexts == null)
			{
				throw new ArgumentNullException("displayTexts");
			}
			// Both inputs are read into arrays so that each is enumerated only once and their
			// lengths can be compared before pairing. Zip alone would quietly drop the extra
			// entries of the longer input.
			var valsArray = values.ToArray();
			var textsArray = displayTexts.ToArray();
			if (valsArray.Length != textsArray.Length)
			{
				throw new ArgumentException("Must pass the same number of values and display texts.");
			}
			var items = valsArray.Zip(textsArray, (value, displayText) => new ValueListItem(value, displayText));
			return new ValueList(items);
		}

		/// <summary>
		/// Creates a new ValueList from a series of values, each used as its own display text.
		/// </summary>
		/// <param name="values">A series of string values</param>
		/// <returns></returns>
		public static ValueList New(params string[] values)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}
			// The cast selects the IEnumerable<string> overload rather than calling this params
			// overload again.
			return ValueList.New((IEnumerable<string>)values);
		}
		#endregion

		internal static ValueList New(ValueListDataContainer internalList)
		{
			// A blank or whitespace-only display text is stored as a value-only item. This keeps
			// these items equal to ones parsed from value-only text.
			var items = internalList.Items.Select(item => string.IsNullOrWhiteSpace(item.DisplayText)
				? new ValueListItem(item.Value) : new ValueListItem(item.Value, item.DisplayText));
			return new ValueList(items);
		}

		#region Collection Members

		private readonly List<ValueListItem> _items; 

		/// <summary>
		/// Creates a new ValueList from the provided collection of items, where each item has a value and a
		/// display text. 
		/// </summary>
		/// <param name="items"></param>
		public ValueList(IEnumerable<ValueListItem> items)
		{
			// The items are copied, so later changes to the source sequence do not affect this
			// list.
			_items = items.ToList();
		}

		/// <summary>
		/// Gets a value indicating whether or not the current ValueList instance is composed entirely of value-only
		/// items (ie, none of the items specifies display text independent from it's value)
		/// </summary>
		public bool IsValueOnly
		{
			// An empty list counts as value-only.
			get { return _items.All(item => item.DisplayText == item.Value); }
		}
		#endregion

		#region IEnumerable<ValueListItem> Members

		/// <summary>
		/// Gets an enumerator that covers the entire ValueList
		/// </summary>
		/// <returns></returns>
		public IEnumerator<ValueListItem> GetEnumerator()
		{
			return _items.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		#endregion

		#region Indexer
		/// <summary>
		/// Gets the ValueListItem located at the specified index
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ValueListItem this[int index]
		{
			get
			{
				// Valid indexes run from 0 to Count - 1. Anything outside that range raises
				// IndexOutOfRangeException rather than the ArgumentOutOfRangeException that List
				// would throw.
				if (index < 0 || index > _items.Count - 1)
				{
					throw new IndexOutOfRangeException();
				}
				return this._items[index];
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Determines whether the specified <see cref="IxbeLix.Runtime.ValueList"/> is equal to the current
		/// <see cref="IxbeLix.Runtime.ValueList"/>.
		/// </summary>
		/// <param name="obj">The <see cref="IxbeLix.Runtime.ValueList"/> to compare with the current
		/// <see cref="IxbeLix.Runtime.ValueList"/>.</param>
		/// <returns><c>true</c> if the specified <see cref="IxbeLix.Runtime.ValueList"/> is equal to the current
		/// <see cref="IxbeLix.Runtime.ValueList"/>; otherwise, <c>false</c>.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			var other = obj as ValueList;
			if (other == null)
			{
				return false;
			}
			// Comparing counts first avoids walking the sequences when the lengths differ.
			// SequenceEqual then requires the same items in the same order.
			if (_items.Count != other._items.Count)
			{
				return false;
			}
			return _items.SequenceEqual(other._items);
		}
		/// <summary>
		/// Serves as a hash function for a <see cref="IxbeLix.Runtime.ValueList"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode()
		{
			// XOR ignores order, so lists holding the same items in any order hash alike. Lists
			// that are equal always contain the same items and so always get the same hash. An
			// empty list hashes to 0.
			return _items.Aggregate(0, (accum, item) => accum ^= item.GetHashCode());
		}
		/// <summary>
		/// Gets a string of encoded text representing this value list, which may be 
		/// parsed back to a ValueList object via the ValueList.Parse() method.
		/// </summary>
		/// <returns>A string representation of the current object.</returns>
		public override string ToString()
		{
			if (_items.Count == 0)
			{
				// An empty list encodes as the empty string, which Parse turns back into an empty
				// list.
				return string.Empty;
			}
			return Parser.Encode(_items);
		}
		#endregion

		private static class Parser
		{
			/// <summary>
			/// Each item is written as a quoted value, optionally followed by a colon and a quoted
			/// display text, with items separated by commas. For example, the items ("a") and ("b",
			/// "Bee") encode as "a","b":"Bee".
			/// </summary>
			public static string Encode(IEnumerable<ValueListItem> items)
			{
				var pair = new StringBuilder();
				var first = true;
				foreach (var item in items)
				{
					if (!first)
					{
						pair.Append(",");
					}
					else
					{
						first = false;
					}
					// DisplayText falls back to Value when no distinct text is stored. Such items
					// are therefore written in value-only form and parse back as value-only items.
					if ((item.DisplayText == null) || (item.DisplayText == item.Value))
					{
						pair.Append(EncodeString(item.Value));
					}
					else
					{
						pair.Append(EncodeString(item.Value));
						pair.Append(":");
						pair.Append(EncodeString(item.DisplayText));
					}
				}
				return pair.ToString();
			}
			private static string EncodeString(string literal)
			{
				if (literal == null)
				{
					return "\"\"";
				}
				// Embedded quotes are doubled. For example, He said "hi" becomes "He said ""hi""".
				return "\"" + literal.Replace("\"", "\"\"") + "\"";
			}
			private enum ParseMode
			{
				LookingForValueBeginQuote,
				ReadingValue,
				ReadingValueJustReadQuote,
				LookingForColonOrComma,
				LookingForDisplayTextBeginQuote,
				ReadingDisplayText,
				ReadingDisplayTextJustReadQuote,
				LookingForComma,
			}
			/// <summary>
			/// This is a character-by-character state machine that yields items lazily, one per
			/// comma and one more at the end. Whitespace outside quotes is ignored. A
			/// non-whitespace character in an unexpected place throws, reporting its zero-based
			/// position.
			/// </summary>
			public static IEnumerable<ValueListItem> Parse(string encodedValueListText)
			{
				ParseMode parseMode = ParseMode.LookingForValueBeginQuote;
				string tempValue = null;
				string tempDisplayText = null;
				// The position starts at -1 so that the first character reported is at position 0.
				int pos = -1;
				foreach (char a in encodedValueListText)
				{
					pos++;
					switch (parseMode)
					{
						case ParseMode.LookingForValueBeginQuote:
							if (a == '"')
							{	// start of new value
								// Setting an empty string rather than null marks that a value has
								// started. This lets the end-of-input step yield "" for a quoted
								// empty value.
								tempValue = "";
								parseMode = ParseMode.ReadingValue;
							}
							else if (!char.IsWhiteSpace(a))
							{
								throw IntegrationExceptionFactory.SDKUnexpectedCharacter(a.ToString(), pos.ToString());
							}
							break;
						case ParseMode.ReadingValue:    // next chars should be value up until the next quote
							if (a == '"')
							{	// might be end of value (or start of escaped quote)
								parseMode = ParseMode.ReadingValueJustReadQuote;
							}
							else
							{	// collecting value
								tempValue += a;
							}
							break;
						case ParseMode.ReadingValueJustReadQuote:
							// A doubled quote inside a value stands for one literal quote,
							// matching EncodeString.
							if (a == '"')
							{	// escaped quote
								tempValue += a;
								parseMode = ParseMode.ReadingValue;
							}
							else if (a == ':')
							{	// looking for display text
								parseMode = ParseMode.LookingForDisplayTextBeginQuote;
							}
							else if (a == ',')
							{	// comma, but no display text (so yield the value-only item)
								var theItemWithValueOnly = new ValueListItem(tempValue);
								yield return theItemWithValueOnly;
								tempValue = null;
								tempDisplayText = null;
								parseMode = ParseMode.LookingForValueBeginQuote;
							}
							else
							{	// skip any other character and look for a colon or comma
								parseMode = ParseMode.LookingForColonOrComma;
							}
							break;
						case ParseMode.LookingForColonOrComma:
							if (a == ':')
							{	// looking for display text
								parseMode = ParseMode.LookingForDisplayTextBeginQuote;
							}
							else if (a == ',')
							{	// comma, but no display text (so yield the value-only item)
								var theItemWithValueOnly = new ValueListItem(tempValue);
								yield return theItemWithValueOnly;
								tempValue = null;
								tempDisplayText = null;
								parseMode = ParseMode.LookingForValueBeginQuote;
							}
							else if (!char.IsWhiteSpace(a))
							{	// it's unexpected only if it's not whitespace
								throw IntegrationExceptionFactory.SDKUnexpectedCharacter(a.ToString(), pos.ToString());
							}
							break;
						case ParseMode.LookingForDisplayTextBeginQuote:
							if (a == '"')
							{	// found begin quote for display text
								tempDisplayText = "";
								parseMode = ParseMode.ReadingDisplayText;
							}
							else if (!char.IsWhiteSpace(a))
							{	// it's unexpected only if it's not whitespace
								throw IntegrationExceptionFactory.SDKUnexpectedCharacter(a.ToString(), pos.ToString());
							}
							break;
						case ParseMode.ReadingDisplayText:
							if (a == '"')
							{	// might be end of display text (or start of escaped quote)
								parseMode = ParseMode.ReadingDisplayTextJustReadQuote;
							}
							else
							{	// collecting display text
								tempDisplayText += a;
							}
							break;
						case ParseMode.ReadingDisplayTextJustReadQuote:
							if (a == '"')
							{	// it's an escaped quote; keep going
								tempDisplayText += a;
								parseMode = ParseMode.ReadingDisplayText;
							}
							else if (a == ',')
							{	// comma; we have display text.
								var theItem = new ValueListItem(tempValue, tempDisplayText);
								yield return theItem;
								tempValue = null;
								tempDisplayText = null;
								parseMode = ParseMode.LookingForValueBeginQuote;
							}
							else
							{	// skip any other character and look for a comma
								parseMode = ParseMode.LookingForComma;
							}
							break;
						case ParseMode.LookingForComma:
							if (a == ',')
							{	// comma; we have display text.
								var theItem = new ValueListItem(tempValue, tempDisplayText);
								yield return theItem;
								tempValue = null;
								tempDisplayText = null;
								parseMode = ParseMode.LookingForValueBeginQuote;
							}
							else if (!char.IsWhiteSpace(a))
							{	// it's unexpected only if it's not whitespace being ignored before comma
								throw IntegrationExceptionFactory.SDKUnexpectedCharacter(a.ToString(), pos.ToString());
							}
							break;
						default:
							break;
					}
				}
				// Text without a trailing comma still yields its final item. If a display text was
				// started, the item keeps it; otherwise, if a value was started, a value-only item
				// is yielded. Empty or all-whitespace input yields nothing.
				if (tempDisplayText != null)
				{
					var lastItem = new ValueListItem(tempValue, tempDisplayText);
					yield return lastItem;
				}
				else if (tempValue != null)
				{
					var fianllyTheOddLonelyValue = new ValueListItem(tempValue);
					yield return fianllyTheOddLonelyValue;
				}
			}
		}
		#region ICollection Members
		void ICollection.CopyTo(Array array, int index)
		{
			ValueListItem[] tempArray = _items.ToArray();
			// The items are copied starting at the caller's index. The caller's array must have
			// room for Count elements from that point.
			Array.Copy(tempArray, 0, array, index, tempArray.Length);
		}
		/// <summary>
		/// Returns the number of ValueListItems that are present in this collection
		/// </summary>
		public int Count
		{
			get
			{
				return _items.Count;
			}
		}
		object ICollection.SyncRoot
		{
			get
			{
				// The list itself serves as the lock object, and the collection reports itself as
				// unsynchronized.
				return this;
			}
		}
		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}
		#endregion
	}

	/// <summary>
	/// Represents an item within a value list, which contains both a value and a display text.
	/// </summary>
	[Serializable]
	public class ValueListItem
	{
		/// <summary>
		/// The backing value for the DisplayText property.
		/// </summary>
		readonly string _displayText;

		/// <summary>
		/// Creates an instance of ValueListItem that has a value-only representation (no separate display text).
		/// </summary>
		/// <param name="value">The value for which to create the item</param>
		internal ValueListItem(string value)
		{
			this.Value = value;
			_displayText = null;
		}

		/// <summary>
		/// Creates an instance of ValueListItem that has a separate value and display text.
		/// </summary>
		/// <param name="value">The value for which to create the item.</param>
		/// <param name="displayText">The display text to use when representing this item to users.</param>
		internal ValueListItem(string value, string displayText)
		{
			this.Value = value;
			this._displayText = displayText;
		}

		/// <summary>
		/// Gets the actual value of this Value List Item
		/// </summary>
		public string Value { get; private set; }

		/// <summary>
		/// Gets the text intended for user display.
		/// </summary>
		public string DisplayText
		{
			get
			{
				// A null, empty or whitespace display text falls back to Value.
				if (!string.IsNullOrWhiteSpace(_displayText)) { return _displayText; }
				return this.Value;
			}
		}

		#region Overrides
		/// <summary>
		/// Determines whether the specified <see cref="IxbeLix.Runtime.ValueListItem"/> is equal to the current
		/// <see cref="IxbeLix.Runtime.ValueListItem"/>.
		/// </summary>
		/// <param name="obj">The <see cref="IxbeLix.Runtime.ValueListItem"/> to compare with the current
		/// <see cref="IxbeLix.Runtime.ValueListItem"/>.</param>
		/// <returns><c>true</c> if the specified <see cref="IxbeLix.Runtime.ValueListItem"/> is equal to the current
		/// <see cref="IxbeLix.Runtime.ValueListItem"/>; otherwise, <c>false</c>.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			var other = obj as ValueListItem;
			if (other == null)
			{
				return false;
			}
			// The comparison uses the stored display text, not the DisplayText property. So an
			// item with a whitespace display text is not equal to a value-only item with the same
			// value.
			return this.Value == other.Value && this._displayText == other._displayText;
		}
		/// <summary>
		/// Serves as a hash function for a <see cref="IxbeLix.Runtime.ValueListItem"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode()
		{
			var result = this.Value.GetHashCode();
			// A blank display text adds nothing to the hash.
			if (!string.IsNullOrWhiteSpace(this._displayText)) { result ^= this._displayText.GetHashCode(); };
			return result;
		}
		#endregion
	}

}
