using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.UDFs
{
	/// <summary>
	/// An argument of a user-defined function.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class UdfArgumentDef : RuleRepositoryDefBase
	{
		private UdfTypeInfo _argumentTypeInfo;

		public UdfArgumentDef()
		{
		}

		public UdfArgumentDef(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Gets or sets the type of the argument.
		/// </summary>
		public UdfTypeInfo ArgumentTypeInfo
		{
			get { return _argumentTypeInfo ?? (_argumentTypeInfo = new UdfTypeInfo()); }
			set
			{
				_argumentTypeInfo = value;
				OnPropertyChanged("ArgumentTypeInfo");
			}
		}

		/// <summary>
		/// Gets or sets the description of the argument, shown when the function is called.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets whether the argument is passed out or by reference (only input arguments are
		/// valid for a user-defined function).
		/// </summary>
		[XmlAttribute]
		public bool IsOutOrRef { get; set; }
	}
}
