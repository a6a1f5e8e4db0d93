using System;
using System.Threading;

namespace Examples
{
    /// <summary>
    /// Does the part of the program that 010's licence window is a dialog for: opens it and waits
    /// until it is closed. Examples.exe MidaVan
    /// </summary>
    public static class MidaVan
    {
        public static int Run(string[] args)
        {
            // A WPF window needs a single-threaded apartment.
            Thread ui = new Thread(() => new global::MidaVan.MidaVanWindow().ShowDialog());
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            return 0;
        }
    }
}
