using System;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A validation or build error reported against a rule repository definition: the definition's
	/// guid, element type and path, the aspect, row and column, the error code and the message text.
	/// </summary>
	[Serializable]
	public class CompileError
	{
		/// <summary>
		/// Gets or sets the source def GUID.
		/// </summary>
		public Guid SourceDefGuid { get; set; }
		/// <summary>
		/// Gets or sets the authoring element type name of the source def.
		/// </summary>
		public string AuthoringElementTypeName { get; set; }
		/// <summary>
		/// Gets or sets the source def path.
		/// </summary>
		public string SourceDefPath { get; set; }
		/// <summary>
		/// Gets or sets the source def aspect.
		/// </summary>
		public string SourceDefAspect { get; set; }
		/// <summary>
		/// Gets or sets the source row.
		/// </summary>
		public int SourceRow { get; set; }
		/// <summary>
		/// Gets or sets the source column.
		/// </summary>
		public int SourceColumn { get; set; }
		/// <summary>
		/// Gets or sets the error code.
		/// </summary>
		public AuthoringErrorCode AuthoringErrorCode { get; set; }
		/// <summary>
		/// Gets or sets the message text.
		/// </summary>
		public string Message { get; set; }
		/// <summary>
		/// Gets or sets the system (exception) data.
		/// </summary>
		public string SystemMessage { get; set; }

		/// <summary>
		/// Returns the message followed by the path, aspect and system data where they are set.
		/// </summary>
		public override string ToString()
		{
			var result = Message;
			if (!string.IsNullOrEmpty(SourceDefPath))
				result = result + " On " + SourceDefPath;

			if (!string.IsNullOrEmpty(SourceDefAspect))
				result = result + " Aspect: " + SourceDefAspect;

			if (!string.IsNullOrEmpty(SystemMessage))
				result = result + " System Data: " + SystemMessage;

			return (result ?? string.Empty).Trim();
		}
	}
}
