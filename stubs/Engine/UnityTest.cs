// Stand-in for UnityEngine.TestTools.UnityTestAttribute: NUnit runs the IEnumerator test as a
// coroutine on frames until it ends. An exception or a logged error fails it, and so does going
// past its [Timeout], counted in frame time.
using System;
using System.Collections;
using NUnit.Framework;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;
using NUnit.Framework.Internal.Builders;
using NUnit.Framework.Internal.Commands;

namespace UnityEngine.TestTools
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : NUnitAttribute, ISimpleTestBuilder, IImplyFixture, IWrapTestMethod
    {
        /// <summary>The length of one frame of a test, in seconds.</summary>
        public const float FrameTime = 1 / 60f;

        public TestMethod BuildFrom(IMethodInfo method, NUnit.Framework.Internal.Test suite)
        {
            var parms = new TestCaseParameters();
            parms.ExpectedResult = null;
            return new NUnitTestCaseBuilder().BuildTestMethod(method, suite, parms);
        }

        public TestCommand Wrap(TestCommand command) { return new FrameCommand(command.Test); }

        class FrameCommand : TestCommand
        {
            public FrameCommand(NUnit.Framework.Internal.Test test) : base(test) { }

            public override TestResult Execute(TestExecutionContext context)
            {
                var test = (TestMethod)Test;
                string error = null;
                Application.LogCallback onLog = (text, stack, type) =>
                {
                    if ((type == LogType.Error || type == LogType.Exception) && error == null) error = text;
                };
                Application.logMessageReceivedThreaded += onLog;
                try
                {
                    var body = (IEnumerator)test.Method.Invoke(context.TestObject, test.Arguments);
                    Coroutine run = Host.StartCoroutine(body);
                    // With no [Timeout] on the test, timeout stays 0 and the loop below never
                    // stops it for time, while Unity's test runner applies a default timeout.
                    int timeout = test.Properties.ContainsKey(PropertyNames.Timeout) ? (int)test.Properties.Get(PropertyNames.Timeout) : 0;
                    float elapsed = 0;
                    while (!run.IsFinished && error == null)
                    {
                        if (timeout > 0 && elapsed * 1000 > timeout) throw new AssertionException("Test exceeded Timeout value of " + timeout + "ms");
                        Host.Step(FrameTime);
                        elapsed += FrameTime;
                    }
                    if (run.error != null) throw run.error;
                    if (error != null) throw new AssertionException("Unhandled log message: " + error);
                    context.CurrentResult.SetResult(ResultState.Success);
                }
                catch (Exception e)
                {
                    if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    context.CurrentResult.RecordException(e);
                }
                finally
                {
                    Application.logMessageReceivedThreaded -= onLog;
                }
                return context.CurrentResult;
            }
        }
    }
}
