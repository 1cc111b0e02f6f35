using System;
using System.Windows.Forms;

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
