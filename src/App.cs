/*
 * Drives an instrument through the AgL453x interop driver and saves one fetched voltage waveform
 * to a file. It prints driver identity, then initializes with an option string that includes
 * Simulate=true, and prints the instrument identity. It configures channels, acquisition, arm and
 * trigger, then starts a measurement and waits for it to complete. The fetched array goes to
 * results.csv, and the driver's error queue is read until it is empty. The finally block closes
 * the driver only when it reports being initialized.
 */
using System;
using Agilent.AgL453x.Interop;
using System.IO;

namespace Example1
{
    public class App
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Declared outside the try so the finally block can reach it; it stays null if
            // construction throws.
            AgL453x aglInstrument = null;

            try
            {
                aglInstrument = new AgL453xClass();
                // These identity values are read before Initialize; the instrument-side identity
                // is read only after it.
                string identifier = aglInstrument.Identity.Identifier;
                Console.WriteLine("Identifier: {0}", identifier);
                string strDriverRevision = aglInstrument.Identity.Revision;
                Console.WriteLine("Revision: {0}", strDriverRevision);
                string strVendor = aglInstrument.Identity.Vendor;
                Console.WriteLine("Vendor: {0}", strVendor);

                string strLogicalName = "TCPIP0::<IP or hostname>::INSTR";
                string initOptions = "QueryInstrStatus=true, Simulate=true";
                string driverSetup = "DriverSetup= Model=, Trace=false";
                // The last argument joins the init options and driver setup with a comma into one
                // string.
                aglInstrument.Initialize(strLogicalName, false, true, initOptions + "," + driverSetup);
                Console.WriteLine("  Driver Initialized");

                string model = aglInstrument.Identity.InstrumentModel;
                Console.WriteLine("InstrumentModel: {0}", model);
                string strInstrFW = aglInstrument.Identity.InstrumentFirmwareRevision;
                Console.WriteLine("InstrumentFirmwareRevision: {0}", strInstrFW);
                string strMan = aglInstrument.Identity.InstrumentManufacturer;
                Console.WriteLine("InstrumentManufacturer: {0}\n", strMan);

                aglInstrument.Channel.Configure("1,2", 16.0, AgL453xCouplingEnum.AgL453xCouplingIVI4AC, AgL453xChannelFilterEnum.AgL453xChannelFilterIVI4FiftyMegaHertz);
                aglInstrument.Acquisition.Configure(2000000, 20000, 0, 10, 0, 0);
                aglInstrument.Arm.SetSource(AgL453xArmSourceEnum.AgL453xArmSourceIVI4Immediate, 1);
                aglInstrument.Trigger.Source = AgL453xTriggerSourceEnum.AgL453xTriggerSourceIVI4External1;

                // Initiate comes after all configuration, so the acquisition uses those settings.
                aglInstrument.Measurement.Initiate();

                aglInstrument.System.WaitForOperationComplete(2000);

                // Transferring data            
                Console.WriteLine("Fetching the results...");

                double[] results = aglInstrument.Waveform.FetchVoltageData("1,2", 0, 20000, "3", 10000);

                Console.WriteLine("Storing the results in results.csv file.");

                // Writes one value per line, in array order, to a file relative to the working
                // directory.
                StreamWriter outputfile = new StreamWriter("results.csv");
                foreach (double item in results)
                {
                    outputfile.WriteLine(item);
                }
                outputfile.Close();

                Console.WriteLine("Done.");

                // Read and print out the error queue
                int Code = -1;
                string Message = null;
                Console.WriteLine("");
                while (Code != 0)
                {
                    aglInstrument.Utility.ErrorQuery(ref Code, ref Message);
                    Console.WriteLine("ErrorQuery: {0}, {1}", Code, Message);
                }
            }
            catch (Exception e)
            {
                // Any failure prints only its message and skips the remaining steps, but the
                // finally block still runs.
                Console.WriteLine(e.Message);
            }
            finally
            {
                // Close the driver
                if (aglInstrument != null && aglInstrument.Initialized)
                {
                    aglInstrument.Close();
                    Console.WriteLine("  Driver Closed");
                }
            }

            // Runs after both success and failure, keeping the console open until Enter is
            // pressed.
            Console.WriteLine("\nDone - Press Enter to Exit");
            Console.ReadLine();
        }
    }
}
