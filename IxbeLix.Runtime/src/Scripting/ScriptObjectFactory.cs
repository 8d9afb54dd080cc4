using System;


namespace IxbeLix.Runtime.Scripting
{
	internal static class ScriptObjectFactory
	{
		/// <summary>
		/// Return a new instance of a prototype object with Class = <c>objectClass</c> and whose
		/// prototype is null.
		/// </summary>
		/// <remarks>
		/// Use this prototype for simple script object literal expressions.
		/// </remarks>
		public static IScriptObject NewScriptObject(string objectClass)
		{
			// An empty class name also throws ArgumentNullException.
			if (string.IsNullOrEmpty(objectClass)) throw new ArgumentNullException("objectClass");
			// Prototype stays null, so member lookups on this object go no further than its own
			// members.
			return new ScriptObject
			{
				Class = objectClass
			};
		}

		/// <summary>
		/// Return a new script object with Class = <c>objectClass</c> and whose
		/// prototype references <paramref name="prototype"/>.
		/// </summary>
		/// <param name="objectClass">Type of the object being created</param>
		/// <param name="prototype">Base prototype for the new script object</param>
		/// <remarks>
		/// Use this prototype for simple script object literal expressions where a base prototype
		/// is defined.
		/// </remarks>
		public static IScriptObject NewScriptObject(string objectClass, IScriptObject prototype)
		{
			if (string.IsNullOrEmpty(objectClass)) throw new ArgumentNullException("objectClass");
			if (prototype == null) throw new ArgumentNullException("prototype");
			return new ScriptObject
			{
				Class = objectClass,
				Prototype = (ScriptObject)prototype
			};
		}
	}
}
