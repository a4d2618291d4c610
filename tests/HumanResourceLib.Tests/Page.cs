using System;
using System.Linq;
using System.Threading;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HumanResourceLib.Tests
{
    /// <summary>
    /// Each test runs as a page would: a signed-in user on this thread and an empty database stand-in.
    /// </summary>
    public abstract class Page
    {
        protected const long UserID = 1001;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts signed in with an empty
        /// store.
        /// </summary>
        protected Page()
        {
            WebHost.SignIn(UserID, "张三", "zhangsan", 10);
            // StandInDb is static and shared, which is why test parallelization is disabled for
            // this assembly.
            StandInDb.Reset();
        }

        /// <summary>Loads system parameters: each row is ParamTypeID, ParamValueID, ParamValue[, ParamValueName].</summary>
        protected static void Params(params string[][] rows)
        {
            // Shorter rows are padded with nulls to four fields. A row with more than four fields
            // makes a negative array size and throws.
            StandInDb.Load("System_ParamValue", "ParamTypeID,ParamValueID,ParamValue,ParamValueName",
                rows.Select(r => r.Concat(new string[4 - r.Length]).Cast<object>().ToArray()).ToArray());
        }

        /// <summary>The first command, sent now or by a background task, that matches.</summary>
        protected static RecordedCommand Awaited(string what, Func<RecordedCommand, bool> match)
        {
            // 200 tries at 25 ms give a background task about five seconds.
            for (int i = 0; i < 200; i++)
            {
                RecordedCommand command = StandInDb.Commands.FirstOrDefault(match);
                if (command != null)
                    return command;
                Thread.Sleep(25);
            }
            throw new Xunit.Sdk.XunitException("no command " + what);
        }

        /// <summary>The one recorded command whose text contains the fragment.</summary>
        protected static RecordedCommand Sent(string fragment)
        {
            // Fails when no command matches or when more than one does.
            return Assert.Single(StandInDb.Commands, c => c.Text.Contains(fragment));
        }
    }
}
