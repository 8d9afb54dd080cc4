/*
 * Handler signature for test suite status update events, taking the sender and the event
 * arguments.
 */
namespace IxbeLix.Repository.Regression
{
    public delegate void TestSuiteStatusUpdateEventHandler(object sender, TestSuiteStatusUpdateEventArgs e);
}
