/*
 * Tells whether a parse failure concerns a whole expression or a fragment.
 */
namespace IxbeLix.Repository.Expressions
{
    public enum ParseExceptionType
    {
        Expression,
        Fragment
    }
}
