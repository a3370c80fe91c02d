/*
 * Enables visual styles, then runs the message loop on MyApplicationContext rather than on a
 * single form.
 */
using System;
using System.Windows.Forms;

namespace vacia
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MyApplicationContext());
        }
    }
}
