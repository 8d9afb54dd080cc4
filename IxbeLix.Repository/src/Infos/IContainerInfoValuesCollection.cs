/*
 * Adds an int indexer, whose parameter is named infoId, to IInfoCollection of IValueInfo.
 */
using IxbeLix.Repository;
using IxbeLix.Common;
using System.Reflection.Emit;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.Expressions;
using System.ComponentModel.Design;
using IxbeLix.Common.Utilities;
using IxbeLix.Runtime.Engine;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
	internal interface IContainerInfoValuesCollection : IInfoCollection<IValueInfo>
	{
		IValueInfo this[int infoId] { get; }
	}
}
