using System.Runtime.Serialization;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// A typed name under which a value is stored in a SerializationInfo.
	/// </summary>
	public sealed class SerializationInfoKey<T>
	{
		public SerializationInfoKey(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public void AddValue(SerializationInfo info, T value)
		{
			info.AddValue(Name, value, typeof(T));
		}

		public T GetValue(SerializationInfo info)
		{
			return (T)info.GetValue(Name, typeof(T));
		}
	}
}
