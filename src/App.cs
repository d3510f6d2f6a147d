using System;
using System.Windows;

namespace SelroLia
{
    /// <summary>
    /// Program start: runs the main window.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main() => new App().Run(new MainWindow());
    }
}
