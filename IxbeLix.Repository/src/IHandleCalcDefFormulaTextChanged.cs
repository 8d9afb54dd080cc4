/*
 * Internal callback contract for reacting to a calculation's formula text changing.
 */
namespace IxbeLix.Repository
{
	internal interface IHandleCalcDefFormulaTextChanged
	{
		void OnCalcDefFormulaTextChanged();
	}
}
