/*
 * Runs the FuncTest window on a single-threaded apartment thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace OposSample_CSharp
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FuncTest());
        }
    }
}
