using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolvoVel.Tests
{
    /// <summary>
    /// Starts the real program with Program.Main and works its windows from timers that tick inside
    /// the modal loops, closing every window after the job.
    /// </summary>
    static class ProgramRun
    {
        private static Exception error;

        public static void run(Action<Form1> job)
        {
            error = null;
            onDialog(job);
            typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Acts on the newest window of type T that opens over those open now, then closes every window over those.</summary>
        public static void onDialog<T>(Action<T> act) where T : Form
        {
            int openBefore = Application.OpenForms.Count;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.Cast<Form>().Skip(openBefore).OfType<T>().LastOrDefault();
                if (dialog == null)
                    return;
                timer.Stop();
                guard(() => act(dialog));
                foreach (Form form in Application.OpenForms.Cast<Form>().Skip(openBefore).Reverse().ToList())
                    form.Close();
            };
            timer.Start();
        }

        /// <summary>Types the path into the next file dialog and presses its Open or Save button.</summary>
        public static void chooseFile(string path)
        {
            onDialog<Form>(dialog =>
            {
                dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)dialog.AcceptButton).PerformClick();
            });
        }

        /// <summary>The plate cell of a well: row letter A-H, column 01-12.</summary>
        public static DataGridViewCell plateCell(Form1 form, string wellId)
        {
            return find<DataGridView>(form, "plateGrid")[int.Parse(wellId.Substring(1)) - 1, "ABCDEFGH".IndexOf(wellId[0])];
        }

        public static string[] plateNames(Form1 form, params string[] wellIds)
        {
            return wellIds.Select(w => Convert.ToString(plateCell(form, w).Value)).ToArray();
        }

        public static T find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        private static void guard(Action act)
        {
            try { act(); }
            catch (Exception e) { error = error ?? e; }
        }
    }
}
