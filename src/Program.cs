/*
 * Runs Form1 in the Windows Forms message loop until it closes.
 */
using System;
using System.Windows.Forms;

namespace OpenGL2DSample {

    static class Program {

        [STAThread]
        static void Main() {
            Application.Run(new Form1());
        }
    }
}
