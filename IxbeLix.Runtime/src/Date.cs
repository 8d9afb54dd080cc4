namespace IxbeLix.Runtime
{
	using System;
	using System.Globalization;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Runtime.Serialization;

	/// <summary>
	/// Represents a semantic date value.
	/// </summary>
	/// <remarks>
	/// 	<para>Use this class instead of null to represent an empty date.  Empty date values are serializable to XML and may be stored.</para>
	/// 	<para>The normal .NET semantics for comparison apply.</para>
	/// 	<para>
	/// This type is essentially a wrapper around <see cref="DateTime" /> and<see cref="TimeSpan" /> which treat the time portion of any
	/// instances as meaningless (HH:MM:SS.s.== 00:00:00.0).</para>
	/// </remarks>
	/// <example>
	/// <code language="c#">
	/// using System;
	/// using IxbeLix.Runtime;
	/// using IxbeLix.Repository;
	/// 
	/// class SampleApp
	/// {
	/// static void Main(string[] args)
	/// {
	/// Debug.Assert(Date.MinValue != Date.MaxValue);
	/// 
	/// Date date = new Date(
	/// 2010,
	/// 07,
	/// 13);
	/// 
	/// // time portion is midnight
	/// Debug.Assert(date.ToDateTime() == new DateTime(2010, 07, 13, 0, 0, 0, 0, DateTimeKind.Local));
	/// 
	/// Debug.Assert(date.Year == 2010);
	/// Debug.Assert(date.Month == 7);
	/// Debug.Assert(date.Day == 13);
	/// 
	/// TimeSpan deltaDays = date.AddDays(5) - date;
	/// Debug.Assert(deltaDays.TotalDays == 5);
	/// 
	/// TimeSpan deltaSame = (date - date);
	/// Debug.Assert(deltaSame.TotalDays == 0);
	/// 
	/// Date subtractDays = (date - TimeSpan.FromDays(5));
	/// Debug.Assert(subtractDays == date.AddDays(-5));
	/// Debug.Assert(subtractDays != Date.MinValue);
	/// Debug.Assert(subtractDays != Date.MaxValue);
	/// 
	/// Date addDays = (date + TimeSpan.FromDays(5));
	/// Debug.Assert(addDays == date.AddDays(5));
	/// Debug.Assert(addDays != Date.MinValue);
	/// Debug.Assert(addDays != Date.MaxValue);
	/// 
	/// Date addSeconds = (date + TimeSpan.FromSeconds(5));
	/// Debug.Assert(addSeconds == date);
	/// Debug.Assert(addSeconds != Date.MinValue);
	/// Debug.Assert(addSeconds != Date.MaxValue);
	/// 
	/// Date subtractSeconds = (date - TimeSpan.FromSeconds(5));
	/// Debug.Assert(subtractSeconds == date);
	/// Debug.Assert(subtractSeconds != Date.MinValue);
	/// Debug.Assert(subtractSeconds != Date.MaxValue);
	/// 
	/// Date t1 = new Date(
	/// 2010, 
	/// 07,
	/// 14);
	/// Debug.Assert(t1 != date);
	/// Debug.Assert(t1 > date);
	/// Debug.Assert(t1 != Date.MinValue);
	/// Debug.Assert(t1 != Date.MaxValue);
	/// 
	/// Date t2 = new Date(
	/// 2010,
	/// 07,
	/// 12);
	/// Debug.Assert(t2 != date);
	/// Debug.Assert(t2 < date);
	/// Debug.Assert(t2 != Date.MinValue);
	/// Debug.Assert(t2 != Date.MaxValue);
	/// 
	/// }
	/// }
	/// </code>
	/// </example>
	[Serializable]
	[global::System.Reflection.Obfuscation(ApplyToMembers = true)]
	[StructLayout(LayoutKind.Auto)]
	internal struct Date : IComparable, IFormattable, IComparable<Date>, IEquatable<Date>, IConvertible, ISerializable
	{
		#region fields
		/// <summary>
		/// Every constructor except the serialization and calendar ones sets a midnight value; the
		/// private DateTime constructor truncates with .Date.
		/// </summary>
		private readonly DateTime _innerDateTime;

		#endregion
		#region conversion

        /// <summary>
        /// Reports Object because Date has no TypeCode of its own; only DateTime, string, object
        /// and Date conversions succeed.
        /// </summary>
        TypeCode IConvertible.GetTypeCode() => TypeCode.Object;

        bool IConvertible.ToBoolean(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "Boolean");

        byte IConvertible.ToByte(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "Byte");

        char IConvertible.ToChar(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "Char");

        public DateTime ToDateTime(IFormatProvider provider) => _innerDateTime;

        public DateTime ToDateTime() => _innerDateTime;

        decimal IConvertible.ToDecimal(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "Decimal");

        double IConvertible.ToDouble(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "Double");

        short IConvertible.ToInt16(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "Int16");

        int IConvertible.ToInt32(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "Int32");

        long IConvertible.ToInt64(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "Int64");

        sbyte IConvertible.ToSByte(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "SByte");

        float IConvertible.ToSingle(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "Single");

        public string ToString(IFormatProvider provider) => _innerDateTime.ToString(provider);

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType == null)
            {
                throw new ArgumentNullException(nameof(conversionType));
            }

            // Returns the same boxed value for Date or object, and the inner DateTime for
            // DateTime; any other target throws.
            if (conversionType == this.GetType())
            {
                return this;
            }

            if (conversionType == typeof(string))
            {
                return ((IConvertible)this).ToString(provider);
            }

            if (conversionType == typeof(DateTime))
            {
                return _innerDateTime;
            }

            if (conversionType == typeof(object))
            {
                return this;
            }

            throw EngineExceptionFactory.UtilInvalidCastFromXToY(
                nameof ( Date ), 
                conversionType.Name);
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "UInt16");

        uint IConvertible.ToUInt32(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "UInt32");

        ulong IConvertible.ToUInt64(IFormatProvider provider) => throw EngineExceptionFactory.UtilInvalidCastFromXToY(nameof(Date), "UInt64"); 
        #endregion
        #region construction

        /// <summary>
        /// The minimum valid date value.  This value represents 1/1/0001 12:00:00 AM
        /// </summary>
        public static readonly Date MinValue;

		/// <summary>
		/// The maximum valid date value.  This value represents 12/31/9999 12:00:00 AM
		/// </summary>
		public static readonly Date MaxValue;

		/// <summary>
		/// Kind is Unspecified for both bounds, and equality compares only the DateTime value, so
		/// Kind does not affect comparisons.
		/// </summary>
		static Date()
		{
			MinValue = new Date(1, 1, 1, DateTimeKind.Unspecified);
			MaxValue = new Date(9999, 12, 31, DateTimeKind.Unspecified);
		}

		/// <summary>
		/// Drops any time of day, e.g. 2010-07-13 15:30 becomes 2010-07-13 00:00, which keeps the
		/// date-only rule.
		/// </summary>
		private Date(DateTime dateTime)
		{
			_innerDateTime = dateTime.Date;
        }

		/// <summary>
		/// Rebuilds the inner value through DateTime's non-public serialization constructor,
		/// reading the data that GetObjectData wrote.
		/// </summary>
		private Date(SerializationInfo info, StreamingContext context)
		{
            _innerDateTime = (DateTime)
                Activator.CreateInstance(typeof(DateTime),
                    BindingFlags.Instance | BindingFlags.NonPublic, 
                    null, 
                    new object[] { info, context }, 
                    CultureInfo.CurrentCulture)
                ;
		}

		/// <summary>
		/// Public convenience ctor which calls through to internal DateTime constructor.
		/// </summary>
		/// <param name="year"></param>
		/// <param name="month"></param>
		/// <param name="day"></param>
		public Date(int year, int month, int day)
		{
			// Leaves Kind Unspecified; out-of-range parts throw ArgumentOutOfRangeException from
			// DateTime.
			_innerDateTime = new DateTime(year, month, day);
		}

		/// <summary>
		/// Public convenience ctor which calls through to internal DateTime constructor.
		/// </summary>
		/// <param name="year"></param>
		/// <param name="month"></param>
		/// <param name="day"></param>
		/// <param name="kind"></param>
		public Date(int year, int month, int day, DateTimeKind kind)
		{
			_innerDateTime = new DateTime(year, month, day, 0, 0, 0, kind);
		}

		/// <summary>
		/// Public convenience ctor which calls through to internal DateTime constructor.
		/// </summary>
		/// <param name="year"></param>
		/// <param name="month"></param>
		/// <param name="day"></param>
		/// <param name="calendar"></param>
		public Date(int year, int month, int day, Calendar calendar)
		{
			_innerDateTime = new DateTime(year, month, day, calendar);
		}

		/// <summary>
		/// Public convenience ctor which calls through to internal DateTime constructor.
		/// </summary>
		/// <param name="year"></param>
		/// <param name="month"></param>
		/// <param name="day"></param>
		/// <param name="calendar"></param>
		/// <param name="kind"></param>
		public Date(int year, int month, int day, Calendar calendar, DateTimeKind kind)
		{
			_innerDateTime = new DateTime(year, month, day, 0, 0, 0, 0, calendar, kind);
		}
		#endregion
		#region instance properties

		/// <summary>
		/// Gets the day of the month represented by this instance.
		/// </summary>
		/// <returns>The day component, expressed as a value between 1 and 31.</returns>
		public int Day => _innerDateTime.Day;

        /// <summary>
		/// Gets the month component of the date represented by this instance.
		/// </summary>
		/// <returns>The month component, expressed as a value between 1 and 12.</returns>
		public int Month => _innerDateTime.Month;

        /// <summary>
		/// Gets the year component of the date represented by this instance.
		/// </summary>
		/// <returns>The year, between 1 and 9999.</returns>
		public int Year => _innerDateTime.Year;

        /// <summary>
		/// Gets the day of the week represented by this instance.
		/// </summary>
		/// <returns>An enumerated constant that indicates the day of the week of this &lt;see cref="T:System.DateTime" /&gt; value.</returns>
		public DayOfWeek DayOfWeek => _innerDateTime.DayOfWeek;

        /// <summary>
		/// Gets the day of the year represented by this instance.
		/// </summary>
		/// <returns>The day of the year, expressed as a value between 1 and 366.</returns>
		public int DayOfYear => _innerDateTime.DayOfYear;

        /// <summary>
		/// Gets a value that indicates whether the time represented by this instance is based on local time, Coordinated Universal Time (UTC), or neither.
		/// </summary>
		public DateTimeKind Kind => _innerDateTime.Kind;

        /// <summary>
        /// Now, UtcNow and Today all truncate to midnight; Today is the same as Now, the local
        /// date.
        /// </summary>
        public static Date Now => FromDateTime(DateTime.Now);

        public static Date UtcNow => FromDateTime(DateTime.UtcNow);

        /// <summary>
		/// Gets the number of ticks that represent the date and time of this instance.
		/// </summary>
		/// <returns>A signed number representing the number of ticks that represent the date and time of this instance.</returns>
		public long Ticks => _innerDateTime.Ticks; 
        #endregion
        #region static properties

        public static Date Today => Now; 
        #endregion
        #region operators

        public static Date operator +(Date date, TimeSpan value) => date.Add(value);

        public static Date operator -(Date date, TimeSpan value) => date.Subtract(value);

        public static TimeSpan operator -(Date d1, Date d2) => d1.Subtract(d2);

        /// <summary>
        /// Compares ticks only, ignoring Kind, so a Local and an Unspecified Date on the same day
        /// are equal.
        /// </summary>
        public static bool operator ==(Date d1, Date d2) => d1._innerDateTime == d2._innerDateTime;

        public static bool operator !=(Date d1, Date d2) => d1._innerDateTime != d2._innerDateTime;

        public static bool operator <(Date t1, Date t2) => t1._innerDateTime < t2._innerDateTime;

        public static bool operator <=(Date t1, Date t2) => t1._innerDateTime <= t2._innerDateTime;

        public static bool operator >(Date t1, Date t2) => t1._innerDateTime > t2._innerDateTime;

        public static bool operator >=(Date t1, Date t2) => t1._innerDateTime >= t2._innerDateTime;
        #endregion
        #region conversion
        public static explicit operator DateTime(Date value) => value._innerDateTime;

        public static explicit operator Date(DateTime value) => new Date(value);

        public static Date FromDateTime(DateTime dateTime) => new Date(dateTime);
        #endregion
        #region instance methods

        /// <summary>
        /// Whole days are taken by flooring, so 5 seconds adds nothing, and -5 seconds floors to -1
        /// day.
        /// </summary>
        public Date Add(TimeSpan value) => AddDays(Math.Floor(value.TotalDays));

        /// <summary>
        /// Floors fractional days, e.g. 1.9 gives 1 and -0.5 gives -1; the result is truncated to
        /// midnight again.
        /// </summary>
        public Date AddDays(double value) => FromDateTime(_innerDateTime.AddDays(Math.Floor(value)));

        public Date AddMonths(int months) => FromDateTime(_innerDateTime.AddMonths(months));

        public Date AddYears(int value) => FromDateTime(_innerDateTime.AddYears(value));

        public static int Compare(Date t1, Date t2) => t1._innerDateTime.CompareTo(t2._innerDateTime);

        /// <summary>
        /// Null sorts before any Date; a non-Date throws the engine's argument error instead of
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object value)
        {
            if (value == null)
            {
                return 1;
            }

            if ((value is Date) == false)
            {
                throw EngineExceptionFactory.UtilsArgumentMustBeADate();
            }
            return _innerDateTime.CompareTo(((Date)value)._innerDateTime);
        }

        public int CompareTo(Date value) => _innerDateTime.CompareTo(value._innerDateTime);

        public override bool Equals(object value) => value is Date && _innerDateTime == ((Date)value)._innerDateTime;

        public bool Equals(Date value) => _innerDateTime == value._innerDateTime;

        public static bool Equals(Date d1, Date d2) => d1._innerDateTime == d2._innerDateTime;

        /// <summary>
        /// Writes the DateTime's own data so the private constructor can read it back as a
        /// DateTime.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ((ISerializable)_innerDateTime).GetObjectData(info, context);
        }

        /// <summary>
		/// Creates a new instance of DateTime.  A new instance is created as this value is Value' Type'.
		/// </summary>
		public static Date SpecifyKind(Date value, DateTimeKind kind) => FromDateTime(DateTime.SpecifyKind(value._innerDateTime, kind));

        public override int GetHashCode() => _innerDateTime.GetHashCode();

        public static bool IsLeapYear(int year) => DateTime.IsLeapYear(year);

        public TimeSpan Subtract(Date value) => _innerDateTime.Subtract(value._innerDateTime);

        /// <summary>
        /// Floors whole days and then subtracts, so subtracting 5 seconds floors to 0 days and
        /// leaves the date unchanged.
        /// </summary>
        public Date Subtract(TimeSpan value) => FromDateTime(_innerDateTime.Subtract(TimeSpan.FromDays(Math.Floor(value.TotalDays))));

        public string ToLongDateString() => _innerDateTime.ToLongDateString();

        public string ToShortDateString() => _innerDateTime.ToShortDateString();

        /// <summary>
        /// Output is culture dependent, using the current culture's short date pattern.
        /// </summary>
        public override string ToString() => ToShortDateString();

        public string ToString(string format) => _innerDateTime.ToString(format);

        public string ToString(string format, IFormatProvider provider) => _innerDateTime.ToString(format, provider);

        /// <summary>
        /// On failure temp is DateTime.MinValue, so date becomes 0001-01-01 while false is
        /// returned.
        /// </summary>
        public static bool TryParse(string value, out Date date)
        {
            DateTime temp;

            var retVal = DateTime.TryParse(
                value, 
                out temp);

            date = FromDateTime(temp);

            return retVal;
        }

        /// <summary>
        /// Any time parsed is dropped by FromDateTime; on failure date is 0001-01-01.
        /// </summary>
        public static bool TryParse(string value, IFormatProvider provider, DateTimeStyles styles, out Date date)
        {
            DateTime temp;

            var retVal = DateTime.TryParse(
                value, 
                provider, 
                styles, 
                out temp);

            date = FromDateTime(temp);
            return retVal;
        }
    }
	#endregion
}
