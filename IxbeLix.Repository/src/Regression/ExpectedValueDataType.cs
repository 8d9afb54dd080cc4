/*
 * Data type of a test's expected value. None, value 0, is the default.
 */
namespace IxbeLix.Repository.Regression
{
    public enum ExpectedValueDataType
    {
        None,
        Integer,
        DateTime,
        Decimal,
        String,
        Date,
        Boolean,
        FieldValue
    }
}
