using System;

namespace Examples
{
    /// <summary>
    /// Does the part of 025's COM caller: asks for a winding diagram through BelteTec.Interface.
    /// Examples.exe BelteTec [standard 0=ANSI/1=IEC/2=AUS] [winding 0=primary/1=secondary/2=tertiary] [primary] [secondary]
    /// e.g. BelteTec 0 0 D D_d0 opens the ANSI primary window on D and prints the choice, such as D_D_d0.
    /// </summary>
    public static class BelteTec
    {
        public static int Run(string[] args)
        {
            int standard = args.Length > 0 ? int.Parse(args[0]) : 0;
            int winding = args.Length > 1 ? int.Parse(args[1]) : 0;
            string primary = args.Length > 2 ? args[2] : "D";
            string secondary = args.Length > 3 ? args[3] : "D_d0";

            global::BelteTec.Interface diagrams = new global::BelteTec.Interface();
            Console.WriteLine(diagrams.GetDiagramSelection(standard, winding, primary, secondary));
            // The controller's window thread runs for the life of the process.
            Environment.Exit(0);
            return 0;
        }
    }
}
