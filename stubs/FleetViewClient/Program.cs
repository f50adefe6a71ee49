// Stand-in for the vessel's client program that "Run client" starts. The real client collects
// the configured tags and syncs them to the fleet's cloud service; this one only reads
// json\fms.json from its working folder and prints the vessel and the tags it would collect.
using System;
using System.Collections.Generic;
using System.IO;
using FMSLib.Models;
using Newtonsoft.Json;

namespace FleetViewClient
{
    class Program
    {
        static void Main()
        {
            Config config = JsonConvert.DeserializeObject<Config>(File.ReadAllText(Path.Combine("json", "fms.json")));
            Console.WriteLine("Vessel " + config.VesselId + ": " + config.VesselName);
            foreach (ConfiguredBinding binding in config.Bindings ?? new List<ConfiguredBinding>())
            {
                Console.WriteLine("Collecting " + binding.DataTagName + " (" + binding.ValueType + ", " + binding.BindingType + ")");
            }
            Console.WriteLine("Press Enter to stop.");
            Console.ReadLine();
        }
    }
}
