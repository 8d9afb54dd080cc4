/*
 * Models an XSD model group as an ordered list of particles, with occurrence bounds and flags set
 * by callers. Element lookup by qualified name goes through a dictionary that is built once,
 * thread-safely, on the first lookup, so particles added after that are not found by it. Copy
 * builds a new group with copied particles and its own lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	[DebuggerDisplay("{DebuggerDisplayText}")]
	internal sealed class XsdModelGroup : XsdParticle
	{
		public override XsdDirectiveType Type
		{
			get { return XsdDirectiveType.ModelGroup; }
		}

		public List<XsdParticle> Particles;
		public XsdGroupType GroupType;
		public bool ContainsDuplicateElementNames;
		public bool ContainsNestedModelGroup;
		private readonly Lazy<Dictionary<XmlQualifiedName, XsdElement>> _particleLookup;

		public XsdModelGroup()
		{
			Particles = new List<XsdParticle>();
			_particleLookup = new Lazy<Dictionary<XmlQualifiedName, XsdElement>>(() =>
			{
				var lookup = new Dictionary<XmlQualifiedName, XsdElement>();
				foreach (var particle in Particles.OfType<XsdElement>())
					lookup[particle.QualifiedName] = particle;
				return lookup;
			}, LazyThreadSafetyMode.ExecutionAndPublication);
		}

		public override XsdParticle Copy()
		{
			// QualifiedName and FieldInfo are not carried over to the copy.
			var modelGroup = new XsdModelGroup
			{
				MinOccurs = MinOccurs,
				MaxOccurs = MaxOccurs,
				GroupType = GroupType,
				ContainsDuplicateElementNames = ContainsDuplicateElementNames,
				ContainsNestedModelGroup = ContainsNestedModelGroup,
				Particles = new List<XsdParticle>()
			};
			foreach (var particle in Particles)
				modelGroup.Particles.Add(particle.Copy());
			return modelGroup;
		}

		public bool TryGetElementByQualifiedName(XmlQualifiedName qualifiedName, out XsdElement elementInfo)
		{
			return _particleLookup.Value.TryGetValue(qualifiedName, out elementInfo);
		}

		public bool IsPopulated
		{
			get { return Particles.Count > 0; }
		}

		public bool RequiresParticleContextTracking
		{
			// Tracking is needed when the group repeats, holds duplicate element names, or
			// contains nested groups.
			get { return MaxOccurs > 1 || ContainsDuplicateElementNames || ContainsNestedModelGroup; }
		}

		public bool RequiresFabricatedModelGroupCollection
		{
			// Only a repeating sequence needs a fabricated collection; for example, MaxOccurs 2
			// with Sequence gives true, while a repeating choice gives false.
			get { return GroupType == XsdGroupType.Sequence && MaxOccurs > 1; }
		}

		public bool IsModelGroupCollection
		{
			get { return MaxOccurs > 1; }
		}
	}
}
