/*
 * Models one step of a dotted path such as "foo.bar(1).baz", with each step linked to its parent.
 * Parse splits the text on dots, turns each piece into a step with ParseStep and returns the last
 * step, so the result is the leaf and its Parent chain leads back to the first piece. FullPath
 * rebuilds the dotted text by walking that chain from the root. A step is a plain element, a
 * collection member written name(index), or an attribute written @name.
 */
using System;

namespace IxbeLix.Repository.Regression.Data
{
	/*
	 * A simple class representing an OR path. For now, it is meant to build
	 * up simple paths, such as "foo.bar(1).baz;"
	 */
	internal class ORPath
	{
		#region instance data

		private string _name;
		/// <summary>
		/// -1 marks a step that is not a collection member; every factory method sets this field
		/// explicitly.
		/// </summary>
		private int _memberIndex;
		private ORPath _parent;
		private bool _isAttribute;

		#endregion 

		#region constructor, generator methods

        protected ORPath(ORPath parent) { _parent = parent; }

		#endregion

		#region Public Properties

		public bool IsRoot { get { return _parent == null; } }
		public bool IsCollectionMember { get { return _memberIndex > -1; } }
		public bool IsAttribute { get { return _isAttribute; } }
		public string Name { get { return _name; } }
		public int MemberIndex { get { return _memberIndex; } }
		public ORPath Parent { get { return _parent; } }

		public string StepPath
		{
			get
			{
				if (IsAttribute)
				{
					return string.Format("@{0}", _name);
				}
				else if (IsCollectionMember)
				{
					return string.Format("{0}({1})", _name, _memberIndex);
				}
				else
				{
					return string.Format("{0}", _name);
				}
			}
		}

		public string FullPath
		{
			get
			{
				// Recursion climbs to the root first, so steps print from the root down to the
				// leaf.
				if (IsRoot) {return StepPath;}
				else { return string.Format("{0}.{1}", _parent.FullPath, StepPath); }
			}
		}

		#endregion

		#region Public Static Methods

		public static ORPath Parse(string fullORPath)
		{
			var orPathList = fullORPath.Split(new char[] { '.' });
			// For "foo.bar(1)" the first piece becomes element foo, the loop adds member bar with
			// index 1 under it, and the returned leaf prints as "foo.bar(1)".
			var root = ParseStep(null, orPathList[0]);
			for (var i = 1; i < orPathList.Length; i++)
			{
				root = ParseStep(root, orPathList[i]);
			}

			return root;
		}
		#endregion

		#region Private Methods

		private static ORPath CreateAttribute(ORPath parent, string attributeName)
		{
			return new ORPath(parent) {_isAttribute = true, _memberIndex = -1, _name = attributeName, _parent = parent}; 
		}

		private static ORPath CreateElement(ORPath parent, string elementName)
		{
			return new ORPath(parent) {_isAttribute = false, _memberIndex = -1, _name = elementName, _parent = parent};
		}

		private static ORPath CreateCollectionMember(ORPath parent, string elementName, int memberIndex)
		{
			return new ORPath(parent) { _isAttribute = false, _memberIndex = memberIndex, _name = elementName, _parent = parent };
		}

		#endregion

		public static ORPath ParseStep(ORPath parent, string stepText)
		{
			var atIndex = stepText.IndexOf("@");
			if (stepText.IndexOf("@") > -1)
			{
				string parentPart = stepText.Substring(0, atIndex);
				string attributeName = stepText.Substring(atIndex + 1);
				// Text before the @ is parsed as its own step first, so "bar@id" becomes attribute
				// id under element bar, and that step prints as "bar.@id".
				return CreateAttribute(ParseStep(parent, parentPart), attributeName);
			}
			else
			{
				var startArray = stepText.IndexOf("(");
				var endArray = stepText.IndexOf(")");
				if (startArray == -1 && endArray == -1)
				{
					return ORPath.CreateElement(parent, stepText);
				}
				// A step with only one of the two parentheses is rejected; int.Parse throws if the
				// text between them is not a number.
				if (startArray == -1 || endArray == -1)
				{
					throw new Exception("Invalid path step '" + stepText + "'");
				}

				string fieldName = stepText.Substring(0, startArray);
				int indexValue = int.Parse(stepText.Substring(startArray + 1, endArray - startArray - 1));

				return ORPath.CreateCollectionMember(parent, fieldName, indexValue);
			}
		}

		public override string ToString()
		{
			return FullPath;
		}
	}
}
