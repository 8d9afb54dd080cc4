/*
 * Records one use of a repository element: a usage kind and the element's Guid, plus a trace stack
 * kept only for display, alongside a plain holder for an error message. Equality, hashing and both
 * operators use kind and element only.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository
{
	public class DefUsage : IEquatable<DefUsage>
	{
		private readonly InfoUsageTraceStack _traceStack;

		internal DefUsage(DefUsageType usageType, Guid element, InfoUsageTraceStack traceStack)
		{
			UsageType = usageType;
			Element = element;
			_traceStack = traceStack;
		}

		public Guid Element { get; private set; }

		public DefUsageType UsageType { get; private set; }

		/// <summary>
		/// string.Format turns a null stack into an empty string instead of throwing.
		/// </summary>
		public string TraceStack { get { return string.Format("{0}", _traceStack); } }

		public override bool Equals(object obj)
		{
			return obj is DefUsage && this == (DefUsage)obj;
		}

		public bool Equals(DefUsage other)
		{
			return this == other;
		}

		public override int GetHashCode()
		{
			return UsageType.GetHashCode() ^ Element.GetHashCode();
		}

		public static bool operator ==(DefUsage x, DefUsage y)
		{
			// The reference check comes first, so two nulls compare equal; one null against an
			// instance gives false.
			if (ReferenceEquals(x, y))
				return true;
			if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
				return false;
			return x.UsageType == y.UsageType && x.Element == y.Element;
		}

		public static bool operator !=(DefUsage x, DefUsage y)
		{
			return !(x == y);
		}		
	}

	public class DefUsageError
	{
		internal DefUsageError(string errorMessage)
		{
			ErrorMessage = errorMessage;
		}

		public string ErrorMessage { get; private set; }
	}
}
