using System;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents an HTTP Header name and value
	/// </summary>
	public sealed class HttpHeader : IEquatable<HttpHeader>
	{
		/// <summary>
		/// Initializes a new instance of <see cref="HttpHeader"/>
		/// </summary>
		public HttpHeader(string headerName, string headerValue)
		{
			// Null values are allowed; equality and hashing handle them.
			this.HeaderName = headerName;
			this.HeaderValue = headerValue;
		}

		/// <summary>
		/// Name of Header (e.g. "Cookie")
		/// </summary>
		public string HeaderName { get; }

		/// <summary>
		/// Header Value(s)
		/// </summary>
		public string HeaderValue { get; internal set; }

		/// <inheritdoc />
		public bool Equals(HttpHeader other)
		{
			if (other == null) { return false; }
			if (ReferenceEquals(this, other)) { return true; }
			return string.Equals(this.HeaderName, other.HeaderName) && string.Equals(this.HeaderValue, other.HeaderValue);
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			// Any non-HttpHeader object becomes null through the cast, and that null compares as
			// not equal.
			if (ReferenceEquals(this, obj)) { return true; }
			return Equals(obj as HttpHeader);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			unchecked
			{
				// Name and value are hashed case-sensitively, matching the ordinal string.Equals
				// used in Equals.
				return ((HeaderName != null ? HeaderName.GetHashCode() : 0) * 397) ^ (HeaderValue != null ? HeaderValue.GetHashCode() : 0);
			}
		}

		/// <inheritdoc />
		public override string ToString()
		{
			// Example: "Cookie: a=1"; a null value gives "Cookie: ".
			return this.HeaderName + ": " + this.HeaderValue;
		}
	}
}
