using System;
using System.Net.Sockets;
using System.Windows.Forms;
using IWshRuntimeLibrary;
using JalvaTra.Properties;

namespace JalvaTra {
    static class Program {
        // Главная точка входа для приложения.
        [STAThread]
        static void Main() {
            // Visual styles and text rendering must be set before the first window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
