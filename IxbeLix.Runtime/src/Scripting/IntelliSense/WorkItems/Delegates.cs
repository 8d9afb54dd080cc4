/*
 * Declares compilation callbacks: one takes a list of Display items on success, the other an
 * exception.
 */
using System;
using System.Collections.Generic;

namespace IxbeLix.Runtime.Scripting.IntelliSense.WorkItems
{
	[Serializable]
	delegate void CompilationSuccessHandler(List<Display> displayList);

	[Serializable]
	delegate void CompilationErrorHandler(Exception exception);
}
