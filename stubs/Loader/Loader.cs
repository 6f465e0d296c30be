// Stand-in for the outside Loader program (ZENLELIX\Zenritro.ZENLELIX.Loader.exe <pid>), which the
// splash screen starts when the program runs without argument and then waits for. It is not part of
// this project: this stand-in only shows a window naming the process that started it, and ends when
// the window is closed.
using System;
using System.Drawing;
using System.Windows.Forms;

static class Loader
{
    [STAThread]
    static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        Form form = new Form { Text = "Zenritro.ZENLELIX.Loader", ClientSize = new Size(420, 120), StartPosition = FormStartPosition.CenterScreen };
        Label label = new Label
        {
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleCenter,
            Text = string.Format("Loader (substituto)\niniciado pelo processo {0}", args.Length > 0 ? args[0] : "?")
        };
        Button close = new Button { Text = "Fechar", Dock = DockStyle.Bottom };
        close.Click += (sender, e) => form.Close();
        form.Controls.Add(label);
        form.Controls.Add(close);
        Application.Run(form);
    }
}
