/*
 * An empty exception that is told apart by its type alone.
 */
using System;

namespace IxbeLix.Runtime
{
    internal sealed class StopEngineOnErrorException : Exception
	{
	}
}
