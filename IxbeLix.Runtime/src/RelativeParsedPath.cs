using System.Collections.Generic;
using System.Text;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents a parsed expression that can be optimally applied to relative-to an existing entity
	/// </summary>
	/// <remarks>
	/// Uses a linked-list of promising element identifiers that precisely identify every entity/container/collection/member within
	/// a similarly structured entity graph.  Can be applied as a replacement for calling more costly FieldPath APIs.  Specifically,
	/// anytime you need to ensure a given path to be located in an equivalent way against multiple entity structures.  For instance,
	/// when more than one Entity might be passed in.
	/// </remarks>
	internal class RelativeParsedPath
	{
		#region Declarations

		private readonly List<ElementIdentifierStep> _steps;

		#endregion Declarations

		#region CTOR

		/// <summary>
		/// Static method to parse an expression
		/// </summary>
		/// <param name="relativePath">The expression that can be applied-to other relative structures</param>
		/// <returns>An instance of relative-parsed-path</returns>
		/// <exception cref="IRSDKException">Relative path can not begin with an entity name</exception>
		public static RelativeParsedPath ParseRelativePath(string relativePath)
		{
			var steps = new List<ElementIdentifierStep>();
			var rawSteps = relativePath.Split('/');
			EntityIdentifier entityStep;
			// A rooted first segment such as "Order:1" is rejected; the path must apply to a given
			// parent.
			if (EntityIdentifier.TryParse(rawSteps[0], out entityStep))
			{
				throw IntegrationExceptionFactory.ExpectingRelativeElementIdentifierButGotRooted();
			}
			// Starts at index 0 so a leading slash leaves an empty first step, later dropped when
			// resolving.
			for (var i = 0; i < rawSteps.Length; i++)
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
			return new RelativeParsedPath(steps);
		}

		private RelativeParsedPath(IEnumerable<ElementIdentifierStep> steps)
		{
			_steps = new List<ElementIdentifierStep>(steps);
		}

		#endregion CTOR

		#region Methods

		/// <summary>
		/// Resolves an element, if possible, using the prebuilt tokens against the given element being used as a relative context target
		/// </summary>
		/// <param name="parent">The context element against which to identify the Element specified by this parsed-path</param>
		/// <param name="context">The Entity Container context against which the expression is being resolved</param>
		/// <returns>Element specified by unique path relative to an existing element</returns>
		/// <exception cref="IRSDKException">If a path can not be identified, resolved, or applied</exception>
		public Element ToRelativeElement(Element parent, IElementContext context)
		{
			// The leading empty step is skipped for this call only; this instance keeps it.
			var steps = _steps;
			if (parent != null && _steps[0].IsEmptyValue)
			{
				//if this is an entity object, then we need to skip over the empty stub at the begining of our path
				steps = _steps.GetRange(1, _steps.Count - 1);
			}

			Element currentParent = parent;
			foreach (var step in steps)
			{
				currentParent = step.ToElement(currentParent, context);
			}
			return currentParent;
		}

		/// <summary>
		/// Returns an expression that reflects this path
		/// </summary>
		/// <returns>A string expression</returns>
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
	}
}
