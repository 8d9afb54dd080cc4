using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeLix.Repository.EndPoints.Overrides
{
	/// <summary>
	/// Base class of the runtime overrides of an end point: settings that build a replacement for
	/// the end point definition.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Serializable]
	public abstract class OverrideInfo : INotifyPropertyChanged
	{
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Specifies the type of RuleRepositoryDef.  Meant to be used by subclass authors to indicate a specific known type.
		/// </summary>
		[Browsable(false)]
		public abstract EndPointType EndPointType { get; }

		/// <summary>
		/// Builds the end point that replaces <paramref name="sourceEndPointDef"/>, or returns null
		/// when the override does not apply to it.
		/// </summary>
		public abstract EndPointDef BuildEndPointDef(EndPointDef sourceEndPointDef);

		/// <summary>
		/// Checks the settings, adding a message for each problem found.
		/// </summary>
		/// <returns>True if the settings are valid.</returns>
		public abstract bool Validate(List<string> messages);

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
