// Stands in for Unity Test Tools' UnityTest.TestResultState (used by src/UnityTest/ITestResult.cs): plain enum.
namespace UnityTest
{
    public enum TestResultState
    {
        Success,
        Failure
    }
}
