/*
 * Provides type tests on repository info objects, plus lookups that find a source definition by
 * climbing from a container through ParentContainerFieldInfo to the value field in the enclosing
 * container.
 */
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Tracing
{
	internal static class IInfoExtensions
	{
		public static bool IsContainerInfo(this IInfo info)
		{
			return (info is IContainerInfo);
		}

		public static bool IsIndependentRuleSetInfo(this IInfo info)
		{
			return (info is IRuleSetInfo) && ((IRuleSetInfo)info).IsIndependent;
		}

		public static bool IsValueInfo(this IInfo info)
		{
			return (info is IValueInfo);
		}

		public static bool IsIDefInfo(this IInfo info)
		{
			return (info is IDefInfo);
		}

		public static bool IsCollectionContainerInfo(this IInfo info)
		{
			return (info is ICollectionInfo); 
		}

		public static bool IsCollectionMemberContainerInfo(this IInfo info)
		{
			// Both complex collection members and data collection members count as collection members.
			return ((info is IContainerInfo) && (((IContainerInfo)info).ValueClass == ValueClass.ComplexCollectionMemberContainer || ((IContainerInfo)info).ValueClass == ValueClass.DataCollectionMember));
		}

		/// <summary>
		/// Finds the container that owns this info's parent field. It then returns the
		/// SourceDefInfo of the first value in that container whose DataType is this info, or null
		/// when there is no such value.
		/// </summary>
		public static ISourceDefInfo GetCollectionContainerSourceDefInfo(this IInfo info)
		{
			if (!(info is IContainerInfo))
			{
				return null;
			}

			IContainerInfo containerInfo = ((IContainerInfo)info).ParentContainerFieldInfo.DataType as IContainerInfo;

			if (containerInfo == null)
			{
				return null;
			}

			IValueInfo field = containerInfo.Values.FirstOrDefault(f => f.DataType == info);

			if (field != null)
			{
				return field.SourceDefInfo;
			}

			return null;
		}

		/// <summary>
		/// Moves up one level first. It passes the data type of the member's parent field to the
		/// method above, so the result comes from the field that holds that type.
		/// </summary>
		public static ISourceDefInfo GetCollectionMemberContainerSourceDefInfo(this IInfo info)
		{
			if (!(info is IContainerInfo))
			{
				return null;
			}

			return GetCollectionContainerSourceDefInfo(((IContainerInfo)info).ParentContainerFieldInfo.DataType);
		}

		/// <summary>
		/// Returns the SourceDefInfo of the rule set's parent container. The result is null for a
		/// non-rule-set info or when there is no parent container.
		/// </summary>
		public static ISourceDefInfo GetRuleSetContainerSourceDefInfo(this IInfo info)
		{
			if (!(info is IRuleSetInfo))
			{
				return null;
			}

			IContainerInfo container = ((IRuleSetInfo)info).ParentContainer;

			if (container != null)
			{
				return container.SourceDefInfo;
			}

			return null;
		}
	}
}
