// Connects to the Dynamics CRM organisation that a settings file names, and prints its version
// or the report of Run()'s exception.
// Usage: MSCRMCustomerLib.Example.exe SETTINGS.xml
using System;
using System.IO;

namespace MSCRMCustomerLib.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                MSCRMAuth auth = new MSCRMAuth(File.ReadAllText(args[0]));
                auth.Run();
                Console.WriteLine("Organisation version: " + auth.GetOrgVersion());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
