/*
 * Holds a description and remarks for a rule function. A null description becomes empty and null
 * remarks become an empty array; remarks are copied in, though Remarks returns the stored array.
 */
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public sealed class RuleDocumentation
	{
		private readonly String _description;
		private readonly String[] _remarks;

		public RuleDocumentation(String description, params String[] remarks)
		{
			_description = description ?? String.Empty;

			if(remarks != null)
			{
				_remarks = new String[remarks.Length];
				remarks.CopyTo(_remarks, 0);
			}
			else
				_remarks = new String[0];
		}

		public String Description
		{
			get
			{
				return _description;
			}
		}

		public String[] Remarks
		{
			get
			{
				return _remarks;
			}
		}
	}
}
