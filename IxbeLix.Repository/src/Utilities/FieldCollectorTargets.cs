/*
 * Bit flags that choose what a field collector gathers; combine them with OR.
 */
using System;

namespace IxbeLix.Repository.Utilities
{
	[Flags]
	public enum FieldCollectorTargets {
		None						= 0x00,
		Fields						= 0x01,
		Calculations				= 0x02,
		Collections					= 0x04,
		ComplexFields				= 0x08,
		RuleSetParameters			= 0x10,
		DeclaredVariables			= 0x20,
		ExcludeEntityChildFields	= 0x40,
		/// <summary>
		/// 0x3F ORs the six bits from 0x01 to 0x20 and leaves out 0x40.
		/// </summary>
		All							= 0x3F,
		AllSchema					= 0x0F,
	}
}
