// The UI test recorder at work: `dotnet run --project examples/UITestRecorder` starts the example's app (App.cs) in the
// phone's host, taps the first page's link (the second page opens), presses back twice (the second back, on the first
// page, opens the recorder's menu) and picks "Save test case"; then prints the test case file, an item a line.
using System;
using Nokia.MobileDevices.Ymtf;
using Nokia.RecordAndPlay.UITestRecorder;
using PhoneHost;

namespace UITestRecorder.Example
{
    public static class Program
    {
        public static void Main()
        {
            RecordersCommon.DeleteFilesRelatedToRecording();
            Host host = new Host();
            Console.Write(host.Start("UITestRecorder.Example"));
            foreach (string command in new[] { "tap NextButton", "back", "back", "show", "select ListBox 1" })
            {
                Console.WriteLine("> " + command);
                Console.Write(host.Execute(command));
            }
            Console.WriteLine("--- " + RecordersCommon.TEST_CASES_FILE_PATH_ON_DEVICE);
            Console.Write(FileUtils.ReadTextFromFile(RecordersCommon.TEST_CASES_FILE_PATH_ON_DEVICE));
        }
    }
}
