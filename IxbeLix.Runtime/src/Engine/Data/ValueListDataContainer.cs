/*
 * Holds value/display-text items and answers membership and display lookups on them. FromRowset
 * converts query rows to strings and leaves construction to the session's ad hoc value list. The
 * nested Expressions class supplies expression-tree calls to ContainsValue and Lookup for compiled
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Data
{
	internal sealed class ValueListDataContainer : IDataContainer, IEquatable<ValueListDataContainer>
	{
		private readonly IInfo _info;
		private readonly ValueListItemInternal[] _items;

		#region Members

		public static ValueListDataContainer FromRowset(RuleSessionDataProvider dataSession, IInfo info, IEnumerable<ValueAccessor> rows, string valueColumnName, string displayColumnName)
		{
			// Without a display column only the value column is read; with one, each row yields a
			// (value, display) pair. Null cells become null strings and any other cell is
			// converted with ToString. Select is deferred, so rows are read only when the session
			// enumerates them.
			if (string.IsNullOrEmpty(displayColumnName))
			{
				var rawValues = rows.Select(row =>
				{
					var valueObj = row[valueColumnName];
					
					return (valueObj == null ? null : valueObj.ToString());
				});

				return dataSession.GetAdhocValueList(info, rawValues);
			}
            else
            {
                var values = rows.Select(row =>
                {
                    var valueObj = row[valueColumnName];
                    var displayObj = row[displayColumnName];

                    var value = (valueObj == null ? null : valueObj.ToString());
                    var display = (displayObj == null ? null : displayObj.ToString());

                    return new Tuple<string, string>(value, display);
                });

                return dataSession.GetAdhocValueList(info, values);
            }
		}

		#endregion

		#region Constructors

		public ValueListDataContainer(IInfo info, ValueListItemInternal[] items)
		{
			// Each container gets a fresh identifier, so two containers with equal items still
			// have different ids.
			DataContainerId = Guid.NewGuid();
			_info = info;
			_items = items;
		}

		#endregion

		#region IValueListDataContainer Members

		public IEnumerable<ValueListItemInternal> Items
		{
			get { return _items; }
		}
		
	    public string Lookup(string value, string defaultValue)
		{
			// Matches with StringCompare.AreEqual with its flag set, whereas ContainsValue uses
			// plain ==. Example: with items ("A","Alpha") and ("B",""), Lookup("A","?") returns
			// "Alpha", Lookup("B","?") returns "B" because its display text is blank, and
			// Lookup("C","?") returns "?".
			var valueInfo = _items.FirstOrDefault(i => StringCompare.AreEqual(value, i.Value, true));
			if (valueInfo == null)
			{
				return defaultValue;
			}
			else if (string.IsNullOrWhiteSpace(valueInfo.DisplayText))
			{
				return valueInfo.Value;
			}

			return valueInfo.DisplayText;
		}

		public bool ContainsValue(string value)
		{
			return _items.Any(item => item.Value == value);
		}

		#endregion

		#region IDataContainer Members

		public IInfo Info
		{
			get { return _info; }
		}

		public Guid DataContainerId
		{
			get;
			private set;
		}

		#endregion

		#region Object Methods

		public override string ToString()
		{
			return ValueList.New(this).ToString();
		}

		#endregion

		#region IEquatable Methods

		public bool Equals(ValueListDataContainer other)
		{
			// Compares only the items, in order, through each item's Equals; the info and the
			// container id play no part.
			return Items.SequenceEqual(other.Items);
		}

		#endregion

        #region Expressions

	    public static class Expressions
	    {
	        private static readonly MethodInfo _containsValueMethodInfo;
	        private static readonly MethodInfo _lookupMethodInfo;

	        static Expressions()
	        {
	            // This container exists only so the instance MethodInfos can be taken from
	            // delegates; the constructor just stores its arguments, so null info and items are
	            // accepted.
	            var container = new ValueListDataContainer(null, null);
                _containsValueMethodInfo = new Func<string, bool>(container.ContainsValue).Method;
                _lookupMethodInfo = new Func<string, string, string>(container.Lookup).Method;
	        }
			
	        public static Expression ContainsValue(Expression container, Expression value)
	        {
	            return ExpressionFactory.Call(container, _containsValueMethodInfo, value);
	        }

	        public static Expression Lookup(Expression container, Expression value, Expression defaultValue)
	        {
                return ExpressionFactory.Call(container, _lookupMethodInfo, value, defaultValue);
	        }
	    }

        #endregion

        #region IDataContainer Members

        public string Name
		{
            get
            {
                // Info that is not an IValueListInfo has no name, so a fixed placeholder is
                // returned.
                return (_info is IValueListInfo) ? ((IValueListInfo)_info).Name : "<Dynamic ValueList>";
            }
		}

		#endregion
	}

	internal sealed class ValueListItemInternal : IEquatable<ValueListItemInternal>
	{
		#region Constructors

		/// <summary>
		/// With one argument the value doubles as the display text, so ToString prints only the
		/// quoted value.
		/// </summary>
		public ValueListItemInternal(string value)
			: this(value, value)
		{
		}

		public ValueListItemInternal(string value, string displayText)
		{
			Value = value;
			DisplayText = displayText;
		}

		#endregion

		#region Members

		public string Value { get; private set; }
		public string DisplayText { get; private set; }

		#endregion

		#region Object Members

		public override string ToString()
		{
			// Example: ("A","Alpha") prints as two quoted literals joined by a colon, while
			// ("A","A") or a null display text prints only the quoted value.
			return (DisplayText != null && !string.Equals(Value, DisplayText)) ?
				string.Format("{0}:{1}", EvalInfo.QuoteLiteral(Value), EvalInfo.QuoteLiteral(DisplayText)) :
				EvalInfo.QuoteLiteral(Value);
		}

		#endregion

		#region IEquatable Members

		public bool Equals(ValueListItemInternal other)
		{ 
			return StringCompare.AreEqual(Value, other.Value, true) && StringCompare.AreEqual(DisplayText, other.DisplayText, true);
		}

		#endregion
	}
}
