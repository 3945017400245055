using System;
using System.Windows.Forms;
using SuReports;

namespace SuReportsExample
{
    /// <summary>Opens the invoices report form; with --close it closes it again once it is shown.</summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            SuhInvoices form = new SuhInvoices { Text = "Invoices" };
            form.Shown += (sender, e) =>
            {
                Console.WriteLine("SuhInvoices shown: " + form.Visible + ", " + form.Width + "x" + form.Height);
                if (Array.IndexOf(args, "--close") >= 0) form.Close();
            };
            Application.Run(form);
        }
    }
}
