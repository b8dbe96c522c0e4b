// Stands in for Unity Test Tools' IntegrationTest: working replacement that records each test's pass or fail by the
// test object's name and prints it ("IntegrationTest: PASS <name>").
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityTest;

public static class IntegrationTest
{
    public static readonly Dictionary<string, TestResultState> Results = new Dictionary<string, TestResultState>();

    public static void Pass(GameObject go)
    {
        Record(go, TestResultState.Success, "PASS");
    }

    public static void Fail(GameObject go)
    {
        Record(go, TestResultState.Failure, "FAIL");
    }

    static void Record(GameObject go, TestResultState state, string word)
    {
        Results[go.name] = state;
        Console.WriteLine("IntegrationTest: " + word + " " + go.name);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DynamicTestAttribute : Attribute
    {
        public DynamicTestAttribute(string sceneName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TimeoutAttribute : Attribute
    {
        public TimeoutAttribute(float seconds)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SucceedWithAssertionsAttribute : Attribute
    {
    }
}
