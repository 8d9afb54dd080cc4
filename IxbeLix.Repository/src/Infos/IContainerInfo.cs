/*
 * Defines the serializer kinds a container can name and the broad contract for container data
 * types. The contract covers source and activation settings, parent and anchor links, execution
 * rings with per-ring item lists, value and field tables with name lookup, XML naming, binding to
 * an external class, metric and decision flags, and the defaults rule set. Ring walking runs
 * through GetNextRingNumber, and the per-ring methods take the ring numbers it returns.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Data;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Member order sets the values, from None 0 to BinaryFormatter 4; the comma after the last
	/// member is legal.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal enum ContainerSerializer
	{
		None,
		StateContainerXmlSerializer,
		XmlSerializer,
		DataContractSerializer,
		BinaryFormatter,
	}

	internal interface IContainerInfo : IDataTypeInfo, IInfo
	{
		ISourceDefInfo SourceDefInfo { get; }
		ActivationSetting ActivationSetting { get; }
		bool IsAuthoredEntity { get; }
		Guid FunctionId { get; }


		IFieldInfo ParentContainerFieldInfo { get; }
		IFieldInfo AnchoredParentCollectionField { get; }
		IContainerInfoAnchoredParentFieldsCollection AnchoredParentFields { get; }
		bool AnchoredParentFields_HasMembers { get; }


		IContainerInfoContainerExecutionRingsCollection ContainerExecutionRings { get; }
		bool ContainerExecutionRings_HasMembers { get; }
		IContainerInfoValuesCollection Values { get; }
		bool Values_HasMembers { get; }
		IExternalClassInfo BoundClassInfo { get; }
		ISchemaEndPointXmlInfo SchemaEndPointXmlInfo { get; }
		IFieldInfo IsInvalidFieldInfo { get; }
		bool HasIsInvalidFieldInfo { get; }

		string XmlName { get; }
		string XmlNamespace { get; }
		bool IsMappedPrimitiveCollectionMember { get; }
		int LoadSequence { get; }
		bool CanHaveCircularReference { get; }
		string DisplayName { get; }

		/// <summary>
		/// Returns whether a ring follows afterRingNumber and, if so, gives its number through the
		/// out parameter, which must be assigned even on false; feeding each result back in steps
		/// from ring to ring.
		/// </summary>
		bool GetNextRingNumber( int afterRingNumber, out int ringNumber );


		IRuleSetInfo ApplyDefaultsRuleSetInfo { get; }

		bool ContainsMetricValues { get; }
		bool ContainsChildMetrics { get; }
		/// <summary>
		/// Unlike the properties, this needs a BuildEngine, so it can only be called where an
		/// engine is at hand.
		/// </summary>
		VersionSelectionFormulasInfo GetVersionSelectionFormulas( BuildEngine engine );

		/// <summary>
		/// Both per-ring methods take a ring number, the same kind of value as RingNumber in
		/// IContainerExecutionRingInfo.
		/// </summary>
		IEnumerable<IValueInfo> GetItemsToExecute( int ringNumber );
		IEnumerable<IValueInfo> GetItemsToAgenda( int ringNumber );
		Guid SourceDefGuid { get; }

		bool DependencyOwner { get; }

		IFieldInfo GetField( string name );
		/// <summary>
		/// The second overload lets the caller ask for a case-insensitive name match.
		/// </summary>
		IFieldInfo GetField( string name, bool caseInsensitive );
		IInfoCollection<IFieldInfo> Fields { get; }
		IInfoCollection<IFieldInfo> NonSystemFields { get; }
		bool HasApplyDefaultsRuleSet { get; }
	
		bool HasParentContainerField { get; }
		bool IsObjectBound { get; }
		string BoundTypeName { get; }
		IEnumerable<IClassificationInfo> Classifications { get; }
		IEnumerable<IRuleSetInfo> RuleSets { get; }
		IEnumerable<IValueInfo> AuthoredChildElements { get; }
		IEnumerable<IValueInfo> AuthoredFields { get; }
		IEnumerable<IValueInfo> AuthoredCollections { get; }
		bool IsIndependentRuleSet { get; }

		int ValuesCount { get; }

		/// <summary>
		/// Exposes a List rather than a read-only sequence, so callers can change its contents in
		/// place.
		/// </summary>
		List<IValueInfo> OrdinalValues { get; }

		bool IsContextContainer { get; }
		bool IsCollectionMemberContainer { get; }
		bool IsDecision { get; }
	}
}
