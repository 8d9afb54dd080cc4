/*
 * Parses an absolute element path and resolves it to an engine element. Parse splits the path on
 * '/', requires the first segment to parse as an entity identifier, and turns each later segment
 * into one value step, or a value step plus a collection member step when the segment ends in a
 * bracketed index. ToElement feeds each step the element returned by the one before it. ToString
 * and GetXPath rebuild text from each step's own ToString.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime
{
	internal sealed class ElementIdentifier
	{
		#region Declarations

		private readonly List<ElementIdentifierStep> _steps;

		#endregion Declarations

		#region Fields

		/// <summary>
		/// An identifier with no steps, built once by the static constructor; on it, MemberIndex,
		/// LastStep, EntityId and EntityName find no first or last step to read.
		/// </summary>
		public static ElementIdentifier Null;

		#endregion

		#region CTOR

		static ElementIdentifier()
		{
			Null = new ElementIdentifier(new ElementIdentifierStep[0]);
		}

		/// <summary>
		/// Slashes are trimmed from both ends of each part before joining, so ("/Order/", "/Lines")
		/// gives "Order/Lines".
		/// </summary>
		public static string FormatValuePath(string prefix, string stepName)
		{
			prefix = prefix.Trim('/');
			stepName = stepName.Trim('/');
			return prefix + "/" + stepName;
		}

		/// <summary>
		/// ("Order/Lines/", 3) gives "Order/Lines[3]".
		/// </summary>
		public static string FormatCollectionMemberPath(string prefix, int memberIndex)
		{
			prefix = prefix.Trim('/');
			return string.Format("{0}[{1}]", prefix, memberIndex);
		}

		/// <summary>
		/// The step list is copied before its last step is replaced, so the parsed identifier is
		/// left as it was; the returned text follows each step's ToString.
		/// </summary>
		public static string FormatPathWithNewMemberIndex(string existingMemberPath, int newMemberIndex)
		{
			var existingIdentifier = Parse(existingMemberPath);
			if (!existingIdentifier._steps.Last().IsCollectionMember)
			{
				throw new System.InvalidOperationException("Input path is not a member path.");
			}
			var steps = new List<ElementIdentifierStep>(existingIdentifier._steps);
			steps[steps.Count - 1] = CollectionMemberIdentifierStep.ForCollectionMember(newMemberIndex);
			return new ElementIdentifier(steps).ToString();
		}

		public static string FormatEntityId(string entityName, int loadSequence)
		{
			return EntityIdentifier.FormatEntityIdString(entityName, loadSequence);
		}

		public static ElementIdentifier Parse(string elementId)
		{
			var steps = new List<ElementIdentifierStep>();

			// An empty segment, as from a trailing slash, still becomes a value step with an empty
			// name, which ValueIdentifierStep.ToElement rejects at resolve time.
			var rawSteps = elementId.Split('/');
			var entitySpecification = rawSteps[0];
			EntityIdentifier entityStep;
			if (!EntityIdentifier.TryParse(entitySpecification, out entityStep))
			{
				throw IntegrationExceptionFactory.SDKElementPathMustBeginWithX();
			}
			steps.Add(entityStep);
			for (var i = 1; i < rawSteps.Length; i++)
			{
				var step = rawSteps[i];
				ElementIdentifierStep valueStep = null;
				ElementIdentifierStep memberStep = null;
				if (CollectionMemberIdentifierStep.TryParse(step, out valueStep, out memberStep))
				{
					steps.Add(valueStep);
					steps.Add(memberStep);
				}
				else
				{
					steps.Add(ValueIdentifierStep.ForValue(step));
				}
			}
			return new ElementIdentifier(steps);
		}

		/// <summary>
		/// Copies the given steps into a list of its own, so later changes to the caller's list do
		/// not reach this identifier.
		/// </summary>
		private ElementIdentifier(IEnumerable<ElementIdentifierStep> steps)
		{
			_steps = new List<ElementIdentifierStep>(steps);
		}

		#endregion CTOR

		#region Methods

		/// <summary>
		/// The first step is given a null parent; any step that cannot resolve throws and ends the
		/// walk.
		/// </summary>
		public Element ToElement(IElementContext context)
		{
			Element parent = null;
			foreach (var step in _steps)
			{
				parent = step.ToElement(parent, context);
			}
			return parent;
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			foreach (var step in _steps)
			{
				builder.Append(step);
			}
			return builder.ToString();
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// Index of the last step; value steps keep the base default of -1.
		/// </summary>
		public int MemberIndex
		{
			get { return _steps.Last().Index; }
		}

		public int StepCount
		{
			get { return _steps.Count; }
		}

		public ElementIdentifierStep LastStep
		{
			get { return _steps.Last(); }
		}

		/// <summary>
		/// The cast holds for identifiers built by Parse, which always places an EntityIdentifier
		/// first.
		/// </summary>
		public EntityIdentifier EntityId
		{
			get { return (EntityIdentifier)_steps[0]; }
		}

		public string EntityName
		{
			get { return _steps[0].Name; }
		}

		#endregion Properties

		#region Formatters

		/// <summary>
		/// Entity "Order" with steps "/Lines" and "[2]" gives "/Order/Lines[2]".
		/// </summary>
		public string GetXPath()
		{
			var builder = new StringBuilder();
			builder.AppendFormat("/{0}", EntityName);
			foreach (var step in _steps.Skip(1))
			{
				builder.Append(step);
			}
			return builder.ToString();
		}

		#endregion
	}
}
