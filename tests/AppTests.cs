/*
 * Checks the console output of the program's entry point and the results.csv it leaves behind. Run
 * sets standard output, standard input and the working directory before each call to Main; all
 * three are process-wide, so each test must go through Run. One test follows a whole session and
 * checks the stored samples. The other blocks the results file and expects the failure printed
 * before the session still closes.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Example1.Tests
{
    // Runs Main as the program runs: in a working directory of its own, with empty standard input.
    public class AppTests
    {
        private static string Run(string dir)
        {
            var output = new StringWriter();
            Console.SetOut(output);
            // With an empty reader, any read of standard input, such as a wait for Enter, ends at
            // once instead of blocking the test.
            Console.SetIn(new StringReader(""));
            Environment.CurrentDirectory = dir;
            App.Main(new string[0]);
            return output.ToString();
        }

        private static string NewDir() => Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public void WalksIdentitySessionAcquisitionAndErrorQueue()
        {
            string dir = NewDir();
            File.WriteAllText(Path.Combine(dir, "results.csv"), "earlier\n");
            string output = Run(dir);

            Assert.Contains("Identifier: ", output);
            Assert.Contains("Driver Initialized", output);
            Assert.Contains("InstrumentModel: ", output);
            Assert.Contains("ErrorQuery: 0, ", output);
            Assert.Contains("Driver Closed\n\nDone - Press Enter to Exit", output);
            double[] samples = File.ReadAllLines(Path.Combine(dir, "results.csv")).Select(double.Parse).ToArray();
            // Fetched samples from the stub's sine give many distinct values, unlike a constant or
            // zero-filled file.
            Assert.Equal(40000, samples.Length);
            Assert.True(samples.Distinct().Count() > 1000);
            // The stub's sine depends on channel and record, so equal halves would mean the same
            // data was stored twice.
            Assert.NotEqual(samples.Take(20000), samples.Skip(20000));
        }

        [Fact]
        public void FailingStepPrintsItsMessageAndStillClosesTheSession()
        {
            string dir = NewDir();
            // A directory named results.csv makes any attempt to write that file fail.
            Directory.CreateDirectory(Path.Combine(dir, "results.csv"));
            string output = Run(dir);

            // The text after the storing message must name the file, so the failure's message has
            // to be printed.
            Assert.Contains("results.csv", output.Split("Storing the results in results.csv file.")[1]);
            Assert.DoesNotContain("ErrorQuery", output);
            Assert.Contains("Driver Closed\n\nDone - Press Enter to Exit", output);
        }
    }
}
